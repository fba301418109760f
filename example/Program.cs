// The start: a short host program doing the service host's part. It starts the node, creates the
// XBee service through its proxy, subscribes to its data samples and posts one command a line.
// Usage: Example [WEBPORT [STOREFOLDER]]
using System;
using System.IO;
using System.Linq;
using Microsoft.Ccr.Core;
using Microsoft.Dss.Core;
using Microsoft.Dss.ServiceModel.Dssp;
using Microsoft.Dss.Services.Constructor;
using TelraRa.Robotics.XBee.Proxy;
using W3C.Soap;

namespace Example
{
    static class Program
    {
        /// <summary>
        /// Every wait on a reply uses this limit; when Receive gives null after it, Describe prints
        /// no reply.
        /// </summary>
        static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        static int Main(string[] args)
        {
            // With no arguments the web port is 50000 and the store is a mountpoint folder under
            // the current directory; a port that is not a number throws FormatException here,
            // outside the loop's catch, and ends the program.
            int webPort = args.Length > 0 ? int.Parse(args[0]) : 50000;
            string store = args.Length > 1 ? args[1] : Path.Combine(Environment.CurrentDirectory, "mountpoint");
            DssNode node = DssNode.Start(webPort, store);
            // Anything but a CreateResponse, including a Fault or null on timeout, is printed and
            // ends the program with exit code 1.
            object created = Contract.CreateService(node.ConstructorPort).Receive(Timeout);
            if (!(created is CreateResponse))
            {
                Console.WriteLine("The service was not created: " + Describe(created));
                return 1;
            }
            string address = ((CreateResponse)created).Service;
            CombinedOperationsPort xbee = new CombinedOperationsPort();
            // Join binds the combined proxy port to the created service's path, so operations
            // posted on xbee.XBeeServiceOperations reach that service.
            node.Join(xbee, address);
            Console.WriteLine("XBee service at " + address + ", state page http://localhost:" + webPort + address);

            XBeeServiceOperations notifications = new XBeeServiceOperations();
            // This second operations port only receives notifications, and the cast assumes each
            // item is a DataSampleUpdate, the one type named in the subscribe below; any other
            // item would throw InvalidCastException inside the handler.
            notifications.Attach(item =>
            {
                DataSample sample = ((DataSampleUpdate)item).Body;
                // The serial number prints as two 8-digit hex halves, high 32 bits first, in the
                // SH:SL form that send and output take: 0x0013A20040A1B2C3 prints
                // 0013A200:40A1B2C3. The DIO array prints as 1s and 0s in array order.
                Console.WriteLine("sample from {0:X8}:{1:X8}: digital {2}, supply {3} mV",
                    sample.SourceSerialNumber >> 32, sample.SourceSerialNumber & 0xFFFFFFFF,
                    string.Concat(sample.DigitalIO.DIO.Select(on => on ? '1' : '0')), sample.SupplyVoltage);
            });
            Console.WriteLine("subscribe: " + Describe(xbee.XBeeServiceOperations.Subscribe(notifications, typeof(DataSampleUpdate)).Receive(Timeout)));
            Console.WriteLine("commands: connect [PORT [BAUD [MODE]]], disconnect, get, send SH:SL TEXT, output SH:SL N on|off, lookup, drop, quit");

            string command;
            // Reading stops at end of input or at a line that is quit once trimmed, so quit with
            // surrounding spaces also ends the loop.
            while ((command = Console.ReadLine()) != null && command.Trim() != "quit")
            {
                // RemoveEmptyEntries keeps repeated spaces from making empty words; a blank line
                // gives no words and prints an empty line.
                string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    // Bad input raised inside Post lands in the catch and prints ? with the line:
                    // a missing word (IndexOutOfRangeException), a bad number or an unknown
                    // command (FormatException), or a number too large (OverflowException); other
                    // exceptions end the program.
                    Console.WriteLine(words.Length == 0 ? "" : Describe(Post(xbee.XBeeServiceOperations, words, command)));
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is OverflowException)
                {
                    Console.WriteLine("? " + command);
                }
            }
            node.Stop();
            return 0;
        }

        /// <summary>
        /// Builds the operation named by the first word, posts it through the proxy and waits on
        /// its reply port; an unknown word throws FormatException for Main to report.
        /// </summary>
        static object Post(XBeeServiceOperations xbee, string[] words, string command)
        {
            PortSet reply;
            switch (words[0])
            {
                case "connect":
                    // Missing words are sent as null for the port and mode and 0 for the baud; a
                    // baud that is not a number throws FormatException.
                    reply = xbee.Connect(new ConnectRequest
                    {
                        SerialPort = words.Length > 1 ? words[1] : null,
                        Baud = words.Length > 2 ? int.Parse(words[2]) : 0,
                        ApiMode = words.Length > 3 ? words[3] : null
                    });
                    break;
                case "disconnect": reply = xbee.Disconnect(); break;
                case "get": reply = xbee.Get(); break;
                case "send":
                    // The address is parsed first, so a bad one throws before the message is read.
                    // The message is the rest of the raw line after the address, so "send
                    // 13A200:40A1B2C3 hello  world" sends "hello  world" with its inner spacing
                    // kept.
                    reply = xbee.DeviceMessageUpdate(new DeviceMessage
                    {
                        DestinationAddress = Address(words[1]),
                        Message = command.Substring(command.IndexOf(words[1]) + words[1].Length).Trim()
                    });
                    break;
                case "output":
                    // OutputState is true only for the exact word on, so On or 1 turns the output
                    // off; an output number above 255 throws OverflowException.
                    reply = xbee.DeviceOutputUpdate(new DeviceOutput
                    {
                        DestinationAddress = Address(words[1]),
                        OutputNumber = byte.Parse(words[2]),
                        OutputState = words[3] == "on"
                    });
                    break;
                case "lookup": reply = xbee.DsspDefaultLookup(); break;
                case "drop": reply = xbee.DsspDefaultDrop(); break;
                default: throw new FormatException();
            }
            return reply.Receive(Timeout);
        }

        /// <summary>
        /// Parses SH:SL as two hex halves: 13A200:40A1B2C3 gives AddressHigh 0x0013A200 and
        /// AddressLow 0x40A1B2C3. Without a colon halves[1] throws IndexOutOfRangeException, and a
        /// half over 8 hex digits throws OverflowException.
        /// </summary>
        static XBeeAddress64 Address(string text)
        {
            string[] halves = text.Split(':');
            return new XBeeAddress64 { AddressHigh = Convert.ToUInt32(halves[0], 16), AddressLow = Convert.ToUInt32(halves[1], 16) };
        }

        /// <summary>
        /// Describes a reply in one line. Null, a Fault, a service state or a lookup response each
        /// get their own text; anything else, such as a subscribe or update response, prints OK.
        /// </summary>
        static string Describe(object reply)
        {
            XBeeServiceState state = reply as XBeeServiceState;
            LookupResponse lookup = reply as LookupResponse;
            if (reply == null)
                return "no reply";
            if (reply is Fault)
                return "Fault: " + string.Join("; ", ((Fault)reply).Reason.Select(r => r.Value.Split('\n')[0].Trim()));
            if (state != null)
                return string.Format("Baud {0}, ApiMode {1}, SerialPort {2}, IsConnected {3}", state.Baud, state.ApiMode, state.SerialPort, state.IsConnected);
            if (lookup != null)
                return "contract " + lookup.Contract + ", service " + lookup.Service;
            return "OK";
        }
    }
}
