// Stand-in for the NModbus4 API used by this project: the error raised by an exception reply.
using System;

namespace Modbus
{
    /// <summary>
    /// Thrown when the slave answers with an exception reply (function code | 0x80).
    /// </summary>
    public class SlaveException : Exception
    {
        public SlaveException(byte functionCode, byte exceptionCode)
            : base("Function " + functionCode + ": slave exception " + exceptionCode)
        {
        }
    }
}
