/*
 * Defines the message bodies and DSSP operation types that clients use to talk to an XBee service:
 * connect and disconnect requests, the service state, outgoing text messages, incoming data
 * samples and remote digital output commands. Each body class implements IDssSerializable with a
 * Serialize/Deserialize pair that writes and reads its fields in one fixed order, plus CopyTo and
 * Clone for independent copies. Nested bodies (XBeeAddress64, DigitalData) write themselves inline
 * inside their containers, with no length prefix of their own. A nullable field is written as a
 * presence byte followed by its value, and an array also carries counts ahead of its elements. The
 * operation classes at the end pair each body with a response PortSet, so a sender posts an
 * operation and waits on that port for either a reply or a Fault.
 */
using Microsoft.Dss.Core.DsspHttp;
using System;
using Microsoft.Ccr.Core;
using Microsoft.Dss.ServiceModel.Dssp;
using W3C.Soap;
using System.Xml.Serialization;
using IDssSerializable = Microsoft.Dss.Core.IDssSerializable;

using Microsoft.Dss.Core.Attributes;
using System.ComponentModel;

namespace TelraRa.Robotics.XBee.Proxy
{
    
    
    /// <summary>
    /// Carries the serial settings for a Connect operation. The binary form is Baud as a 4-byte
    /// little-endian int, then ApiMode and then SerialPort, each as a presence byte optionally
    /// followed by a length-prefixed string. Serialize and Deserialize must keep this order in
    /// step.
    /// </summary>
    [XmlRoot(Namespace="http://schemas.telrara.com/2010/05/xbeeservice.html", ElementName="ConnectRequest")]
    [DataContract(Namespace="http://schemas.telrara.com/2010/05/xbeeservice.html")]
    public class ConnectRequest: IDssSerializable, System.ICloneable
    {
        
        private int _Baud;
        
        private string _ApiMode;
        
        private string _SerialPort;
        
        public ConnectRequest()
        {
        }
        
        ///<summary>
        ///Baud
        ///</summary>
        [DataMember(Order=-1)]
        public int Baud
        {
            get
            {
                return _Baud;
            }
            set
            {
                _Baud = value;
            }
        }
        
        ///<summary>
        ///ApiMode
        ///</summary>
        [DataMember(Order=-1)]
        public string ApiMode
        {
            get
            {
                return _ApiMode;
            }
            set
            {
                _ApiMode = value;
            }
        }
        
        ///<summary>
        ///SerialPort
        ///</summary>
        [DataMember(Order=-1)]
        public string SerialPort
        {
            get
            {
                return _SerialPort;
            }
            set
            {
                _SerialPort = value;
            }
        }
        
        /// <summary>
        /// The cast throws InvalidCastException when target is not a ConnectRequest. Strings are
        /// immutable, so copying their references is enough to make the target independent of this
        /// instance.
        /// </summary>
        public virtual void CopyTo(IDssSerializable target)
        {
            ConnectRequest typedTarget = ((ConnectRequest)(target));
            typedTarget._Baud = _Baud;
            typedTarget._ApiMode = _ApiMode;
            typedTarget._SerialPort = _SerialPort;
        }
        
        /// <summary>
        /// Builds a fresh instance and fills it through CopyTo, so any field added to CopyTo is
        /// cloned too.
        /// </summary>
        public virtual object Clone()
        {
            ConnectRequest clone = new ConnectRequest();
            CopyTo(clone);
            return clone;
        }
        
        /// <summary>
        /// Example: Baud 9600, ApiMode null, SerialPort "COM3" gives 4 bytes for Baud, one 0 byte
        /// for the missing ApiMode, one 1 byte for SerialPort, one length byte and 4 UTF-8 bytes
        /// for the text: 11 bytes in all.
        /// </summary>
        public virtual void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(_Baud);
            // BinaryWriter.Write(string) throws on null, so a null string is recorded only as the
            // single 0 byte and nothing else is written for it.
            if ((_ApiMode == null))
            {
                writer.Write(((byte)(0)));
            }
            else
            {
                writer.Write(((byte)(1)));
                writer.Write(_ApiMode);
            }
            if ((_SerialPort == null))
            {
                writer.Write(((byte)(0)));
            }
            else
            {
                writer.Write(((byte)(1)));
                writer.Write(_SerialPort);
            }
        }
        
