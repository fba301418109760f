/*
 * Event arguments that carry what the radio reports: a modem status change, a received packet with
 * its sender's 64-bit serial number, 16-bit address and options, and an I/O sample with digital
 * and analog channel masks. Each value is set once in its constructor and read through getters
 * only.
 */
using System;

namespace Grommet.Net.XBee
{
    public class ModemStatusChangedEventArgs : EventArgs
    {
        public ModemStatusChangedEventArgs(ModemStatus status)
        {
            Status = status;
        }

        /// <summary>
        /// The private setter keeps the status fixed after construction, so every handler of one
        /// event sees the same value.
        /// </summary>
        public ModemStatus Status { get; private set; }
    }

    public class FrameReceivedEventArgs : EventArgs
    {
        public FrameReceivedEventArgs(ulong sourceSerialNumber, ushort sourceAddress, PacketOptions options, byte[] data)
        {
            SourceSerialNumber = sourceSerialNumber;
            SourceAddress = sourceAddress;
            Options = options;
            // The array is stored as given, not copied, so a later change to it by the caller
            // shows through Data.
            Data = data;
        }

        public ulong SourceSerialNumber { get; private set; }
        public ushort SourceAddress { get; private set; }
        public PacketOptions Options { get; private set; }
        public byte[] Data { get; private set; }
    }

    public class IODataSampleReceivedArgs : EventArgs
    {
        public IODataSampleReceivedArgs(ulong sourceSerialNumber, ushort sourceAddress, ushort digitalChannelMask, ushort digitalSample, byte analogChannelMask, ushort[] analogSamples)
        {
            SourceSerialNumber = sourceSerialNumber;
            SourceAddress = sourceAddress;
            DigitalChannelMask = digitalChannelMask;
            DigitalSample = digitalSample;
            AnalogChannelMask = analogChannelMask;
            // Like Data above, the sample array is kept by reference rather than copied.
            AnalogSamples = analogSamples;
        }

        public ulong SourceSerialNumber { get; private set; }
        public ushort SourceAddress { get; private set; }
        public ushort DigitalChannelMask { get; private set; }
        public ushort DigitalSample { get; private set; }
        public byte AnalogChannelMask { get; private set; }
        /// <summary>
        /// Eight channels by bit number; a channel whose mask bit is clear is 0.
        /// </summary>
        public ushort[] AnalogSamples { get; private set; }
    }
}
