// Stand-in for the NModbus4 API used by this project: Modbus RTU and TCP masters.
using System;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using Modbus.IO;
using Modbus.Message;

namespace Modbus.IO
{
    /// <summary>Retries and timeouts (ms) of a master.</summary>
    public class ModbusTransport
    {
        public int Retries { get; set; } = 3;
        public int ReadTimeout { get; set; } = 1000;
        public int WriteTimeout { get; set; } = 1000;
    }
}

namespace Modbus.Device
{
    /// <summary>
    /// Sends requests and checks replies; a transport subclass moves the frames.
    /// </summary>
    public abstract class ModbusMaster : IDisposable
    {
        private readonly object sync = new object();

        public ModbusTransport Transport { get; } = new ModbusTransport();

        /// <summary>
        /// Sends unit + PDU and returns the reply: on RTU as received (CRC checked and included),
        /// on TCP unit + PDU. Throws TimeoutException when no reply comes in time.
        /// </summary>
        protected abstract byte[] Transact(byte[] frame);

        public abstract void Dispose();

        public bool[] ReadCoils(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            // NModbus4 throws ArgumentException for a count outside 1 to 2000, here and in
            // ReadInputs. This stub sends any count, zero included.
            return ReadBits(slaveAddress, 1, startAddress, numberOfPoints);
        }

        public bool[] ReadInputs(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return ReadBits(slaveAddress, 2, startAddress, numberOfPoints);
        }

        public ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            // NModbus4 throws ArgumentException for a count outside 1 to 125, here and in
            // ReadInputRegisters. This stub sends the request as given.
            return ReadRegisters(slaveAddress, 3, startAddress, numberOfPoints);
        }