        /// <summary>
        /// Reads the fields in exactly the order Serialize wrote them. When a presence byte is 0,
        /// the field is not assigned and keeps whatever this instance already held, which is null
        /// on a newly constructed object. The method returns this so callers can cast the result
        /// directly.
        /// </summary>
        public virtual object Deserialize(System.IO.BinaryReader reader)
        {
            _Baud = reader.ReadInt32();
            // Any nonzero byte counts as present, not only the 1 that Serialize writes.
            if ((reader.ReadByte() != 0))
            {
                _ApiMode = reader.ReadString();
            }
            if ((reader.ReadByte() != 0))
            {
                _SerialPort = reader.ReadString();
            }
            return this;
        }
    }
    
    
    /// <summary>
    /// Body of a Disconnect operation with no fields. Its binary form is zero bytes, so Serialize
    /// writes nothing and Deserialize reads nothing.
    /// </summary>
    [XmlRoot(Namespace="http://schemas.telrara.com/2010/05/xbeeservice.html", ElementName="DisconnectRequest")]
    [DataContract(Namespace="http://schemas.telrara.com/2010/05/xbeeservice.html")]
    public class DisconnectRequest: IDssSerializable, System.ICloneable
    {
        
        public DisconnectRequest()
        {
        }
        
        public virtual void CopyTo(IDssSerializable target)
        {
            // Nothing is copied, but the cast still throws InvalidCastException for a target of
            // another type.
            DisconnectRequest typedTarget = ((DisconnectRequest)(target));
        }
        
        public virtual object Clone()
        {
            DisconnectRequest clone = new DisconnectRequest();
            CopyTo(clone);
            return clone;
        }
        
        public virtual void Serialize(System.IO.BinaryWriter writer)
        {
        }
        
        public virtual object Deserialize(System.IO.BinaryReader reader)
        {
            return this;
        }
    }
    
    /// <summary>
    /// Snapshot of the service returned by the Get operation. Its binary layout matches
    /// ConnectRequest's, with one extra byte for IsConnected at the end.
    /// </summary>
    [XmlRoot(Namespace="http://schemas.telrara.com/2010/05/xbeeservice.html", ElementName="XBeeServiceState")]
    [DataContract(Namespace="http://schemas.telrara.com/2010/05/xbeeservice.html")]
    public class XBeeServiceState: IDssSerializable, System.ICloneable
    {
        
        private int _Baud;
        
        private string _ApiMode;
        
        private string _SerialPort;
        
        private bool _IsConnected;
        
        public XBeeServiceState()
        {
        }
        
        ///<summary>
        ///Baud
        ///</summary>
        [DataMember(Order=-1)]
        public int Baud
        {
            get
            {
                return _Baud;
            }
            set
            {
                _Baud = value;
            }
        }
        
        ///<summary>
        ///ApiMode
        ///</summary>
        [DataMember(Order=-1)]
        public string ApiMode
        {
            get
            {
                return _ApiMode;
            }
            set
            {
                _ApiMode = value;
            }
        }
        
        ///<summary>
        ///SerialPort
        ///</summary>
        [DataMember(Order=-1)]
        public string SerialPort
        {
            get
            {
                return _SerialPort;
            }
            set
            {
                _SerialPort = value;
            }
        }
        
        ///<summary>
        ///IsConnected
        ///</summary>
        [DataMember(Order=-1)]
        public bool IsConnected
        {
            get
            {
                return _IsConnected;
            }
            set
            {
                _IsConnected = value;
            }
        }
        
        /// <summary>
        /// Copies the same three settings as ConnectRequest.CopyTo, plus the connection flag. Every
        /// field is a value type or an immutable string, so the target shares no mutable data with
        /// this instance.
        /// </summary>
        public virtual void CopyTo(IDssSerializable target)
        {
            XBeeServiceState typedTarget = ((XBeeServiceState)(target));
            typedTarget._Baud = _Baud;
            typedTarget._ApiMode = _ApiMode;
            typedTarget._SerialPort = _SerialPort;
            typedTarget._IsConnected = _IsConnected;
        }
        
        public virtual object Clone()
        {
            XBeeServiceState clone = new XBeeServiceState();
            CopyTo(clone);
            return clone;
        }
        
        public virtual void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(_Baud);
            if ((_ApiMode == null))
            {
                writer.Write(((byte)(0)));
            }
            else
            {
                writer.Write(((byte)(1)));
                writer.Write(_ApiMode);
            }
            if ((_SerialPort == null))
            {
                writer.Write(((byte)(0)));
            }
            else
            {
                writer.Write(((byte)(1)));
                writer.Write(_SerialPort);
            }
            // BinaryWriter stores a bool as one byte, 1 or 0. Because Deserialize reads it last,
            // any new field must be added after it in both methods or the stream misaligns.
            writer.Write(_IsConnected);
        }
        
        public virtual object Deserialize(System.IO.BinaryReader reader)
        {
            _Baud = reader.ReadInt32();
            if ((reader.ReadByte() != 0))
            {
                _ApiMode = reader.ReadString();
            }
            if ((reader.ReadByte() != 0))
            {
                _SerialPort = reader.ReadString();
            }
            // ReadBoolean treats any nonzero byte as true.
            _IsConnected = reader.ReadBoolean();
            return this;
        }
    }
    
    
    /// <summary>
    /// Text to send to one remote device, addressed by a 64-bit destination. Both fields may be
    /// null and are guarded by presence bytes in the binary form.
    /// </summary>
    [DisplayName("XBee service device message state")]
    [Description("XBee service device message state")]
    [XmlRoot(Namespace="http://schemas.telrara.com/2010/05/xbeeservice.html", ElementName="DeviceMessage")]
    [DataContract(Namespace="http://schemas.telrara.com/2010/05/xbeeservice.html")]
    public class DeviceMessage: IDssSerializable, System.ICloneable
    {
        
        private string _Message;
        
        private XBeeAddress64 _DestinationAddress;
        
        public DeviceMessage()
        {
        }
        
        [DataMember(Order=-1)]
        public string Message
        {
            get
            {
                return _Message;
            }
            set
            {
                _Message = value;
            }
        }
        
        [DataMember(Order=-1)]
        public XBeeAddress64 DestinationAddress
        {
            get
            {
                return _DestinationAddress;
            }
            set
            {
                _DestinationAddress = value;
            }
        }
        
        /// <summary>
        /// Copies the address into a new XBeeAddress64 so that later edits to either object do not
        /// affect the other. When this address is null, the target's existing address is left
        /// unchanged rather than cleared.
        /// </summary>
        public virtual void CopyTo(IDssSerializable target)
        {
            DeviceMessage typedTarget = ((DeviceMessage)(target));
            typedTarget._Message = _Message;
            if ((_DestinationAddress != null))
            {
                XBeeAddress64 copy = new XBeeAddress64();
                _DestinationAddress.CopyTo(copy);
                typedTarget._DestinationAddress = copy;
            }
        }
        
        public virtual object Clone()
        {
            DeviceMessage clone = new DeviceMessage();
            CopyTo(clone);
            return clone;
        }
        
        /// <summary>
        /// The address is written inline after its presence byte, using XBeeAddress64.Serialize's
        /// fixed 8 bytes. Example: Message "hi" plus an address gives 1 + 1 + 2 + 1 + 8 = 13 bytes.
        /// </summary>
        public virtual void Serialize(System.IO.BinaryWriter writer)
        {
            if ((_Message == null))
            {
                writer.Write(((byte)(0)));
            }
            else
            {
                writer.Write(((byte)(1)));
                writer.Write(_Message);
            }
            if ((_DestinationAddress == null))
            {
                writer.Write(((byte)(0)));
            }
            else
            {
                writer.Write(((byte)(1)));
                _DestinationAddress.Serialize(writer);
            }
        }
        
        public virtual object Deserialize(System.IO.BinaryReader reader)
        {
            if ((reader.ReadByte() != 0))
            {
                _Message = reader.ReadString();
            }
            if ((reader.ReadByte() != 0))
            {
                // The one-line construct, fill and cast works because XBeeAddress64.Deserialize
                // returns the instance it filled.
                _DestinationAddress = ((XBeeAddress64)(new XBeeAddress64().Deserialize(reader)));
            }
            return this;
        }
    }
    
    /// <summary>
    /// 64-bit device address held as two 32-bit halves. It always encodes to exactly 8 bytes,
    /// AddressHigh first, with no presence byte of its own. Containers write that byte before
    /// calling Serialize.
    /// </summary>
    [XmlRoot(Namespace="http://schemas.telrara.com/2010/05/xbeeservice.html", ElementName="XBeeAddress64")]
    [DataContract(Namespace="http://schemas.telrara.com/2010/05/xbeeservice.html")]
    [Description("XBee 64-bit network address")]
    [DisplayName("XBee 64-bit network address")]
    public class XBeeAddress64: IDssSerializable, System.ICloneable
    {
        
        private uint _AddressHigh;
        
        private uint _AddressLow;
        
        public XBeeAddress64()
        {
        }
        
        [DataMember(Order=-1)]
        public uint AddressHigh
        {
            get
            {
                return _AddressHigh;
            }
            set
            {
                _AddressHigh = value;
            }
        }
        
        [DataMember(Order=-1)]
        public uint AddressLow
        {
            get
            {
                return _AddressLow;
            }
            set
            {
                _AddressLow = value;
            }
        }
        
        /// <summary>
        /// Both halves are value types, so this assignment already makes a full, independent copy.
        /// </summary>
        public virtual void CopyTo(IDssSerializable target)
        {
            XBeeAddress64 typedTarget = ((XBeeAddress64)(target));
            typedTarget._AddressHigh = _AddressHigh;
            typedTarget._AddressLow = _AddressLow;
        }
        
        public virtual object Clone()
        {
            XBeeAddress64 clone = new XBeeAddress64();
            CopyTo(clone);
            return clone;
        }
        
        /// <summary>
        /// BinaryWriter writes each uint little-endian. Example: AddressHigh 1 and AddressLow 2
        /// produce the bytes 01 00 00 00 02 00 00 00.
        /// </summary>
        public virtual void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(_AddressHigh);
            writer.Write(_AddressLow);
        }
        
        /// <summary>
        /// Expects exactly 8 bytes. It throws EndOfStreamException if the stream ends sooner.
        /// </summary>
        public virtual object Deserialize(System.IO.BinaryReader reader)
        {
            _AddressHigh = reader.ReadUInt32();
            _AddressLow = reader.ReadUInt32();
            return this;
        }
    }
    
    /// <summary>
    /// One sample reported by a remote device. It holds the sender's serial number and short
    /// address, masks and values for digital and analog channels, and a supply voltage. Nested
    /// DigitalData objects and the AnalogIO array may be null, and each is preceded by a presence
    /// byte on the wire.
    /// </summary>
    [DisplayName("XBee device data sample")]
    [Description("XBee device data sample")]
    [XmlRoot(Namespace="http://schemas.telrara.com/2010/05/xbeeservice.html", ElementName="DataSample")]
    [DataContract(Namespace="http://schemas.telrara.com/2010/05/xbeeservice.html")]
    public class DataSample: IDssSerializable, System.ICloneable
    {
        
        private ulong _SourceSerialNumber;
        
        private ushort _SourceAddress;
        
        private DigitalData _DigitalChannelMask;
        
        private DigitalData _DigitalIO;
        
        private DigitalData _AnalogChannelMask;
        
        private ushort[] _AnalogIO;
        
        private ushort _SupplyVoltage;
        
        public DataSample()
        {
        }
        
        [DataMember(Order=-1)]
        public ulong SourceSerialNumber
        {
            get
            {
                return _SourceSerialNumber;
            }
            set
            {
                _SourceSerialNumber = value;
            }
        }
        
        [DataMember(Order=-1)]
        public ushort SourceAddress
        {
            get
            {
                return _SourceAddress;
            }
            set
            {
                _SourceAddress = value;
            }
        }
        
        [DataMember(Order=-1)]
        public DigitalData DigitalChannelMask
        {
            get
            {
                return _DigitalChannelMask;
            }
            set
            {
                _DigitalChannelMask = value;
            }
        }
        
        [DataMember(Order=-1)]
        public DigitalData DigitalIO
        {
            get
            {
                return _DigitalIO;
            }
            set
            {
                _DigitalIO = value;
            }
        }
        
        [DataMember(Order=-1)]
        public DigitalData AnalogChannelMask
        {
            get
            {
                return _AnalogChannelMask;
            }
            set
            {
                _AnalogChannelMask = value;
            }
        }
        
        [DataMember(Order=-1)]
        public ushort[] AnalogIO
        {
            get
            {
                return _AnalogIO;
            }
            set
            {
                _AnalogIO = value;
            }
        }
        
        [DataMember(Order=-1)]
        public ushort SupplyVoltage
        {
            get
            {
                return _SupplyVoltage;
            }
            set
            {
                _SupplyVoltage = value;
            }
        }
        
        /// <summary>
        /// Each DigitalData is duplicated through its own CopyTo into a new instance, and AnalogIO
        /// is copied into a new array, so the target shares no arrays with this sample. Null
        /// members leave the target's corresponding fields untouched.
        /// </summary>
        public virtual void CopyTo(IDssSerializable target)
        {
            DataSample typedTarget = ((DataSample)(target));
            typedTarget._SourceSerialNumber = _SourceSerialNumber;
            typedTarget._SourceAddress = _SourceAddress;
            if ((_DigitalChannelMask != null))
            {
                DigitalData copy = new DigitalData();
                _DigitalChannelMask.CopyTo(copy);
                typedTarget._DigitalChannelMask = copy;
            }
            if ((_DigitalIO != null))
            {
                DigitalData copy = new DigitalData();
                _DigitalIO.CopyTo(copy);
                typedTarget._DigitalIO = copy;
            }
            if ((_AnalogChannelMask != null))
            {
                DigitalData copy = new DigitalData();
                _AnalogChannelMask.CopyTo(copy);
                typedTarget._AnalogChannelMask = copy;
            }
            if ((_AnalogIO != null))
            {
                int sourceLength = _AnalogIO.Length;
                ushort[] copy = new ushort[sourceLength];
                // BlockCopy counts bytes, not elements, so the length comes from
                // Buffer.ByteLength. Example: 3 ushort values are 6 bytes.
                System.Buffer.BlockCopy(_AnalogIO, 0, copy, 0, System.Buffer.ByteLength(_AnalogIO));
                typedTarget._AnalogIO = copy;
            }
            typedTarget._SupplyVoltage = _SupplyVoltage;
        }
        
        public virtual object Clone()
        {
            DataSample clone = new DataSample();
            CopyTo(clone);
            return clone;
        }
        
        /// <summary>
        /// Layout, in order: 8-byte serial number, 2-byte address, then three DigitalData blocks
        /// and the AnalogIO array, each behind a presence byte, and finally the 2-byte supply
        /// voltage. Deserialize mirrors this exactly.
        /// </summary>
        public virtual void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(_SourceSerialNumber);
            writer.Write(_SourceAddress);
            if ((_DigitalChannelMask == null))
            {
                writer.Write(((byte)(0)));
            }
            else
            {
                writer.Write(((byte)(1)));
                _DigitalChannelMask.Serialize(writer);
            }
            if ((_DigitalIO == null))
            {
                writer.Write(((byte)(0)));
            }
            else
            {
                writer.Write(((byte)(1)));
                _DigitalIO.Serialize(writer);
            }
            if ((_AnalogChannelMask == null))
            {
                writer.Write(((byte)(0)));
            }
            else
            {
                writer.Write(((byte)(1)));
                _AnalogChannelMask.Serialize(writer);
            }
            if ((_AnalogIO == null))
            {
                writer.Write(((byte)(0)));
            }
            else
            {
                writer.Write(((byte)(1)));
                // The integer 1 is written ahead of the element count, so the array header is 8
                // bytes. Deserialize reads it back as its first Int32.
                writer.Write(1);
                // Example: AnalogIO {10, 20, 30} encodes as presence byte 1, Int32 1, Int32 3,
                // then three 2-byte values: 15 bytes.
                writer.Write(_AnalogIO.Length);
                for (int i0 = 0; (i0 < _AnalogIO.Length); i0 = (i0 + 1))
                {
                    writer.Write(_AnalogIO[i0]);
                }
            }
            // Written after the variable-length array, so a reader only reaches it by consuming
            // every earlier element.
            writer.Write(_SupplyVoltage);
        }
        
        /// <summary>
        /// Restores the fields in Serialize's order. Nested blocks are rebuilt through new
        /// DigitalData instances, and any absent block or array keeps this instance's previous
        /// value.
        /// </summary>
        public virtual object Deserialize(System.IO.BinaryReader reader)
        {
            _SourceSerialNumber = reader.ReadUInt64();
            _SourceAddress = reader.ReadUInt16();
            if ((reader.ReadByte() != 0))
            {
                _DigitalChannelMask = ((DigitalData)(new DigitalData().Deserialize(reader)));
            }
            if ((reader.ReadByte() != 0))
            {
                _DigitalIO = ((DigitalData)(new DigitalData().Deserialize(reader)));
            }
            if ((reader.ReadByte() != 0))
            {
                _AnalogChannelMask = ((DigitalData)(new DigitalData().Deserialize(reader)));
            }
            if ((reader.ReadByte() != 0))
            {
                // Both header integers must be consumed to keep the stream aligned. Only the
                // second sizes the array.
                int numElems0 = reader.ReadInt32();
                int numElems1 = reader.ReadInt32();
                // A negative count makes this allocation throw OverflowException. A count larger
                // than the remaining data ends in EndOfStreamException partway through the loop.
                _AnalogIO = new ushort[numElems1];
                for (int i1 = 0; (i1 < numElems1); i1 = (i1 + 1))
                {
                    _AnalogIO[i1] = reader.ReadUInt16();
                }
            }
            _SupplyVoltage = reader.ReadUInt16();
            return this;
        }
    }
    
    /// <summary>
    /// Array of digital pin states, also used as a channel mask inside DataSample. A null array is
    /// encoded as a single 0 byte.
    /// </summary>
    [XmlRoot(Namespace="http://schemas.telrara.com/2010/05/xbeeservice.html", ElementName="DigitalData")]
    [Description("XBee device digital data")]
    [DisplayName("XBee device digital data")]
    [DataContract(Namespace="http://schemas.telrara.com/2010/05/xbeeservice.html")]
    public class DigitalData: IDssSerializable, System.ICloneable
    {
        
        private bool[] _DIO;
        
        public DigitalData()
        {
        }
        
        [DataMember(Order=-1)]
        public bool[] DIO
        {
            get
            {
                return _DIO;
            }
            set
            {
                _DIO = value;
            }
        }
        
        public virtual void CopyTo(IDssSerializable target)
        {
            DigitalData typedTarget = ((DigitalData)(target));
            if ((_DIO != null))
            {
                int sourceLength = _DIO.Length;
                bool[] copy = new bool[sourceLength];
                // A bool occupies one byte in the array, so the byte length equals the element
                // count here.
                System.Buffer.BlockCopy(_DIO, 0, copy, 0, System.Buffer.ByteLength(_DIO));
                typedTarget._DIO = copy;
            }
        }
        
        public virtual object Clone()
        {
            DigitalData clone = new DigitalData();
            CopyTo(clone);
            return clone;
        }
        
        /// <summary>
        /// Uses the same array header as DataSample.AnalogIO, with one byte per bool. Example:
        /// {true, false} gives 1 + 4 + 4 + 2 = 11 bytes.
        /// </summary>
        public virtual void Serialize(System.IO.BinaryWriter writer)
        {
            if ((_DIO == null))
            {
                writer.Write(((byte)(0)));
            }
            else
            {
                writer.Write(((byte)(1)));
                writer.Write(1);
                writer.Write(_DIO.Length);
                for (int i0 = 0; (i0 < _DIO.Length); i0 = (i0 + 1))
                {
                    writer.Write(_DIO[i0]);
                }
            }
        }
        
        /// <summary>
        /// Reads the two header integers, sizes the array from the second, then reads one bool per
        /// element. If the presence byte is 0, the existing array is left as it was.
        /// </summary>
        public virtual object Deserialize(System.IO.BinaryReader reader)
        {
            if ((reader.ReadByte() != 0))
            {
                int numElems0 = reader.ReadInt32();
                int numElems1 = reader.ReadInt32();
                _DIO = new bool[numElems1];
                for (int i1 = 0; (i1 < numElems1); i1 = (i1 + 1))
                {
                    _DIO[i1] = reader.ReadBoolean();
                }
            }
            return this;
        }
    }
    
    /// <summary>
    /// Command that sets one numbered output on a remote device to on or off. The destination
    /// address may be null, while the output number and state always follow it on the wire.
    /// </summary>
    [DisplayName("XBee service remote digital output command state")]
    [Description("XBee service remote digital output command state")]
    [XmlRoot(Namespace="http://schemas.telrara.com/2010/05/xbeeservice.html", ElementName="DeviceOutput")]
    [DataContract(Namespace="http://schemas.telrara.com/2010/05/xbeeservice.html")]
    public class DeviceOutput: IDssSerializable, System.ICloneable
    {
        
        private XBeeAddress64 _DestinationAddress;
        
        private byte _OutputNumber;
        
        private bool _OutputState;
        
        public DeviceOutput()
        {
        }
        
        [DataMember(Order=-1)]
        public XBeeAddress64 DestinationAddress
        {
            get
            {
                return _DestinationAddress;
            }
            set
            {
                _DestinationAddress = value;
            }
        }
        
        [DataMember(Order=-1)]
        public byte OutputNumber
        {
            get
            {
                return _OutputNumber;
            }
            set
            {
                _OutputNumber = value;
            }
        }
        
        [DataMember(Order=-1)]
        public bool OutputState
        {
            get
            {
                return _OutputState;
            }
            set
            {
                _OutputState = value;
            }
        }
        
        /// <summary>
        /// Only the address needs a new object. The output number and state are value types copied
        /// directly.
        /// </summary>
        public virtual void CopyTo(IDssSerializable target)
        {
            DeviceOutput typedTarget = ((DeviceOutput)(target));
            if ((_DestinationAddress != null))
            {
                XBeeAddress64 copy = new XBeeAddress64();
                _DestinationAddress.CopyTo(copy);
                typedTarget._DestinationAddress = copy;
            }
            typedTarget._OutputNumber = _OutputNumber;
            typedTarget._OutputState = _OutputState;
        }
        
        public virtual object Clone()
        {
            DeviceOutput clone = new DeviceOutput();
            CopyTo(clone);
            return clone;
        }
        
        /// <summary>
        /// Encodes to 11 bytes when an address is present (flag, 8 address bytes, output number,
        /// state) and to 3 bytes when it is absent.
        /// </summary>
        public virtual void Serialize(System.IO.BinaryWriter writer)
        {
            if ((_DestinationAddress == null))
            {
                writer.Write(((byte)(0)));
            }
            else
            {
                writer.Write(((byte)(1)));
                _DestinationAddress.Serialize(writer);
            }
            writer.Write(_OutputNumber);
            writer.Write(_OutputState);
        }
        
        /// <summary>
        /// The output number and state are read unconditionally after the optional address,
        /// matching Serialize's order.
        /// </summary>
        public virtual object Deserialize(System.IO.BinaryReader reader)
        {
            if ((reader.ReadByte() != 0))
            {
                _DestinationAddress = ((XBeeAddress64)(new XBeeAddress64().Deserialize(reader)));
            }
            _OutputNumber = reader.ReadByte();
            _OutputState = reader.ReadBoolean();
            return this;
        }
    }
}

