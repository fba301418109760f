/*
 * Converts XBee service messages and state between the types in TelraRa.Robotics.XBee and their
 * counterparts in TelraRa.Robotics.XBee.Proxy, with one static converter per type and direction.
 * The static constructor first fills two shared disconnect instances, then calls Register, which
 * hands every converter to the base class keyed by the type it reads. Converters for composite
 * types call the address and digital-data converters directly for nested members. They copy
 * primitive arrays into fresh arrays, so a result never shares array storage with its input. Every
 * converter except the two disconnect ones casts its object argument to the expected type, so an
 * argument of the wrong type throws InvalidCastException.
 */
namespace Dss.Transforms.TransformTelraRa
{
    using global::System;
    using Microsoft.Dss.Core;
    using Microsoft.Dss.Core.Attributes;
    using Microsoft.Dss.Core.Transforms;


    /// <summary>
    /// Holds no instance state: every member is static, and the only shared state is the two cached
    /// disconnect objects below.
    /// </summary>
    public class Transforms : TransformBase
    {

        /// <summary>
        /// The single object returned by every source-to-proxy DisconnectRequest conversion, so all
        /// callers receive the same instance rather than a per-call copy.
        /// </summary>
        private static global::TelraRa.Robotics.XBee.Proxy.DisconnectRequest _cachedProxyDisconnectRequest;


        /// <summary>
        /// The single object returned by every proxy-to-source DisconnectRequest conversion, shared
        /// by all callers in the same way as the proxy-side cache.
        /// </summary>
        private static global::TelraRa.Robotics.XBee.DisconnectRequest _cachedDisconnectRequest;


        static Transforms()
        {
            // Both caches are assigned before Register runs. A static constructor completes before
            // any static member is used, so the disconnect converters never read these fields
            // unset.
            _cachedProxyDisconnectRequest = new global::TelraRa.Robotics.XBee.Proxy.DisconnectRequest();
            _cachedDisconnectRequest = new global::TelraRa.Robotics.XBee.DisconnectRequest();
            Register();
        }


        /// <summary>
        /// Register transforms.
        /// </summary>
        public static void Register()
        {
            // Each type is registered twice. AddProxyTransform keys a converter on the proxy type
            // that produces the XBee type, and AddSourceTransform keys the reverse. Nested
            // conversions inside DeviceMessage, DataSample and DeviceOutput call the member
            // converters as methods, so they do not depend on this registration.
            AddProxyTransform(typeof(global::TelraRa.Robotics.XBee.Proxy.ConnectRequest), new Transform(TelraRa_Robotics_XBee_Proxy_ConnectRequest_TO_TelraRa_Robotics_XBee_ConnectRequest));
            AddSourceTransform(typeof(global::TelraRa.Robotics.XBee.ConnectRequest), new Transform(TelraRa_Robotics_XBee_ConnectRequest_TO_TelraRa_Robotics_XBee_Proxy_ConnectRequest));
            AddProxyTransform(typeof(global::TelraRa.Robotics.XBee.Proxy.DisconnectRequest), new Transform(TelraRa_Robotics_XBee_Proxy_DisconnectRequest_TO_TelraRa_Robotics_XBee_DisconnectRequest));
            AddSourceTransform(typeof(global::TelraRa.Robotics.XBee.DisconnectRequest), new Transform(TelraRa_Robotics_XBee_DisconnectRequest_TO_TelraRa_Robotics_XBee_Proxy_DisconnectRequest));
            AddProxyTransform(typeof(global::TelraRa.Robotics.XBee.Proxy.XBeeServiceState), new Transform(TelraRa_Robotics_XBee_Proxy_XBeeServiceState_TO_TelraRa_Robotics_XBee_XBeeServiceState));
            AddSourceTransform(typeof(global::TelraRa.Robotics.XBee.XBeeServiceState), new Transform(TelraRa_Robotics_XBee_XBeeServiceState_TO_TelraRa_Robotics_XBee_Proxy_XBeeServiceState));
            AddProxyTransform(typeof(global::TelraRa.Robotics.XBee.Proxy.DeviceMessage), new Transform(TelraRa_Robotics_XBee_Proxy_DeviceMessage_TO_TelraRa_Robotics_XBee_DeviceMessage));
            AddSourceTransform(typeof(global::TelraRa.Robotics.XBee.DeviceMessage), new Transform(TelraRa_Robotics_XBee_DeviceMessage_TO_TelraRa_Robotics_XBee_Proxy_DeviceMessage));
            AddProxyTransform(typeof(global::TelraRa.Robotics.XBee.Proxy.XBeeAddress64), new Transform(TelraRa_Robotics_XBee_Proxy_XBeeAddress64_TO_TelraRa_Robotics_XBee_XBeeAddress64));
            AddSourceTransform(typeof(global::TelraRa.Robotics.XBee.XBeeAddress64), new Transform(TelraRa_Robotics_XBee_XBeeAddress64_TO_TelraRa_Robotics_XBee_Proxy_XBeeAddress64));
            AddProxyTransform(typeof(global::TelraRa.Robotics.XBee.Proxy.DataSample), new Transform(TelraRa_Robotics_XBee_Proxy_DataSample_TO_TelraRa_Robotics_XBee_DataSample));
            AddSourceTransform(typeof(global::TelraRa.Robotics.XBee.DataSample), new Transform(TelraRa_Robotics_XBee_DataSample_TO_TelraRa_Robotics_XBee_Proxy_DataSample));
            AddProxyTransform(typeof(global::TelraRa.Robotics.XBee.Proxy.DigitalData), new Transform(TelraRa_Robotics_XBee_Proxy_DigitalData_TO_TelraRa_Robotics_XBee_DigitalData));
            AddSourceTransform(typeof(global::TelraRa.Robotics.XBee.DigitalData), new Transform(TelraRa_Robotics_XBee_DigitalData_TO_TelraRa_Robotics_XBee_Proxy_DigitalData));
            AddProxyTransform(typeof(global::TelraRa.Robotics.XBee.Proxy.DeviceOutput), new Transform(TelraRa_Robotics_XBee_Proxy_DeviceOutput_TO_TelraRa_Robotics_XBee_DeviceOutput));
            AddSourceTransform(typeof(global::TelraRa.Robotics.XBee.DeviceOutput), new Transform(TelraRa_Robotics_XBee_DeviceOutput_TO_TelraRa_Robotics_XBee_Proxy_DeviceOutput));
        }


