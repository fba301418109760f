/*
 * Tests the Grommet XBee library against a radio played by the test. Each test gets a fresh socat
 * pseudo serial pair: the module opens one end, and RadioLine reads and writes raw API frames on
 * the other. Events and callbacks from the module's threads go into the blocking collection seen,
 * and Seen() takes from it with a five-second limit, so a missing event fails the test instead of
 * hanging it, and Assert.Empty(seen) shows that nothing extra arrived. Tests that need an open
 * module call Open first, which answers the module's startup AT commands on a separate task.
 */
using System;
using System.Collections.Concurrent;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Grommet.Net.XBee;
using Xunit;

namespace XBee.Tests
{
    /// <summary>
    /// The Grommet library on a pseudo serial line, the test playing the radio.
    /// </summary>
    public class XBeeModuleTests : IDisposable
    {
        /// <summary>
        /// RemoteBytes are the big-endian bytes of Remote; frames carry a 64-bit serial as exactly
        /// these eight bytes.
        /// </summary>
        private const ulong Remote = 0x0013A20040A1B2C3;
        private static readonly byte[] RemoteBytes = { 0x00, 0x13, 0xA2, 0x00, 0x40, 0xA1, 0xB2, 0xC3 };

        private readonly SerialPair pair = new SerialPair();
        private readonly RadioLine radio;
        private readonly XBeeModule module;
        private readonly BlockingCollection<object> seen = new BlockingCollection<object>();

        public XBeeModuleTests()
        {
            radio = new RadioLine(pair.Radio);
            // Escaped mode matches RadioLine.WriteFrame, which escapes 0x7E, 0x7D, 0x11 and 0x13.
            module = new XBeeModule(new SerialPort(pair.Module, 9600), ApiMode.Escaped);
        }

        public void Dispose()
        {
            // Some tests never open the module, such as the frame-builder test and the probe test,
            // so Close runs only when the port is open.
            if (module.SerialPort.IsOpen)
                module.Close();
            pair.Dispose();
        }

        private object Seen()
        {
            object item;
            Assert.True(seen.TryTake(out item, TimeSpan.FromSeconds(5)), "Nothing reached the test.");
            return item;
        }

        /// <summary>
        /// Opens the module, answering the eight AT commands of its node info.
        /// </summary>
        private void Open()
        {
            // module.Open writes its commands while this task answers them, so the two have to run
            // side by side.
            Task answers = Task.Run(() =>
            {
                for (int i = 0; i < 8; i++)
                {
                    byte[] command = radio.ReadFrame();
                    string name = Encoding.ASCII.GetString(command, 2, 2);
                    // NI gives "ROBOT", SH and SL give the two halves of RemoteBytes, and every
                    // other command gets 0x0048. That is why OpenReadsTheNodeInfo expects 0x48 as
                    // the payload size.
                    byte[] value = name == "NI" ? Encoding.ASCII.GetBytes("ROBOT") : name == "SH" ? RemoteBytes.Take(4).ToArray()
                        : name == "SL" ? RemoteBytes.Skip(4).ToArray() : new byte[] { 0, 0x48 };
                    // A reply echoes the frame id and the two command letters, then gives status 0
                    // and the value.
                    radio.WriteFrame(new byte[] { 0x88, command[1], command[2], command[3], 0 }.Concat(value).ToArray());
                }
            });
            module.Open();
            // Wait rethrows any failure of the answering task, such as an assertion in ReadFrame.
            answers.Wait();
        }

        [Fact]
        public void OpenReadsTheNodeInfo()
        {
            module.CurrentNode.PropertyChanged += (sender, e) => seen.Add(e.PropertyName);
            Open();

            Assert.Equal("ROBOT", module.CurrentNode.Identifier);
            // Property names are drained until HardwareVersion is seen. If it never comes, Seen
            // fails after five seconds.
            while ((string)Seen() != "HardwareVersion")
            {
            }
            Assert.Equal(Remote, module.CurrentNode.SerialNumber);
            Assert.Equal(0x48, module.CurrentNode.MaximumRFPayloadSize);
        }

