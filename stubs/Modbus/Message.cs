// Stand-in for the NModbus4 API used by this project: the message interface.
using System;

namespace Modbus.Message
{
    /// <summary>
    /// A Modbus message: unit, function code and data. MessageFrame is unit + PDU (no CRC).
    /// </summary>
    public interface IModbusMessage
    {
        byte FunctionCode { get; set; }
        byte SlaveAddress { get; set; }
        byte[] MessageFrame { get; }
        byte[] ProtocolDataUnit { get; }
        ushort TransactionId { get; set; }
        void Initialize(byte[] frame);
    }

    /// <summary>
    /// A request as the slave received it (frame without CRC).
    /// </summary>
    internal class RequestMessage : IModbusMessage
    {
        private byte[] data = new byte[0];

        public byte FunctionCode { get; set; }
        public byte SlaveAddress { get; set; }
        public ushort TransactionId { get; set; }

        public byte[] ProtocolDataUnit
        {
            get
            {
                byte[] pdu = new byte[data.Length + 1];
                pdu[0] = FunctionCode;
                data.CopyTo(pdu, 1);
                return pdu;
            }
        }

        public byte[] MessageFrame
        {
            get
            {
                byte[] pdu = ProtocolDataUnit;
                byte[] frame = new byte[pdu.Length + 1];
                frame[0] = SlaveAddress;
                pdu.CopyTo(frame, 1);
                return frame;
            }
        }

        public void Initialize(byte[] frame)
        {
            SlaveAddress = frame[0];
            FunctionCode = frame[1];
            data = frame[2..];
        }
    }
}