namespace TelraRa.Robotics.XBee.Proxy {
    /// <summary>
    /// DSSP update operation carrying a ConnectRequest. The service answers on the PortSet with
    /// either a DefaultUpdateResponseType or a Fault. IncludeInSchema=false keeps this message
    /// class out of XML schemas built by XmlSerializer.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
    public class Connect : Update<ConnectRequest, Microsoft.Ccr.Core.PortSet<DefaultUpdateResponseType,Fault>> {
        
        public Connect() {
        }
        
        public Connect(ConnectRequest body) : 
                base(body) {
        }
        
        public Connect(ConnectRequest body, Microsoft.Ccr.Core.PortSet<DefaultUpdateResponseType,Fault> responsePort) : 
                base(body, responsePort) {
        }
    }

    /// <summary>
    /// Update operation with an empty DisconnectRequest body. Its response arrives on the same
    /// DefaultUpdateResponseType/Fault port pair as Connect.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
    public class Disconnect : Update<DisconnectRequest, Microsoft.Ccr.Core.PortSet<DefaultUpdateResponseType,Fault>> {

        public Disconnect() {
        }

        public Disconnect(DisconnectRequest body) : 
                base(body) {
        }

        public Disconnect(DisconnectRequest body, Microsoft.Ccr.Core.PortSet<DefaultUpdateResponseType,Fault> responsePort) : 
                base(body, responsePort) {
        }
    }

