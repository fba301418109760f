/*
 * Drives an XBee radio over a serial port in API mode. Outgoing AT commands, remote commands and
 * data transmissions are packed into ApiFrame byte layouts, given a rotating frame ID and written
 * to the port. Incoming bytes go to an ApiFrameBuilder, and each finished frame is dispatched by
 * its type byte. Replies are matched to requests through frameBuffer, a table indexed by frame ID
 * that holds the sent frame and its callback until a response clears it. Unsolicited frames (modem
 * status, received packets, IO samples) are raised as events. Open or TestOpen must open the port
 * and hook its events before any reply can be handled.
 */
using System;
using System.IO.Ports;
using System.Threading;
using Grommet.Ext;

namespace Grommet.Net.XBee
{
  /// <summary>
  /// The three events declared with these delegates are raised from Serial_DataReceived, so
  /// handlers run on the SerialPort event thread.
  /// </summary>
  public delegate void ModemStatusChangedEventHandler(object sender, ModemStatusChangedEventArgs e);
  public delegate void FrameReceivedEventHandler(object sender, FrameReceivedEventArgs e);
  public delegate void IODataSampleReceivedHandler(object sender, IODataSampleReceivedArgs e);

  public class XBeeModule : IDisposable
  {
    #region Constants

    /// <summary>
    /// Offset of the frame type byte within FrameData, both when building and when parsing frames.
    /// </summary>
    private const int apiIdentifier = 0;
    /// <summary>
    /// Offset of the frame ID byte within FrameData; replies carry the same ID as the request,
    /// which is how frameBuffer matches them.
    /// </summary>
    private const int frameIdentifier = 1;

    #endregion

    #region Instance Variables

    public SerialPort SerialPort { get; set; }
    public CurrentNodeInfo CurrentNode { get; private set; }

    /// <summary>
    /// Last ID handed out by GetNextFrameID; it is incremented before use, so the stored value is
    /// never returned twice in a row.
    /// </summary>
    private byte nextFrameID;

    //Needed so that we can disconnect on close.
    private SerialDataReceivedEventHandler dataReceivedEventHandler;
    private SerialErrorReceivedEventHandler errorReceivedEventHandler;
    private ApiFrameBuilder frameBuilder;
    /// <summary>
    /// Indexed directly by the frame ID byte, so 256 slots cover every possible ID without bounds
    /// checks.
    /// </summary>
    private ApiFrame[] frameBuffer; //An array of FrameIDs

    public event ModemStatusChangedEventHandler ModemStatusChanged;
    public event FrameReceivedEventHandler FrameReceived;
    public event IODataSampleReceivedHandler DataSampleReceived;

    private bool disposed;

    #endregion

    #region Static Methods

    /// <summary>
    /// Returns true only if the module answers a serial-number query within TestOpen's 500 ms; any
    /// exception, such as a missing or busy port, yields false, and the temporary port is closed
    /// before returning if it was left open.
    /// </summary>
    public static bool TestComPortForXbee(string portName, int baud, ApiMode apiMode)
    {
      var success = false;
      var tempPort = new SerialPort(portName, baud);

      // A freshly constructed SerialPort is not open and carries the baud it was built with, so
      // this guard normally passes.
      if (!tempPort.IsOpen && tempPort.BaudRate == baud)
      {
        var tempXBeePort = new XBeeModule(tempPort, apiMode);

        try
        {
          if (tempXBeePort.TestOpen())
            success = true;
        }
        catch (Exception)
        {
          success = false;
        }

        if (tempXBeePort.SerialPort.IsOpen)
          tempXBeePort.SerialPort.Close();
      }

      return success;
    }

    #endregion

    #region  Constructors & Destructors

    public XBeeModule(string portName, int baudRate) : this (new SerialPort(portName, baudRate))
    {
    }

    public XBeeModule(SerialPort serialPort) : this(serialPort, ApiMode.Escaped)
    {
    }

