namespace DataStash
{
    /// <summary>
    /// Firmware facts that a test script sets before it builds the tables that depend on them.
    /// </summary>
    public static class FirmwareStatus
    {
        /// <summary>
        /// True when the device runs the new firmware; false until a test script sets it.
        /// </summary>
        public static bool NewFwVersion = false;
    }
}