    /// <summary>
    /// Request for the service's current state. Unlike the updates, its response port carries a
    /// full XBeeServiceState on success, or a Fault.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
    public class Get : Microsoft.Dss.ServiceModel.Dssp.Get<Microsoft.Dss.ServiceModel.Dssp.GetRequestType, Microsoft.Ccr.Core.PortSet<XBeeServiceState, Fault>> {

        public Get() {
        }

        public Get(Microsoft.Dss.ServiceModel.Dssp.GetRequestType body) : 
                base(body) {
        }

        public Get(Microsoft.Dss.ServiceModel.Dssp.GetRequestType body, Microsoft.Ccr.Core.PortSet<XBeeServiceState, Fault> responsePort) : 
                base(body, responsePort) {
        }
    }

    /// <summary>
    /// Update operation that carries a DeviceMessage body. Replies come back as
    /// DefaultUpdateResponseType or Fault.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
    public class DeviceMessageUpdate : Update<DeviceMessage, Microsoft.Ccr.Core.PortSet<DefaultUpdateResponseType,Fault>> {

        public DeviceMessageUpdate() {
        }

        public DeviceMessageUpdate(DeviceMessage body) : 
                base(body) {
        }

        public DeviceMessageUpdate(DeviceMessage body, Microsoft.Ccr.Core.PortSet<DefaultUpdateResponseType,Fault> responsePort) : 
                base(body, responsePort) {
        }
    }

