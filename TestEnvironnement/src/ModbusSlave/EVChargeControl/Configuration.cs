/*
 * Writes configuration registers of the EV charge control device through the shared
 * EVChargeControlModbusSlave wrapper. Changing the IP settings also replaces the wrapper's Modbus
 * master with a new TCP connection to the new address, so every later request on that wrapper goes
 * there.
 */
using System;
using TestEnvironnement.Definitions.Modbus;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace TestEnvironnement.ModbusSlave.EVChargeControl
{
    public class Configuration
    {
        private EVChargeControlModbusSlave modbusSlave;

        public Configuration(EVChargeControlModbusSlave modbusSlave)
        {
            this.modbusSlave = modbusSlave;
        }

        /// <summary>
        /// Sends one block of 12 registers, one address byte per register: IP at offsets 0-3,
        /// subnet mask at 4-7 and gateway at 8-11. Address bytes a.b.c.d land in that order. Only
        /// four bytes of each address are copied, so IPv4 addresses are expected.
        /// </summary>
        public void setIpConfig(IPAddress ip, IPAddress subnetMask, IPAddress gateway) {
            Byte[] ipBytes = ip.GetAddressBytes();
            Byte[] subnetMaskBytes = subnetMask.GetAddressBytes();
            Byte[] gatewayBytes = gateway.GetAddressBytes();


            UInt16[] configArray = new  UInt16[3*4];

            for(int i=0;i<4;i++) {
                configArray[i]     = ipBytes[i];
                configArray[i+4]   = subnetMaskBytes[i];
                configArray[i+8]   = gatewayBytes[i];
            }



            modbusSlave.WriteMultipleRegisters(EVChargeControlRegister.IpAddress, configArray);
            // The write above travels over the old connection, so the old master is disposed only
            // after it. After a 10 s wait, a new master connects to the new address on Modbus TCP
            // port 502.
            Thread.Sleep(10000);
            modbusSlave.getModbusMaster().Dispose();
            modbusSlave.setModbusMaster(Modbus.Device.ModbusIpMaster.CreateIp(new TcpClient(ip.ToString(), 502)));


        }

        public void setRcmConfig(RcmConfig rcmConfig)
        {
            modbusSlave.WriteSingleRegister(EVChargeControlRegister.RCMConfiguration, (UInt16) rcmConfig);
        }

        public RcmConfig getRCMConfig()
        {
            return (RcmConfig) modbusSlave.ReadHoldingRegister(EVChargeControlRegister.RCMConfiguration);
        }
    }
}
