/*
 * Simulates a power meter as a Modbus RTU slave with id 5 on a USB serial adapter found by its
 * serial number. A worker thread opens the port, fills a data store and blocks in Listen, while
 * the caller changes measured values through the properties, which write into the same data store
 * under its lock. The constructor returns only after the worker has created the slave, so the
 * properties can be used right away. Each quantity has one holding register, at the odd addresses
 * 1 to 17.
 */
using Modbus.Data;
using Modbus.Device;
using System;
using System.IO.Ports;
using System.Threading;
using Microsoft.Win32;

namespace TestEnvironnement.Simulators
{
    public class EMPRO350Simulator
    {
        private SerialPort slavePort;
        private Modbus.Device.ModbusSlave slave;
        private Thread thread;
        private ManualResetEvent listening = new ManualResetEvent(false);
        private string DeviceSerialNumber;
        /// <summary>
        /// Shared between the listening thread, which serves requests from it, and the property
        /// setters running on the caller's thread.
        /// </summary>
        DataStore store = DataStoreFactory.CreateDefaultDataStore();

        private int voltageV1;
        private int voltageV2;
        private int voltageV3;
        private int currentI1;
        private int currentI2;
        private int currentI3;
        private int activePower;
        private int energyTotal;
        private int frequency;

        /// <summary>
        /// DeviceSerialNumber is assigned before thread.Start, so the worker reads the given value.
        /// </summary>
        public EMPRO350Simulator(string DeviceSerialNumber)
        {
            // The slave listens on its own thread because Listen blocks until the port closes; the
            // constructor returns once the port is open and the slave is about to listen.
            thread = new Thread(new ThreadStart(this.ActivateUSBDevice));
            this.DeviceSerialNumber = DeviceSerialNumber;
            thread.Start();
            listening.WaitOne();
        }

        private void ActivateUSBDevice()
        {
            String SlaveComPort = getComPortBySerialNumer(DeviceSerialNumber);
            // The using block closes the port once Listen returns; the thread then prints its end
            // message and exits.
            using (slavePort = new SerialPort(SlaveComPort))
            {
                slavePort.BaudRate = 9600;
                slavePort.DataBits = 8;
                slavePort.Parity = Parity.None;
                slavePort.StopBits = StopBits.One;
                slavePort.Open();
                byte slaveId = 0x05;
                slave = Modbus.Device.ModbusSerialSlave.CreateRtu(slaveId, slavePort);
                slave.DataStore = store;
                // Start values for the registers behind VoltageV1 to V3, ActivePower and
                // EnergyTotal; the backing fields stay 0, so the getters report 0 until a setter
                // runs.
                slave.DataStore.HoldingRegisters[1] = 2300;
                slave.DataStore.HoldingRegisters[3] = 2300;
                slave.DataStore.HoldingRegisters[5] = 2300;
                slave.DataStore.HoldingRegisters[13] = 1000;
                slave.DataStore.HoldingRegisters[15] = 15000;
                slave.ModbusSlaveRequestReceived += new EventHandler<ModbusSlaveRequestEventArgs>(Modbus_Request_Event);
                slave.DataStore.DataStoreWrittenTo += new EventHandler<Modbus.Data.DataStoreEventArgs>(Modbus_DataStoreWriteTo);
                // Signalled only after slave exists, so the setters, which dereference slave, can
                // be called as soon as the constructor returns.
                listening.Set();
                // Blocks for the lifetime of the port, answering requests from store.
                slave.Listen();
            };
            Console.WriteLine("End");
        }

        /// <summary>
        /// Each setter stores the value and mirrors it into its holding register under the data
        /// store lock, so a request being served never sees a half-updated store.
        /// </summary>
        public int VoltageV1
        {
            set
            {
                this.voltageV1 = value;
                lock (slave.DataStore.SyncRoot)
                {
                    // The cast keeps the low 16 bits: 2300 is stored as is, while -1 becomes 65535
                    // and 70000 becomes 4464.
                    slave.DataStore.HoldingRegisters[1] = (ushort)voltageV1;
                }
            }
            get
            {
                return this.voltageV1;
            }
        }

