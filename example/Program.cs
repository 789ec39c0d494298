using System;
using System.IO;
using System.Linq;
using System.Threading;
using TestEnvironnement;

namespace Example
{
    /// <summary>
    /// A short test script: opens the NAR bench, plugs in a vehicle (B, then C), sets the allowed
    /// current over Modbus and keeps the test's traces in a results folder.
    /// </summary>
    class Program
    {
        static void Main()
        {
            EVCCNARTestEnvironment environment = new EVCCNARTestEnvironment();
            environment.resultLogger.startNewTest();

            environment.simulator.simulateEvState(EvState.B);
            Console.WriteLine("EV state: " + environment.simulator.evSimulator.getSimulatedState());
            environment.simulator.simulateEvState(EvState.C);
            Console.WriteLine("EV state: " + environment.simulator.evSimulator.getSimulatedState());

            environment.modbusSlave.control.setAllowedCurrent(16);
            Console.WriteLine("Allowed current: " + environment.modbusSlave.control.getAllowedCurrent() + " A");

            // The trace clients poll every 100 ms; this lets the last lines arrive.
            Thread.Sleep(500);
            environment.resultLogger.finishTest("Example.Program.ChargeSession", "ChargeSession", "PASSED");
            string results = Directory.GetDirectories(".", "* - PASSED - ChargeSession").OrderBy(d => d).Last();
            Console.WriteLine("Results: " + Path.GetFullPath(results));

            environment.close();
        }
    }
}