    /// <summary>
    /// Holds the given port without opening it; the chosen ApiMode only affects how the frame
    /// builder decodes incoming bytes.
    /// </summary>
    public XBeeModule(SerialPort serialPort, ApiMode apiMode)
    {
      SerialPort = serialPort;
      frameBuilder = new ApiFrameBuilder(apiMode);

      // The delegates are stored once so the same instances can be removed from the port events
      // later; removing a newly created delegate would also work, but keeping them makes subscribe
      // and unsubscribe symmetric.
      dataReceivedEventHandler = Serial_DataReceived;
      errorReceivedEventHandler = Serial_ErrorReceived;
      frameBuffer = new ApiFrame[256]; //We don't use frame 0, so it wastes one byte. Don't feel like playing with the arrays.
      nextFrameID = 1; //For some reason, we can't use 0
      CurrentNode = new CurrentNodeInfo();
      CurrentNode.MaximumRFPayloadSize = 72; //Safest number for Series 1 XBees
    }

    /// <summary>
    /// Finalizer path: Dispose(false) only marks the object disposed and leaves the port untouched.
    /// </summary>
    ~XBeeModule()
    {
      Dispose(false);
    }

    /// <summary>
    /// Blocks with no timeout until CurrentNode reports an Identifier change, which can only happen
    /// after the port handlers are attached, since replies reach CurrentNode through
    /// Serial_DataReceived.
    /// </summary>
    public void Open()
    {
      SerialPort.Open();
      SerialPort.DataReceived += dataReceivedEventHandler;
      SerialPort.ErrorReceived += errorReceivedEventHandler;

      AutoResetEvent ev = new AutoResetEvent(false);
      System.ComponentModel.PropertyChangedEventHandler hand = (sender, e) =>
                                                                 {
                                                                   if (e.PropertyName == "Identifier")
                                                                     ev.Set();
                                                                 }
        ;
      // The handler is attached before Refresh so a reply that arrives quickly is not missed; the
      // AutoResetEvent keeps the signal even if it fires before WaitOne.
      CurrentNode.PropertyChanged += hand;

      CurrentNode.Refresh(this);
      ev.WaitOne();
      // Detached afterwards so later refreshes do not set an event nobody waits on.
      CurrentNode.PropertyChanged -= hand;
    }

    /// <summary>
    /// Opens the port and waits up to 500 ms for any reply to a serial-number query. The handlers
    /// are detached again, but the port stays open; the caller must close it, as TestComPortForXbee
    /// does.
    /// </summary>
    public bool TestOpen()
    {
      var success = true;
      SerialPort.Open();
      SerialPort.DataReceived += dataReceivedEventHandler;
      SerialPort.ErrorReceived += errorReceivedEventHandler;

      var result = new AutoResetEvent(false);

      SendCommand(XBeeCommand.SerialNumberLow, (frame) => result.Set());

      if (!result.WaitOne(500))
      {
        success = false;
      }

      SerialPort.DataReceived -= dataReceivedEventHandler;
      SerialPort.ErrorReceived -= errorReceivedEventHandler;

      return success;
    }

