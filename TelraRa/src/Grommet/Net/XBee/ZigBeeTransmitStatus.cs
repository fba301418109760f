namespace Grommet.Net.XBee
{
    /// <summary>
    /// Transmit Status frames (API Type 0x8B) report whether a transmit request was delivered.
    /// </summary>
    public class ZigBeeTransmitStatus : ApiFrame
    {
        public enum Status : byte
        {
            Success = 0x00,
            AddressNotFound = 0x24
        }

        public ZigBeeTransmitStatus(ApiFrame frame)
        {
            FrameData = frame.FrameData;
            Callback = frame.Callback;
        }

        /// <summary>
        /// Byte 5, after the frame ID, the 16-bit address and the retry count.
        /// </summary>
        public Status DeliveryStatus
        {
            get { return (Status)FrameData[5]; }
        }
    }
}
