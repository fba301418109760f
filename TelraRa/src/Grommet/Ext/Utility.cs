/*
 * Byte-array helpers: copying a range into a new array, writing an integer into a range most
 * significant byte first, and joining two arrays into a new one.
 */
using System;

namespace Grommet.Ext
{
    public static class Utility
    {
        public static byte[] ExtractRangeFromArray(byte[] data, int startIndex, int count)
        {
            byte[] range = new byte[count];
            // Array.Copy throws when the range runs past the end of data or count is negative.
            Array.Copy(data, startIndex, range, 0, count);
            return range;
        }

        /// <summary>
        /// Writes the low size bytes of value at startIndex, most significant first.
        /// </summary>
        public static void InsertValueIntoArray(byte[] data, int startIndex, int size, uint value)
        {
            // Filling from the last byte backwards puts the low byte at the end: value 0x1234 with
            // size 3 writes 00 12 34, and bits above size bytes are dropped.
            for (int i = size - 1; i >= 0; i--)
            {
                data[startIndex + i] = (byte)value;
                value >>= 8;
            }
        }

        public static byte[] CombineArrays(byte[] first, byte[] second)
        {
            byte[] combined = new byte[first.Length + second.Length];
            first.CopyTo(combined, 0);
            second.CopyTo(combined, first.Length);
            return combined;
        }
    }
}