        /// <summary>
        /// Copies Baud, ApiMode and SerialPort one at a time onto a new XBee ConnectRequest. A
        /// field added to both types is dropped until a line is added here and in the reverse
        /// converter.
        /// </summary>
        public static object TelraRa_Robotics_XBee_Proxy_ConnectRequest_TO_TelraRa_Robotics_XBee_ConnectRequest(object transformFrom)
        {
            global::TelraRa.Robotics.XBee.ConnectRequest @__t = new global::TelraRa.Robotics.XBee.ConnectRequest();
            global::TelraRa.Robotics.XBee.Proxy.ConnectRequest @__From = ((global::TelraRa.Robotics.XBee.Proxy.ConnectRequest)(transformFrom));
            @__t.Baud = @__From.Baud;
            @__t.ApiMode = @__From.ApiMode;
            @__t.SerialPort = @__From.SerialPort;
            return @__t;
        }


        /// <summary>
        /// Mirror of the converter above. It copies the same three fields, so the two must be kept
        /// in step.
        /// </summary>
        public static object TelraRa_Robotics_XBee_ConnectRequest_TO_TelraRa_Robotics_XBee_Proxy_ConnectRequest(object transformFrom)
        {
            global::TelraRa.Robotics.XBee.Proxy.ConnectRequest @__t = new global::TelraRa.Robotics.XBee.Proxy.ConnectRequest();
            global::TelraRa.Robotics.XBee.ConnectRequest @__From = ((global::TelraRa.Robotics.XBee.ConnectRequest)(transformFrom));
            @__t.Baud = @__From.Baud;
            @__t.ApiMode = @__From.ApiMode;
            @__t.SerialPort = @__From.SerialPort;
            return @__t;
        }


        /// <summary>
        /// The input is never read or cast, so any argument, including null or a wrong type, yields
        /// the shared cached XBee DisconnectRequest.
        /// </summary>
        public static object TelraRa_Robotics_XBee_Proxy_DisconnectRequest_TO_TelraRa_Robotics_XBee_DisconnectRequest(object transformFrom)
        {
            return _cachedDisconnectRequest;
        }


