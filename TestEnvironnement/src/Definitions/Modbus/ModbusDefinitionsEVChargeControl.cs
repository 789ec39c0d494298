/*
 * Register numbers for the EVChargeControl device, grouped by the comments into input registers,
 * holding registers, discrete inputs and discrete outputs, plus the codes of the charge current
 * reduction setting. Both enums use ushort, the width of a Modbus register address and of a
 * register value.
 */
namespace TestEnvironnement.Definitions.Modbus
{


    public enum EVChargeControlRegister : ushort
    {
        // Input Register
        EVStatus = 100,
        Proximity = 101,
        ChargeTimeHigh = 102,
        ChargeTimeLow = 103,
        DipSwitch = 104,
        FirmwareRevisionHigh = 105,
        FirmwareRevisionLow = 106,
        ErrorCode = 107,
        DigitalIn0 = 200,
        DigitalInEN = 201,
        DigitalInXR = 202,
        DigitalInLD = 203,
        DigitalInML = 204,


        // Holding Register
        AllowedCurrent = 300,
        IpAddress = 315,

        OutputConfigurationCR = 327,
        OutputConfigurationLR = 328,
        OutputConfigurationVR = 329,
        OutputConfigurationER = 330,



        // Discrete input
        EnableCharging = 400,
        RequestDigitalCommunication = 401,
        ChargeStationAvailable = 402,
        ManualLock = 403,
        DHCPEnable = 404,
        Output1 = 405,
        Output2 = 406,
        Output3 = 407,
        Output4 = 408,
        EnableOvercurrentDetection = 409,
        Endianess = 410,
        VoltageStateA_BDetectionEnabled = 411,
        RejectStateDVehicles = 412,
        ResetChargeController = 413,

        //Discrete output
        VoltageStateA_BDetected = 414,
        StateDRejected = 415,
        ManualLockConfig = 416,
        RCMFunctionTest = 417,
        PwmEnabled = 418,

        //Holding write
        ContactorMonitoringWaitTime = 519,
        OutputRegisterV1V2 = 520,
        RCMConfiguration = 521,
        ManualLockingConfig = 522,
    }

    /// <summary>
    /// Codes of the charge current reduction mode; a register value casts to this enum directly,
    /// and a value outside 0 to 3 still casts but matches no named member.
    /// </summary>
    public enum ChargeCurrentReductionConfig : ushort
    {
        Disabled = 0,
        Digital = 1,
        Analog = 2,
        AUTOMATIC_WITH_OVERWRITE = 3
    }
}
