namespace TestEnvironnement.ModbusSlave.FirmwareUpdate
{
    /// <summary>
    ///  Result code of a firmware update
    /// </summary>
    public enum FirmwareUpdateErrorCode : byte
    {
        /// <summary>
        /// Operation was successful
        /// </summary>
        OK = 0x00,
        /// <summary>
        /// Operation failed because there is a protocol error
        /// </summary>
        PROTOCOL_ERROR = 0x01,
        /// <summary>
        /// Operation failed because the image is too large
        /// </summary>
        IMAGE_TOO_LARGE = 0x02,
        /// <summary>
        /// Operation failed because an invalid address was given
        /// </summary>
        PROTOCOL_ERROR_INVALID_ADDRESS = 0x03,
        /// <summary>
        /// Operation failed because data is missing
        /// </summary>
        PROTOCOL_ERROR_DATA_MISSING = 0x04,
        /// <summary>
        /// Operation failed because wrong CRC
        /// </summary>
        PROTOCOL_ERROR_CRC_INVALID = 0x05,
        /// <summary>
        /// Operation failed because internal error
        /// </summary>
        INTERNAL_ERROR = 0x06,
    }
}