        /// <summary>
        /// Like the converter above, it ignores its argument and always returns the cached
        /// proxy-side instance.
        /// </summary>
        public static object TelraRa_Robotics_XBee_DisconnectRequest_TO_TelraRa_Robotics_XBee_Proxy_DisconnectRequest(object transformFrom)
        {
            return _cachedProxyDisconnectRequest;
        }


        /// <summary>
        /// Copies the same three connection fields as ConnectRequest, plus IsConnected. The reverse
        /// converter below copies the identical set.
        /// </summary>
        public static object TelraRa_Robotics_XBee_Proxy_XBeeServiceState_TO_TelraRa_Robotics_XBee_XBeeServiceState(object transformFrom)
        {
            global::TelraRa.Robotics.XBee.XBeeServiceState @__t = new global::TelraRa.Robotics.XBee.XBeeServiceState();
            global::TelraRa.Robotics.XBee.Proxy.XBeeServiceState @__From = ((global::TelraRa.Robotics.XBee.Proxy.XBeeServiceState)(transformFrom));
            @__t.Baud = @__From.Baud;
            @__t.ApiMode = @__From.ApiMode;
            @__t.SerialPort = @__From.SerialPort;
            @__t.IsConnected = @__From.IsConnected;
            return @__t;
        }


        /// <summary>
        /// Reverse of the state converter above, copying the same four fields onto a new proxy
        /// XBeeServiceState.
        /// </summary>
        public static object TelraRa_Robotics_XBee_XBeeServiceState_TO_TelraRa_Robotics_XBee_Proxy_XBeeServiceState(object transformFrom)
        {
            global::TelraRa.Robotics.XBee.Proxy.XBeeServiceState @__t = new global::TelraRa.Robotics.XBee.Proxy.XBeeServiceState();
            global::TelraRa.Robotics.XBee.XBeeServiceState @__From = ((global::TelraRa.Robotics.XBee.XBeeServiceState)(transformFrom));
            @__t.Baud = @__From.Baud;
            @__t.ApiMode = @__From.ApiMode;
            @__t.SerialPort = @__From.SerialPort;
            @__t.IsConnected = @__From.IsConnected;
            return @__t;
        }


        /// <summary>
        /// Message is assigned as is. DestinationAddress goes through the address converter, so the
        /// result holds an XBee address object rather than the proxy one.
        /// </summary>
        public static object TelraRa_Robotics_XBee_Proxy_DeviceMessage_TO_TelraRa_Robotics_XBee_DeviceMessage(object transformFrom)
        {
            global::TelraRa.Robotics.XBee.DeviceMessage @__t = new global::TelraRa.Robotics.XBee.DeviceMessage();
            global::TelraRa.Robotics.XBee.Proxy.DeviceMessage @__From = ((global::TelraRa.Robotics.XBee.Proxy.DeviceMessage)(transformFrom));
            @__t.Message = @__From.Message;
            // A null address stays null. Without this check the nested converter would cast null
            // and then fail when it reads AddressHigh.
            if (@__From.DestinationAddress != null)
            {
                @__t.DestinationAddress = ((global::TelraRa.Robotics.XBee.XBeeAddress64)(TelraRa_Robotics_XBee_Proxy_XBeeAddress64_TO_TelraRa_Robotics_XBee_XBeeAddress64(@__From.DestinationAddress)));
            }
            else
            {
                @__t.DestinationAddress = ((global::TelraRa.Robotics.XBee.XBeeAddress64)(null));
            }
            return @__t;
        }


        public static object TelraRa_Robotics_XBee_DeviceMessage_TO_TelraRa_Robotics_XBee_Proxy_DeviceMessage(object transformFrom)
        {
            global::TelraRa.Robotics.XBee.Proxy.DeviceMessage @__t = new global::TelraRa.Robotics.XBee.Proxy.DeviceMessage();
            global::TelraRa.Robotics.XBee.DeviceMessage @__From = ((global::TelraRa.Robotics.XBee.DeviceMessage)(transformFrom));
            @__t.Message = @__From.Message;
        // In this direction a null address is not assigned at all, so the target keeps whatever
        // its constructor set. The proxy-to-XBee converter instead writes null explicitly.
        global::TelraRa.Robotics.XBee.XBeeAddress64 @__typeSwitchVar0 = @__From.DestinationAddress;
            if ((@__typeSwitchVar0 != null))
            {
                @__t.DestinationAddress = ((global::TelraRa.Robotics.XBee.Proxy.XBeeAddress64)(TelraRa_Robotics_XBee_XBeeAddress64_TO_TelraRa_Robotics_XBee_Proxy_XBeeAddress64(@__typeSwitchVar0)));
            }
            return @__t;
        }


