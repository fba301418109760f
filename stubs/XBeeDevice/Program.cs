// Stand-in for the XBee radio, not a radio: plays the local XBee on the far end of a socat pseudo
// serial pair, with remote radios in its network, for the XBee service and its Grommet library.
// Usage: XBeeDevice PORT [--api] [SH:SL[:mV] ...]   SH and SL in hex, the supply voltage in mV.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace XBeeDevice
{
    /// <summary>
    /// A remote radio: its supply voltage and the level of each pin set as an output.
    /// </summary>
    class RemoteNode
    {
        public ushort SupplyMillivolts = 3300;
        public readonly SortedDictionary<int, bool> Outputs = new SortedDictionary<int, bool>();
    }

    static class Program
    {
        const byte Delimiter = 0x7E, Escape = 0x7D;

        // The local radio's own identity, by AT command.
        static readonly Dictionary<string, byte[]> Identity = new Dictionary<string, byte[]>
        {
            { "SH", new byte[] { 0x00, 0x13, 0xA2, 0x00 } },
            { "SL", new byte[] { 0x40, 0x00, 0x00, 0x01 } },
            { "MY", new byte[] { 0x00, 0x00 } },
            { "MP", new byte[] { 0xFF, 0xFE } },
            { "NP", new byte[] { 0x00, 0x54 } },
            { "VR", new byte[] { 0x22, 0x70 } },
            { "HV", new byte[] { 0x1E, 0x46 } },
            { "NI", Encoding.ASCII.GetBytes("STAND-IN") },
        };

        static Stream line;
        static bool escaped;

        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: XBeeDevice PORT [--api] [SH:SL[:mV] ...]");
                return 2;
            }
            escaped = !args.Contains("--api");
            Dictionary<ulong, RemoteNode> nodes = new Dictionary<ulong, RemoteNode>();
            foreach (string arg in args.Skip(1).Where(a => a != "--api"))
            {
                string[] parts = arg.Split(':');
                RemoteNode node = new RemoteNode();
                if (parts.Length > 2)
                    node.SupplyMillivolts = ushort.Parse(parts[2]);
                nodes[(Convert.ToUInt64(parts[0], 16) << 32) | Convert.ToUInt32(parts[1], 16)] = node;
            }
            line = new FileStream(args[0], FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            Console.WriteLine("XBee stand-in ready on " + args[0] + " with " + nodes.Count + " remote radio(s)");

            while (true)
            {
                byte[] frame = ReadFrame();
                ulong destination = frame.Length > 9 ? ToNumber(frame, 2, 8) : 0;
                RemoteNode node;
                nodes.TryGetValue(destination, out node);
                switch (frame[0])
                {
                    case 0x08: // AT command: answer with the value of a known one
                        byte[] value;
                        bool known = Identity.TryGetValue(Encoding.ASCII.GetString(frame, 2, 2), out value);
                        Write(new byte[] { 0x88, frame[1], frame[2], frame[3], (byte)(known ? 0 : 2) }.Concat(known ? value : new byte[0]));
                        break;

                    case 0x10: // transmit request: delivered to a known radio only
                        if (node != null)
                            Console.WriteLine("message to {0:X8}:{1:X8}: {2}", destination >> 32, destination & 0xFFFFFFFF, Encoding.UTF8.GetString(frame, 14, frame.Length - 14));
                        Write(new byte[] { 0x8B, frame[1], 0xFF, 0xFE, 0, (byte)(node != null ? 0 : 0x24), 0 });
                        break;

                    case 0x17: // remote AT command: a known radio takes it; D0-D7 and P0-P3 set to 4 or 5 set an output
                        Write(new byte[] { 0x97, frame[1] }.Concat(frame.Skip(2).Take(10)).Concat(new[] { frame[13], frame[14], (byte)(node != null ? 0 : 4) }));
                        int pin = frame[13] == 'D' ? frame[14] - '0' : frame[13] == 'P' ? 10 + frame[14] - '0' : -1;
                        if (node != null && frame.Length == 16 && (frame[15] == 4 || frame[15] == 5) && (pin >= 0 && pin <= 7 || pin >= 10 && pin <= 13))
                        {
                            node.Outputs[pin] = frame[15] == 5;
                            SendSample(destination, node);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// An I/O sample: the output pins as digital mask and levels, the supply voltage on analog
        /// bit 7 as mV x 1024 / 1200.
        /// </summary>
        static void SendSample(ulong serial, RemoteNode node)
        {
            int mask = node.Outputs.Keys.Sum(p => 1 << p);
            int levels = node.Outputs.Where(o => o.Value).Sum(o => 1 << o.Key);
            int supply = node.SupplyMillivolts * 1024 / 1200;
            List<byte> frame = new List<byte> { 0x92 };
            for (int shift = 56; shift >= 0; shift -= 8)
                frame.Add((byte)(serial >> shift));
            frame.AddRange(new byte[] { (byte)(serial >> 8), (byte)serial, 0x01, 1, (byte)(mask >> 8), (byte)mask, 0x80 });
            frame.AddRange(new byte[] { (byte)(levels >> 8), (byte)levels, (byte)(supply >> 8), (byte)supply });
            Write(frame);
        }

        static ulong ToNumber(byte[] data, int start, int count)
        {
            ulong value = 0;
            for (int i = start; i < start + count; i++)
                value = (value << 8) | data[i];
            return value;
        }

        /// <summary>
        /// The frame data of the next frame, taken by its length as the module writes it.
        /// </summary>
        static byte[] ReadFrame()
        {
            while (ReadByte() != Delimiter)
            {
            }
            byte[] frame = new byte[(ReadByte() << 8) | ReadByte()];
            for (int i = 0; i < frame.Length; i++)
                frame[i] = ReadByte();
            ReadByte(); // checksum
            return frame;
        }

        static byte ReadByte()
        {
            int value = line.ReadByte();
            if (value < 0)
                throw new EndOfStreamException("The serial line closed.");
            return (byte)value;
        }

        static void Write(IEnumerable<byte> frameData)
        {
            byte[] data = frameData.ToArray();
            List<byte> bytes = new List<byte> { (byte)(data.Length >> 8), (byte)data.Length };
            bytes.AddRange(data);
            bytes.Add((byte)(0xFF - data.Sum(b => b)));
            List<byte> frame = new List<byte> { Delimiter };
            foreach (byte b in bytes)
            {
                if (escaped && (b == Delimiter || b == Escape || b == 0x11 || b == 0x13))
                    frame.AddRange(new byte[] { Escape, (byte)(b ^ 0x20) });
                else
                    frame.Add(b);
            }
            line.Write(frame.ToArray(), 0, frame.Count);
            line.Flush();
        }
    }
}
