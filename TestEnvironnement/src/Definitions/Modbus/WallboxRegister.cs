/*
 * Holds a fixed register address for use in tests.
 */
using System;

namespace TestEnvironnement.Definitions.Modbus
{
    public class WallboxRegister
    {
        public const UInt16 LockingErrorDelay = 0xd011;




    }
    
}
