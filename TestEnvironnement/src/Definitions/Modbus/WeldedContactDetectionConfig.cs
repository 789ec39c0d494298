/*
 * Welded contact detection setting as a 16-bit value; zero disables it.
 */
namespace TestEnvironnement.Definitions.Modbus
{
    public enum WeldedContactDetectionConfig : ushort
    {
        Disabled = 0,

        ViaCCR_Enabled = 1
    }
}