        /// <summary>
        /// The address is carried as two parts, AddressHigh and AddressLow, which are copied
        /// unchanged into a new object. The two message converters and the two output converters
        /// rely on this.
        /// </summary>
        public static object TelraRa_Robotics_XBee_Proxy_XBeeAddress64_TO_TelraRa_Robotics_XBee_XBeeAddress64(object transformFrom)
        {
            global::TelraRa.Robotics.XBee.XBeeAddress64 @__t = new global::TelraRa.Robotics.XBee.XBeeAddress64();
            global::TelraRa.Robotics.XBee.Proxy.XBeeAddress64 @__From = ((global::TelraRa.Robotics.XBee.Proxy.XBeeAddress64)(transformFrom));
            @__t.AddressHigh = @__From.AddressHigh;
            @__t.AddressLow = @__From.AddressLow;
            return @__t;
        }


        /// <summary>
        /// Reverse of the address converter above. It is called by the DeviceMessage and
        /// DeviceOutput converters only when their address is non-null.
        /// </summary>
        public static object TelraRa_Robotics_XBee_XBeeAddress64_TO_TelraRa_Robotics_XBee_Proxy_XBeeAddress64(object transformFrom)
        {
            global::TelraRa.Robotics.XBee.Proxy.XBeeAddress64 @__t = new global::TelraRa.Robotics.XBee.Proxy.XBeeAddress64();
            global::TelraRa.Robotics.XBee.XBeeAddress64 @__From = ((global::TelraRa.Robotics.XBee.XBeeAddress64)(transformFrom));
            @__t.AddressHigh = @__From.AddressHigh;
            @__t.AddressLow = @__From.AddressLow;
            return @__t;
        }


        /// <summary>
        /// SourceSerialNumber and SourceAddress are assigned directly. The three DigitalData
        /// members and the AnalogIO array each get their own null check.
        /// </summary>
        public static object TelraRa_Robotics_XBee_Proxy_DataSample_TO_TelraRa_Robotics_XBee_DataSample(object transformFrom)
        {
            global::TelraRa.Robotics.XBee.DataSample @__t = new global::TelraRa.Robotics.XBee.DataSample();
            global::TelraRa.Robotics.XBee.Proxy.DataSample @__From = ((global::TelraRa.Robotics.XBee.Proxy.DataSample)(transformFrom));
            @__t.SourceSerialNumber = @__From.SourceSerialNumber;
            @__t.SourceAddress = @__From.SourceAddress;
            // DigitalChannelMask, DigitalIO and AnalogChannelMask are all DigitalData. Each one
            // goes through the same DigitalData converter, which builds a separate object with its
            // own DIO array.
            if (@__From.DigitalChannelMask != null)
            {
                @__t.DigitalChannelMask = ((global::TelraRa.Robotics.XBee.DigitalData)(TelraRa_Robotics_XBee_Proxy_DigitalData_TO_TelraRa_Robotics_XBee_DigitalData(@__From.DigitalChannelMask)));
            }
            else
            {
                @__t.DigitalChannelMask = ((global::TelraRa.Robotics.XBee.DigitalData)(null));
            }
            if (@__From.DigitalIO != null)
            {
                @__t.DigitalIO = ((global::TelraRa.Robotics.XBee.DigitalData)(TelraRa_Robotics_XBee_Proxy_DigitalData_TO_TelraRa_Robotics_XBee_DigitalData(@__From.DigitalIO)));
            }
            else
            {
                @__t.DigitalIO = ((global::TelraRa.Robotics.XBee.DigitalData)(null));
            }
            if (@__From.AnalogChannelMask != null)
            {
                @__t.AnalogChannelMask = ((global::TelraRa.Robotics.XBee.DigitalData)(TelraRa_Robotics_XBee_Proxy_DigitalData_TO_TelraRa_Robotics_XBee_DigitalData(@__From.AnalogChannelMask)));
            }
            else
            {
                @__t.AnalogChannelMask = ((global::TelraRa.Robotics.XBee.DigitalData)(null));
            }
            if (@__From.AnalogIO != null)
            {
                // BlockCopy counts bytes, not elements, so ByteLength supplies the size. For
                // example, a ushort array of 4 readings is 8 bytes, and an empty array copies 0
                // bytes and leaves an empty, non-null result.
                int i1 = @__From.AnalogIO.Length;
                ushort[] a1 = new ushort[i1];
                System.Buffer.BlockCopy(@__From.AnalogIO, 0, a1, 0, System.Buffer.ByteLength(@__From.AnalogIO));
                @__t.AnalogIO = a1;
            }
            else
            {
                @__t.AnalogIO = ((ushort[])(null));
            }
            // SupplyVoltage is assigned last. Its position has no effect, because no step reads
            // back from the target.
            @__t.SupplyVoltage = @__From.SupplyVoltage;
            return @__t;
        }


