/*
 * Defines error flags as 32-bit masks, each one distinct single bit from 0x00000001 up to
 * 0x00040000. Because no two flags share a bit, several can be combined with bitwise OR into one
 * error word, and a single flag is tested with bitwise AND.
 */
using System;

namespace TestEnvironnement.Definitions.Modbus
{
    public class ErrorMask
    {
        public static UInt32 UNACCEPTED_CABLE_13A_20A = 0x00000001;
        public static UInt32 UNACCEPTED_CABLE_13A = 0x00000002;
        public static UInt32 PP_INVALID = 0x00000004;
        public static UInt32 CP_INVALID = 0x00000008;
        /// <summary>
        /// Like every other entry here, this takes its own single bit, 0x10, and never overlaps a
        /// neighbour.
        /// </summary>
        public static UInt32 F = 0x00000010;
        public static UInt32 LOCKING_ERROR = 0x00000020;
        public static UInt32 UNLOCKING_ERROR = 0x00000040;
        public static UInt32 LOST_LOCKING_DETECTION = 0x00000080;
        public static UInt32 OVERCURRENT = 0x00000100;
        public static UInt32 COMMUNICATION_ERROR = 0x00000200;
        public static UInt32 ILLEGAL_STATE_D = 0x00000400;
        public static UInt32 CHARGE_RELAIS_ERROR = 0x00000800;
        public static UInt32 NEGATIVE_EDGE_ERROR = 0x00001000;
        public static UInt32 POWER_SUPPLY = 0x00002000;
        public static UInt32 RCM_ERROR = 0x00004000;
        public static UInt32 RCM_SELFTEST_ERROR = 0x00008000;
        public static UInt32 MAX_TEMPERATURE = 0x00010000;
        public static UInt32 HIGH_TEMPERATURE = 0x00020000;
        public static UInt32 SELFTEST_FAILED = 0x00040000;
    }
}
