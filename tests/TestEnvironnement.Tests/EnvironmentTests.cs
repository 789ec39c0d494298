using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Bench;
using TestEnvironnement.Definitions.Modbus;
using TestEnvironnement.ModbusSlave.EVChargeControl;
using TestEnvironnement.ResultLogging;
using Xunit;

namespace TestEnvironnement.Tests
{
    /// <summary>
    /// The test environments, the result logger and the capture device, against the bench.
    /// </summary>
    [Collection("Bench")]
    public class EnvironmentTests
    {
        /// <summary>
        /// Comes from the collection fixture, so a value one test leaves in the bench can still be
        /// there in the next test.
        /// </summary>
        private BenchStandIn bench;

        public EnvironmentTests(BenchFixture fixture)
        {
            bench = fixture.Bench;
        }

        [Fact]
        public void BasicEnvironmentDrivesControllerAtUnit30AndVehicle()
        {
            EVCCBasicTestEnvironment environment = new EVCCBasicTestEnvironment();
            try
            {
                // The basic environment's controller is unit 30, so the current lands in its
                // register 22000, and state B shows up on the rnY bricklet as 8.
                environment.modbusSlave.control.setAllowedCurrent(13);
                Assert.Equal(13, bench.Registers(30)[22000]);
                environment.simulator.simulateEvState(EvState.B);
                Assert.Equal(8, bench.BrickValue("rnY"));
            }
            finally
            {
                environment.close();
            }
        }

        [Fact]
        public void EVChargeControlEnvironmentReachesDeviceByTcpAndReconnects()
        {
            EVCCTestEnvironment environment = new EVCCTestEnvironment();
            try
            {
                environment.modbusSlave.control.setRCMFunctionTest(true);
                Assert.True(bench.Bits(180)[417]);
                // reconnectDevice reopens the TCP link. Reading the flag back afterwards shows
                // that the new connection works and that the device kept the value.
                environment.reconnectDevice();
                Assert.True(environment.modbusSlave.control.getRCMFunctionTest());
                // The simulator side sits at unit 40, apart from the device at unit 180.
                environment.simulator.simulateInputEN(true);
                Assert.Equal(1, bench.Registers(40)[23000]);
            }
            finally
            {
                environment.close();
            }
        }

        [Fact]
        public void EVChargeControlSlaveConfiguresIpAndRcmAndReadsStatus()
        {
            EVCCTestEnvironment environment = new EVCCTestEnvironment();
            try
            {
                EVChargeControlModbusSlave device = environment.modbusSlave;
                device.configuration.setIpConfig(IPAddress.Loopback, IPAddress.Parse("255.0.0.0"), IPAddress.Parse("127.0.0.254"));
                Assert.Equal(new ushort[] { 127, 0, 0, 1, 255, 0, 0, 0, 127, 0, 0, 254 }, bench.Registers(180)[315..327]);
                device.configuration.setRcmConfig(RcmConfig.ViaXR_AutomaticResetEnabled_AutomaticFunctionTestDisabled);
                // The trace client connects after setRcmConfig, so its first line must report the
                // function-code-3 read at address 521 made by getRCMConfig, not the earlier write.
                using (TcpClient deviceTrace = new TcpClient("127.0.0.1", 50501))
                {
                    // Gives the bench time to take on the new trace client before the read it
                    // should report.
                    Thread.Sleep(100);
                    Assert.Equal(RcmConfig.ViaXR_AutomaticResetEnabled_AutomaticFunctionTestDisabled, device.configuration.getRCMConfig());
                    Assert.Contains("unit 180 fc 3 addr 521", new StreamReader(deviceTrace.GetStream()).ReadLine());
                }
                device.control.setRCMFunctionTest(false);
                Assert.False(device.control.getRCMFunctionTest());

                // Inputs are read from bits counted from 200: setting bit 202 makes input 2 true,
                // while input 1 must read false.
                bench.Bits(180)[202] = true;
                // The char is stored as its code, 67, which getEVStatus must turn back into "C".
                bench.Registers(180)[100] = 'C';
                Assert.True(device.status.getDigitalIn(2));
                Assert.False(device.status.getDigitalIn(1));
                Assert.Equal("C", device.status.getEVStatus());
            }
            finally
            {
                environment.close();
            }
        }

