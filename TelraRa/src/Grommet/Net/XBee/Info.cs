using System;
using System.Text;

namespace Grommet.Net.XBee
{
    public abstract class Info
    {
        /// <summary>
        /// The text from startIndex to the end of data or to the first zero byte.
        /// </summary>
        protected static string ExtractString(byte[] data, int startIndex)
        {
            int end = Array.IndexOf(data, (byte)0, startIndex);
            return Encoding.UTF8.GetString(data, startIndex, (end < 0 ? data.Length : end) - startIndex);
        }
    }
}
