using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Ccr.Core;
using Microsoft.Dss.Core;
using Microsoft.Dss.Services.Constructor;
using TelraRa.Robotics.XBee.Proxy;
using Xunit;

namespace XBee.Tests
{
    /// <summary>
    /// A socat pseudo serial pair: the program opens Module, the radio's side is Radio.
    /// </summary>
    sealed class SerialPair : IDisposable
    {
        private readonly string folder = Directory.CreateTempSubdirectory("xbee-").FullName;
        private readonly Process socat;

        /// <summary>
        /// The tests run on pool threads and the library blocks its caller while the serial events
        /// need pool threads too: enough of them keeps the probe's 500 ms wait from starving.
        /// </summary>
        static SerialPair()
        {
            ThreadPool.SetMinThreads(16, 16);
        }

        public SerialPair()
        {
            Module = Path.Combine(folder, "module");
            Radio = Path.Combine(folder, "radio");
            socat = Process.Start("socat", "pty,raw,echo=0,link=" + Module + " pty,raw,echo=0,link=" + Radio);
            for (int i = 0; i < 100 && !(File.Exists(Module) && File.Exists(Radio)); i++)
                Thread.Sleep(50);
        }

        public string Module { get; private set; }
        public string Radio { get; private set; }

        public void Dispose()
        {
            socat.Kill();
            socat.WaitForExit();
            Directory.Delete(folder, true);
        }
    }

    /// <summary>
    /// The radio's end of the line, played by the test: frames it writes are escaped.
    /// </summary>
    sealed class RadioLine
    {
        private readonly FileStream line;
        private readonly BlockingCollection<byte> received = new BlockingCollection<byte>();

        public RadioLine(string path)
        {
            line = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            new Thread(() =>
            {
                try
                {
                    int value;
                    while ((value = line.ReadByte()) >= 0)
                        received.Add((byte)value);
                }
                catch (IOException)
                {
                }
            }) { IsBackground = true }.Start();
        }

        public void Write(params byte[] bytes)
        {
            line.Write(bytes, 0, bytes.Length);
            line.Flush();
        }

        public void WriteFrame(params byte[] data)
        {
            byte[] unescaped = new byte[] { (byte)(data.Length >> 8), (byte)data.Length }.Concat(data)
                .Concat(new[] { (byte)(0xFF - data.Sum(b => b)) }).ToArray();
            Write(new byte[] { 0x7E }.Concat(unescaped.SelectMany(b =>
                b == 0x7E || b == 0x7D || b == 0x11 || b == 0x13 ? new[] { (byte)0x7D, (byte)(b ^ 0x20) } : new[] { b })).ToArray());
        }

        /// <summary>
        /// The frame data of the next frame the module writes, its checksum checked.
        /// </summary>
        public byte[] ReadFrame()
        {
            Assert.Equal(0x7E, Next());
            byte[] data = new byte[(Next() << 8) | Next()];
            for (int i = 0; i < data.Length; i++)
                data[i] = Next();
            Assert.Equal(0xFF, (data.Sum(b => b) + Next()) & 0xFF);
            return data;
        }

        private byte Next()
        {
            byte value;
            Assert.True(received.TryTake(out value, TimeSpan.FromSeconds(5)), "The module wrote nothing.");
            return value;
        }
    }

    /// <summary>
    /// The XBee service as the example runs it: the node creates it through the proxy's contract and
    /// joins a proxy port to it, with the radio stand-in on a serial pair.
    /// </summary>
    sealed class Host : IDisposable
    {
        public const string KnownRadio = "0013A200:40A1B2C3";
        public readonly SerialPair Pair = new SerialPair();
        private readonly Process radio;
        private readonly DssNode node;

        public Host(string store, int webPort = 0)
        {
            radio = Process.Start(new ProcessStartInfo("dotnet", string.Join(" ",
                Path.Combine(AppContext.BaseDirectory, "XBeeDevice.dll"), Pair.Radio, KnownRadio + ":3000")) { RedirectStandardOutput = true });
            Assert.StartsWith("XBee stand-in ready", radio.StandardOutput.ReadLine());
            node = DssNode.Start(webPort, store);
            CreateResponse created = (CreateResponse)Reply(Contract.CreateService(node.ConstructorPort));
            CombinedOperationsPort port = new CombinedOperationsPort();
            node.Join(port, created.Service);
            XBee = port.XBeeServiceOperations;
        }

        public XBeeServiceOperations XBee { get; private set; }

        public static object Reply(PortSet port)
        {
            return port.Receive(TimeSpan.FromSeconds(10));
        }

        public void Dispose()
        {
            node.Stop();
            radio.Kill();
            Pair.Dispose();
        }
    }
}
