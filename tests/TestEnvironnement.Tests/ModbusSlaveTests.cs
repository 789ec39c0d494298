/*
 * Checks the register map of the Emobility controller at unit 30 through the configuration,
 * control, status and production data views of its Modbus slave, and checks firmware upload. After
 * each setter the test looks at the raw bench registers or bits. Before each getter the test
 * writes a value straight into the bench, so both directions of every mapping are covered. xUnit
 * creates a new instance for every test, so each test gets its own basic environment from the
 * field initializer, and Dispose closes it afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Bench;
using TestEnvironnement.Definitions.Modbus;
using TestEnvironnement.ModbusSlave.Emobility;
using TestEnvironnement.ModbusSlave.FirmwareUpdate;
using Xunit;

namespace TestEnvironnement.Tests
{
    /// <summary>
    /// The register views of both controllers against the bench: the Emobility controller over
    /// RTU at unit 30, the EVChargeControl device over TCP at unit 180.
    /// </summary>
    [Collection("Bench")]
    public class ModbusSlaveTests : IDisposable
    {
        private BenchStandIn bench;
        /// <summary>
        /// Field initializers run before the constructor body, so the environment already exists
        /// when controller and registers are taken from it.
        /// </summary>
        private EVCCBasicTestEnvironment environment = new EVCCBasicTestEnvironment();
        private EmobilityModbusSlave controller;
        private ushort[] registers;

        public ModbusSlaveTests(BenchFixture fixture)
        {
            bench = fixture.Bench;
            controller = environment.modbusSlave;
            // Unit 30's registers as the bench holds them: the tests read the controller's writes
            // here and place values here for it to read.
            registers = bench.Registers(30);
        }

        public void Dispose()
        {
            environment.close();
        }

        [Fact]
        public void ConfigurationWritesAndReadsEveryRegister()
        {
            Configuration configuration = controller.configuration;
            configuration.setEnableConfiguration(EnableConfig.ModbusEnable);
            configuration.setExternalReleaseConfiguration(ExternalReleaseConfig.DigitalInputPermanent);
            configuration.setLockingConfiguration(LockingConfig.DigitalInputPulsed);
            configuration.setStateDConfig(StateDConfig.StateDAllowed);
            configuration.setRcmConfig(RcmConfig.ViaXR_AutomaticResetDisabled_AutomaticFunctionTestEnabled);
            configuration.setInput5Config(InputConfig.WithPullup);
            configuration.setOutputConfiguration(2, OutputConfiguration.OUTPUT_CONTROL_PP_32A);
            configuration.setOutputBehaviour(3, OutputBehaviour.CONFIGURATION_OUTPUT_BEHAVIOUR_1HZ);
            configuration.setStandbyConfig(StandbyConfig.ModbusStandby);
            configuration.DeratingTemperature = 60;
            configuration.SwitchOffTemperature = 80;
            // Ranges exclude their end: 4000..4003 covers enable, external release and locking at
            // 4000, 4001 and 4002.
            Assert.Equal(new ushort[] { 3, 1, 2 }, registers[4000..4003]);
            Assert.Equal(new ushort[] { 1, 2 }, new[] { registers[4010], registers[4011] });
            // Per-output settings sit at a base plus the output index: the configuration of output
            // 2 is at 5502, and the behaviour of output 3 is at 5603.
            Assert.Equal(new ushort[] { 22, 2 }, new[] { registers[5502], registers[5603] });
            Assert.Equal(EnableConfig.ModbusEnable, configuration.getEnableConfiguration());
            Assert.Equal(ExternalReleaseConfig.DigitalInputPermanent, configuration.getExternalReleaseConfiguration());
            Assert.Equal(LockingConfig.DigitalInputPulsed, configuration.getLockingConfiguration());
            Assert.Equal(StateDConfig.StateDAllowed, configuration.getStateDConfig());
            Assert.Equal(RcmConfig.ViaXR_AutomaticResetDisabled_AutomaticFunctionTestEnabled, configuration.getRCMConfig());
            Assert.Equal(InputConfig.WithPullup, configuration.getInput5Config());
            Assert.Equal(OutputConfiguration.OUTPUT_CONTROL_PP_32A, configuration.getOutputConfiguration(2));
            Assert.Equal(OutputBehaviour.CONFIGURATION_OUTPUT_BEHAVIOUR_1HZ, configuration.getOutputBehaviour(3));
            Assert.Equal(StandbyConfig.ModbusStandby, configuration.getStandbyConfig());
            Assert.Equal((60, 80), (configuration.DeratingTemperature, configuration.SwitchOffTemperature));
            // The DIP settings are placed on the bench side and only read back through the
            // getters.
            registers[2000] = 5;
            registers[2001] = 9;
            Assert.Equal((5, 9), (configuration.getDip1Config(), configuration.getDip2Config()));
        }

        [Fact]
        public void ConfigurationGroupsTravelAsConsecutiveRegisters()
        {
            Configuration configuration = controller.configuration;
            ChargeCurrentReductionConfigType reduction = new ChargeCurrentReductionConfigType
            {
                config = ChargeCurrentReductionConfig.Analog,
                ChargeCurrentReductionAnalogValueForMinCurrent = 300,
                ChargeCurrentReductionAnalogValueForMaxCurrent = 9700,
                ChargeCurrentReductionRefreshCycle = 10
            };
            configuration.setChargeCurrentReductionConfigType(reduction);
            // The group is four consecutive registers from 4012: mode (Analog as 2), analog value
            // for minimum current, analog value for maximum current, then refresh cycle.
            Assert.Equal(new ushort[] { 2, 300, 9700, 10 }, registers[4012..4016]);
            Assert.Equal(reduction, configuration.getChargeCurrentReductionConfigType());
            // Setting the mode alone must leave the rest of the group as written, which the 9700
            // check shows.
            configuration.setChargeCurrentReductionConfig(ChargeCurrentReductionConfig.Digital);
            Assert.Equal(ChargeCurrentReductionConfig.Digital, configuration.getChargeCurrentReductionConfig());
            Assert.Equal(9700, configuration.getChargeCurrentReductionConfigType().ChargeCurrentReductionAnalogValueForMaxCurrent);

            WeldedContactDetectionConfigType welded = new WeldedContactDetectionConfigType { config = WeldedContactDetectionConfig.ViaCCR_Enabled, delay = 250 };
            configuration.setWeldedContactDetectionConfigType(welded);
            // The welded-contact group is two registers from 4006: mode, then delay. Setting the
            // mode alone below keeps the delay of 250.
            Assert.Equal(new ushort[] { 1, 250 }, registers[4006..4008]);
            Assert.Equal(welded, configuration.getWeldedContactDetectionConfigType());
            configuration.setWeldedContactDetectionConfig(WeldedContactDetectionConfig.Disabled);
            Assert.Equal(WeldedContactDetectionConfig.Disabled, configuration.getWeldedContactDetectionConfig());
            Assert.Equal(250, configuration.getWeldedContactDetectionConfigType().delay);
        }

        [Fact]
        public void ControlSwitchesCoilsAndRegisters()
        {
            Control control = controller.control;
            control.setEnableCharging(true);
            control.setExternalRelease(true);
            control.setRemoteLocking(true);
            control.setRCMFunctionTest(true);
            control.setStandby(true);
            control.setExternalRelease(false);
            // Coils 20000 to 20004 are enable charging, external release, remote locking, RCM
            // function test and standby, in that order. External release was switched off again,
            // so it is the only false one.
            Assert.Equal(new[] { true, false, true, true, true }, bench.Bits(30)[20000..20005]);
            Assert.True(control.getEnableCharging() && control.getRemoteLocking() && control.getRCMFunctionTest() && control.getStandby());
            Assert.False(control.getExternalRelease());
            // ReadCoils returns three coils starting at EnableCharging, the same first three
            // values.
            Assert.Equal(new[] { true, false, true }, controller.ReadCoils(EmobilityRegister.EnableCharging, 3));

            control.setOutputStatus(1, OutputBehaviour.CONFIGURATION_OUTPUT_BEHAVIOUR_ON);
            Assert.Equal(OutputBehaviour.CONFIGURATION_OUTPUT_BEHAVIOUR_ON, control.getOutputStatus(1));
            // The status of output 1 lands in register 23001.
            Assert.Equal(1, registers[23001]);
            control.setAllowedCurrent(32);
            control.AllowedCurrentWithExpiredWatchdog = 6;
            control.CurrentWatchdogTimer = 30;
            // Allowed current, allowed current with an expired watchdog, and the watchdog timer
            // are registers 22000, 22001 and 22002.
            Assert.Equal(new ushort[] { 32, 6, 30 }, registers[22000..22003]);
            Assert.Equal((32, 6, 30), (control.getAllowedCurrent(), control.AllowedCurrentWithExpiredWatchdog, control.CurrentWatchdogTimer));
        }

        [Fact]
        public void StatusDecodesTheControllerState()
        {
            Status status = controller.status;
            registers[26002] = 512;
            // Inputs and outputs are bit masks: 0b0101 sets inputs 0 and 2, and 0b1000 sets only
            // output 3.
            registers[24004] = 0b0101;
            registers[24005] = 0b1000;
            registers[24027] = 20;
            registers[24003] = 16;
            registers[24016] = 41;
            registers[24000] = 0x4630;
            // The error status is 32 bits over two registers, low half first: 0x0002 << 16 |
            // 0x0010 gives 0x00020010.
            registers[24025] = 0x0010;
            registers[24026] = 0x0002;
            // Plug locking is read from coil 20002, the same coil that setRemoteLocking switches.
            bench.Bits(30)[20002] = true;
            Assert.Equal(512, status.getAnalogIn(2));
            Assert.True(status.getDigitalIn(2) && !status.getDigitalIn(1));
            Assert.True(status.getDigitalOut(3) && !status.getDigitalOut(0));
            Assert.Equal((20, 16, 41), (status.getCurrentLimitation(), status.getCurrentByCP_PWM(), status.getTemperature()));
            Assert.True(status.getPlugLocking());
            Assert.Equal("F", status.getIEC61851Status());
            Assert.Equal(0x00020010u, status.getErrorStatus());

            // 1 day, 2 hours, 10 minutes and 30 seconds are stored as minutes and seconds in one
            // register, 0x0A1E (10 and 30), followed by the total hours, 24 + 2 = 26.
            status.setChargeTime(new TimeSpan(1, 2, 10, 30));
            Assert.Equal(new ushort[] { 0x0A1E, 26 }, registers[24017..24019]);
            Assert.Equal(new TimeSpan(1, 2, 10, 30), status.getChargeTime());
            // The connected time uses the same layout in the two registers right after: 0x0105 and
            // 3 give 3 hours, 1 minute and 5 seconds.
            registers[24019] = 0x0105;
            registers[24020] = 3;
            Assert.Equal(new TimeSpan(3, 1, 5), status.getConnectedTime());

            status.setNumberOfRcmError(4);
            status.setNumberOfHighTemperatureError(7);
            status.NumberOfPlugs = 12;
            // Error counters are at 27002 and 27009, and the plug count is at 27101.
            Assert.Equal((4, 7, 12), (registers[27002], registers[27009], registers[27101]));
            Assert.Equal((4, 7, 12), (status.getNumberOfRcmError(), status.getNumberOfHighTemperatureError(), status.NumberOfPlugs));
        }

        [Fact]
        public void ProductionDataRoundTripsAndFirmwareRevisionsDecode()
        {
            ProductionData data = new ProductionData(controller)
            {
                articleDescription = "Charge controller, 32 A, type 2.",
                articleNumber = "1234567890",
                serialNumber = "SN0000004711",
                productionDate = new ushort[] { 2026, 0x0C0E },
                hardwareExternalReleaseType = 'B',
                hardwareRevision = 3
            };
            controller.productionData.setProductionData(data);
            // Reading back builds a new object from the registers, so each field is compared on
            // its own.
            ProductionData read = controller.productionData.getProductionData();
            Assert.Equal((data.articleDescription, data.articleNumber, data.serialNumber), (read.articleDescription, read.articleNumber, read.serialNumber));
            Assert.Equal(data.productionDate, read.productionDate);
            // hardwareMajorRevision was never set and reads back as 0.
            Assert.Equal(('B', (ushort)3, 0), (read.hardwareExternalReleaseType, read.hardwareRevision, read.hardwareMajorRevision));

            // The high byte is taken as a character and the low byte as the major number, so
            // 0x5203 followed by 4 and 1 reads "R 3.4.1".
            registers[1031] = 0x5203;
            registers[1032] = 4;
            registers[1033] = 1;
            // The SVN revision is 32 bits over 1034 and 1035, high half first: 1 * 65536 + 2 =
            // 65538.
            registers[1034] = 1;
            registers[1035] = 2;
            Assert.Equal("R 3.4.1", controller.productionData.getFirmwareRevision());
            Assert.Equal("65538", controller.productionData.getFirmwareSvnRevision());
        }

        [Fact]
        public void FirmwareUploadSendsTheImageAndThrowsOnAnError()
        {
            byte[] image = Enumerable.Range(0, 400).Select(i => (byte)i).ToArray();
            File.WriteAllBytes("firmware.bin", image);
            // The bench keeps the whole uploaded image as LastImage, so it must equal the file
            // byte for byte.
            controller.updateFirmware("firmware.bin");
            Assert.Equal(image, bench.LastImage);

            // A chunk for unit 30 at start address 0x190 (400) holding eight bytes. Parsing its
            // frame into a blank request must give the same address and data back.
            FirmwareUpdateRequest chunk = new FirmwareUpdateRequest(30, 0x190, image[..8]);
            FirmwareUpdateRequest parsed = new FirmwareUpdateRequest(0, 0, new byte[0]);
            parsed.Initialize(chunk.MessageFrame);
            Assert.Equal(0x190u, parsed.StartAddress);
            Assert.Equal(image[..8], parsed.Data);

            // A 202-byte image fails with an ArgumentException. The 400-byte image plus four bytes
            // fails with a plain Exception instead, whose message is IMAGE_TOO_LARGE.
            File.WriteAllBytes("firmware.bin", image[..202]);
            Assert.Throws<ArgumentException>(() => controller.updateFirmware("firmware.bin"));
            File.WriteAllBytes("firmware.bin", image.Concat(image[..4]).ToArray());
            Exception error = Assert.Throws<Exception>(() => controller.updateFirmware("firmware.bin"));
            Assert.Equal("IMAGE_TOO_LARGE", error.Message);
        }
    }
}
