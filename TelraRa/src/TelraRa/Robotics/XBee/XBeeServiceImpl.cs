using System;
using System.Linq;
using System.IO.Ports;
using System.Diagnostics;
using System.Threading;

using Microsoft.Dss.Core.Attributes;
using Microsoft.Dss.ServiceModel.Dssp;
using Microsoft.Dss.ServiceModel.DsspServiceBase;
using submgr = Microsoft.Dss.Services.SubscriptionManager;
using Microsoft.Ccr.Core;

using W3C.Soap;

using Grommet.Net.XBee;

namespace TelraRa.Robotics.XBee
{
    /// <summary>
    /// XBee specific event arguments for logging events
    /// </summary>
    public class LogEventArgs : EventArgs
    {
        private string m_Message;
        /// <summary>
        /// Creates the LogEventArgs object
        /// </summary>
        public LogEventArgs(string senderName, string msg)
            : base()
        {
            m_Message = string.Format("{0}: {1}", senderName, msg);
        }

        /// <summary>
        /// This is the message that will be logged.
        /// </summary>
        public string Message
        {
            get
            {
                return m_Message;
            }
        }
    }

    /// <summary>
    /// XBee specific event arguments for the data sample receved event
    /// </summary>
    public class DataSampleReceivedArgs : EventArgs
    {
        /// <summary>
        /// The source's 64-bit serial address.
        /// </summary>
        public ulong SourceSerialNumber
        {
            get; set;
        }

        /// <summary>
        /// The source's 16-bit network address.
        /// </summary>
        public ushort SourceAddress
        {
            get; set;
        }

        /// <summary>
        /// A bitmask indicating which digital I/O channels are active.
        /// </summary>
        public DigitalData DigitalChannelMask
        {
            get; set;
        }

        /// <summary>
        /// A bitmask indicating the digital I/O states.
        /// </summary>
        public DigitalData DigitalIO
        {
            get; set;
        }

        /// <summary>
        /// A bitmask indicating which analog inputs are active.
        /// </summary>
        public DigitalData AnalogChannelMask
        {
            get; set;
        }

        /// <summary>
        /// An array of analog input values.
        /// </summary>
        public ushort []AnalogIO
        {
            get;set;
        }

        /// <summary>
        /// Creates the object.
        /// </summary>
        public DataSampleReceivedArgs(ulong sourceSerialNumber, ushort sourceAddress, 
            ushort digitalChannelMask, ushort digitalSample, 
            byte analogChannelMask, ushort []analogSamples)
            : base()
        {
            SourceSerialNumber = sourceSerialNumber;
            SourceAddress = sourceAddress;
            // The digital lines are read as 13 bits and the analog mask as 8, so higher bits in
            // the incoming values fall outside these views.
            DigitalChannelMask = new DigitalData(13, digitalChannelMask);
            DigitalIO = new DigitalData(13, digitalSample);
            AnalogChannelMask = new DigitalData(8, analogChannelMask);
            // Keeps the caller's array as it is, so changes made through either reference show in
            // both.
            AnalogIO = analogSamples;
        }
    }

    /// <summary>
    /// This class encapsulates the XBee module and translates
    /// XBee events to calls to the controller that use the XBee
    /// </summary>
    class XBeeServiceImpl
    {
        public event EventHandler<DataSampleReceivedArgs> DataSampleReceived;

        XBeeModule _xbee = null;
        private static string s_controllerClass = "XBeeService";

        /// <summary>
        /// Returns the first port that answers the probe, in the order GetPortNames lists them.
        /// Returns null when there are no ports or none respond. Each candidate is opened in turn,
        /// so a busy port just fails its test.
        /// </summary>
        public static string FindXBeeDevice(int baud, string apiMode)
        {
            string portName = null;
            string[] comports = SerialPort.GetPortNames();
            foreach (string s in comports)
            {
                if (TestXBeeDevice(s, baud, apiMode))
                {
                    portName = s;
                    break;
                }
            }
            return portName;
        }

        public static bool TestXBeeDevice(string portName, int baud, string apiMode)
        {
            // The mode name is matched without regard to case, for example "api" or "API". A name
            // that is not in ApiMode throws ArgumentException instead of returning false.
            ApiMode mode = (ApiMode)Enum.Parse(typeof(ApiMode), apiMode, true);
            return XBeeModule.TestComPortForXbee(portName, baud, mode);
        }

        AutoResetEvent _serialCommCompleteEvent = new AutoResetEvent(false);

        public XBeeServiceImpl(string portName, int baud, string apiMode)
        {
            ApiMode mode = (ApiMode)Enum.Parse(typeof(ApiMode), apiMode, true);
            // The port is only built here and is opened later by Connect.
            _xbee = new XBeeModule(new SerialPort(portName, baud), mode);
            _xbee.DataSampleReceived += new IODataSampleReceivedHandler(Xbee_DataSampleReceived);
            _xbee.SerialPort.ErrorReceived += new SerialErrorReceivedEventHandler(SerialPort_ErrorReceived);
        }

        /// <summary>
        /// The name of the XBee controller class.
        /// </summary>
        public string Class
        {
            get
            {
                return s_controllerClass;
            }
        }

        /// <summary>
        /// The name of the com port that the XBee device is connected to.
        /// </summary>
        public string ComPortName
        {
            get
            {
                return _xbee.SerialPort.PortName;
            }
        }