        public ushort[] ReadInputRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return ReadRegisters(slaveAddress, 4, startAddress, numberOfPoints);
        }

        public void WriteSingleCoil(byte slaveAddress, ushort coilAddress, bool value)
        {
            Request(slaveAddress, 5, coilAddress, (ushort)(value ? 0xFF00 : 0x0000), 6);
        }

        public void WriteSingleRegister(byte slaveAddress, ushort registerAddress, ushort value)
        {
            Request(slaveAddress, 6, registerAddress, value, 6);
        }

        public void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data)
        {
            // NModbus4 throws ArgumentNullException for null data and ArgumentException for an
            // empty array or more than 123 registers. This stub checks neither.
            byte[] frame = new byte[7 + data.Length * 2];
            frame[0] = slaveAddress;
            frame[1] = 16;
            Put(frame, 2, startAddress);
            Put(frame, 4, (ushort)data.Length);
            frame[6] = (byte)(data.Length * 2);
            for (int i = 0; i < data.Length; i++)
            {
                Put(frame, 7 + i * 2, data[i]);
            }
            Execute(frame, 6);
        }

        /// <summary>
        /// Sends a message of the caller's own and answers T initialised with the reply frame.
        /// </summary>
        public T ExecuteCustomMessage<T>(IModbusMessage request) where T : IModbusMessage, new()
        {
            byte[] pdu = request.ProtocolDataUnit;
            byte[] frame = this is ModbusIpMaster ? [request.SlaveAddress, .. pdu] : request.MessageFrame;
            T response = new T();
            response.Initialize(Execute(frame, 2));
            return response;
        }

        private bool[] ReadBits(byte unit, byte function, ushort start, ushort count)
        {
            byte[] reply = Request(unit, function, start, count, 3 + (count + 7) / 8);
            bool[] bits = new bool[count];
            for (int i = 0; i < count; i++)
            {
                bits[i] = (reply[3 + i / 8] & (1 << (i % 8))) != 0;
            }
            return bits;
        }

        private ushort[] ReadRegisters(byte unit, byte function, ushort start, ushort count)
        {
            byte[] reply = Request(unit, function, start, count, 3 + count * 2);
            ushort[] registers = new ushort[count];
            for (int i = 0; i < count; i++)
            {
                registers[i] = (ushort)(reply[3 + i * 2] << 8 | reply[4 + i * 2]);
            }
            return registers;
        }

        private byte[] Request(byte unit, byte function, ushort address, ushort value, int replyLength)
        {
            byte[] frame = new byte[6];
            frame[0] = unit;
            frame[1] = function;
            Put(frame, 2, address);
            Put(frame, 4, value);
            return Execute(frame, replyLength);
        }

        /// <summary>
        /// Sends the frame (retrying on timeout or a broken reply) and checks that the reply comes
        /// from the unit, for the function, with at least replyLength bytes before any CRC.
        /// </summary>
        private byte[] Execute(byte[] frame, int replyLength)
        {
            lock (sync)
            {
                for (int attempt = 0; ; attempt++)
                {
                    try
                    {
                        byte[] reply = Transact(frame);
                        if (reply.Length >= 3 && reply[0] == frame[0] && reply[1] == (frame[1] | 0x80))
                        {
                            throw new SlaveException(frame[1], reply[2]);
                        }
                        if (reply.Length < replyLength || reply[0] != frame[0] || reply[1] != frame[1])
                        {
                            throw new IOException("Unexpected reply to function " + frame[1] + ": " + BitConverter.ToString(reply));
                        }
                        return reply;
                    }
                    catch (Exception e) when ((e is TimeoutException || e is IOException) && attempt < Transport.Retries)
                    {
                    }
                }
            }
        }

        private static void Put(byte[] frame, int offset, ushort value)
        {
            frame[offset] = (byte)(value >> 8);
            frame[offset + 1] = (byte)value;
        }
    }

    /// <summary>Modbus RTU master on an open serial port, which Dispose releases.</summary>
    public class ModbusSerialMaster : ModbusMaster
    {
        private readonly SerialPort port;

        private ModbusSerialMaster(SerialPort port)
        {
            this.port = port;
        }

        public static ModbusSerialMaster CreateRtu(SerialPort serialPort)
        {
            return new ModbusSerialMaster(serialPort);
        }

        public override void Dispose()
        {
            port.Dispose();
        }

        protected override byte[] Transact(byte[] frame)
        {
            port.DiscardInBuffer();
            port.WriteTimeout = Transport.WriteTimeout;
            Rtu.WriteFrame(port, frame);
            byte[] reply = Rtu.ReadFrame(port, Transport.ReadTimeout);
            if (reply == null)
            {
                throw new TimeoutException("No reply from unit " + frame[0] + " within " + Transport.ReadTimeout + " ms");
            }
            if (!Rtu.CrcValid(reply))
            {
                throw new IOException("Reply with wrong CRC: " + BitConverter.ToString(reply));
            }
            return reply;
        }
    }

    /// <summary>Modbus TCP master: MBAP header (transaction id, protocol 0, length, unit) + PDU.</summary>
    public class ModbusIpMaster : ModbusMaster
    {
        private readonly TcpClient client;
        private ushort transactionId;

        private ModbusIpMaster(TcpClient client)
        {
            this.client = client;
        }

        public static ModbusIpMaster CreateIp(TcpClient tcpClient)
        {
            return new ModbusIpMaster(tcpClient);
        }

        public override void Dispose()
        {
            client.Close();
        }

        protected override byte[] Transact(byte[] frame)
        {
            NetworkStream stream = client.GetStream();
            stream.WriteTimeout = Transport.WriteTimeout;
            stream.ReadTimeout = Transport.ReadTimeout;
            ushort id = ++transactionId;
            byte[] adu = new byte[6 + frame.Length];
            adu[0] = (byte)(id >> 8);
            adu[1] = (byte)id;
            adu[4] = (byte)(frame.Length >> 8);
            adu[5] = (byte)frame.Length;
            frame.CopyTo(adu, 6);
            try
            {
                stream.Write(adu, 0, adu.Length);
                while (true)
                {
                    // Replies to earlier (timed out) transactions are skipped.
                    byte[] header = new byte[6];
                    stream.ReadExactly(header);
                    byte[] reply = new byte[header[4] << 8 | header[5]];
                    stream.ReadExactly(reply);
                    if ((header[0] << 8 | header[1]) == id)
                    {
                        return reply;
                    }
                }
            }
            catch (IOException e) when (e.InnerException is SocketException s && s.SocketErrorCode == SocketError.TimedOut)
            {
                throw new TimeoutException("No reply from unit " + frame[0] + " within " + Transport.ReadTimeout + " ms", e);
            }
        }
    }
}
