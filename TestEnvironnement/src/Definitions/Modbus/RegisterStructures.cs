/*
 * Builds a lookup table that pairs each EmobilityRegister with a default value, a Persistence kind
 * and lower and upper bounds, held as Structure entries in one public list. The constructor fills
 * the whole table in a fixed order, and this class never changes it afterwards. The static
 * FirmwareStatus.NewFwVersion flag is read once, at construction, to decide whether nine newer
 * configuration entries are included, so a table built before the flag is set stays without them.
 */
using System.Collections.Generic;
using DataStash;

namespace TestEnvironnement.Definitions.Modbus
{
    /// <summary>
    /// Contains the list with all RegisterStructures
    /// </summary>
    public class RegisterStructures
    {
        /// <summary>
        /// Holds 43 entries when FirmwareStatus.NewFwVersion is false and 52 when it is true. The
        /// conditional block sits early in the order, so every entry after it moves by nine
        /// positions; find entries by register, not by index.
        /// </summary>
        public List<Structure> list;

        /// <summary>
        /// Builds the reference table for each register: default value, persistence, and the lower
        /// and upper plausible bounds.
        /// </summary>
        public RegisterStructures()
        {
            // Each instance gets its own new list, so two instances built before and after a
            // change to the firmware flag can hold different tables.
            list = new List<Structure>();

            // Configuration
            list.Add(new Structure(EmobilityRegister.EnableChargingConfig, 1, Persistence.EEPROM, 0, 3));
            list.Add(new Structure(EmobilityRegister.ExternalReleaseConfig, 1, Persistence.EEPROM, 0, 2));
            list.Add(new Structure(EmobilityRegister.LockingConfg, 1, Persistence.EEPROM, 0, 3));
            // Several read-only entries, this one included, use the full ushort range 0 to 65535
            // as bounds, which excludes no 16-bit value.
            list.Add(new Structure(EmobilityRegister.CaseBCaseCConfig, 1, Persistence.ReadOnly, 0, 65535));

            // These registers are listed only when FirmwareStatus.NewFwVersion is set, so the
            // table must be built after that flag is known.
            if (FirmwareStatus.NewFwVersion)
            {
                // CableRejectionConfig is the only ReadOnly entry in this block; every other entry
                // here is EEPROM.
                list.Add(new Structure(EmobilityRegister.CableRejectionConfig, 0, Persistence.ReadOnly, 0, 65535));
                list.Add(new Structure(EmobilityRegister.WeldedContactDetectionConfig, 0, Persistence.EEPROM, 0, 1));
                // The default of 200 must stay within the range of 20 to 3000.
                list.Add(new Structure(EmobilityRegister.WeldedContactDetectionDelayConfig, 200, Persistence.EEPROM, 20, 3000));
                list.Add(new Structure(EmobilityRegister.AllowStateDVehiclesConfig, 0, Persistence.EEPROM, 0, 1));
                // Both bounds come from RcmConfig values cast to ushort, so renumbering that enum
                // changes the allowed range here. The default of 0 is a raw number, not an enum
                // value.
                list.Add(new Structure(EmobilityRegister.RCMConfig, 0, Persistence.EEPROM, (ushort)RcmConfig.FORCE_DISABLED, (ushort)RcmConfig.AUTO));
                // Only the upper bound comes from an enum here, while the lower bound and the
                // default of 1 are raw numbers.
                list.Add(new Structure(EmobilityRegister.ChargeCurrentReductionConfig, 1, Persistence.EEPROM, 0, (ushort)ChargeCurrentReductionConfig.AUTOMATIC_WITH_OVERWRITE));
                list.Add(new Structure(EmobilityRegister.ChargeCurrentReductionAnalogValueForMinCurrent, 0, Persistence.EEPROM, 0, 65535));
                // 0x2710 is 10000, the default analog value for maximum current.
                list.Add(new Structure(EmobilityRegister.ChargeCurrentReductionAnalogValueForMaxCurrent, 0x2710, Persistence.EEPROM, 0, 65535));
                list.Add(new Structure(EmobilityRegister.ChargeCurrentReductionRefreshCycle, 10, Persistence.EEPROM, 0, 1200));
            }


            list.Add(new Structure(EmobilityRegister.Input5Configuration, (ushort)InputConfig.PUSH_BUTTON, Persistence.EEPROM, 0, 1));

            // Function definitions for digital Outputs
            list.Add(new Structure(EmobilityRegister.FunctionDefinitionOut0, (ushort)FunctionDefinitionOut0.CONFIGURATION_FCT_DEF_OUT0_NEG_DRIVING_ENABLED, Persistence.EEPROM, 0, 100));
            // Each output takes its default from its own enum type, FunctionDefinitionOut0 to
            // FunctionDefinitionOut3, while all four share the bounds 0 to 100.
            list.Add(new Structure(EmobilityRegister.FunctionDefinitionOut1, (ushort)FunctionDefinitionOut1.CONFIGURATION_FCT_DEF_OUT1_NEG_FORCE_NO_V2G, Persistence.EEPROM, 0, 100));
            list.Add(new Structure(EmobilityRegister.FunctionDefinitionOut2, (ushort)FunctionDefinitionOut2.CONFIGURATION_FCT_DEF_OUT2_NEG_FAULT_CURRENT_DETECTED, Persistence.EEPROM, 0, 100));
            list.Add(new Structure(EmobilityRegister.FunctionDefinitionOut3, (ushort)FunctionDefinitionOut3.CONFIGURATION_FCT_DEF_OUT3_NEG_PILOT_2A_300OHM_DETECTED, Persistence.EEPROM, 0, 100));

            // output behaviour
            list.Add(new Structure(EmobilityRegister.OuputBehaviourOut0, (ushort)OutputBehaviour.CONFIGURATION_OUTPUT_BEHAVIOUR_1HZ, Persistence.EEPROM, 0, 2));
            list.Add(new Structure(EmobilityRegister.OuputBehaviourOut1, (ushort)OutputBehaviour.CONFIGURATION_OUTPUT_BEHAVIOUR_1HZ, Persistence.EEPROM, 0, 2));
            list.Add(new Structure(EmobilityRegister.OuputBehaviourOut2, (ushort)OutputBehaviour.CONFIGURATION_OUTPUT_BEHAVIOUR_1HZ, Persistence.EEPROM, 0, 2));
            list.Add(new Structure(EmobilityRegister.OuputBehaviourOut3, (ushort)OutputBehaviour.CONFIGURATION_OUTPUT_BEHAVIOUR_1HZ, Persistence.EEPROM, 0, 2));

            // Setting of Lock-Actuator
            list.Add(new Structure(EmobilityRegister.LockActuator, (ushort)LockActuator.PULSE, Persistence.Undefined, 0, 0));
            list.Add(new Structure(EmobilityRegister.LockPulseLengthMilliseconds, 600, Persistence.EEPROM, 100, 5000));
            list.Add(new Structure(EmobilityRegister.LockCyclesWithoutCooling, 5, Persistence.EEPROM, 0, 65535));
            list.Add(new Structure(EmobilityRegister.LockPause, 1000, Persistence.EEPROM, 0, 65535));
            // LockOnTime has a lower bound of 1, so unlike most entries here 0 lies outside its
            // range.
            list.Add(new Structure(EmobilityRegister.LockOnTime, 50, Persistence.EEPROM, 1, 1000));

            // Configuration of the Analog-Values
            list.Add(new Structure(EmobilityRegister.ReferenceResistorValueLocked, 0x0000, Persistence.EEPROM, 0, 65535));
            // The locked and unlocked reference defaults sit at the two ends of the 0 to 65535
            // range, 0x0000 and 0xFFFF.
            list.Add(new Structure(EmobilityRegister.ReferenceResistorValueUnlocked, 0xFFFF, Persistence.EEPROM, 0, 65535));

            // Set of Digital-Outputs
            list.Add(new Structure(EmobilityRegister.SetDigitalOutput0, 0, Persistence.Ram, 0, 2));
            // SetDigitalOutput0 to SetDigitalOutput3 and AllowedCurrent are the only Ram entries
            // in the table. Each output defaults to 0 within bounds of 0 to 2.
            list.Add(new Structure(EmobilityRegister.SetDigitalOutput1, 0, Persistence.Ram, 0, 2));
            list.Add(new Structure(EmobilityRegister.SetDigitalOutput2, 0, Persistence.Ram, 0, 2));
            list.Add(new Structure(EmobilityRegister.SetDigitalOutput3, 0, Persistence.Ram, 0, 2));


            // Setting the allowed current -> 63A (setup default)
            list.Add(new Structure(EmobilityRegister.AllowedCurrent, 63, Persistence.Ram, 0, 63));


            // ReadInputRegisters (Control)
            list.Add(new Structure(EmobilityRegister.Iec61851_Status, 0x4332, Persistence.ReadOnly, 0, 65535));
            list.Add(new Structure(EmobilityRegister.Proximity, 0, Persistence.ReadOnly, 0, 65535));
            // Integer division: 8900 / 100 gives 89.
            list.Add(new Structure(EmobilityRegister.DutyCyclePercent, 8900 / 100, Persistence.ReadOnly, 0, 65535));
            // 6300 / 100 gives 63.
            list.Add(new Structure(EmobilityRegister.DutyCycleAmpere, 6300 / 100, Persistence.ReadOnly, 0, 65535));

            // Status Registers
            list.Add(new Structure(EmobilityRegister.StatusDigitalInputs, 3, Persistence.ReadOnly, 0, 65535));
            // The input and output status defaults, 3 and 12, are plain numbers with no enum
            // behind them.
            list.Add(new Structure(EmobilityRegister.StatusDigitalOutputs, 12, Persistence.ReadOnly, 0, 65535));


            // Production Data
            list.Add(new Structure(EmobilityRegister.ChargeTimeHours, 0, Persistence.ReadOnly, 0, 65535));
            // All four production-data entries start at 0 and are read-only with full 16-bit
            // bounds.
            list.Add(new Structure(EmobilityRegister.ConnectedTimeHours, 0, Persistence.ReadOnly, 0, 65535));
            list.Add(new Structure(EmobilityRegister.ErrorStatus1, 0, Persistence.ReadOnly, 0, 65535));
            list.Add(new Structure(EmobilityRegister.ErrorStatus2, 0, Persistence.ReadOnly, 0, 65535));


            // Current-Limitation
            list.Add(new Structure(EmobilityRegister.Currentlimitation, 63, Persistence.ReadOnly, 0, 65535));


            // Setting of PWM-Frequency
            list.Add(new Structure(EmobilityRegister.Led1PWMFrequency, 20, Persistence.EEPROM, 0, 100));
            // The four LED PWM entries each carry their own copy of the default 20 and the bounds
            // 0 to 100, so editing one line leaves the others unchanged.
            list.Add(new Structure(EmobilityRegister.Led2PWMFrequency, 20, Persistence.EEPROM, 0, 100));
            list.Add(new Structure(EmobilityRegister.Led3PWMFrequency, 20, Persistence.EEPROM, 0, 100));
            list.Add(new Structure(EmobilityRegister.Led4PWMFrequency, 20, Persistence.EEPROM, 0, 100));


            // Key-registers
            list.Add(new Structure(EmobilityRegister.KeyRegisterBegin, 0, Persistence.Undefined, 0, 65535));
            // Apart from LockActuator, the key registers are the only entries with
            // Persistence.Undefined. Each defaults to 0 with the full 16-bit range.
            list.Add(new Structure(EmobilityRegister.KeyRegister2, 0, Persistence.Undefined, 0, 65535));
            list.Add(new Structure(EmobilityRegister.KeyRegister3, 0, Persistence.Undefined, 0, 65535));
            
        }
    }
}