        /// <summary>
        /// Sends a string to the destination XBee identified by its serial number.
        /// </summary>
        /// <param name="message">Message to send.</param>
        public void SendMessageToEndPoint(DeviceMessageUpdate message)
        {
            XBeeAddress64 addr = message.Body.DestinationAddress;
            // Returns as soon as the frame is queued. The caller's response port is answered later
            // from the delivery-status callback, exactly once, with either a fault or a default
            // response.
            _xbee.SendString(addr.Address64Bit, addr.Address16Bit, message.Body.Message, 
                delegate(ApiFrame frame)
                { 
                    //asynchronuous notification on transmition status
                    ZigBeeTransmitStatus responseFrame = (ZigBeeTransmitStatus)frame;
                    if (responseFrame.DeliveryStatus != ZigBeeTransmitStatus.Status.Success)
                    {
                        SoapFault fault = new SoapFault(string.Format(
                            "SendMessageToEndPoint: Failed to send message to device SH=0x{0:x}, SL=0x{1:x}: {2}",
                            message.Body.DestinationAddress.AddressHigh, message.Body.DestinationAddress.AddressLow,
                            responseFrame.DeliveryStatus.ToString()));
                        Trace.WriteLine(fault.ToString());
                        message.ResponsePort.Post(fault);
                    }
                    else 
                    {
                        message.ResponsePort.Post(new DefaultUpdateResponseType());
                    }

                });
        }

        /// <summary>
        /// Sends a command to the destination XBee to turn one of its
        /// digital outputs on or off.
        /// </summary>
        /// <param name="message"></param>
        public void SendDigitalOutputToEndPoint(DeviceOutputUpdate message)
        {
            XBeeAddress64 addr = message.Body.DestinationAddress;
            // Zero means no output was chosen. Numbers 8 and 9, and anything above 13, have no
            // mapping and are rejected below.
            XBeeCommand cmd = 0;
            byte value = 0;
            switch (message.Body.OutputNumber)
            {
                case 0: cmd = XBeeCommand.ADio0Configuration; break;
                case 1: cmd = XBeeCommand.ADio1Configuration; break;
                case 2: cmd = XBeeCommand.ADio2Configuration; break;
                case 3: cmd = XBeeCommand.ADio3Configuration; break;
                case 4: cmd = XBeeCommand.Dio4Configuration; break;
                case 5: cmd = XBeeCommand.Dio5Configuration; break;
                case 6: cmd = XBeeCommand.Dio6Configuration; break;
                case 7: cmd = XBeeCommand.Dio7Configuration; break;
                case 10: cmd = XBeeCommand.Pwm0Configuration; break;
                case 11: cmd = XBeeCommand.Dio11Configuration; break;
                case 12: cmd = XBeeCommand.Dio12Configuration; break;
                case 13: cmd = XBeeCommand.Dio13Configuration; break;
            }
            if (cmd == 0)
            {
                throw new ArgumentException("Output number not supported.");
            }
            if (message.Body.OutputState == true)
            {
                // The output is set by reconfiguring the pin as a digital output with a high or
                // low level, not by writing a level to a pin that is already configured.
                value = (byte)ATCmdCfgDigitalIO.DigitalOut_HighInitiallyOn;
            }
            else
            {
                value = (byte)ATCmdCfgDigitalIO.DigitalOut_LowInitiallyOff;
            }

            // As with text messages, the request is answered only when the remote command response
            // arrives, and only a status of OK counts as success.
            _xbee.SendRemoteCommand(addr.Address64Bit, addr.Address16Bit, cmd, value,
                delegate(ApiFrame frame)
                {
                    //asynchronuous notification on transmition status
                    RemoteCommandResponse responseFrame = (RemoteCommandResponse)frame;
                    if (responseFrame.RemoteCommandStatus != RemoteCommandStatus.OK)
                    {
                        SoapFault fault = new SoapFault(string.Format(
                            "SendDigitalOutputToEndPoint: Failed to send output update message to device SH=0x{0:x}, SL=0x{1:x}: {2}",
                            message.Body.DestinationAddress.AddressHigh, message.Body.DestinationAddress.AddressLow,
                            responseFrame.RemoteCommandStatus.ToString()));
                        Trace.WriteLine(fault.ToString());
                        message.ResponsePort.Post(fault);
                    }
                    else 
                    { 
                        message.ResponsePort.Post(new DefaultUpdateResponseType()); 
                    }

                });
        }

        //handler for any received data from another node.
        void Xbee_DataSampleReceived(object sender, IODataSampleReceivedArgs e)
        {
            // The 64-bit serial number is printed as its upper and lower 32-bit halves, for
            // example 0x0013A200_40522BAA prints as SH=0x13a200, SL=0x40522baa.
            Trace.WriteLine(string.Format("Data sample received from Addr={0:x}, SH=0x{1:x}, SL=0x{2:x}", 
                e.SourceAddress, e.SourceSerialNumber >> 32, e.SourceSerialNumber & 0xFFFFFFFF));
            // Copying the delegate first means a subscriber removed on another thread between the
            // null check and the call cannot cause a null invocation.
            EventHandler<DataSampleReceivedArgs> handler = this.DataSampleReceived;
            if (handler != null)
            {
                handler(this, new DataSampleReceivedArgs(e.SourceSerialNumber,
                    e.SourceAddress, e.DigitalChannelMask, e.DigitalSample, 
                    e.AnalogChannelMask, e.AnalogSamples));
            }
        }

        //Generic handler for errors reported by the serial port driver.
        void SerialPort_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            // Serial errors are only logged; requests still waiting for a callback are not failed
            // here.
            Trace.WriteLine(string.Format("Serial communications error: {0}", e.ToString()));
        }

        public bool IsConnected
        {
            // Reports only whether the port is open, not whether any module on it is answering.
            get { return _xbee.SerialPort.IsOpen; }
        }

        public void Connect()
        {
            _xbee.Open();
        }

        public void Disconnect()
        {
            _xbee.Close();
        }
    }
}
