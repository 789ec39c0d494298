/*
 * Opens one Tinkerforge connection to the local brick daemon on port 4223. Both EV simulators
 * share that connection, and close disconnects it.
 */
using Tinkerforge;
using TestEnvironnement.Simulators;

namespace TestEnvironnement
{
    public class OCPPTestEnvironment
    {
        public OCPPBasicSimulator simulator;
        private IPConnection ipcon;

        public OCPPTestEnvironment()
        { 
            ipcon = new IPConnection();

            ipcon.Connect("localhost", 4223);
          
            simulator = new OCPPBasicSimulator(SimulatorFactory.createElectroVehicleSimulatorTom(ipcon), SimulatorFactory.createElectroVehicleSimulatorJerry(ipcon));
        }

        public void close()
        {
            ipcon.Disconnect();
        }

     
    }
}