    /// <summary>
    /// Update operation whose body is a DataSample, answered on a DefaultUpdateResponseType/Fault
    /// port pair like the other updates.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
    public class DataSampleUpdate : Update<DataSample, Microsoft.Ccr.Core.PortSet<DefaultUpdateResponseType,Fault>> {

        public DataSampleUpdate() {
        }

        public DataSampleUpdate(DataSample body) : 
                base(body) {
        }

        public DataSampleUpdate(DataSample body, Microsoft.Ccr.Core.PortSet<DefaultUpdateResponseType,Fault> responsePort) : 
                base(body, responsePort) {
        }
    }

    /// <summary>
    /// Update operation carrying a DeviceOutput command, answered with DefaultUpdateResponseType or
    /// Fault.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
    public class DeviceOutputUpdate : Update<DeviceOutput, Microsoft.Ccr.Core.PortSet<DefaultUpdateResponseType,Fault>> {

        public DeviceOutputUpdate() {
        }

        public DeviceOutputUpdate(DeviceOutput body) : 
                base(body) {
        }

        public DeviceOutputUpdate(DeviceOutput body, Microsoft.Ccr.Core.PortSet<DefaultUpdateResponseType,Fault> responsePort) : 
                base(body, responsePort) {
        }
    }
    
    /// <summary>
    /// Subscription request using DSSP's standard SubscribeRequestType body. The response port
    /// yields a SubscribeResponseType or a Fault.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
    public class Subscribe : Microsoft.Dss.ServiceModel.Dssp.Subscribe<Microsoft.Dss.ServiceModel.Dssp.SubscribeRequestType, Microsoft.Ccr.Core.PortSet<Microsoft.Dss.ServiceModel.Dssp.SubscribeResponseType,Fault>> {
        
        public Subscribe() {
        }
        
        public Subscribe(Microsoft.Dss.ServiceModel.Dssp.SubscribeRequestType body) : 
                base(body) {
        }
        
        public Subscribe(Microsoft.Dss.ServiceModel.Dssp.SubscribeRequestType body, Microsoft.Ccr.Core.PortSet<Microsoft.Dss.ServiceModel.Dssp.SubscribeResponseType,Fault> responsePort) : 
                base(body, responsePort) {
        }
    }
}
