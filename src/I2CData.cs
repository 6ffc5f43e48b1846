namespace NTAG_I2C.Contracts
{
    /// <summary>
    /// Status (ACK OK or not) and data from device, as answered by the controller library.
    /// </summary>
    public class I2CData
    {
        /// <summary>true when the device acknowledged the transaction</summary>
        public bool status { get; set; }

        /// <summary>the bytes read back; empty for a write</summary>
        public byte[] data { get; set; } = new byte[0];
    }
}
