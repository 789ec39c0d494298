/*
 * Defines the slave for an EVChargeControl device: it extends
 * ModbusSlave<EVChargeControlRegister>, and its constructor builds the configuration, control,
 * status and productionData groups, handing each this same slave instance. ProductionData here
 * only stores that reference and its public fields, and has no register access of its own.
 */
using Modbus.Device;
using TestEnvironnement.Definitions.Modbus;

namespace TestEnvironnement.ModbusSlave.EVChargeControl
{
    public class EVChargeControlModbusSlave : ModbusSlave<EVChargeControlRegister>
    {
        public Configuration configuration;
        public Control control;
        public Status status;
        public ProductionData productionData;

        public EVChargeControlModbusSlave(ModbusMaster modbusMaster, byte slaveAddress)
            : base(modbusMaster, slaveAddress)
        {
            configuration = new Configuration(this);
            control = new Control(this);
            status = new Status(this);
            productionData = new ProductionData(this);
        }

        /// <summary>
        /// The register address used is the enum member's numeric value, taken by a plain cast.
        /// </summary>
        public override ushort toUshort(EVChargeControlRegister val)
        {
            return (ushort)val;
        }

        /// <summary>
        /// Swaps the modbusMaster field inherited from ModbusSlave; the slave address and the four
        /// group objects are left as they are.
        /// </summary>
        public void setModbusMaster(ModbusMaster master)
        {
            modbusMaster = master;
        }

        public ModbusMaster getModbusMaster()
        {
            return modbusMaster;
        }
    }

    public class ProductionData
    {
        EVChargeControlModbusSlave modbusSlave;

        public string articleNumber;
        public string articleDescription;
        public string serialNumber;
        public ushort[] productionDate;
        public char hardwareExternalReleaseType;
        public ushort hardwareRevision;
        public int hardwareMajorRevision;

        public ProductionData(EVChargeControlModbusSlave modbusSlave)
        {
            this.modbusSlave = modbusSlave;
        }
    }
}
