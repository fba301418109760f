namespace Grommet.Net.XBee
{
    public delegate void XBeeCallback(ApiFrame frame);

    /// <summary>
    /// One API frame: its frame data (type byte first) and the callback that waits for its reply.
    /// </summary>
    public class ApiFrame
    {
        internal const byte StartDelimiter = 0x7E;

        public byte[] FrameData { get; set; }
        public XBeeCallback Callback { get; set; }

        /// <summary>
        /// The number of frame-data bytes.
        /// </summary>
        public int Length
        {
            get { return FrameData == null ? 0 : FrameData.Length; }
        }

        /// <summary>
        /// Delimiter, length (high byte first), frame data and checksum: Length + 4 bytes.
        /// </summary>
        public byte[] Serialize()
        {
            byte[] bytes = new byte[Length + 4];
            byte sum = 0;
            bytes[0] = StartDelimiter;
            bytes[1] = (byte)(Length >> 8);
            bytes[2] = (byte)Length;
            for (int i = 0; i < Length; i++)
            {
                bytes[i + 3] = FrameData[i];
                sum += FrameData[i];
            }
            bytes[Length + 3] = (byte)(0xFF - sum);
            return bytes;
        }
    }
}