        [Fact]
        public void AtCommandsWithAValueReachTheLineAndTheirRepliesTheCallback()
        {
            Open();
            module.SendCommand(XBeeCommand.NodeIdentifier, frame => seen.Add(frame), "ARM");
            byte[] named = radio.ReadFrame();
            // The value is the string "ARM" after "NI" (0x4E 0x49), followed by a 0 byte.
            Assert.Equal(new byte[] { 0x08, named[1], 0x4E, 0x49, (byte)'A', (byte)'R', (byte)'M', 0 }, named);
            module.SendCommand(XBeeCommand.Dio4Configuration, frame => seen.Add(frame), (ushort)0x0105);
            byte[] pin = radio.ReadFrame();
            // The ushort value goes out big-endian: 0x0105 becomes 0x01 0x05, after "D4" (0x44
            // 0x34).
            Assert.Equal(new byte[] { 0x08, pin[1], 0x44, 0x34, 0x01, 0x05 }, pin);
            // Each command takes its own frame id, which is how replies find their callbacks.
            Assert.NotEqual(named[1], pin[1]);

            radio.WriteFrame(0x88, pin[1], 0x44, 0x34, 0);
            // The reply reaches the callback with its frame data unchanged.
            Assert.Equal(new byte[] { 0x88, pin[1], 0x44, 0x34, 0 }, ((ApiFrame)Seen()).FrameData);
        }

        [Fact]
        public void SendStringGivesTheTransmitStatusToItsCallback()
        {
            Open();
            module.SendString(Remote, 0xFFFE, "hi", frame => seen.Add(frame));
            byte[] request = radio.ReadFrame();
            // Layout: type 0x10, frame id, the 8-byte serial, 16-bit address 0xFFFE, radius 0,
            // options 0, then the payload bytes.
            Assert.Equal(new byte[] { 0x10, request[1] }.Concat(RemoteBytes).Concat(new byte[] { 0xFF, 0xFE, 0, 0, (byte)'h', (byte)'i' }), request);
            // Delivery status 0x24 in the fifth byte maps to AddressNotFound.
            radio.WriteFrame(0x8B, request[1], 0xFF, 0xFE, 0, 0x24, 0);
            Assert.Equal(ZigBeeTransmitStatus.Status.AddressNotFound, ((ZigBeeTransmitStatus)Seen()).DeliveryStatus);

            // A zero 16-bit address sends to serial 0.
            module.SendString(Remote, 0, "hi", null);
            // Skipping the type and frame id leaves the eight serial bytes and the two address
            // bytes, all of them zero here.
            Assert.Equal(new byte[10], radio.ReadFrame().Skip(2).Take(10));
        }

        [Fact]
        public void RemoteCommandGivesTheRemoteCommandResponse()
        {
            Open();
            module.SendRemoteCommand(Remote, 0xFFFE, XBeeCommand.Dio12Configuration, (byte)5, frame => seen.Add(frame));
            byte[] request = radio.ReadFrame();
            // Options 0x02 ask the remote radio to apply the change. "P2" is 0x50 0x32, and the
            // value 5 is a single byte because a byte was passed.
            Assert.Equal(new byte[] { 0x17, request[1] }.Concat(RemoteBytes).Concat(new byte[] { 0xFF, 0xFE, 0x02, 0x50, 0x32, 5 }), request);
            // Status byte 4 maps to TransmissionFailed.
            radio.WriteFrame(new byte[] { 0x97, request[1] }.Concat(RemoteBytes).Concat(new byte[] { 0xFF, 0xFE, 0x50, 0x32, 4 }).ToArray());
            Assert.Equal(RemoteCommandStatus.TransmissionFailed, ((RemoteCommandResponse)Seen()).RemoteCommandStatus);
        }

        [Fact]
        public void ReceivePacketRaisesFrameReceived_EscapedBytesIncluded_BadChecksumDropped()
        {
            module.FrameReceived += (sender, e) => seen.Add(e);
            Open();
            // The checksum of this one is wrong, so only the second frame arrives.
            radio.Write(0x7E, 0x00, 0x0D, 0x90, 0, 0, 0, 0, 0, 0, 0, 1, 0x12, 0x34, 0x01, (byte)'x', 0x00);
            // The payload holds all four bytes that escaping changes, so the module must unescape
            // them to return the payload as written.
            radio.WriteFrame(new byte[] { 0x90 }.Concat(RemoteBytes).Concat(new byte[] { 0x12, 0x34, 0x01, 0x7E, 0x7D, 0x11, 0x13, (byte)'!' }).ToArray());

            FrameReceivedEventArgs received = (FrameReceivedEventArgs)Seen();
            Assert.Equal(Remote, received.SourceSerialNumber);
            Assert.Equal(0x1234, received.SourceAddress);
            Assert.Equal(new byte[] { 0x7E, 0x7D, 0x11, 0x13, (byte)'!' }, received.Data);
            // The first Seen already held the good frame, and this check shows that the bad frame
            // raised nothing after it.
            Assert.Empty(seen);
        }

