using System;
using Modbus;
using Modbus.Device;
using System.IO.Ports;
using TestEnvironnement.Definitions.Modbus;
using TestEnvironnement.ModbusSlave.FirmwareUpdate;

namespace TestEnvironnement.ModbusSlave.Emobility
{
    /// <summary>
    /// Binds the generic slave to EmobilityRegister, whose values are the register addresses
    /// themselves. The constructor builds four register-group objects, each given this slave so
    /// they can reach the same master and address. Firmware updates are handed to Update.run with
    /// this slave's master and address.
    /// </summary>
    public class EmobilityModbusSlave : ModbusSlave<EmobilityRegister>
    {        
        public Configuration configuration;
        public Control control;
        public Status status;
        public ProductionData productionData;

        public EmobilityModbusSlave(ModbusMaster modbusMaster, byte slaveAddress) : base(modbusMaster, slaveAddress)
        {
            configuration = new Configuration(this);
            control = new Control(this);
            status = new Status(this);
            productionData = new ProductionData(this);
        }

        public override ushort toUshort(EmobilityRegister val)
        {
            return (ushort)val;
        }

        public void updateFirmware(String filename, Action<uint, long> updateStatus)
        {            
            Update.run(filename, modbusMaster, slaveAddress, updateStatus);
        }

        public void updateFirmware(String filename)
        {
            // Passing null means Update.run skips its progress callback.
            updateFirmware(filename, null);
        }
    }
}
