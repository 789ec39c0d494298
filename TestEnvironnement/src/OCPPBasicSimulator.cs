/*
 * Holds two electric-vehicle simulators for OCPP tests and exposes both to callers.
 */
using Tinkerforge;
using TestEnvironnement.Simulators;

namespace TestEnvironnement
{
    public class OCPPBasicSimulator
    {
        public ElectroVehicleSimulator evSimulator1;
        public ElectroVehicleSimulator evSimulator2;

        public OCPPBasicSimulator(ElectroVehicleSimulator evSimulator1, ElectroVehicleSimulator evSimulator2)
        {
            this.evSimulator1 = evSimulator1;
            this.evSimulator2 = evSimulator2;
        }
    }
}
