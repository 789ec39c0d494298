/*
 * Reads and builds the reply to the custom function-code-107 firmware-update request. The frame is
 * the slave address, the function code and one status byte. Update.executeRequest treats any
 * status other than 0 as an error code. Initialize fills the fields from a received frame, and
 * MessageFrame rebuilds the first three bytes from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Modbus.Message;

namespace TestEnvironnement.ModbusSlave.FirmwareUpdate
{
    public class FirmwareUpdateResponse : IModbusMessage
    {
        private const byte FirmwareUpdateFunctionCode = 107;

        public byte[] MessageFrame
        {
            get
            {
                List<byte> messageBodyCollection = new List<byte>();
                messageBodyCollection.Add(this.SlaveAddress);
                messageBodyCollection.AddRange(this.ProtocolDataUnit);
                return messageBodyCollection.ToArray();
            }
        }

        public byte[] ProtocolDataUnit
        {
            get
            {
                List<byte> messageBodyCollection = new List<byte>();
                messageBodyCollection.Add(this.FunctionCode);
                messageBodyCollection.Add(this.Status);
                return messageBodyCollection.ToArray();
            }
        }

        /// <summary>
        /// Gets the transactionid
        /// </summary>
        public ushort TransactionId { get; set; }

        public byte SlaveAddress { get; set; }

        public byte FunctionCode
        {
            get
            {
                return FirmwareUpdateFunctionCode;
            }
            set
            {
                // Initialize assigns the received function code here, so a reply for any other
                // function throws instead of being parsed.
                if (value != FirmwareUpdateFunctionCode)
                    throw new ArgumentException(String.Format(System.Globalization.CultureInfo.InvariantCulture, "Invalid function code in message frame, expected: {0}; actual: {1}", FirmwareUpdateFunctionCode, value));
            }
        }

        public byte Status { get; set; }

        public void Initialize(byte[] frame)
        {
            if (frame == null) throw new ArgumentNullException("frame");
            // A frame needs at least 4 bytes, although only the first three are read.
            if (frame.Length <= 3) throw new ArgumentException("Message frame does not contain enough bytes.", "framelen: " + frame.Length);

            this.SlaveAddress = frame[0];
            this.FunctionCode = frame[1];
            // Any bytes after the status are ignored.
            this.Status = frame[2];
           
        }
    }
}
