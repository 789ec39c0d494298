using System;
using System.Collections.Generic;
using System.Linq;
using Modbus.Message;

/// <summary>
/// Klasse für die Erstellung und Analyse der Request und Response-Nachrichten
/// die an das Target gesendet bzw. vom Target empfangen werden.
/// </summary>
/// 
namespace TestEnvironnement.ModbusSlave.FirmwareUpdate
{
    /// <summary>
    /// Custom Modbus request with function code 107: length, a reserved byte, a 32-bit start
    /// address, then the raw data.
    /// </summary>
    public class FirmwareUpdateRequest : IModbusMessage
    {
        private const byte FirmwareUpdateFunctionCode = 107;

        /// <summary>
        /// Definition für das reservierte Byte innerhalb des Custom Messages
        /// </summary>
        byte Reserved;

        /// <summary>
        /// Initialisiert eine neue Instanz der FirmwareUpdateRequest-Klasse
        /// </summary>
        public FirmwareUpdateRequest(byte slaveAddress, uint startAddress, byte[] data)
        {
            FunctionCode = FirmwareUpdateFunctionCode;
            if (data.Length >= 247 || (data.Length & 0x03) != 0)
            {
                throw new ArgumentException("Invalid data Length " + data.Length);
            } else
            {
                // The length is a count of 4-byte words. For example, 200 bytes gives 50.
                DataLength = (byte)(data.Length / 4);
            }
            SlaveAddress = slaveAddress;
            StartAddress = startAddress;
            Data = new byte[data.Length];
            Array.Copy(data, this.Data, data.Length);
        }

        /// <summary>
        /// Definition für die Slave-Adresse
        /// </summary>
        public byte SlaveAddress { get; set; }

        /// <summary>
        /// Definition für Function Code
        /// </summary>
        public byte FunctionCode
        {
            // The function code is fixed. The setter only accepts 107, so a frame carrying any
            // other code throws.
            get
            {
                return FirmwareUpdateFunctionCode;
            }
            set
            {
                if (value != FirmwareUpdateFunctionCode)
                    throw new ArgumentException(String.Format(System.Globalization.CultureInfo.InvariantCulture, "Invalid function code in message frame, expected: {0}; actual: {1}", FirmwareUpdateFunctionCode, value));
            }
        }

        /// <summary>
        /// Definition für die Datenlänge
        /// </summary>
        public byte DataLength { get; set; }

        /// <summary>
        /// Definition der Startadresse
        /// </summary>
        public uint StartAddress { get; set; }

        /// <summary>
        /// Definition der Firmware-Daten
        /// </summary>
        public byte[] Data { get; set; }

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
                messageBodyCollection.Add(this.DataLength);
                messageBodyCollection.Add(this.Reserved);
                // The start address is written least significant byte first. For example,
                // 0x00000190 becomes 90 01 00 00.
                messageBodyCollection.Add((byte)(StartAddress & 0xFF));
                messageBodyCollection.Add((byte)((StartAddress >> 8) & 0xFF));
                messageBodyCollection.Add((byte)((StartAddress >> 16) & 0xFF));
                messageBodyCollection.Add((byte)((StartAddress >> 24) & 0xFF));
                messageBodyCollection.AddRange(this.Data);

                return messageBodyCollection.ToArray();
            }
        }

        /// <summary>
        /// Gets the transactionid
        /// </summary>
        public ushort TransactionId { get; set; }

        /// <summary>
        /// Interne Methode zur Initialisierung der Request-Instanz
        /// </summary>
        public void Initialize(byte[] frame)
        {
            // The frame layout is: slave address, function code, length, reserved byte, then the
            // address starting at offset 4 and data starting at offset 8.
            if (frame == null) throw new ArgumentNullException("frame");
            if (frame.Length < 6) throw new ArgumentException("Invalid frame.", "frame");

            this.SlaveAddress = frame[0];
            this.FunctionCode = frame[1];
            this.DataLength = frame[2];
            this.Reserved = 0;
            this.StartAddress = (uint)(frame[4] | frame[5] << 8 | frame[6] << 16 | frame[7] << 24);
            this.Data = new byte[frame.Length - 8];
            Array.Copy(frame, 8, Data, 0, DataLength * 4);

        }

    }
}
