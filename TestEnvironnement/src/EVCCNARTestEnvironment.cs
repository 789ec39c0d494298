using System.Threading;
using System.Net;
using Tinkerforge;
using Modbus.Device;
using System.IO.Ports;
using TestEnvironnement.Simulators;
using TestEnvironnement.ResultLogging;
using PcapDotNet.Core;
using TestEnvironnement.ModbusSlave.Emobility;

namespace TestEnvironnement
{
    public class EVCCNARTestEnvironment
    {
        public Monitor monitor;
        public EVCCNARSimulator simulator;
        public ModbusMaster deviceModbus;
        public Utils utils;
        public EmobilityModbusSlave modbusSlave;
        public ResultLogger resultLogger;
        public IPConnection tinkerForgeIpcon;
        public PacketCommunicator pcapCommunicator;

        public SerialPort modbusSerialPort;

        /// <summary>
        /// Opens the Tinkerforge connection, the serial Modbus RTU link, the simulators, packet
        /// capture and the slave wrapper. Any step that fails throws out of the constructor.
        /// </summary>
        public EVCCNARTestEnvironment()
        {
            utils = new Utils();
            IPAddress dstIP = IPAddress.Parse(Properties.Settings.Default.TraceServerIpAddress);
            // Create the IP connection to the brick daemon
            tinkerForgeIpcon = new IPConnection();
            tinkerForgeIpcon.Connect("localhost", 4223);

            string modbusPort = "COM11";
            /* configure the port to be used in the client and server */
            modbusSerialPort = new SerialPort(modbusPort, 19200, Parity.None);      
            // The port must be open before the RTU master is created on it.
            modbusSerialPort.Open();

            try
            {
                deviceModbus = ModbusSerialMaster.CreateRtu(modbusSerialPort);            
                // With no retries and 500 ms timeouts, a missing reply surfaces as an exception after
                // about half a second.
                deviceModbus.Transport.Retries = 0;   //don't have to do retries
                deviceModbus.Transport.ReadTimeout = 500;
                deviceModbus.Transport.WriteTimeout = 500;
                

                simulator = new EVCCNARSimulator(deviceModbus, SimulatorFactory.createElectroVehicleSimulatorAlpha(tinkerForgeIpcon), tinkerForgeIpcon);
                
                pcapCommunicator = PcapWrapper.openCommunicator("USB2.0 to Fast Ethernet");
                resultLogger = new ResultLogger(pcapCommunicator, dstIP);

                // Note the different slave addresses: the register wrapper talks to address 1, while
                // EVCCNARSimulator reads from address 40.
                modbusSlave = new EmobilityModbusSlave(deviceModbus, 1);            
            }
            catch
            {
                // Releases the serial port and the Tinkerforge connection before rethrowing.
                close();
                throw;
            }
        }

        public void close()
        {
            // The serial port and the Tinkerforge connection are closed; the capture stays as it
            // is.
            if (modbusSerialPort != null && modbusSerialPort.IsOpen == true)
            {
                modbusSerialPort.Close();
            }
            tinkerForgeIpcon.Disconnect();
        }
        
   
        
        

    }
}    
