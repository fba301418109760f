/*
 * Holds a node's identifier, addresses, serial number, payload limit and version numbers, filled
 * in from XBee AT command responses, and raises PropertyChanged whenever a property is set.
 * Refresh sends eight commands on a module, each with a callback that passes the response frame
 * data to ProcessCommandResult. ProcessCommandResult reads the command code and status from that
 * data and writes the matching property. The serial number comes back in two halves that are
 * merged into one value, so the halves can arrive in either order.
 */
using System;
using Grommet.Ext;
using System.ComponentModel;

namespace Grommet.Net.XBee
{
    public class CurrentNodeInfo : Info, INotifyPropertyChanged
    {
        private string identifier = "Default";
        private ushort address;
        private ushort parentAddress;
        private ulong serialNumber;
        /// <summary>
        /// Stays at 64 until a MaximumRFPayloadBytes response with status zero replaces it.
        /// </summary>
        private ushort maximumRFPayloadSize = 64;
        private ushort firmwareVersion;
        private ushort hardwareVersion;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Identifier {
            get { return identifier; } 
            internal set {
                identifier = value;
                OnPropertyChanged("Identifier");
            }
        }
        public ushort Address { get { return address; } 
            internal set {
                address = value;
                OnPropertyChanged("Address");
            }
        }
        public ushort ParentAddress {
            get { return parentAddress; } 
            internal set {
                parentAddress = value;
                OnPropertyChanged("ParentAddress");
            }
        }
        public ulong SerialNumber {
            get { return serialNumber; } 
            internal set {
                serialNumber = value;
                OnPropertyChanged("SerialNumber");
            }
        }
        public ushort MaximumRFPayloadSize {
            get { return maximumRFPayloadSize; } 
            internal set {
                maximumRFPayloadSize = value;
                OnPropertyChanged("MaximumRFPayloadSize");
            }
        }
        public ushort FirmwareVersion {
            get { return firmwareVersion; } 
            internal set {
                firmwareVersion = value;
                OnPropertyChanged("FirmwareVersion");
            }
        }
        public ushort HardwareVersion {
            get { return hardwareVersion; } 
            internal set {
                hardwareVersion = value;
                OnPropertyChanged("HardwareVersion");
            }
        }

        /// <summary>
        /// Expects the frame data to hold the command code big-endian in bytes 2 and 3, a status in
        /// byte 4, and the value from byte 5 on. A nonzero status leaves every property unchanged.
        /// A command code with no case below is ignored.
        /// </summary>
        internal void ProcessCommandResult(byte[] data) {
            XBeeCommand command = (XBeeCommand)BigEndianConvert.ToUInt16(data, 2);
            byte status = data[4];

            if (status != 0) {
                // Error!
                return;
            }

            switch (command) {
                case XBeeCommand.Address:
                    this.Address = (ushort)GetValue(data, 5, 2);
                    break;
                case XBeeCommand.ParentAddress:
                    this.ParentAddress = (ushort)GetValue(data, 5, 2);
                    break;
                case XBeeCommand.SerialNumberHigh:
                    // Keeps the low 32 bits and replaces the high ones. If SerialNumber is
                    // 0x0000000012345678 and the response holds 0x0013A200, the result is
                    // 0x0013A20012345678. The low-half case below does the reverse.
                    SerialNumber = (SerialNumber & 0x00000000FFFFFFFF) | ((ulong)GetValue(data, 5, 4) << 32);
                    break;
                case XBeeCommand.SerialNumberLow:
                    SerialNumber = (SerialNumber & 0xFFFFFFFF00000000) | GetValue(data, 5, 4);
                    break;
                case XBeeCommand.NodeIdentifier:
                    this.Identifier = ExtractString(data, 5);
                    break;
                case XBeeCommand.MaximumRFPayloadBytes:
                    this.MaximumRFPayloadSize = (ushort)GetValue(data, 5, 2);
                    break;
                case XBeeCommand.FirmwareVersion:
                    this.FirmwareVersion = (ushort)GetValue(data, 5, 2);
                    break;
                case XBeeCommand.HardwareVersion:
                    this.HardwareVersion = (ushort)GetValue(data, 5, 2);
                    break;
            }
        }

        /// <summary>
        /// Folds size bytes into a uint, most significant byte first, so bytes 0x12 0x34 give
        /// 0x1234. With a size above 4, the earliest bytes are shifted out. There is no length
        /// check, so data shorter than startIndex + size throws IndexOutOfRangeException.
        /// </summary>
        private uint GetValue(byte[] data, int startIndex, int size) {
            uint v = 0;
            for (int i = 0; i < size; i++) {
                v = (v << 8) | data[startIndex + i];
            }
            return v;
        }

        /// <summary>
        /// Only queues the requests and returns. Each property changes later, when its response
        /// reaches the callback, so the properties are only complete after all eight responses have
        /// come back with status zero.
        /// </summary>
        internal void Refresh(XBeeModule module) {
            module.SendCommand(XBeeCommand.MaximumRFPayloadBytes, delegate(ApiFrame f) { ProcessCommandResult(f.FrameData); });
            module.SendCommand(XBeeCommand.NodeIdentifier, delegate(ApiFrame f) { ProcessCommandResult(f.FrameData); });
            module.SendCommand(XBeeCommand.Address, delegate(ApiFrame f) { ProcessCommandResult(f.FrameData); });
            module.SendCommand(XBeeCommand.ParentAddress, delegate(ApiFrame f) { ProcessCommandResult(f.FrameData); });
            module.SendCommand(XBeeCommand.SerialNumberHigh, delegate(ApiFrame f) { ProcessCommandResult(f.FrameData); });
            module.SendCommand(XBeeCommand.SerialNumberLow, delegate(ApiFrame f) { ProcessCommandResult(f.FrameData); });
            module.SendCommand(XBeeCommand.FirmwareVersion, delegate(ApiFrame f) { ProcessCommandResult(f.FrameData); });
            module.SendCommand(XBeeCommand.HardwareVersion, delegate(ApiFrame f) { ProcessCommandResult(f.FrameData); });
        }

        private void OnPropertyChanged(String propertyName) {
            // Copies the delegate to a local first, so a handler that unsubscribes between the
            // null check and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
