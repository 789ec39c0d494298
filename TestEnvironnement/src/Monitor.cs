/*
 * Opens the given serial port at construction and builds a Modbus RTU master on it. dispose
 * releases the port first and then the master.
 */
using System.IO.Ports;
using Modbus.Device;

namespace TestEnvironnement
{
    public class Monitor
    {

        private SerialPort serialPort;
        private ModbusMaster modbusMaster;

        public Monitor(SerialPort serialPort)
        {
            this.serialPort = serialPort;
            serialPort.Open();

            modbusMaster = Modbus.Device.ModbusSerialMaster.CreateRtu(serialPort);
            

        }

        public void readPwm() {
            

        }
        public void dispose()
        {
            serialPort.Dispose();
            modbusMaster.Dispose();
        }
    }
}
