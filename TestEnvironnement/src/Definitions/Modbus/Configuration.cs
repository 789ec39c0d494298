namespace TestEnvironnement.Definitions.Modbus
{
    /// <summary>
    /// Where the device keeps a configuration value, and so whether it survives a restart.
    /// </summary>
    public enum Persistence
    {
        EEPROM,
        Ram,
        ReadOnly,
        Undefined
    }

    // =========================================================================
    // General configuration
    // =========================================================================

    /// <summary>Available configuration of the pen register.</summary>
    /// <remarks>Modbus Address 4000, EEPROM</remarks>
    public enum EnableConfig : ushort
    {
        Always = 0,
        DigitalInputPermanent = 1,
        DigitalInputPulsed = 2,
        ModbusEnable = 3,
        AblEnable = 4
    }

    /// <summary>Available configuration of the ELR register.</summary>
    /// <remarks>Modbus Address 4001, EEPROM</remarks>
    public enum ExternalReleaseConfig : ushort
    {
        Always = 0,
        DigitalInputPermanent = 1,
        ModbusEnable = 2
    }

    /// <summary>Available configuration of the locking register.</summary>
    /// <remarks>Modbus Address 4002, EEPROM</remarks>
    public enum LockingConfig : ushort
    {
        AutomaticInStateB = 0,
        DigitalInputPermanent = 1,
        DigitalInputPulsed = 2,
        ModbusEnable = 3
    }


    // =========================================================================
    // Input configuration
    // =========================================================================

    /// <summary>Available input configuration.</summary>
    /// <remarks>Modbus Address 5000-5005, EEPROM</remarks>
    public enum InputConfig : ushort
    {
        WithoutPullup = 0,
        WithPullup = 1,
        /// <summary>Input 5 read as a push button, with the pullup.</summary>
        PUSH_BUTTON = WithPullup
    }

    // =========================================================================
    // Output configuration
    // =========================================================================

    /// <summary>
    /// Available configuration of the output.
    /// </summary>
    /// <remarks>Modbus Address 5500-5503, EEPROM</remarks>
    public enum OutputConfiguration : ushort
    {
        OUTPUT_CONTROL_MODBUS = 0,
        OUTPUT_CONTROL_STATE_A = 1,
        OUTPUT_CONTROL_STATE_B = 2,
        OUTPUT_CONTROL_STATE_B_AND_PWM_ON = 3,
        OUTPUT_CONTROL_STATE_B_AND_PWM_OFF = 4,
        OUTPUT_CONTROL_STATE_C = 5,
        OUTPUT_CONTROL_STATE_D = 6,
        OUTPUT_CONTROL_STATE_E = 7,
        OUTPUT_CONTROL_STATE_F = 8,
        OUTPUT_CONTROL_STATE_A_OR_B = 9,
        OUTPUT_CONTROL_STATE_A_OR_B_AND_PWM_ON = 10,
        OUTPUT_CONTROL_STATE_A_OR_B_AND_PWM_OFF = 11,
        OUTPUT_CONTROL_STATE_A_TO_C = 12,
        OUTPUT_CONTROL_STATE_A_TO_B_OR_D = 13,
        OUTPUT_CONTROL_STATE_A_TO_D = 14,
        OUTPUT_CONTROL_STATE_E_TO_F = 15,
        OUTPUT_CONTROL_STATE_C_OR_D = 16,
        OUTPUT_CONTROL_PWM_ON = 17,
        OUTPUT_CONTROL_PP_VALID = 18,
        OUTPUT_CONTROL_PP_INVALID = 19,
        OUTPUT_CONTROL_PP_13A = 20,
        OUTPUT_CONTROL_PP_20A = 21,
        OUTPUT_CONTROL_PP_32A = 22,
        OUTPUT_CONTROL_PP_63A = 23,
        OUTPUT_CONTROL_PP_13A_OR_20A = 24,
        OUTPUT_CONTROL_PP_13A_OR_20A_OR_32A = 25,
        OUTPUT_CONTROL_PP_REJECTED = 26,
        OUTPUT_CONTROL_CHARGE_RELAIS_ON = 27,
        OUTPUT_CONTROL_VENTILATOR_ON = 28,
        OUTPUT_CONTROL_LOCKING_ACTIVE = 29,
        OUTPUT_CONTROL_MODBUS_OUT1 = 30,
        OUTPUT_CONTROL_MODBUS_OUT2 = 31,
        OUTPUT_CONTROL_MODBUS_OUT3 = 32,
        OUTPUT_CONTROL_MODBUS_OUT4 = 33,
        OUTPUT_CONTROL_OVERCURRENT = 34,
        OUTPUT_CONTROL_STATE_A_B_VOLTAGE_DETECTED = 35,
        OUTPUT_CONTROL_STATE_D_VEHICLE_REJECTED = 36, 
        CONFIGURATION_OUTPUT_EV_CONNECTED = 37,
        CONFIGURATION_OUTPUT_RESET_RCM = 38,
        CONFIGURATION_OUTPUT_RCM_ERROR = 39,
        CONFIGURATION_PATTERN_C1 = 40,
        CONFIGURATION_PATTERN_C2 = 41,
        CONFIGURATION_PATTERN_C3 = 42,
        CONFIGURATION_CCR_ACTIVE = 43,
        CONFIGURATION_BELROVO_RED = 44,
        CONFIGURATION_BELROVO_BLUE = 45,
        CONFIGURATION_BELROVO_GREEN = 46
    }

    /// <summary>Default function of output 0 (register 5500).</summary>
    public enum FunctionDefinitionOut0 : ushort
    {
        CONFIGURATION_FCT_DEF_OUT0_NEG_DRIVING_ENABLED = 0
    }

    /// <summary>Default function of output 1 (register 5501).</summary>
    public enum FunctionDefinitionOut1 : ushort
    {
        CONFIGURATION_FCT_DEF_OUT1_NEG_FORCE_NO_V2G = 0
    }

    /// <summary>Default function of output 2 (register 5502).</summary>
    public enum FunctionDefinitionOut2 : ushort
    {
        CONFIGURATION_FCT_DEF_OUT2_NEG_FAULT_CURRENT_DETECTED = 0
    }

    /// <summary>Default function of output 3 (register 5503).</summary>
    public enum FunctionDefinitionOut3 : ushort
    {
        CONFIGURATION_FCT_DEF_OUT3_NEG_PILOT_2A_300OHM_DETECTED = 0
    }

    /// <summary>
    /// Available configurations of the output behaviour.
    /// The different configuration values will create different output signals.
    /// </summary>
    /// <remarks>Modbus Address 5600-5603, EEPROM</remarks>
    public enum OutputBehaviour : ushort
    {
        CONFIGURATION_OUTPUT_BEHAVIOUR_OFF = 0,
        CONFIGURATION_OUTPUT_BEHAVIOUR_ON = 1,
        CONFIGURATION_OUTPUT_BEHAVIOUR_1HZ = 2,
        CONFIGURATION_OUTPUT_BEHAVIOUR_HIGH_IMPEDANCE = 3,
        CONFIGURATION_OUTPUT_BEHAVIOUR_INVALID = 65535
    }

    // =========================================================================
    // Locking Configuration
    // =========================================================================

    /// <summary>
    /// Available different actuators for locking in eMobility.
    /// </summary>
    public enum LockActuator : ushort
    {
        /// <summary>
        /// Pulse is 0, the default; Motor is 1.
        /// </summary>
        PULSE = 0,
        Motor = 1
    }

}