        public int VoltageV2
        {
            set
            {
                this.voltageV2 = value;
                lock (slave.DataStore.SyncRoot)
                {
                    slave.DataStore.HoldingRegisters[3] = (ushort)voltageV2;
                }
            }
            get
            {
                return this.voltageV2;
            }
        }

        public int VoltageV3
        {
            set
            {
                this.voltageV3 = value;
                lock (slave.DataStore.SyncRoot)
                {
                    slave.DataStore.HoldingRegisters[5] = (ushort)voltageV3;
                }
            }
            get
            {
                return this.voltageV3;
            }
        }

        public int CurrentI1
        {
            set
            {
                this.currentI1 = value;
                lock (slave.DataStore.SyncRoot)
                {
                    // Currents use registers 7, 9 and 11, between the voltage registers and
                    // ActivePower at 13.
                    slave.DataStore.HoldingRegisters[7] = (ushort)currentI1;
                }
            }
            get
            {
                return this.currentI1;
            }
        }

        public int CurrentI2
        {
            set
            {
                this.currentI2 = value;
                lock (slave.DataStore.SyncRoot)
                {
                    slave.DataStore.HoldingRegisters[9] = (ushort)currentI2;
                }
            }
            get
            {
                return this.currentI2;
            }
        }

        public int CurrentI3
        {
            set
            {
                this.currentI3 = value;
                lock (slave.DataStore.SyncRoot)
                {
                    slave.DataStore.HoldingRegisters[11] = (ushort)currentI3;
                }
            }
            get
            {
                return this.currentI3;
            }
        }

        public int ActivePower
        {
            set
            {
                this.activePower = value;
                lock (slave.DataStore.SyncRoot)
                {
                    slave.DataStore.HoldingRegisters[13] = (ushort)activePower;
                }
            }
            get
            {
                return this.activePower;
            }
        }

        public int EnergyTotal
        {
            set
            {
                this.energyTotal = value;
                lock (slave.DataStore.SyncRoot)
                {
                    slave.DataStore.HoldingRegisters[15] = (ushort)energyTotal;
                }
            }
            get
            {
                return this.energyTotal;
            }
        }

        public int Frequency
        {
            set
            {
                this.frequency = value;
                lock (slave.DataStore.SyncRoot)
                {
                    // Frequency has no start value, so register 17 reads 0 until this setter runs.
                    slave.DataStore.HoldingRegisters[17] = (ushort)frequency;
                }
            }
            get
            {
                return this.frequency;
            }
        }

        private void Modbus_DataStoreWriteTo(object sender, DataStoreEventArgs e)
        {

        }

        private void Modbus_Request_Event(object sender, ModbusSlaveRequestEventArgs e)
        {
            var functionCode = e.Message.FunctionCode;

            var messageFrame = e.Message.MessageFrame;
            byte[] address = new byte[2] { messageFrame[3], messageFrame[2] };
            byte[] dataLength = new byte[2] { messageFrame[5], messageFrame[4] };
            BitConverter.ToInt16(address, 0);
            BitConverter.ToInt16(dataLength, 0);
        }

        /// <summary>
        /// Reads the COM port name from the Windows device registry: the key is built from the USB
        /// vendor and product ids, the serial number with an A appended, and instance 0000;
        /// FriendlyName is then cut at the parentheses, so a name like USB Serial Port (COM7)
        /// yields COM7.
        /// </summary>
        private static string getComPortBySerialNumer(String SerialNumber)
        {
            string portConf = @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum\FTDIBUS\VID_0403+PID_6001+" + SerialNumber + "A" + @"\0000";
            string COM_Port = (string)Microsoft.Win32.Registry.GetValue(portConf, "FriendlyName", "invalid");
            return COM_Port.Split('(', ')')[1];
        }
    }
}
