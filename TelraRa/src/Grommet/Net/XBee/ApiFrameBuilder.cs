namespace Grommet.Net.XBee
{
    public enum ApiMode
    {
        Api = 1,
        Escaped = 2
    }

    /// <summary>
    /// Builds a frame from the bytes read one at a time: waits for the delimiter, then reads the
    /// length, the frame data and the checksum. In Escaped mode a 0x7D byte means the next one is
    /// XORed with 0x20, and a delimiter starts a new frame. A frame whose checksum is wrong is dropped.
    /// </summary>
    public class ApiFrameBuilder
    {
        private const byte Escape = 0x7D;

        private readonly ApiMode apiMode;
        private int position = -1; // bytes read after the delimiter; -1 while waiting for one
        private bool escaping;
        private int length;
        private byte[] data;
        private ApiFrame frame;

        public ApiFrameBuilder(ApiMode apiMode)
        {
            this.apiMode = apiMode;
        }

        public bool IsComplete
        {
            get { return frame != null; }
        }

        public ApiFrame GetApiFrame()
        {
            return frame;
        }

        public void Reset()
        {
            position = -1;
            escaping = false;
            frame = null;
        }

        public void Append(byte value)
        {
            if (value == ApiFrame.StartDelimiter && (position < 0 || apiMode == ApiMode.Escaped))
            {
                Reset();
                position = 0;
                return;
            }
            if (position < 0 || IsComplete)
                return;
            if (apiMode == ApiMode.Escaped)
            {
                if (value == Escape)
                {
                    escaping = true;
                    return;
                }
                if (escaping)
                {
                    value ^= 0x20;
                    escaping = false;
                }
            }

            if (position == 0)
                length = value << 8;
            else if (position == 1)
                data = new byte[length | value];
            else if (position - 2 < data.Length)
                data[position - 2] = value;
            else
            {
                byte sum = value;
                foreach (byte b in data)
                    sum += b;
                if (sum == 0xFF)
                    frame = new ApiFrame { FrameData = data };
                else
                    position = -1;
                return;
            }
            position++;
        }
    }
}
