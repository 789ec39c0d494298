// Stand-in for the charge controller and the simulator board as Modbus slaves for any unit: RTU on
// a serial port and TCP (MBAP), functions 1, 2, 3, 4, 5, 6, 16 and the firmware upload 107.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using Modbus.IO;

namespace Bench
{
    /// <summary>One unit: a register space, a bit space and the firmware image being uploaded.</summary>
    class ModbusUnit
    {
        public readonly ushort[] Registers = new ushort[65536];
        public readonly bool[] Bits = new bool[65536];
        public MemoryStream Image;
    }

    class ModbusBench : Server
    {
        readonly Dictionary<byte, ModbusUnit> units = new Dictionary<byte, ModbusUnit>();
        readonly TraceServer trace;
        readonly int flashSize;
        SerialPort serial;
        volatile bool running = true;

        public byte[] LastImage { get; private set; }

        public ModbusBench(IPAddress address, int port, string rtuPort, int flashSize, TraceServer trace)
        {
            this.trace = trace;
            this.flashSize = flashSize;
            try
            {
                Listen(address, port, ServeTcp);
                if (rtuPort != null)
                {
                    serial = new SerialPort(rtuPort);
                    serial.Open();
                    BenchStandIn.Background(ServeRtu);
                }
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        public ModbusUnit Unit(byte unit)
        {
            lock (units)
            {
                if (!units.TryGetValue(unit, out ModbusUnit u))
                {
                    units[unit] = u = new ModbusUnit();
                }
                return u;
            }
        }

        /// <summary>Answers every RTU frame with a valid CRC; drops the others.</summary>
        void ServeRtu()
        {
            while (running)
            {
                try
                {
                    byte[] frame = Rtu.ReadFrame(serial, 200);
                    if (frame == null)
                    {
                        continue;
                    }
                    if (frame.Length < 4 || !Rtu.CrcValid(frame))
                    {
                        Console.WriteLine("rtu frame with bad CRC dropped");
                        continue;
                    }
                    Rtu.WriteFrame(serial, [frame[0], .. Serve("rtu", frame[0], frame[1..^2])]);
                }
                catch (ObjectDisposedException)
                {
                    // The port was closed, or the other end of the line is gone: nothing more
                    // will come in.
                    if (running)
                    {
                        Console.WriteLine("rtu: the line hung up");
                    }
                    return;
                }
                catch (Exception e)
                {
                    if (running)
                    {
                        Console.WriteLine("rtu: " + e.Message);
                    }
                }
            }
        }

        /// <summary>MBAP: the reply echoes transaction id and unit.</summary>
        void ServeTcp(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            byte[] header = new byte[7];
            while (true)
            {
                stream.ReadExactly(header);
                // Bytes 2 and 3 of the header, the protocol identifier, are not read here. Modbus
                // TCP defines that identifier as 0; this stub serves the request whatever it
                // holds.
                byte[] pdu = new byte[(header[4] << 8 | header[5]) - 1];
                stream.ReadExactly(pdu);
                byte[] reply = Serve("tcp", header[6], pdu);
                int length = reply.Length + 1;
                stream.Write([header[0], header[1], 0, 0, (byte)(length >> 8), (byte)length, header[6], .. reply]);
            }
        }

        /// <summary>Serves one request PDU of a unit and returns the reply PDU.</summary>
        byte[] Serve(string source, byte unitId, byte[] pdu)
        {
            ModbusUnit unit = Unit(unitId);
            byte fc = pdu[0];
            string request = source + " unit " + unitId + " fc " + fc;
            byte[] reply;
            lock (unit)
            {
                try
                {
                    reply = Execute(unit, unitId, pdu, ref request);
                }
                catch (IndexOutOfRangeException)
                {
                    reply = Exception(fc, 3);
                }
            }
            BenchStandIn.Log(trace, request + " -> " + (reply[0] >= 0x80 ? "exception " + reply[1] : fc == 107 ? "status " + reply[1] : "ok"));
            return reply;
        }

        byte[] Execute(ModbusUnit unit, byte unitId, byte[] pdu, ref string request)
        {
            byte fc = pdu[0];
            if (fc == 107)
            {
                uint start = BitConverter.ToUInt32(pdu, 3);
                request += " addr 0x" + start.ToString("X8") + " bytes " + (pdu.Length - 7);
                return [107, Firmware(unit, unitId, start, pdu[1], pdu[7..])];
            }
            if (fc < 1 || fc > 6 && fc != 16)
            {
                return Exception(fc, 1);
            }
            int address = pdu[1] << 8 | pdu[2];
            int value = pdu[3] << 8 | pdu[4];
            request += " addr " + address + (fc == 5 || fc == 6 ? " value " : " count ") + value;
            int count = fc == 5 || fc == 6 ? 1 : value;
            // Only the end of the address space is checked here. The Modbus standard also limits
            // the count of each request (at most 2000 bits or 125 registers read, 123 registers
            // written) and answers a larger count with exception 3; this stub serves any count
            // that fits below 65536.
            if (address + count > 65536)
            {
                return Exception(fc, 2);
            }
            byte[] reply = fc <= 2 ? new byte[2 + (count + 7) / 8] : fc <= 4 ? new byte[2 + 2 * count] : pdu[..5];
            for (int i = 0; i < count; i++)
            {
                switch (fc)
                {
                    case 1:
                    case 2:
                        reply[2 + i / 8] |= (byte)(unit.Bits[address + i] ? 1 << (i % 8) : 0);
                        break;
                    case 3:
                    case 4:
                        reply[2 + 2 * i] = (byte)(unit.Registers[address + i] >> 8);
                        reply[3 + 2 * i] = (byte)unit.Registers[address + i];
                        break;
                    case 5:
                        // Any value other than 0xFF00 clears the bit in this stub. The Modbus
                        // standard accepts only 0xFF00 or 0x0000 for function 5 and answers any
                        // other value with exception 3.
                        unit.Bits[address] = value == 0xFF00;
                        break;
                    case 6:
                        unit.Registers[address] = (ushort)value;
                        break;
                    default:
                        unit.Registers[address + i] = (ushort)(pdu[6 + 2 * i] << 8 | pdu[7 + 2 * i]);
                        break;
                }
            }
            if (fc <= 4)
            {
                reply[0] = fc;
                reply[1] = (byte)(reply.Length - 2);
            }
            return reply;
        }

        /// <summary>
        /// Function 107: start (0xFFFFFFFE), a chunk at the image's current length, or end
        /// (0xFFFFFFFF). A chunk holds whole 4-byte words, as many as its length byte counts, and
        /// must fit in the flash.
        /// </summary>
        byte Firmware(ModbusUnit unit, byte unitId, uint start, byte words, byte[] data)
        {
            if (start == 0xFFFFFFFE)
            {
                unit.Image = new MemoryStream();
                return 0;
            }
            if (unit.Image == null)
            {
                return 1;
            }
            if (start == 0xFFFFFFFF)
            {
                LastImage = unit.Image.ToArray();
                unit.Image = null;
                Console.WriteLine("unit " + unitId + " firmware image " + LastImage.Length + " bytes, SHA-256 " + Convert.ToHexStringLower(SHA256.HashData(LastImage)));
                return 0;
            }
            if (start != unit.Image.Length)
            {
                return 3;
            }
            if (data.Length != words * 4)
            {
                return 4;
            }
            if (unit.Image.Length + data.Length > flashSize)
            {
                return 2;
            }
            unit.Image.Write(data);
            return 0;
        }

        static byte[] Exception(byte fc, byte code) => [(byte)(fc | 0x80), code];

        public override void Dispose()
        {
            running = false;
            base.Dispose();
            serial?.Close();
        }
    }
}
