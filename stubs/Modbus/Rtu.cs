// Stand-in for the NModbus4 API used by this project: Modbus RTU framing over a serial port.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Threading;

namespace Modbus.IO
{
    /// <summary>
    /// RTU frames: unit, PDU, CRC-16 low byte first. A frame ends when the line stays quiet.
    /// </summary>
    internal static class Rtu
    {
        /// <summary>Silence that ends a frame, in ms (fixed: the baud rate means nothing on a pty).</summary>
        private const int QuietMs = 20;

        /// <summary>CRC-16/MODBUS of data[0..count).</summary>
        internal static ushort Crc(byte[] data, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < count; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }
            return crc;
        }

        /// <summary>True when the last two bytes are the CRC of the rest.</summary>
        internal static bool CrcValid(byte[] frame)
        {
            if (frame == null || frame.Length < 3)
            {
                return false;
            }
            ushort crc = Crc(frame, frame.Length - 2);
            return frame[frame.Length - 2] == (byte)crc && frame[frame.Length - 1] == (byte)(crc >> 8);
        }

        /// <summary>Appends the CRC and writes the frame.</summary>
        internal static void WriteFrame(SerialPort port, byte[] frameWithoutCrc)
        {
            byte[] frame = new byte[frameWithoutCrc.Length + 2];
            Array.Copy(frameWithoutCrc, frame, frameWithoutCrc.Length);
            ushort crc = Crc(frameWithoutCrc, frameWithoutCrc.Length);
            frame[frame.Length - 2] = (byte)crc;
            frame[frame.Length - 1] = (byte)(crc >> 8);
            port.Write(frame, 0, frame.Length);
        }

        /// <summary>
        /// Waits up to timeoutMs (Timeout.Infinite: forever) for a first byte, then reads until the
        /// line is quiet. Returns the frame as received, CRC included, or null on timeout. The port
        /// is polled rather than read with a timeout: a serial read timeout is a thread pool timer,
        /// which comes late when the pool is busy.
        /// </summary>
        internal static byte[] ReadFrame(SerialPort port, int timeoutMs)
        {
            List<byte> frame = new List<byte>();
            Stopwatch clock = Stopwatch.StartNew();
            long lastByte = 0;
            while (frame.Count == 0 ? timeoutMs == Timeout.Infinite || clock.ElapsedMilliseconds < timeoutMs : clock.ElapsedMilliseconds - lastByte < QuietMs)
            {
                int count = port.BytesToRead;
                if (count < 0)
                {
                    // The line hung up; a read from the port would say the same.
                    throw new ObjectDisposedException(port.PortName, "The port is closed.");
                }
                if (count == 0)
                {
                    Thread.Sleep(1);
                    continue;
                }
                byte[] buffer = new byte[count];
                count = port.Read(buffer, 0, count);
                frame.AddRange(new ArraySegment<byte>(buffer, 0, count));
                lastByte = clock.ElapsedMilliseconds;
            }
            return frame.Count == 0 ? null : frame.ToArray();
        }
    }
}
