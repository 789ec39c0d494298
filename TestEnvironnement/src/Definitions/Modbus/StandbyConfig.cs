/*
 * Standby modes as 16-bit unsigned values, with zero meaning disabled.
 */
namespace TestEnvironnement.Definitions.Modbus
{
    public enum StandbyConfig : ushort
    {
        Disabled = 0,

        ViaInutST = 1,

        ModbusStandby = 2,
    }
}
