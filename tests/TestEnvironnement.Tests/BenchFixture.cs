using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Bench;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TestEnvironnement.Tests
{
    /// <summary>
    /// The bench stand-in for the tests: COM11 in the working directory linked by socat to its RTU
    /// end, the brick daemon, Modbus TCP and the trace servers on loopback, and the loopback named
    /// as the capture adapter.
    /// </summary>
    public class BenchFixture : IDisposable
    {
        public BenchStandIn Bench;
        private Process socat;
        private string loopbackAlias;

        public BenchFixture()
        {
            loopbackAlias = File.ReadAllText("/sys/class/net/lo/ifalias").Trim();
            Run("ip", "link", "set", "dev", "lo", "alias", "USB2.0 to Fast Ethernet");
            socat = LinkPorts("COM11", ".bench-rtu");
            Bench = new BenchStandIn(new BenchOptions { RtuPort = Path.GetFullPath(".bench-rtu"), FlashSize = 400 });
        }

        /// <summary>
        /// Links two pseudo-terminals in the working directory, like a null-modem cable.
        /// </summary>
        public static Process LinkPorts(string name, string peer)
        {
            File.Delete(name);
            File.Delete(peer);
            Process process = Process.Start("socat", "pty,link=" + name + ",raw,echo=0 pty,link=" + peer + ",raw,echo=0");
            for (int i = 0; i < 50 && !(File.Exists(name) && File.Exists(peer)); i++)
            {
                Thread.Sleep(100);
            }
            return process;
        }

        private static void Run(string command, params string[] arguments)
        {
            Process.Start(command, arguments).WaitForExit();
        }

        public void Dispose()
        {
            Bench.Dispose();
            socat.Kill();
            Run("ip", "link", "set", "dev", "lo", "alias", loopbackAlias);
        }
    }

    [CollectionDefinition("Bench")]
    public class BenchCollection : ICollectionFixture<BenchFixture>
    {
    }
}
