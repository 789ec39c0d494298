/*
 * Builds the hardware test bench for a charge controller and tears it down again. Each environment
 * opens a Modbus RTU link on COM11, connects to the local Tinkerforge daemon, wraps both in an
 * EVCCBasicSimulator, opens a packet capture for the ResultLogger and creates a Modbus slave
 * wrapper for the device. EVCCBasicTestEnvironment shares one RTU master between the simulator and
 * the slave wrapper. EVCCTestEnvironment gives the wrapper its own Modbus TCP connection to the
 * device's IP address. Both close methods release each resource on its own, so they can run after
 * a construction that failed halfway.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO.Ports;
using Modbus.Device;
using Tinkerforge;
using PcapDotNet.Core;
using TestEnvironnement.ResultLogging;
using TestEnvironnement.ModbusSlave.EVChargeControl;
using TestEnvironnement.Simulators;
using TestEnvironnement.ModbusSlave.Emobility;


namespace TestEnvironnement{
    public class EVCCBasicTestEnvironment {
        public Monitor monitor;
        public EVCCBasicSimulator simulator;
        public ModbusMaster deviceModbus;
        public Utils utils;

        public EmobilityModbusSlave modbusSlave;
        public SerialPort modbusSerialPort;
        public ResultLogger resultLogger;
        public IPConnection tinkerForgeIpcon;
        public PacketCommunicator pcapCommunicator;
        

        public EVCCBasicTestEnvironment()
        {
            try
            {
                this.utils = new Utils();

                IPAddress destinationIp = IPAddress.Parse(Properties.Settings.Default.TraceServerIpAddress);

                this.tinkerForgeIpcon = new IPConnection(); // Create IP connection
                // 4223 is the default port of the Tinkerforge brick daemon; every bricklet built
                // by SimulatorFactory talks through this one connection.
                this.tinkerForgeIpcon.Connect("localhost", 4223);


                this.modbusSerialPort = new SerialPort("COM11", 19200, Parity.None);
                this.modbusSerialPort.Open();

                this.deviceModbus = ModbusSerialMaster.CreateRtu(this.modbusSerialPort);
                // No retries and 4 s timeouts: a device that does not answer surfaces as an
                // exception after one attempt.
                this.deviceModbus.Transport.Retries = 0;
                this.deviceModbus.Transport.ReadTimeout = 4000;
                this.deviceModbus.Transport.WriteTimeout = 4000;

                this.simulator = new EVCCBasicSimulator(this.deviceModbus,
                    SimulatorFactory.createElectroVehicleSimulatorAlpha(this.tinkerForgeIpcon),
                    SimulatorFactory.createRCMSimulatorAlpha(this.tinkerForgeIpcon));

                this.pcapCommunicator = PcapWrapper.openCommunicator("USB2.0 to Fast Ethernet");
                this.resultLogger = new ResultLogger(this.pcapCommunicator, destinationIp);

                // Shares deviceModbus with the simulator, so both send their requests over the
                // same RTU link.
                this.modbusSlave = new EmobilityModbusSlave(this.deviceModbus, 30);

            }
            catch (Exception e)
            {
                // Any failure, such as the port or the daemon not being reachable, first releases
                // what was already opened and then propagates to the caller.
                Console.WriteLine(e.ToString());
                this.close();
                throw e;
            }
        }

        public void close()
        {
            // Each step has its own try, so a field still null after a failed constructor, or a
            // dispose that throws, does not keep later resources open.
            try
            {
                this.deviceModbus.Dispose();
            }
            catch { }
            try
            {
                this.simulator.Dispose();
            }
            catch { }
            try
            {
                this.resultLogger.Dispose();
            }
            catch { }
            try
            {
                this.tinkerForgeIpcon.Disconnect();
            }
            catch { }
        }

    }

    public class EVCCTestEnvironment {

        public Monitor monitor;
        public EVCCBasicSimulator simulator;
        public ModbusMaster deviceModbus;
        public Utils utils;

        /// <summary>
        /// RTU master on COM11, used by the simulator; deviceModbus is the separate TCP master used
        /// by modbusSlave.
        /// </summary>
        private ModbusMaster deviceModbusMaster;
        public EVChargeControlModbusSlave modbusSlave;
        public SerialPort modbusSerialPort;
        public ResultLogger resultLogger;
        public TcpClient masterTcpClient;

        public PacketCommunicator pcapCommunicator;
        public IPAddress ipAddress;
        public IPConnection tinkerForgeIpcon;

        public EVCCTestEnvironment() {
            this.utils = new Utils();
            this.ipAddress = IPAddress.Parse(Properties.Settings.Default.DeviceIpAddress);
            this.modbusSerialPort = new SerialPort("COM11", 19200 , Parity.None);
            SerialPort serialPort = new SerialPort("COM10", 115200, Parity.None);
            IPAddress destinationIp = IPAddress.Parse(Properties.Settings.Default.TraceServerIpAddress);
            
            pcapCommunicator = PcapWrapper.openCommunicator("USB2.0 to Fast Ethernet");

            this.modbusSerialPort.Open();
            this.deviceModbusMaster = ModbusSerialMaster.CreateRtu(this.modbusSerialPort);
            this.deviceModbusMaster.Transport.Retries = 0;
            // Shorter 500 ms timeouts than the TCP link, whose requests may wait up to 10 s.
            this.deviceModbusMaster.Transport.ReadTimeout = 500;
            this.deviceModbusMaster.Transport.WriteTimeout = 500;

            // Must run before the simulator is built, because connectDevice also creates
            // modbusSlave. If the device does not answer, COM11 is released before rethrowing.
            try
            {
                connectDevice();
            }
            catch
            {
                close();
                throw;
            }

            serialPort.ReadBufferSize = 20000000;
            
            this.tinkerForgeIpcon = new IPConnection(); // Create IP connection
            this.tinkerForgeIpcon.Connect("localhost", 4223);

            this.simulator = new EVCCBasicSimulator(this.deviceModbusMaster, 
                SimulatorFactory.createElectroVehicleSimulatorAlpha(this.tinkerForgeIpcon),
                SimulatorFactory.createRCMSimulatorAlpha(this.tinkerForgeIpcon));
            
            this.resultLogger = new TestEnvironnement.ResultLogging.ResultLogger(this.pcapCommunicator,destinationIp);
            
            
        }

        /// <summary>
        /// Drops the TCP connection and builds a new client, master and modbusSlave; references to
        /// the old deviceModbus or modbusSlave taken before this call still point at the closed
        /// connection.
        /// </summary>
        public void reconnectDevice(){
            this.masterTcpClient.Close();
            connectDevice();   
        }

        private void connectDevice() {
            // Connects synchronously to the standard Modbus TCP port 502 and throws if the device
            // is unreachable, which the constructor handles by closing.
            this.masterTcpClient = new TcpClient(this.ipAddress.ToString(), 502);
            this.deviceModbus = ModbusIpMaster.CreateIp(this.masterTcpClient);
            this.deviceModbus.Transport.Retries = 0;
            this.deviceModbus.Transport.ReadTimeout = 10000;
            this.deviceModbus.Transport.WriteTimeout = 10000;

            // The wrapper is rebuilt with the new master on every connect, so it follows the
            // current connection.
            this.modbusSlave = new EVChargeControlModbusSlave(this.deviceModbus, 180);
        }

        /// <summary>
        /// Releases the serial side first, then the simulator and logger, then the TCP side; after
        /// a failed connectDevice the simulator and logger are still null and the empty catches
        /// pass over them.
        /// </summary>
        public void close()
        {
            try
            {
                this.deviceModbusMaster.Dispose();
            }
            catch { }
            try
            {
                this.modbusSerialPort.Dispose();
            }
            catch { }
            try
            {
                this.simulator.Dispose();
            }
            catch { }
            try
            {
                this.resultLogger.Dispose();
            }
            catch { }
            try
            {
                this.deviceModbus.Dispose();
            }
            catch { }
            try
            {
                this.masterTcpClient.Close();
            }
            catch { }
            try
            {
                this.tinkerForgeIpcon.Disconnect();
            }
            catch { }

        }
    }
}
