/*
 * Unit tests that need no bench: the duty-cycle and current conversions of Utils, the decoding of
 * registers into a string, and the RegisterStructures table built for old and new firmware.
 */
using System.Linq;
using DataStash;
using TestEnvironnement.Definitions.Modbus;
using Xunit;

namespace TestEnvironnement.Tests
{
    /// <summary>
    /// The conversions and the register reference table, which need no bench.
    /// </summary>
    [Collection("Bench")]
    public class DefinitionTests
    {
        [Fact]
        public void DutyCycleAndAmpereConvertAtTheBandEdges()
        {
            Utils utils = new Utils();
            ushort[] dutyCycles = { 8, 9, 10, 11, 85, 86, 96, 97, 98 };
            // Duty cycles 8 and 98 give 0, while 9 to 97 give a current: for example, 9 and 10
            // both give 6 and 96 and 97 both give 80.
            Assert.Equal(new ushort[] { 0, 6, 6, 7, 51, 55, 80, 80, 0 }, dutyCycles.Select(d => utils.dutyCycleInPercentToAmpere(d)));
            ushort[] currents = { 5, 6, 30, 51, 52, 80, 81 };
            // Currents 5 and 81 give ushort.MaxValue, while 6 gives 10 and 80 gives 96, so the
            // accepted range is 6 to 80.
            Assert.Equal(new ushort[] { ushort.MaxValue, 10, 50, 85, 85, 96, ushort.MaxValue }, currents.Select(a => utils.ampereTodutyCycleInPercent(a)));
            // Each register yields two characters, high byte first, and a zero byte stays in the
            // string as a NUL character.
            Assert.Equal("AB\0C", Utils.ModbusArrayToString(new ushort[] { 0x4142, 0x0043 }));
        }

        [Fact]
        public void RegisterTableFollowsTheFirmwareFlagAndKeepsDefaultsInBounds()
        {
            // FirmwareStatus.NewFwVersion is static and affects what RegisterStructures builds, so
            // the flag is set before each construction and put back to false afterwards. The Bench
            // collection stops these tests from running in parallel with other tests in that
            // collection.
            FirmwareStatus.NewFwVersion = false;
            RegisterStructures oldFirmware = new RegisterStructures();
            FirmwareStatus.NewFwVersion = true;
            RegisterStructures newFirmware = new RegisterStructures();
            FirmwareStatus.NewFwVersion = false;

            Assert.DoesNotContain(oldFirmware.list, s => s.register == EmobilityRegister.RCMConfig);
            // The new-firmware table has exactly nine more entries than the old one, and RCMConfig
            // is among them.
            Assert.Equal(9, newFirmware.list.Count - oldFirmware.list.Count);
            Structure rcm = newFirmware.list.Single(s => s.register == EmobilityRegister.RCMConfig);
            Assert.Equal(((ushort)RcmConfig.Disabled, (ushort)RcmConfig.AUTO), (rcm.lowerValue, rcm.upperValue));
            Assert.Contains(newFirmware.list, s => s.register == EmobilityRegister.ErrorStatus2);
            // No register appears twice, and every default value lies within its own lower and
            // upper bounds.
            Assert.Equal(newFirmware.list.Count, newFirmware.list.Select(s => s.register).Distinct().Count());
            Assert.All(newFirmware.list, s => Assert.InRange(s.defaultValue, s.lowerValue, s.upperValue));
        }
    }
}
