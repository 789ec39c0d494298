/*
 * Builds the vehicle and RCM simulators for specific bench setups by binding relay bricklets,
 * given by their UIDs, to a shared Tinkerforge IP connection. Each public method fixes the UIDs of
 * one bench and delegates to a private helper. Adding a bench therefore means adding one method
 * with its three UIDs, or two for an RCM simulator.
 */
using Tinkerforge;

namespace TestEnvironnement.Simulators
{
    public class SimulatorFactory
    {
        /// <summary>
        /// Holds no state; every factory method is static.
        /// </summary>
        public SimulatorFactory()
        {

        }

        /// <summary>
        /// The UIDs are used in the order status, proximity plug, additional; swapping them would
        /// bind the wrong relays.
        /// </summary>
        static ElectroVehicleSimulator createElectroVehicleSimulator(IPConnection ipcon, string evStatusBricklet, string ppBricklet, string additionalBricklet)
        {
            return new ElectroVehicleSimulator(new BrickletIndustrialQuadRelay(evStatusBricklet, ipcon),
                new BrickletIndustrialQuadRelay(ppBricklet, ipcon),
				new BrickletIndustrialQuadRelay(additionalBricklet,ipcon));
        }


        /// <summary>
        /// Pairs a dual relay for enabling with a quad relay for the failure current, in the order
        /// the RCMSimulator constructor expects.
        /// </summary>
        static RCMSimulator createRCMSimulator(IPConnection ipcon, string enableRelaisBricklets, string failureCurrentBricklet)
        {
            return new RCMSimulator(new BrickletDualRelay(enableRelaisBricklets, ipcon),
                    new BrickletIndustrialQuadRelay(failureCurrentBricklet, ipcon));
        }
		
		/// <summary>
		/// Alpha is the variant both test environments use; the other named variants differ only in
		/// their UIDs.
		/// </summary>
		public static ElectroVehicleSimulator createElectroVehicleSimulatorAlpha(IPConnection ipcon)
        {
            return createElectroVehicleSimulator(ipcon, "rnY", "ro7", "rnH");
        }

        public static ElectroVehicleSimulator createElectroVehicleSimulatorBeta(IPConnection ipcon)
        {
            return createElectroVehicleSimulator(ipcon, "rox", "rou", "rnN");
        }

        public static ElectroVehicleSimulator createElectroVehicleSimulatorTom(IPConnection ipcon)
        {
            return createElectroVehicleSimulator(ipcon, "rq9", "rpJ", "rpF");
        }

        public static ElectroVehicleSimulator createElectroVehicleSimulatorJerry(IPConnection ipcon)
        {
            return createElectroVehicleSimulator(ipcon, "rpy", "rp5", "rpU");
        }

        public static ElectroVehicleSimulator createElectroVehicleSimulatorAsterix(IPConnection ipcon)
        {
            return createElectroVehicleSimulator(ipcon, "ubG", "u8L", "ubh");
        }

        public static ElectroVehicleSimulator createElectroVehicleSimulatorObelix(IPConnection ipcon)
        {
            return createElectroVehicleSimulator(ipcon, "u75", "ubN", "u8b");
        }

        public static ElectroVehicleSimulator createElectroVehicleSimulatorIdefix(IPConnection ipcon)
        {
            return createElectroVehicleSimulator(ipcon, "ubj", "u7m", "u8G");
        }

        public static ElectroVehicleSimulator createElectroVehicleSimulatorMiraculix(IPConnection ipcon)
        {
            return createElectroVehicleSimulator(ipcon, "u8h", "uaw", "u6J");
        }

        public static ElectroVehicleSimulator createElectroVehicleSimulatorMajestix(IPConnection ipcon)
        {
            return createElectroVehicleSimulator(ipcon, "u6U", "u8A", "u7d");
        }

        public static ElectroVehicleSimulator createElectroVehicleSimulatorTroubadix(IPConnection ipcon)
        {
            return createElectroVehicleSimulator(ipcon, "ubC", "u83", "uaG");
        }
		
		/// <summary>
		/// The only RCM variant; in the test environments it shares the ipcon with the Alpha
		/// vehicle simulator.
		/// </summary>
		public static RCMSimulator createRCMSimulatorAlpha(IPConnection ipcon)
        {
            return createRCMSimulator(ipcon, "ryu", "rnM");
        }
    }
}
