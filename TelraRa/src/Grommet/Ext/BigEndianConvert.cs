/*
 * Reads and writes unsigned integers most significant byte first; the array is indexed directly,
 * so a startIndex too near the end throws IndexOutOfRangeException.
 */
namespace Grommet.Ext
{
    /// <summary>
    /// Numbers as the radio sends them: most significant byte first.
    /// </summary>
    public static class BigEndianConvert
    {
        public static ushort ToUInt16(byte[] data, int startIndex)
        {
            return (ushort)((data[startIndex] << 8) | data[startIndex + 1]);
        }

        public static ulong ToUInt64(byte[] data, int startIndex)
        {
            ulong value = 0;
            // Each pass shifts the earlier bytes up one place, so bytes 01 02 03 04 05 06 07 08
            // give 0x0102030405060708.
            for (int i = 0; i < 8; i++)
                value = (value << 8) | data[startIndex + i];
            return value;
        }

        public static byte[] GetBytes(ushort value)
        {
            return new byte[] { (byte)(value >> 8), (byte)value };
        }
    }
}
