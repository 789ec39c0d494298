// Stand-in for the test bench hardware, as a program (see BenchStandIn.cs):
// Bench [--rtu PATH] [--uids a,b,c] [--modbus-port N]; runs until SIGTERM or Ctrl+C.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Bench
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var options = new BenchOptions();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--rtu": options.RtuPort = args[i + 1]; break;
                    case "--uids": options.Uids = args[i + 1].Split(','); break;
                    case "--modbus-port": options.ModbusPort = int.Parse(args[i + 1]); break;
                    default: throw new ArgumentException("unknown option " + args[i]);
                }
            }
            var stop = new ManualResetEventSlim();
            using var term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); });
            using var interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.Set(); });
            using (new BenchStandIn(options))
            {
                Console.WriteLine($"brick daemon on {options.BindAddress}:{options.BrickPort} for {string.Join(' ', options.Uids)}");
                Console.WriteLine($"Modbus TCP on port {options.ModbusPort}, RTU on {options.RtuPort ?? "none"}; trace on ports {options.MonitorTracePort} (bricklets), {options.DeviceTracePort} (Modbus)");
                stop.Wait();
            }
            Console.WriteLine("bench stopped");
        }
    }
}
