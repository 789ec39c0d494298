/*
 * Whether state D is allowed, as a 16-bit value: zero forbids it.
 */
namespace TestEnvironnement.Definitions.Modbus
{
    public enum StateDConfig : ushort
    {
        StateDNotAllowed = 0,

        StateDAllowed = 1
    }
}
