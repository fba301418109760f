using System;
using System.ComponentModel;

using Microsoft.Dss.Core.Attributes;

namespace TelraRa.Robotics.XBee
{
	[DataContract]
	[DisplayName("XBee device digital data")]
	[Description("XBee device digital data")]
	public class DigitalData
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public DigitalData()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public DigitalData(uint size, ushort sample)
		{
			// A ushort sample holds at most 16 bits, so sizes from 1 to 16 are accepted.
			if(size == 0 || size > 16)
				throw new ArgumentException("size parameter out of range.");
			
			int i = 0;
			DIO = new bool[size];
			// Bit 0 of the sample goes to DIO[0]. The loop stops early once the remaining bits are
			// zero, leaving the upper entries false; for example size 4 with sample 0b0101 gives
			// true, false, true, false.
			while (i < size && sample > 0)
			{
				DIO[i++] = (sample & 0x01) > 0;
				sample = (ushort)(sample >> 1);
			}
		}

		/// <summary>
		/// Null when the parameterless constructor is used.
		/// </summary>
		[DataMember]
		public bool[] DIO { get; set; }
	}

	[DataContract]
	[DisplayName("XBee device data sample")]
	[Description("XBee device data sample")]
	public class DataSample
	{
	/// <summary>
	/// Serial number of source in network
	/// </summary>
		[DataMember]
		public ulong SourceSerialNumber { get; set; }

	/// <summary>
	/// Network address of source
	/// </summary>
		[DataMember]
		public ushort SourceAddress { get; set; }

	/// <summary>
	/// Digital channel mask
	/// </summary>
		[DataMember]
		public DigitalData DigitalChannelMask { get; set; }

	/// <summary>
	/// Digital channel state
	/// </summary>
		[DataMember]
		public DigitalData DigitalIO { get; set; }

	/// <summary>
	/// Analog channel mask
	/// </summary>
		[DataMember]
		public DigitalData AnalogChannelMask { get; set; }

	/// <summary>
	/// Analog channel sample
	/// </summary>
		[DataMember]
		public ushort[] AnalogIO { get; set; }

	/// <summary>
	/// Supply voltage
	/// </summary>
		[DataMember]
		public ushort SupplyVoltage { get; set; }
	}
}
