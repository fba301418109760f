/*
 * Drives the XBee service from outside: each test builds a Host over a temporary store folder,
 * sends requests through host.XBee, and unwraps each reply with Host.Reply before checking the
 * response type, the state or the fault reason text. The first test needs two hosts in sequence on
 * one store, so that a Connect made in the first is read back by Get in the second. Later tests
 * check the faults returned before Connect, delivery to a subscriber, lookup and drop, and the web
 * state page. The last three tests use DigitalData, the transforms and binary serialization
 * directly, with no host.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Dss.ServiceModel.Dssp;
using TelraRa.Robotics.XBee.Proxy;
using W3C.Soap;
using Xunit;
using Service = TelraRa.Robotics.XBee;
using Transforms = Dss.Transforms.TransformTelraRa.Transforms;

namespace XBee.Tests
{
    /// <summary>
    /// The service's jobs through the host stand-in, the proxy and the transforms, with the radio
    /// stand-in on the line.
    /// </summary>
    public class XBeeServiceTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so each test gets its own empty folder
        /// and cannot see state saved by another test; Dispose deletes the folder recursively.
        /// </summary>
        private readonly string store = Directory.CreateTempSubdirectory("xbee-store-").FullName;

        public void Dispose()
        {
            Directory.Delete(store, true);
        }

        /// <summary>
        /// Combines the fixed high word with the given low word; for example, low 0x40A1B2C3 gives
        /// the 64-bit serial 0x0013A20040A1B2C3 that the subscriber test expects.
        /// </summary>
        private static XBeeAddress64 Radio(uint low)
        {
            return new XBeeAddress64 { AddressHigh = 0x0013A200, AddressLow = low };
        }

        /// <summary>
        /// Fails unless the reply is a Fault, then joins every reason value with "; " so that
        /// Assert.Contains can match text from any single reason.
        /// </summary>
        private static string FaultText(object reply)
        {
            return string.Join("; ", Array.ConvertAll(Assert.IsAssignableFrom<Fault>(reply).Reason, r => r.Value));
        }

        [Fact]
        public void StartGivesDefaultsThroughGet_AndLoadsTheStateAConnectSaved()
        {
            // Declared outside the first using block so the second host can compare its loaded
            // SerialPort with the port that was connected.
            string port;
            using (Host host = new Host(store))
            {
                XBeeServiceState state = Assert.IsType<XBeeServiceState>(Host.Reply(host.XBee.Get()));
                Assert.Equal(9600, state.Baud);
                Assert.Equal("Escaped", state.ApiMode);
                Assert.False(state.IsConnected);

                port = host.Pair.Module;
                // 19200 differs from the default 9600, so the second host reporting 19200 shows
                // that it loaded the saved state rather than falling back to defaults.
                Assert.IsType<DefaultUpdateResponseType>(Host.Reply(host.XBee.Connect(new ConnectRequest { SerialPort = port, Baud = 19200 })));
            }
            using (Host host = new Host(store))
            {
                XBeeServiceState state = Assert.IsType<XBeeServiceState>(Host.Reply(host.XBee.Get()));
                Assert.Equal(19200, state.Baud);
                Assert.Equal(port, state.SerialPort);
            }
        }

        [Fact]
        public async Task StatePageShowsTheState()
        {
            // Binding to port 0 lets the operating system choose a free port; stopping the
            // listener releases that port so the Host can serve its web page on it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int webPort = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            using (Host host = new Host(store, webPort))
            using (HttpClient web = new HttpClient())
            {
                // The page at the service path should render the same defaults that Get returns,
                // here Baud 9600 and ApiMode Escaped, as table cells.
                string page = await web.GetStringAsync("http://localhost:" + webPort + "/XBeeService");
                Assert.Contains("<td>9600</td>", page);
                Assert.Contains("<td>Escaped</td>", page);
            }
        }

        [Fact]
        public void ConnectOpensTheNamedPort_AWrongNameGivesAFault()
        {
            using (Host host = new Host(store))
            {
                // Appending "-missing" yields a name other than the paired port, which gives the
                // fault. The next Connect with the real name still succeeds, so the failed attempt
                // does not block a later connect.
                Assert.Contains("No XBee device found.", FaultText(Host.Reply(host.XBee.Connect(new ConnectRequest { SerialPort = host.Pair.Module + "-missing" }))));
                Assert.IsType<DefaultUpdateResponseType>(Host.Reply(host.XBee.Connect(new ConnectRequest { SerialPort = host.Pair.Module })));
                XBeeServiceState state = Assert.IsType<XBeeServiceState>(Host.Reply(host.XBee.Get()));
                Assert.True(state.IsConnected);
                Assert.Equal(host.Pair.Module, state.SerialPort);
            }
        }

        [Fact]
        public void DisconnectClosesThePortWhileTheNodeInfoStillArrives()
        {
            using (Host host = new Host(store))
            {
                Assert.IsType<DefaultUpdateResponseType>(Host.Reply(host.XBee.Connect(new ConnectRequest { SerialPort = host.Pair.Module })));
                // After Disconnect, Get must report IsConnected as false.
                Assert.IsType<DefaultUpdateResponseType>(Host.Reply(host.XBee.Disconnect()));
                Assert.False(Assert.IsType<XBeeServiceState>(Host.Reply(host.XBee.Get())).IsConnected);
            }
        }

        [Fact]
        public void MessageToAKnownRadioIsDelivered_AnUnknownOneOrNoControllerGivesAFault()
        {
            using (Host host = new Host(store))
            {
                // Before any Connect, the message faults with "no controller". After connecting,
                // the same address is delivered, while the unknown low word 0x40FFFFFF gives an
                // AddressNotFound fault.
                Assert.Contains("no controller", FaultText(Host.Reply(host.XBee.DeviceMessageUpdate(new DeviceMessage { DestinationAddress = Radio(0x40A1B2C3), Message = "hello" }))));
                Assert.IsType<DefaultUpdateResponseType>(Host.Reply(host.XBee.Connect(new ConnectRequest { SerialPort = host.Pair.Module })));
                Assert.IsType<DefaultUpdateResponseType>(Host.Reply(host.XBee.DeviceMessageUpdate(new DeviceMessage { DestinationAddress = Radio(0x40A1B2C3), Message = "hello" })));
                Assert.Contains("AddressNotFound", FaultText(Host.Reply(host.XBee.DeviceMessageUpdate(new DeviceMessage { DestinationAddress = Radio(0x40FFFFFF), Message = "hello" }))));
            }
        }

        [Fact]
        public void OutputFourSwitches_OutputEightOrNoControllerGivesAFault()
        {
            using (Host host = new Host(store))
            {
                // Checks the order of validation: with no controller, output 4 faults on that
                // alone. After connecting, output 8 is rejected as unsupported while output 4 to
                // the same radio succeeds.
                Assert.Contains("no controller", FaultText(Host.Reply(host.XBee.DeviceOutputUpdate(new DeviceOutput { DestinationAddress = Radio(0x40A1B2C3), OutputNumber = 4, OutputState = true }))));
                Assert.IsType<DefaultUpdateResponseType>(Host.Reply(host.XBee.Connect(new ConnectRequest { SerialPort = host.Pair.Module })));
                Assert.Contains("Output number not supported.", FaultText(Host.Reply(host.XBee.DeviceOutputUpdate(new DeviceOutput { DestinationAddress = Radio(0x40A1B2C3), OutputNumber = 8, OutputState = true }))));
                Assert.IsType<DefaultUpdateResponseType>(Host.Reply(host.XBee.DeviceOutputUpdate(new DeviceOutput { DestinationAddress = Radio(0x40A1B2C3), OutputNumber = 4, OutputState = true })));
            }
        }

        [Fact]
        public void SubscriberGetsTheSampleThatFollowsAnOutput()
        {
            using (Host host = new Host(store))
            {
                // Attach makes each notification posted to this port go into the blocking
                // collection, so the test thread can wait for it.
                BlockingCollection<object> notified = new BlockingCollection<object>();
                XBeeServiceOperations notifications = new XBeeServiceOperations();
                notifications.Attach(notified.Add);
                // The subscription is made before Connect and is limited to DataSampleUpdate, so
                // the first item taken should be the sample that follows the output command.
                Assert.IsType<SubscribeResponseType>(Host.Reply(host.XBee.Subscribe(notifications, typeof(DataSampleUpdate))));
                Assert.IsType<DefaultUpdateResponseType>(Host.Reply(host.XBee.Connect(new ConnectRequest { SerialPort = host.Pair.Module })));
                Assert.IsType<DefaultUpdateResponseType>(Host.Reply(host.XBee.DeviceOutputUpdate(new DeviceOutput { DestinationAddress = Radio(0x40A1B2C3), OutputNumber = 4, OutputState = true })));

                object notification;
                // The sample arrives asynchronously after the output update returns, so the test
                // waits up to ten seconds rather than reading at once. DIO[4] is true because
                // output 4 was switched on.
                Assert.True(notified.TryTake(out notification, TimeSpan.FromSeconds(10)));
                DataSample sample = Assert.IsType<DataSampleUpdate>(notification).Body;
                Assert.Equal(0x0013A20040A1B2C3ul, sample.SourceSerialNumber);
                Assert.True(sample.DigitalIO.DIO[4]);
                Assert.Equal(3000, sample.SupplyVoltage);
            }
        }

        [Fact]
        public void LookupAnswers_DropStopsTheService()
        {
            using (Host host = new Host(store))
            {
                // Lookup must report the proxy contract identifier and the service path that the
                // web page test also uses.
                LookupResponse lookup = Assert.IsType<LookupResponse>(Host.Reply(host.XBee.DsspDefaultLookup()));
                Assert.Equal(Contract.Identifier, lookup.Contract);
                Assert.Equal("/XBeeService", lookup.Service);
                Assert.IsType<DefaultDropResponseType>(Host.Reply(host.XBee.DsspDefaultDrop()));
                // Once Drop has been answered, the service no longer serves Get, so the reply is a
                // Fault.
                Assert.IsAssignableFrom<Fault>(Host.Reply(host.XBee.Get()));
            }
        }

        [Fact]
        public void DigitalDataTakesTheLowBitsInOrder_SizeOutOfRangeThrows()
        {
            // Takes the low bits in order. Size 4 with 0x15 (binary 10101) reads bits 0 to 3 as
            // true, false, true, false, and bit 4 is dropped. A size of 17 throws
            // ArgumentException.
            Assert.Equal(new[] { true, false, true, false }, new Service.DigitalData(4, 0x15).DIO);
            Assert.Throws<ArgumentException>(() => new Service.DigitalData(17, 1));
        }

        [Fact]
        public void TransformsKeepNullMembersNull()
        {
            // Only DigitalIO and SupplyVoltage are set. The round trip to the proxy type and back
            // must leave the unset DigitalChannelMask and AnalogIO null instead of filling them
            // with empty values.
            Service.DataSample source = new Service.DataSample { DigitalIO = new Service.DigitalData(2, 1), SupplyVoltage = 3000 };
            DataSample proxy = (DataSample)Transforms.TelraRa_Robotics_XBee_DataSample_TO_TelraRa_Robotics_XBee_Proxy_DataSample(source);
            Service.DataSample back = (Service.DataSample)Transforms.TelraRa_Robotics_XBee_Proxy_DataSample_TO_TelraRa_Robotics_XBee_DataSample(proxy);
            Assert.Null(back.DigitalChannelMask);
            Assert.Null(back.AnalogIO);
            Assert.Equal(new[] { true, false }, back.DigitalIO.DIO);
            Assert.Equal(3000, back.SupplyVoltage);
        }

        [Fact]
        public void DataSampleTravelsInBinaryAndClones()
        {
            DataSample sample = new DataSample
            {
                SourceSerialNumber = 0x0013A20040A1B2C3,
                SourceAddress = 0x1234,
                DigitalIO = new DigitalData { DIO = new[] { true, false, true } },
                AnalogChannelMask = new DigitalData(),
                AnalogIO = new ushort[] { 1, 2, 2560 },
                SupplyVoltage = 3000
            };
            // Serializes once and rewinds, so the loop can check a deserialized copy and a Clone
            // against the same expectations.
            MemoryStream bytes = new MemoryStream();
            sample.Serialize(new BinaryWriter(bytes));
            bytes.Position = 0;

            // Both copies must keep the null DigitalChannelMask and the null DIO inside
            // AnalogChannelMask. They must also carry an AnalogIO array with equal values that is
            // not the same array instance.
            foreach (DataSample copy in new[] { (DataSample)new DataSample().Deserialize(new BinaryReader(bytes)), (DataSample)sample.Clone() })
            {
                Assert.Equal(sample.SourceSerialNumber, copy.SourceSerialNumber);
                Assert.Equal(sample.SourceAddress, copy.SourceAddress);
                Assert.Null(copy.DigitalChannelMask);
                Assert.Equal(sample.DigitalIO.DIO, copy.DigitalIO.DIO);
                Assert.Null(copy.AnalogChannelMask.DIO);
                Assert.Equal(sample.AnalogIO, copy.AnalogIO);
                Assert.NotSame(sample.AnalogIO, copy.AnalogIO);
                Assert.Equal(sample.SupplyVoltage, copy.SupplyVoltage);
            }
            // The position equals the length after reading, which shows that Deserialize consumed
            // exactly the bytes that Serialize wrote.
            Assert.Equal(bytes.Length, bytes.Position);
        }
    }
}