        [Fact]
        public void NarEnvironmentDrivesControllerAtUnit1AndClosesItsPort()
        {
            EVCCNARTestEnvironment environment = new EVCCNARTestEnvironment();
            environment.modbusSlave.control.setAllowedCurrent(20);
            Assert.Equal(20, bench.Registers(1)[22000]);
            environment.close();
            // close must also close the serial port the environment opened.
            Assert.False(environment.modbusSerialPort.IsOpen);
        }

        [Fact]
        public void OcppEnvironmentDrivesTomAndJerryApart()
        {
            OCPPTestEnvironment environment = new OCPPTestEnvironment();
            // The OCPP bench uses the Tom and Jerry vehicles of the factory, on bricklets rq9 and
            // rpy, so B and C show there as 8 and 12.
            environment.simulator.evSimulator1.simulateEvState(EvState.B);
            environment.simulator.evSimulator2.simulateEvState(EvState.C);
            Assert.Equal(8, bench.BrickValue("rq9"));
            Assert.Equal(12, bench.BrickValue("rpy"));
        }

        [Fact]
        public void ResultLoggerKeepsTracesAndCaptureOfEachTest()
        {
            EVCCNARTestEnvironment environment = new EVCCNARTestEnvironment();
            try
            {
                // Traffic between startNewTest and finishTest is recorded. The sleep gives traces
                // and capture time to take it in before the test is closed.
                environment.resultLogger.startNewTest();
                environment.simulator.simulateEvState(EvState.C);
                environment.modbusSlave.control.setAllowedCurrent(16);
                Thread.Sleep(500);
                // The quote marks of the display name become spaces in the folder name, so Logged
                // "run" gives "Logged  run ", as the search pattern below expects.
                environment.resultLogger.finishTest("Suite.Logged \"run\"", "Logged \"run\"", "PASSED");
            }
            finally
            {
                environment.close();
            }

            // Single throws if an earlier run left a matching folder behind, which is why the
            // folder is deleted at the end.
            string folder = Directory.GetDirectories(".", "* - PASSED - Logged  run ").Single();
            Assert.Equal("Suite.Logged \"run\"", File.ReadAllLines(folder + "/testInfo.txt")[0]);
            // State C shows in the monitor trace as value 12 on rnY, and the current shows in the
            // device trace as a function-code-6 write to register 22000 of unit 1.
            Assert.Contains("rnY SetValue 12", File.ReadAllText(folder + "/monitorTrace.tab"));
            Assert.Contains("unit 1 fc 6 addr 22000", File.ReadAllText(folder + "/deviceTrace.txt"));
            // A pcap file begins with a 24-byte global header, so a longer file holds at least one
            // captured packet.
            Assert.True(new FileInfo(folder + "/pcap.pcap").Length > 24);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ResultLoggerInSerialModeCollectsBothPorts()
        {
            // Each link pairs the port the logger reads with a peer that the test opens and writes
            // to.
            using var monitorLink = BenchFixture.LinkPorts("MONITOR", "MONITOR.peer");
            using var traceLink = BenchFixture.LinkPorts("TRACE", "TRACE.peer");
            using SerialPort monitor = new SerialPort("MONITOR.peer");
            using SerialPort trace = new SerialPort("TRACE.peer");
            monitor.Open();
            trace.Open();
            ResultLogger logger = new ResultLogger(new SerialPort("MONITOR"), new SerialPort("TRACE"));

            logger.startNewTest();
            monitor.Write("0.1 B 100 0\n");
            trace.Write("device booted\n");
            Thread.Sleep(200);
            logger.finishTest("Suite.Serial", "Serial", "FAILED");
            // Opening with FileShare.None throws while any other handle is open on the file, so
            // this checks that finishTest let go of the monitor trace.
            File.Open("_currentTest/monitorTrace.tab", FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
            logger.Dispose();
            monitorLink.Kill();
            traceLink.Kill();

            string folder = Directory.GetDirectories(".", "* - FAILED - Serial").Single();
            // A header line comes before the data the logger received.
            Assert.Equal(new[] { "Time State DutyCycle ChargeRelais", "0.1 B 100 0" }, File.ReadAllLines(folder + "/monitorTrace.tab"));
            Assert.Equal("device booted\n", File.ReadAllText(folder + "/deviceTrace.txt"));
            Assert.False(File.Exists(folder + "/pcap.pcap"));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void PcapWrapperOpensTheAdapterByDescription()
        {
            Assert.NotNull(PcapWrapper.openCommunicator("USB2.0 to Fast Ethernet"));
            // An unknown description gives null rather than an exception.
            Assert.Null(PcapWrapper.openCommunicator("no such adapter"));
        }
    }
}