        public static object TelraRa_Robotics_XBee_DataSample_TO_TelraRa_Robotics_XBee_Proxy_DataSample(object transformFrom)
        {
            global::TelraRa.Robotics.XBee.Proxy.DataSample @__t = new global::TelraRa.Robotics.XBee.Proxy.DataSample();
            global::TelraRa.Robotics.XBee.DataSample @__From = ((global::TelraRa.Robotics.XBee.DataSample)(transformFrom));
            @__t.SourceSerialNumber = @__From.SourceSerialNumber;
            @__t.SourceAddress = @__From.SourceAddress;
        // In this direction a null member is skipped rather than set to null. The same applies to
        // the three checks that follow.
        global::TelraRa.Robotics.XBee.DigitalData @__typeSwitchVar0 = @__From.DigitalChannelMask;
            if ((@__typeSwitchVar0 != null))
            {
                @__t.DigitalChannelMask = ((global::TelraRa.Robotics.XBee.Proxy.DigitalData)(TelraRa_Robotics_XBee_DigitalData_TO_TelraRa_Robotics_XBee_Proxy_DigitalData(@__typeSwitchVar0)));
            }
        global::TelraRa.Robotics.XBee.DigitalData @__typeSwitchVar1 = @__From.DigitalIO;
            if ((@__typeSwitchVar1 != null))
            {
                @__t.DigitalIO = ((global::TelraRa.Robotics.XBee.Proxy.DigitalData)(TelraRa_Robotics_XBee_DigitalData_TO_TelraRa_Robotics_XBee_Proxy_DigitalData(@__typeSwitchVar1)));
            }
        global::TelraRa.Robotics.XBee.DigitalData @__typeSwitchVar2 = @__From.AnalogChannelMask;
            if ((@__typeSwitchVar2 != null))
            {
                @__t.AnalogChannelMask = ((global::TelraRa.Robotics.XBee.Proxy.DigitalData)(TelraRa_Robotics_XBee_DigitalData_TO_TelraRa_Robotics_XBee_Proxy_DigitalData(@__typeSwitchVar2)));
            }
        ushort[] @__typeSwitchVar3 = @__From.AnalogIO;
            if ((@__typeSwitchVar3 != null))
            {
                // Copies the readings into a fresh array, so later changes to either object's
                // AnalogIO do not show up in the other.
                int i2 = @__typeSwitchVar3.Length;
                ushort[] a2 = new ushort[i2];
                System.Buffer.BlockCopy(@__typeSwitchVar3, 0, a2, 0, System.Buffer.ByteLength(@__typeSwitchVar3));
                @__t.AnalogIO = a2;
            }
            @__t.SupplyVoltage = @__From.SupplyVoltage;
            return @__t;
        }


