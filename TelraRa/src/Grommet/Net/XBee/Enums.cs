namespace Grommet.Net.XBee
{
    /// <summary>
    /// The API identifier, the first byte of the frame data.
    /// </summary>
    public enum FrameType : byte
    {
        ATCommand = 0x08,
        ZigBeeTransmitRequest = 0x10,
        RemoteATCommand = 0x17,
        ATCommandResponse = 0x88,
        ModemStatus = 0x8A,
        ZigBeeTransmitStatus = 0x8B,
        ZigBeeReceivePacket = 0x90,
        ZigBeeIODataSampleRxIndicator = 0x92,
        RemoteCommandResponse = 0x97
    }

    /// <summary>
    /// AT commands: the two ASCII letters, the first in the high byte.
    /// </summary>
    public enum XBeeCommand : ushort
    {
        Address = 0x4D59,               // MY
        ParentAddress = 0x4D50,         // MP
        SerialNumberHigh = 0x5348,      // SH
        SerialNumberLow = 0x534C,       // SL
        NodeIdentifier = 0x4E49,        // NI
        MaximumRFPayloadBytes = 0x4E50, // NP
        FirmwareVersion = 0x5652,       // VR
        HardwareVersion = 0x4856,       // HV
        NodeDiscover = 0x4E44,          // ND
        ADio0Configuration = 0x4430,    // D0
        ADio1Configuration = 0x4431,    // D1
        ADio2Configuration = 0x4432,    // D2
        ADio3Configuration = 0x4433,    // D3
        Dio4Configuration = 0x4434,     // D4
        Dio5Configuration = 0x4435,     // D5
        Dio6Configuration = 0x4436,     // D6
        Dio7Configuration = 0x4437,     // D7
        Pwm0Configuration = 0x5030,     // P0
        Dio11Configuration = 0x5031,    // P1
        Dio12Configuration = 0x5032,    // P2
        Dio13Configuration = 0x5033     // P3
    }

    /// <summary>
    /// Pin configuration values of the D0-D7 and P0-P3 commands.
    /// </summary>
    public enum ATCmdCfgDigitalIO : byte
    {
        DigitalOut_LowInitiallyOff = 4,
        DigitalOut_HighInitiallyOn = 5
    }

    public enum ModemStatus : byte
    {
        HardwareReset = 0,
        WatchdogTimerReset = 1,
        Associated = 2,
        Disassociated = 3
    }

    [System.Flags]
    public enum PacketOptions : byte
    {
        Acknowledged = 0x01,
        Broadcast = 0x02
    }

    public enum RemoteCommandStatus : byte
    {
        OK = 0,
        Error = 1,
        InvalidCommand = 2,
        InvalidParameter = 3,
        TransmissionFailed = 4
    }
}
