/*
 * Exercises the bench simulators: the basic and NAR simulators through their environments, and the
 * vehicle, RCM and energy meter simulators built directly. Inputs set on a simulator are checked
 * on unit 40's registers or on Tinkerforge bricklet values. Outputs are read back after the test
 * stores a value on the bench. Setters that get no answer are checked only after Flush. The serial
 * meter test links a named port to a peer that the test opens itself.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Threading;
using Bench;
using Modbus.Device;
using TestEnvironnement.Definitions.Modbus;
using TestEnvironnement.Simulators;
using Tinkerforge;
using Xunit;

namespace TestEnvironnement.Tests
{
    /// <summary>
    /// The simulators of the bench, through the environments that create them.
    /// </summary>
    [Collection("Bench")]
    public class SimulatorTests
    {
        private BenchStandIn bench;

        public SimulatorTests(BenchFixture fixture)
        {
            bench = fixture.Bench;
        }

        /// <summary>
        /// Setters that expect no answer are done once a later call on the same connection is
        /// answered.
        /// </summary>
        private static void Flush(IPConnection ipcon)
        {
            // GetValue waits for the bench's reply; the value itself is not used.
            new BrickletIndustrialQuadRelay("rnY", ipcon).GetValue();
        }

        [Fact]
        public void BasicSimulatorDrivesInputsAndReadsOutputsAtUnit40()
        {
            EVCCBasicTestEnvironment environment = new EVCCBasicTestEnvironment();
            try
            {
                EVCCBasicSimulator simulator = environment.simulator;
                ushort[] board = bench.Registers(40);
                // ML maps to register 23002 and input 3 to 62103. Switching ML off again leaves 0
                // there, while input 3 stays 1.
                simulator.simulateInputML(true);
                simulator.simulateInput(3, true);
                simulator.simulateInputML(false);
                Assert.Equal(new ushort[] { 0, 1 }, new[] { board[23002], board[62103] });

                // An output reads as on only above 6000: CON at 6001 is true, and CHR at 6000 is
                // false.
                board[62200] = 6001;
                board[62201] = 6000;
                Assert.True(simulator.readOutputCON());
                Assert.False(simulator.readOutput(EVCCBasicSimulator.Output.CHR));
                board[62204] = 12000;
                Assert.True(simulator.readChargeRelais());

                // The status register holds up to two characters, high byte first, and a zero byte
                // adds none: 0x0046 reads "F", and 0x4332 reads "C2".
                board[62205] = 0x0046;
                Assert.Equal("F", simulator.readStatus());
                board[62205] = 0x4332;
                Assert.Equal("C2", simulator.readStatus());
                board[62206] = 53;
                Assert.Equal(53, simulator.readDutyCyclePercent());

                // Output 0 held at 9000 must be detected as the ON behaviour.
                board[62203] = 9000;
                Assert.Equal(OutputBehaviour.CONFIGURATION_OUTPUT_BEHAVIOUR_ON, simulator.detectOutputBehaviour(0));
            }
            finally
            {
                environment.close();
            }
        }

        [Fact]
        public void NarSimulatorSwitchesPowerInputsAndReadsInvertedOutputs()
        {
            EVCCNARTestEnvironment environment = new EVCCNARTestEnvironment();
            try
            {
                EVCCNARSimulator simulator = environment.simulator;
                // Bit 0 of rCj follows the power calls: set after powerDown and powerReset, clear
                // after powerUp.
                simulator.powerDown();
                Assert.Equal(1, bench.BrickValue("rCj") & 1);
                simulator.powerUp();
                Assert.Equal(0, bench.BrickValue("rCj") & 1);
                simulator.powerReset();
                Assert.Equal(1, bench.BrickValue("rCj") & 1);
                // Bit 1 is checked only after the wait, when it is expected clear again.
                simulator.simulateFaultCurrent(100);
                Thread.Sleep(300);
                Assert.Equal(0, bench.BrickValue("rCj") & 2);

                simulator.simulateInputST(true);
                simulator.simulateInputEN(false);
                Assert.Equal(2, bench.BrickValue("rCu"));
                simulator.simulateTemperature(25);
                // The temperature setter gets no answer, so the value on viE is checked only after
                // Flush.
                Flush(environment.tinkerForgeIpcon);
                Assert.Equal(870, bench.BrickValue("viE"));

                // The NAR simulator reads status and duty cycle from registers 24000 and 24002 of
                // unit 40.
                bench.Registers(40)[24000] = 0x0045;
                bench.Registers(40)[24002] = 16;
                Assert.Equal("E", simulator.readStatus());
                Assert.Equal(16, simulator.readDutyCyclePercent());

                // Outputs read inverted: with bits 0 and 2 set on qwM, output 0 reads off, output
                // 1 reads on, and output 2 is detected as OFF.
                new BrickletIndustrialQuadRelay("qwM", environment.tinkerForgeIpcon).SetValue(0b0101);
                Assert.False(simulator.readOutput(0));
                Assert.True(simulator.readOutput(1));
                Assert.Equal(OutputBehaviour.CONFIGURATION_OUTPUT_BEHAVIOUR_OFF, simulator.detectOutputBehaviour(2));
                Assert.True(simulator.isConnected());
            }
            finally
            {
                environment.close();
            }
        }

        [Fact]
        public void MissingBrickletsAreNotConnected()
        {
            EVCCNARTestEnvironment environment = new EVCCNARTestEnvironment();
            try
            {
                IPConnection ipcon = environment.tinkerForgeIpcon;
                // The bench gives no answer for xx1, so this vehicle counts as not connected, and
                // a NAR simulator built with it reports the same.
                ElectroVehicleSimulator unplugged = new ElectroVehicleSimulator(new BrickletIndustrialQuadRelay("rnY", ipcon),
                    new BrickletIndustrialQuadRelay("xx1", ipcon), new BrickletIndustrialQuadRelay("rnH", ipcon));
                Assert.False(unplugged.isConnected());
                Assert.False(new EVCCNARSimulator(environment.deviceModbus, unplugged, ipcon).isConnected());
            }
            finally
            {
                environment.close();
            }
        }

        [Fact]
        public void VehicleSimulatorReadsBackEveryStateAndPlug()
        {
            IPConnection ipcon = new IPConnection();
            ipcon.Connect("localhost", 4223);
            ElectroVehicleSimulator vehicle = SimulatorFactory.createElectroVehicleSimulatorAlpha(ipcon);
            // Every enum value is set and read back, so each state and each plug must map to a
            // pattern of its own.
            foreach (EvState state in Enum.GetValues<EvState>())
            {
                vehicle.simulateEvState(state);
                Assert.Equal(state, vehicle.getSimulatedState());
            }
            foreach (ProxPlugState plug in Enum.GetValues<ProxPlugState>())
            {
                vehicle.setProximityPlug(plug);
                Assert.Equal(plug, vehicle.getProximityPlug());
            }
            Assert.True(vehicle.isConnected());
            ipcon.Disconnect();
        }

        [Fact]
        public void RcmSimulatorSwitchesEnableFaultCurrentAndTest()
        {
            IPConnection ipcon = new IPConnection();
            ipcon.Connect("localhost", 4223);
            RCMSimulator rcm = SimulatorFactory.createRCMSimulatorAlpha(ipcon);
            rcm.enable(true);
            rcm.setFailureCurrent(true);
            rcm.setTest(true);
            Flush(ipcon);
            // With enable, fault current and test all on, both bricklets read 3. Dropping test
            // input and test gives 2 and 1, and disabling gives 0 on both.
            Assert.Equal((3, 3), (bench.BrickValue("ryu"), bench.BrickValue("rnM")));
            rcm.disableTestInput();
            rcm.setTest(false);
            Flush(ipcon);
            Assert.Equal((2, 1), (bench.BrickValue("ryu"), bench.BrickValue("rnM")));
            rcm.enable(false);
            Flush(ipcon);
            Assert.Equal((0, 0), (bench.BrickValue("ryu"), bench.BrickValue("rnM")));
            ipcon.Disconnect();
        }

        [Fact]
        public void FactoryWiresEachBenchToItsBricklets()
        {
            IPConnection ipcon = new IPConnection();
            ipcon.Connect("localhost", 4223);
            // Each factory method is paired with the UIDs of the two relay bricklets its vehicle
            // should drive.
            var benches = new (Func<IPConnection, ElectroVehicleSimulator> create, string evStatus, string plug)[]
            {
                (SimulatorFactory.createElectroVehicleSimulatorAlpha, "rnY", "ro7"),
                (SimulatorFactory.createElectroVehicleSimulatorBeta, "rox", "rou"),
                (SimulatorFactory.createElectroVehicleSimulatorTom, "rq9", "rpJ"),
                (SimulatorFactory.createElectroVehicleSimulatorJerry, "rpy", "rp5"),
                (SimulatorFactory.createElectroVehicleSimulatorAsterix, "ubG", "u8L"),
                (SimulatorFactory.createElectroVehicleSimulatorObelix, "u75", "ubN"),
                (SimulatorFactory.createElectroVehicleSimulatorIdefix, "ubj", "u7m"),
                (SimulatorFactory.createElectroVehicleSimulatorMiraculix, "u8h", "uaw"),
                (SimulatorFactory.createElectroVehicleSimulatorMajestix, "u6U", "u8A"),
                (SimulatorFactory.createElectroVehicleSimulatorTroubadix, "ubC", "u83"),
            };
            foreach (var (create, evStatus, plug) in benches)
            {
                ElectroVehicleSimulator vehicle = create(ipcon);
                vehicle.simulateEvState(EvState.D);
                vehicle.setProximityPlug(ProxPlugState.Closed_20A_680Ohm);
                // State D and the 20 A plug must give the same patterns, 0b0010 and 0b0100, on
                // every bench.
                Assert.Equal((0b0010, 0b0100), (bench.BrickValue(evStatus), bench.BrickValue(plug)));
            }
            ipcon.Disconnect();
        }

        [Fact]
        public void EnergyMeterServesItsValuesAtUnit5()
        {
            // The export lists COM7 under a device entry beginning with FT1A. The simulator below
            // is created from "FT1" and is reached through the peer of COM7.
            File.WriteAllText("registry.reg", "Windows Registry Editor Version 5.00\r\n\r\n"
                + "[HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Enum\\FTDIBUS\\VID_0403+PID_6001+FT1A\\0000]\r\n"
                + "\"FriendlyName\"=\"USB Serial Port (COM7)\"\r\n");
            using var link = BenchFixture.LinkPorts("COM7", "COM7.peer");
            using SerialPort port = new SerialPort("COM7.peer");
            port.Open();
            ModbusMaster meter = ModbusSerialMaster.CreateRtu(port);
            // Half a second makes an unanswered read fail instead of blocking the test.
            meter.Transport.ReadTimeout = 500;

            EMPRO350Simulator simulator = new EMPRO350Simulator("FT1");
            simulator.CurrentI2 = 160;
            // The meter answers as unit 5, and register 9 returns the CurrentI2 value just set.
            Assert.Equal(15000, meter.ReadHoldingRegisters(5, 15, 1)[0]);
            Assert.Equal(160, meter.ReadHoldingRegisters(5, 9, 1)[0]);
            link.Kill();
        }
    }
}
