namespace TestEnvironnement.Definitions.Modbus
{
    /// <summary>
    /// Values 1 to 4 cover each combination of automatic reset and automatic function test; the
    /// ushort base matches one Modbus register.
    /// </summary>
    public enum RcmConfig : ushort
    {
        Disabled = 0,

        ViaXR_AutomaticResetEnabled_AutomaticFunctionTestEnabled = 1,
        ViaXR_AutomaticResetDisabled_AutomaticFunctionTestEnabled = 2,
        ViaXR_AutomaticResetEnabled_AutomaticFunctionTestDisabled = 3,
        ViaXR_AutomaticResetDisabled_AutomaticFunctionTestDisabled = 4,

        /// <summary>
        /// Names of the new firmware: FORCE_DISABLED is Disabled, AUTO the highest value.
        /// </summary>
        FORCE_DISABLED = Disabled,
        AUTO = 5,
    }
}