        [Fact]
        public void ModemStatusFrameRaisesModemStatusChanged()
        {
            module.ModemStatusChanged += (sender, e) => seen.Add(e.Status);
            Open();
            radio.WriteFrame(0x8A, 0x02);
            // Modem status byte 0x02 maps to ModemStatus.Associated.
            Assert.Equal(ModemStatus.Associated, Seen());
        }

        [Fact]
        public void IoSampleRaisesDataSampleReceivedInBitOrder_TruncatedRaisesNothing()
        {
            module.DataSampleReceived += (sender, e) => seen.Add(e);
            Open();
            // After the source serial and address 0x1234 come: options 0x01, one sample, digital
            // mask 0x0010, analog mask 0x05 (channels 0 and 2), digital levels 0x0010, and channel
            // 0 read as 0x0111. Channel 2 still needs two bytes.
            byte[] head = new byte[] { 0x92 }.Concat(RemoteBytes).Concat(new byte[] { 0x12, 0x34, 0x01, 0x01, 0x00, 0x10, 0x05, 0x00, 0x10, 0x01, 0x11 }).ToArray();
            // With only one byte for channel 2, this frame is too short and raises no event.
            radio.WriteFrame(head.Concat(new byte[] { 0x02 }).ToArray());
            radio.WriteFrame(head.Concat(new byte[] { 0x02, 0x22 }).ToArray());

            IODataSampleReceivedArgs sample = (IODataSampleReceivedArgs)Seen();
            Assert.Equal(Remote, sample.SourceSerialNumber);
            Assert.Equal(0x10, sample.DigitalChannelMask);
            Assert.Equal(0x10, sample.DigitalSample);
            // Analog values sit at their channel's index, so channels 0 and 2 fill slots 0 and 2
            // and the rest stay 0.
            Assert.Equal(new ushort[] { 0x0111, 0, 0x0222, 0, 0, 0, 0, 0 }, sample.AnalogSamples);
            Assert.Empty(seen);
        }

        [Fact]
        public void ApiModeTakesEscapeBytesAsData()
        {
            // In plain API mode, 0x7D is ordinary data. The checksum is 0xFF minus the low byte of
            // 0x8A + 0x7D (0x107), which gives 0xF8.
            ApiFrameBuilder builder = new ApiFrameBuilder(ApiMode.Api);
            foreach (byte b in new byte[] { 0x7E, 0x00, 0x02, 0x8A, 0x7D, 0xF8 })
                builder.Append(b);
            Assert.True(builder.IsComplete);
            Assert.Equal(new byte[] { 0x8A, 0x7D }, builder.GetApiFrame().FrameData);
        }

        [Fact]
        public async Task ProbeFindsARadioAt19200AndNoneOnASilentLine()
        {
            Task answer = Task.Run(() =>
            {
                // The probe sends one AT command, and the reply echoes its id and letters with
                // status 0.
                byte[] command = radio.ReadFrame();
                radio.WriteFrame(0x88, command[1], command[2], command[3], 0, 0x40, 0xA1, 0xB2, 0xC3);
            });
            Assert.True(XBeeModule.TestComPortForXbee(pair.Module, 19200, ApiMode.Escaped));
            await answer;
            // This time nothing answers, so the probe gives false once its wait runs out.
            Assert.False(XBeeModule.TestComPortForXbee(pair.Module, 19200, ApiMode.Escaped));
        }

        [Fact]
        public void DroppedCallbackIsNotCalled()
        {
            Open();
            byte dropped = module.SendCommand(XBeeCommand.FirmwareVersion, frame => seen.Add("dropped"));
            byte kept = module.SendCommand(XBeeCommand.HardwareVersion, frame => seen.Add("kept"));
            // After DropCallback, a reply with that frame id finds no callback.
            module.DropCallback(dropped);
            // The dropped reply is written first, so a wrongly kept callback would put "dropped"
            // ahead of "kept" and fail the next assertion.
            radio.WriteFrame(0x88, dropped, 0x56, 0x52, 0, 0x22, 0x70);
            radio.WriteFrame(0x88, kept, 0x48, 0x56, 0, 0x1E, 0x46);
            Assert.Equal("kept", Seen());
            Assert.Empty(seen);
        }
    }
}