        /// <summary>
        /// Converts a single DIO flag array. The DataSample converter calls it once for each
        /// non-null DigitalData member.
        /// </summary>
        public static object TelraRa_Robotics_XBee_Proxy_DigitalData_TO_TelraRa_Robotics_XBee_DigitalData(object transformFrom)
        {
            global::TelraRa.Robotics.XBee.DigitalData @__t = new global::TelraRa.Robotics.XBee.DigitalData();
            global::TelraRa.Robotics.XBee.Proxy.DigitalData @__From = ((global::TelraRa.Robotics.XBee.Proxy.DigitalData)(transformFrom));
            // DIO is a bool array, and ByteLength counts one byte per bool element. So 3 flags
            // copy 3 bytes, and an empty array yields an empty array, not null.
            if (@__From.DIO != null)
            {
                int i3 = @__From.DIO.Length;
                bool[] a3 = new bool[i3];
                System.Buffer.BlockCopy(@__From.DIO, 0, a3, 0, System.Buffer.ByteLength(@__From.DIO));
                @__t.DIO = a3;
            }
            else
            {
                @__t.DIO = ((bool[])(null));
            }
            return @__t;
        }


        public static object TelraRa_Robotics_XBee_DigitalData_TO_TelraRa_Robotics_XBee_Proxy_DigitalData(object transformFrom)
        {
            global::TelraRa.Robotics.XBee.Proxy.DigitalData @__t = new global::TelraRa.Robotics.XBee.Proxy.DigitalData();
            global::TelraRa.Robotics.XBee.DigitalData @__From = ((global::TelraRa.Robotics.XBee.DigitalData)(transformFrom));
    // A null DIO is left unassigned here instead of being written as null, matching the other
    // proxy-bound converters.
    bool[] @__typeSwitchVar0 = @__From.DIO;
            if ((@__typeSwitchVar0 != null))
            {
                int i4 = @__typeSwitchVar0.Length;
                bool[] a4 = new bool[i4];
                // The byte count again equals the element count, because each bool occupies one
                // byte in the array.
                System.Buffer.BlockCopy(@__typeSwitchVar0, 0, a4, 0, System.Buffer.ByteLength(@__typeSwitchVar0));
                @__t.DIO = a4;
            }
            return @__t;
        }


        /// <summary>
        /// Same null handling as DeviceMessage: the address is converted only when present.
        /// OutputNumber and OutputState are assigned directly.
        /// </summary>
        public static object TelraRa_Robotics_XBee_Proxy_DeviceOutput_TO_TelraRa_Robotics_XBee_DeviceOutput(object transformFrom)
        {
            global::TelraRa.Robotics.XBee.DeviceOutput @__t = new global::TelraRa.Robotics.XBee.DeviceOutput();
            global::TelraRa.Robotics.XBee.Proxy.DeviceOutput @__From = ((global::TelraRa.Robotics.XBee.Proxy.DeviceOutput)(transformFrom));
            if (@__From.DestinationAddress != null)
            {
                @__t.DestinationAddress = ((global::TelraRa.Robotics.XBee.XBeeAddress64)(TelraRa_Robotics_XBee_Proxy_XBeeAddress64_TO_TelraRa_Robotics_XBee_XBeeAddress64(@__From.DestinationAddress)));
            }
            else
            {
                @__t.DestinationAddress = ((global::TelraRa.Robotics.XBee.XBeeAddress64)(null));
            }
            @__t.OutputNumber = @__From.OutputNumber;
            @__t.OutputState = @__From.OutputState;
            return @__t;
        }


        public static object TelraRa_Robotics_XBee_DeviceOutput_TO_TelraRa_Robotics_XBee_Proxy_DeviceOutput(object transformFrom)
        {
            global::TelraRa.Robotics.XBee.Proxy.DeviceOutput @__t = new global::TelraRa.Robotics.XBee.Proxy.DeviceOutput();
            global::TelraRa.Robotics.XBee.DeviceOutput @__From = ((global::TelraRa.Robotics.XBee.DeviceOutput)(transformFrom));
        // A null address leaves the target's DestinationAddress at its constructed value. A
        // non-null one becomes a new proxy address through the address converter.
        global::TelraRa.Robotics.XBee.XBeeAddress64 @__typeSwitchVar0 = @__From.DestinationAddress;
            if ((@__typeSwitchVar0 != null))
            {
                @__t.DestinationAddress = ((global::TelraRa.Robotics.XBee.Proxy.XBeeAddress64)(TelraRa_Robotics_XBee_XBeeAddress64_TO_TelraRa_Robotics_XBee_Proxy_XBeeAddress64(@__typeSwitchVar0)));
            }
            @__t.OutputNumber = @__From.OutputNumber;
            @__t.OutputState = @__From.OutputState;
            return @__t;
        }
    }
}