    /// <summary>
    /// The port is closed first; Dispose(true) then unhooks the handlers, and finalization is
    /// suppressed because nothing is left for it to do.
    /// </summary>
    public void Close()
    {
      SerialPort.Close();

      Dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion

    public void RefreshCurrentNode()
    {
      CurrentNode.Refresh(this);
    }

    #region  Frame Coordinator Methods

    /// <summary>
    /// Needed for internal methods to send data quickly back to the XBee
    /// </summary>
    internal byte SendApiFrame(ApiFrame frame)
    {
      // The frame is registered under its ID before writing so a reply arriving on the serial
      // thread right after the write already finds its callback.
      var frameID = frame.FrameData[frameIdentifier];
      frameBuffer[frameID] = frame;

      try
      {
        SerialPort.Write(frame.Serialize(), 0, frame.Length + 4);
      }
      catch (Exception ex)
      {
        // One retry, reopening the port if it was closed; if the retry also fails, the first
        // exception is rethrown.
        if (!RetrySendApiFrame(frame))
          throw ex;
      }

      return frameID;
    }

    private bool RetrySendApiFrame(ApiFrame frame)
    {
      try
      {
        if (!SerialPort.IsOpen)
          SerialPort.Open();

        SerialPort.Write(frame.Serialize(), 0, frame.Length + 4);
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }

    #endregion

    #region  Data Parsers

    /// <summary>
    /// Frames shorter than one byte are dropped; unknown type bytes fall through the switch and are
    /// ignored.
    /// </summary>
    private void ReceivedApiFrame(ApiFrame frame)
    {
      if (!HasBytes(frame, 1))
        return;

      switch ((FrameType) frame.FrameData[apiIdentifier])
      {
        case FrameType.ModemStatus:
          if (HasBytes(frame, 2))
            OnModemStatusChanged((ModemStatus) frame.FrameData[1]);
          break;

        case FrameType.ATCommandResponse:
          ReceivedATCommandResponse(frame);
          break;

        case FrameType.ZigBeeReceivePacket:
          ReceivedZigBeePacket(frame);
          break;

        case FrameType.ZigBeeTransmitStatus:
          ReceivedTransmitStatus(frame);
          break;

        case FrameType.RemoteCommandResponse:
          ReceivedRemoteCommandResponse(frame);
          break;

        case FrameType.ZigBeeIODataSampleRxIndicator:
          ReceivedZigBeeIODataSample(frame);
          break;
      }
    }

    private static bool HasBytes(ApiFrame frame, int count)
    {
      return frame != null && frame.FrameData != null && frame.FrameData.Length >= count;
    }

    /// <summary>
    /// Layout used here: byte 1 frame ID, bytes 2-3 the command as a big-endian ushort. Every
    /// response for a NodeDiscover ID with Length above zero keeps the slot, so several replies can
    /// reach the same callback; a response with Length of zero or less, or any other command,
    /// clears it.
    /// </summary>
    internal void ReceivedATCommandResponse(ApiFrame frame)
    {
      if (!HasBytes(frame, 4))
        return;

      byte frameID = frame.FrameData[frameIdentifier];
      XBeeCommand command = (XBeeCommand) BigEndianConvert.ToUInt16(frame.FrameData, 2);
      ApiFrame retFrame = frameBuffer[frameID];

      if (retFrame != null)
      {
        if (retFrame.Callback != null)
        {
          retFrame.Callback(frame);
          if (command != XBeeCommand.NodeDiscover || frame.Length <= 0)
            frameBuffer[frameID] = null;
        }
      }
    }

    /// <summary>
    /// Unlike AT responses, the slot is cleared even when no frame or callback was registered.
    /// </summary>
    internal void ReceivedRemoteCommandResponse(ApiFrame frame)
    {
      if (!HasBytes(frame, 2))
        return;

      byte frameID = frame.FrameData[frameIdentifier];
      ApiFrame retFrame = frameBuffer[frameID];

      if (retFrame != null)
      {
        if (retFrame.Callback != null)
        {
          retFrame.Callback(new RemoteCommandResponse(frame));
        }
      }

      frameBuffer[frameID] = null;
    }

    /// <summary>
    /// Layout: bytes 1-8 source serial, 9-10 source address, 11 options, payload from byte 12 for
    /// Length - 12 bytes. For example, Length 20 yields an 8-byte payload, and Length above
    /// FrameData.Length is rejected so the extraction stays in range.
    /// </summary>
    internal void ReceivedZigBeePacket(ApiFrame frame)
    {
      if (!HasBytes(frame, 12) || frame.Length < 12 || frame.Length > frame.FrameData.Length)
        return;

      ulong foreignSerial = BigEndianConvert.ToUInt64(frame.FrameData, 1);
      ushort foreignAddress = BigEndianConvert.ToUInt16(frame.FrameData, 9);
      PacketOptions opts = (PacketOptions) frame.FrameData[11];
      byte[] data = Utility.ExtractRangeFromArray(frame.FrameData, 12, frame.Length - 12);

      OnFrameReceived(foreignSerial, foreignAddress, opts, data);
    }

    internal void ReceivedTransmitStatus(ApiFrame frame)
    {
      if (!HasBytes(frame, 2))
        return;

      byte frameID = frame.FrameData[frameIdentifier];
      ApiFrame retFrame = frameBuffer[frameID];

      if (retFrame != null)
      {
        if (retFrame.Callback != null)
        {
          retFrame.Callback(new ZigBeeTransmitStatus(frame));
        }
      }

      frameBuffer[frameID] = null;
    }

    /// <summary>
    /// Bytes 13-14 are the digital mask and byte 15 the analog mask; samples start at 16. A nonzero
    /// digital mask adds one 2-byte sample, then each set analog bit adds 2 bytes in bit order.
    /// With both masks set and analogIO 0x05, the digital value is at 16-17, analogSamples[0] at
    /// 18-19 and analogSamples[2] at 20-21. A truncated frame is dropped without raising the event.
    /// </summary>
    internal void ReceivedZigBeeIODataSample(ApiFrame frame)
    {
      if (!HasBytes(frame, 16))
        return;

      ulong sourceSerialNumber = BigEndianConvert.ToUInt64(frame.FrameData, 1);
      ushort sourceAddress = BigEndianConvert.ToUInt16(frame.FrameData, 9);
      ushort digitalIO = BigEndianConvert.ToUInt16(frame.FrameData, 13);
      byte analogIO = frame.FrameData[15];
      ushort digitalSamples = 0;
      var analogSamples = new ushort[8];
      var index = 16;

      if (digitalIO > 0)
      {
        if (!HasBytes(frame, index + 2))
          return;
        digitalSamples = BigEndianConvert.ToUInt16(frame.FrameData, index);
        index += 2;
      }

      if (analogIO > 0)
      {
        for (byte i = 0; i < 0x08; i++)
        {
          var val = (byte) (analogIO >> i);
          if ((val & 0x01) == 0x01)
          {
            if (!HasBytes(frame, index + 2))
              return;
            analogSamples[i] = BigEndianConvert.ToUInt16(frame.FrameData, index);
            index += 2;
          }
        }
      }

      OnDataSampleReceived(sourceSerialNumber, sourceAddress, digitalIO, digitalSamples, analogIO, analogSamples);
    }

    #endregion

    #region Sender Methods

    /// <summary>
    /// The overloads pass the value size in bytes (0, 1, 2 or 4) to the private builder, which
    /// sizes the frame to 4 + size.
    /// </summary>
    public byte SendCommand(XBeeCommand command, XBeeCallback callback)
    {
      return SendCommand(command, callback, 0u, 0);
    }

    public byte SendCommand(XBeeCommand command, XBeeCallback callback, byte value)
    {
      return SendCommand(command, callback, value, 1);
    }

    public byte SendCommand(XBeeCommand command, XBeeCallback callback, ushort value)
    {
      return SendCommand(command, callback, value, 2);
    }

    public byte SendCommand(XBeeCommand command, XBeeCallback callback, uint value)
    {
      return SendCommand(command, callback, value, 4);
    }

    /// <summary>
    /// Frame is the 4-byte header, the UTF-8 text and one trailing zero byte; for "AB" that is 4 +
    /// 2 + 1 = 7 bytes.
    /// </summary>
    public byte SendCommand(XBeeCommand command, XBeeCallback callback, string value)
    {
      var frame = new ApiFrame();
      byte frameID = GetNextFrameID();

      byte[] header = new byte[4];
      header[apiIdentifier] = (byte) FrameType.ATCommand;
      header[frameIdentifier] = frameID;
      Utility.InsertValueIntoArray(header, 2, 2, (ushort) command);

      byte[] values = Utility.CombineArrays(System.Text.Encoding.UTF8.GetBytes(value), new byte[1]);

      frame.FrameData = Utility.CombineArrays(header, values);
      frame.Callback = callback;

      return SendApiFrame(frame);
    }

    /// <summary>
    /// With size 0 only the type, frame ID and 2-byte big-endian command are sent; otherwise the
    /// value fills the size bytes after them.
    /// </summary>
    private byte SendCommand(XBeeCommand command, XBeeCallback callback, uint value, int size)
    {
      ApiFrame frame = new ApiFrame();
      byte frameID = GetNextFrameID();

      byte[] values = new byte[4 + size];
      values[apiIdentifier] = (byte) FrameType.ATCommand;
      values[frameIdentifier] = frameID;

      byte[] commandBytes = BigEndianConvert.GetBytes((ushort) command);
      values[2] = commandBytes[0];
      values[3] = commandBytes[1];

      if (size > 0)
        Utility.InsertValueIntoArray(values, 4, size, value);

      frame.FrameData = values;
      frame.Callback = callback;

      return SendApiFrame(frame);
    }

    /// <summary>
    /// Sends data to the specified device and specified address.
    /// </summary>
    /// <param name="destinationSerialNumber">The serial number of the device to send to. If the address is 0, this is ignored</param>
    /// <param name="destinationAddress">The 16-bit address. If this is 0, 0 is sent as the destinationSerialNumber</param>
    /// <param name="message">The string to send</param>
    /// <param name="callback">The callback for when a transmit status frame is received</param>
    /// <returns>The Frame ID used to send the string</returns>
    public byte SendString(ulong destinationSerialNumber, ushort destinationAddress, string message, XBeeCallback callback)
    {
      return SendData(destinationSerialNumber, destinationAddress, System.Text.Encoding.UTF8.GetBytes(message), callback);
    }

    /// <summary>
    /// Header is 14 bytes: type, frame ID, the 64-bit serial split into high and low 32-bit halves
    /// at offsets 2 and 6, the 16-bit address at 10, and two zero bytes at 12. For serial
    /// 0x0000000100000002 the halves are 1 and 2. The data follows unchanged.
    /// </summary>
    public byte SendData(ulong destinationSerialNumber, ushort destinationAddress, byte[] data, XBeeCallback callback)
    {
      ApiFrame frame = new ApiFrame();

      byte[] header = new byte[14];
      header[apiIdentifier] = (byte) FrameType.ZigBeeTransmitRequest;
      header[frameIdentifier] = GetNextFrameID();
      if (destinationAddress == 0)
        destinationSerialNumber = 0;

      Utility.InsertValueIntoArray(header, 2, 4, (uint) (destinationSerialNumber >> 32));
      Utility.InsertValueIntoArray(header, 6, 4, (uint) (destinationSerialNumber & UInt32.MaxValue));
      Utility.InsertValueIntoArray(header, 10, 2, destinationAddress);
      Utility.InsertValueIntoArray(header, 12, 2, 0u);

      frame.FrameData = Utility.CombineArrays(header, data);
      frame.Callback = callback;

      return SendApiFrame(frame);
    }

    public byte SendRemoteCommand(ulong destinationSerialNumber, ushort destinationAddress, XBeeCommand command, byte value, XBeeCallback callback)
    {
      return SendRemoteCommand(destinationSerialNumber, destinationAddress, command, value, 1, callback);
    }

    public byte SendRemoteCommand(ulong destinationSerialNumber, ushort destinationAddress, XBeeCommand command, ushort value, XBeeCallback callback)
    {
      return SendRemoteCommand(destinationSerialNumber, destinationAddress, command, value, 2, callback);
    }

    public byte SendRemoteCommand(ulong destinationSerialNumber, ushort destinationAddress, XBeeCommand command, uint value, XBeeCallback callback)
    {
      return SendRemoteCommand(destinationSerialNumber, destinationAddress, command, value, 4, callback);
    }

    /// <summary>
    /// Same addressing layout as SendData, with a fixed byte at 12, the command at 13-14 and the
    /// value at 15 taking size bytes, so the frame is 15 + size bytes long.
    /// </summary>
    private byte SendRemoteCommand(ulong destinationSerialNumber, ushort destinationAddress, XBeeCommand command, uint value, int size, XBeeCallback callback)
    {
      ApiFrame frame = new ApiFrame();

      byte frameID = GetNextFrameID();

      byte[] values = new byte[15 + size];
      values[apiIdentifier] = (byte) FrameType.RemoteATCommand;
      values[frameIdentifier] = frameID;
      // A zero 16-bit address forces the serial to zero too, matching SendData.
      if (destinationAddress == 0)
        destinationSerialNumber = 0;

      Utility.InsertValueIntoArray(values, 2, 4, (uint) (destinationSerialNumber >> 32));
      Utility.InsertValueIntoArray(values, 6, 4, (uint) (destinationSerialNumber & UInt32.MaxValue));
      Utility.InsertValueIntoArray(values, 10, 2, destinationAddress);

      values[12] = 0x02;

      Utility.InsertValueIntoArray(values, 13, 2, (ushort) command);
      Utility.InsertValueIntoArray(values, 15, size, value);

      frame.FrameData = values;
      frame.Callback = callback;

      return SendApiFrame(frame);
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// Bytes are fed one at a time, so several frames in one event are each dispatched. The builder
    /// is reset after each one. Callbacks and events run on the SerialPort event thread. A port
    /// closed meanwhile (by Close, by the probe once its reply came, or by losing the line) ends the
    /// loop.
    /// </summary>
    private void Serial_DataReceived(object sender, SerialDataReceivedEventArgs e)
    {
      try
      {
        if (SerialPort.BytesToRead <= 0)
          return;

        // A single reused byte buffer is enough because the builder consumes one byte at a time.
        byte[] buffer = new byte[1];
        while (SerialPort.BytesToRead > 0)
        {
          SerialPort.Read(buffer, 0, 1);
          frameBuilder.Append(buffer[0]);

          if (frameBuilder.IsComplete)
          {
            ReceivedApiFrame(frameBuilder.GetApiFrame());
            frameBuilder.Reset();
          }
        }
      }
      catch (InvalidOperationException ex) when (ex is ObjectDisposedException || !SerialPort.IsOpen)
      {
      }
    }

    /// <summary>
    /// Discards any partly built frame so bytes after a line error start a fresh frame instead of
    /// corrupting the one in progress.
    /// </summary>
    private void Serial_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
    {
      frameBuilder.Reset();
    }

    #endregion

    /// <summary>
    /// Clearing both the callback and the slot means a reply that arrives later with this ID finds
    /// nothing to call; an ID whose slot is already empty is ignored.
    /// </summary>
    public void DropCallback(byte frameID)
    {
      ApiFrame frame = frameBuffer[frameID];
      if (frame != null)
      {
        frame.Callback = null;
        frameBuffer[frameID] = null;
      }
    }

    #region  Private Methods

    private Object syncObject = new Object();

    /// <summary>
    /// Locked because sends may come from several threads. The first ID returned is 2, and after
    /// 255 the byte wraps to 0 and jumps to 2, so the IDs cycle through 2..255.
    /// </summary>
    private byte GetNextFrameID()
    {
      lock (syncObject)
      {
        nextFrameID++;
        if (nextFrameID == 0)
          nextFrameID = 0x02;

        //I do this instead of doing it above so that I can
        //return a unique frame id instead of sequential ids.
        //Ids will always be different on a lock
        return nextFrameID;
      }
    }

    #endregion

    #region Event Methods

    /// <summary>
    /// Each event helper checks for subscribers first, because invoking a null event would throw;
    /// they run on the serial event thread.
    /// </summary>
    private void OnModemStatusChanged(ModemStatus status)
    {
      if (ModemStatusChanged != null)
        ModemStatusChanged(this, new ModemStatusChangedEventArgs(status));
    }

    private void OnFrameReceived(ulong sourceSerialNumber, ushort sourceAddress, PacketOptions options, byte[] data)
    {
      if (FrameReceived != null)
        FrameReceived(this, new FrameReceivedEventArgs(sourceSerialNumber, sourceAddress, options, data));
    }

    private void OnDataSampleReceived(ulong sourceSerialNumber, ushort sourceAddress, ushort digitalMask, ushort digitalSamples, byte analogMask, ushort[] analogSamples)
    {
      if (DataSampleReceived != null)
        DataSampleReceived(this, new IODataSampleReceivedArgs(sourceSerialNumber,  sourceAddress, digitalMask, digitalSamples, analogMask, analogSamples));
    }
    #endregion

    #region IDisposable Methods

    /// <summary>
    /// Only managed cleanup runs when disposing: the handlers are unhooked from the port, which is
    /// not closed here. The disposed flag makes repeated calls do nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!disposed)
      {
        if (disposing)
        {
          if (SerialPort != null)
          {
            SerialPort.DataReceived -= dataReceivedEventHandler;
            SerialPort.ErrorReceived -= errorReceivedEventHandler;
          }
        }

        disposed = true;
      }
    }

    /// <summary>
    /// Delegates to Close, so disposing also closes the serial port.
    /// </summary>
    public void Dispose()
    {
      Close();
    }

    #endregion
  }
}
