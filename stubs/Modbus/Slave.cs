// Stand-in for the NModbus4 API used by this project: a Modbus RTU slave serving holding registers.
using System;
using System.IO.Ports;
using Modbus.Data;
using Modbus.IO;
using Modbus.Message;

namespace Modbus.Device
{
    public class ModbusSlaveRequestEventArgs : EventArgs
    {
        public ModbusSlaveRequestEventArgs(IModbusMessage message)
        {
            Message = message;
        }

        public IModbusMessage Message { get; }
    }

    /// <summary>A slave answering requests to its unit from its data store.</summary>
    public abstract class ModbusSlave
    {
        public DataStore DataStore { get; set; } = DataStoreFactory.CreateDefaultDataStore();

        /// <summary>Raised for each request to this unit, before it is answered.</summary>
        public event EventHandler<ModbusSlaveRequestEventArgs> ModbusSlaveRequestReceived;

        /// <summary>Serves requests until the connection closes.</summary>
        public abstract void Listen();

        protected void OnRequestReceived(IModbusMessage message)
        {
            ModbusSlaveRequestReceived?.Invoke(this, new ModbusSlaveRequestEventArgs(message));
        }
    }

    /// <summary>Modbus RTU slave on an open serial port: functions 3, 6 and 16 on holding registers.</summary>
    public class ModbusSerialSlave : ModbusSlave
    {
        private readonly byte unitId;
        private readonly SerialPort port;

        private ModbusSerialSlave(byte unitId, SerialPort port)
        {
            this.unitId = unitId;
            this.port = port;
        }

        public static ModbusSerialSlave CreateRtu(byte unitId, SerialPort serialPort)
        {
            return new ModbusSerialSlave(unitId, serialPort);
        }

        /// <summary>Blocks, answering requests; returns when the port is closed.</summary>
        public override void Listen()
        {
            try
            {
                while (port.IsOpen)
                {
                    byte[] frame = Rtu.ReadFrame(port, 200);
                    if (frame == null || frame.Length < 4 || !Rtu.CrcValid(frame) || frame[0] != unitId)
                    {
                        continue;
                    }
                    RequestMessage request = new RequestMessage();
                    request.Initialize(frame[..^2]);
                    OnRequestReceived(request);
                    Rtu.WriteFrame(port, Answer(frame));
                }
            }
            catch (Exception e) when (e is ObjectDisposedException || !port.IsOpen)
            {
            }
        }

        /// <summary>The reply (without CRC) to a request frame.</summary>
        private byte[] Answer(byte[] frame)
        {
            byte function = frame[1];
            int address = frame.Length >= 8 ? frame[2] << 8 | frame[3] : 0;
            int value = frame.Length >= 8 ? frame[4] << 8 | frame[5] : 0;
            ushort[] registers = DataStore.HoldingRegisters;
            if (function == 3 && frame.Length == 8)
            {
                if (value < 1 || value > 125)
                {
                    return [unitId, 0x83, 3];
                }
                if (address + value > registers.Length)
                {
                    return [unitId, 0x83, 2];
                }
                byte[] reply = new byte[3 + value * 2];
                reply[0] = unitId;
                reply[1] = 3;
                reply[2] = (byte)(value * 2);
                lock (DataStore.SyncRoot)
                {
                    for (int i = 0; i < value; i++)
                    {
                        reply[3 + i * 2] = (byte)(registers[address + i] >> 8);
                        reply[4 + i * 2] = (byte)registers[address + i];
                    }
                }
                return reply;
            }
            if (function == 6 && frame.Length == 8)
            {
                lock (DataStore.SyncRoot)
                {
                    registers[address] = (ushort)value;
                }
                DataStore.OnWrittenTo();
                return frame[..6];
            }
            if (function == 16 && frame.Length >= 9)
            {
                if (value < 1 || value > 123 || frame[6] != value * 2 || frame.Length != 9 + value * 2)
                {
                    return [unitId, 0x90, 3];
                }
                if (address + value > registers.Length)
                {
                    return [unitId, 0x90, 2];
                }
                lock (DataStore.SyncRoot)
                {
                    for (int i = 0; i < value; i++)
                    {
                        registers[address + i] = (ushort)(frame[7 + i * 2] << 8 | frame[8 + i * 2]);
                    }
                }
                DataStore.OnWrittenTo();
                return frame[..6];
            }
            // NModbus4's slave also serves coils, discrete inputs and input registers from its
            // data store. This stub answers every function other than 3, 6 and 16 with exception
            // 1.
            return [unitId, (byte)(function | 0x80), 1];
        }
    }
}
