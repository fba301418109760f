/*
 * Declares the contract data and operation messages of the XBee service. Request bodies such as
 * ConnectRequest, DeviceMessage and DeviceOutput travel inside Update messages, and their response
 * port takes either a DefaultUpdateResponseType or a Fault. Get answers with XBeeServiceState
 * instead. XBeeServiceOperations gathers the message types into the one port set the service
 * listens on, so a message class left out of it cannot be posted to the service.
 */
using System;
using System.ComponentModel;
using W3C.Soap;

using Microsoft.Ccr.Core;
using Microsoft.Dss.ServiceModel.Dssp;
using Microsoft.Dss.Core.Attributes;
using Microsoft.Dss.Core.DsspHttp;

namespace TelraRa.Robotics.XBee
{
	#region Controller Operations Partner

	/// <summary>
	/// Only members marked DataMember travel with the contract; Address64Bit and Address16Bit are
	/// internal and stay local.
	/// </summary>
	[DataContract]
	[DisplayName("XBee 64-bit network address")]
	[Description("XBee 64-bit network address")]
	public class XBeeAddress64
	{
		[DataMember]
		public uint AddressHigh;
		[DataMember]
		public uint AddressLow;

		/// <summary>
		/// Puts AddressHigh in the upper 32 bits and AddressLow in the lower 32, so AddressHigh 0x1
		/// and AddressLow 0x2 give 0x0000000100000002.
		/// </summary>
		internal ulong Address64Bit { get { return (((ulong)AddressHigh) << 32) | AddressLow; } }
		
		/// <summary>
		/// Not a DataMember, so it is not carried with the contract; its value comes only from this
		/// initializer or from code in the same assembly.
		/// </summary>
		internal ushort Address16Bit = 0xFFFE;
	}

	/// <summary>
	/// XBeeService Service State
	/// </summary>
	[DataContract]
	public class XBeeServiceState
	{
		[DataMember]
		public int Baud { get; set; }

		[DataMember]
		public string ApiMode { get; set; }	

		[DataMember]
		public string SerialPort { get; set; }

		[DataMember]
		public Boolean IsConnected { get; set; }
	}


	#endregion
	#region Operations Port and Operation Types

	/// <summary>
	/// The service replaces an unset field with its stored setting: a Baud below its minimum rate,
	/// or an empty ApiMode or SerialPort.
	/// </summary>
	[DataContract]
	public class ConnectRequest
	{
		[DataMember]
		public int Baud { get; set; }

		[DataMember]
		public string ApiMode { get; set; }	

		[DataMember]
		public string SerialPort { get; set; }
	}


	public class Connect : Update<ConnectRequest, PortSet<DefaultUpdateResponseType, Fault>>
	{
		public Connect()
			: base(new ConnectRequest())
		{ }
		public Connect(ConnectRequest request)
			: base(request)
		{ }
	}


	/// <summary>
	/// Has no members; posting the message is what triggers the disconnect.
	/// </summary>
	[DataContract]
	public class DisconnectRequest
	{
		public DisconnectRequest(){ }
	}

	public class Disconnect : Update<DisconnectRequest, PortSet<DefaultUpdateResponseType, Fault>>
	{
		public Disconnect()
			: base(new DisconnectRequest())
		{ }
	}

	[DataContract]
	[DisplayName("XBee service device message state")]
	[Description("XBee service device message state")]
	public class DeviceMessage
	{
		[DataMember]
		public string Message { get; set; }
		[DataMember]
		public XBeeAddress64 DestinationAddress { get; set; }
	}

	public class DeviceMessageUpdate : Update<DeviceMessage, PortSet<DefaultUpdateResponseType, Fault>>
	{
		public DeviceMessageUpdate()
			: base(new DeviceMessage())
		{ }
		public DeviceMessageUpdate(DeviceMessage state)
			: base(state)
		{ }
		public DeviceMessageUpdate(DeviceMessage state, PortSet<DefaultUpdateResponseType, Fault> responsePort)
			: base(state, responsePort)
		{ }
	}

	/// <summary>
	/// Each operation the service handles must be listed here; DataSampleUpdate is also the type
	/// sent to subscribers as a notification.
	/// </summary>
	public class XBeeServiceOperations : PortSet<DsspDefaultLookup, DsspDefaultDrop, Connect, Disconnect, Get, HttpGet, DeviceMessageUpdate, DataSampleUpdate, DeviceOutputUpdate, Subscribe>
	{
	}

	public class Get : Get<GetRequestType, PortSet<XBeeServiceState, Fault>>
	{
		public Get()
			: base(new GetRequestType())
		{ }
	}

	public class Subscribe : Subscribe<SubscribeRequestType, PortSet<SubscribeResponseType, Fault>>
	{
		public Subscribe()
			: base(new SubscribeRequestType())
		{ }
	}

	public class DataSampleUpdate : Update<DataSample, PortSet<DefaultUpdateResponseType, Fault>>
	{
		public DataSampleUpdate()
			: base(new DataSample())
		{ }
		public DataSampleUpdate(DataSample sample)
			: base(sample)
		{ }
	}

	[DataContract]
	[DisplayName("XBee service remote digital output command state")]
	[Description("XBee service remote digital output command state")]
	public class DeviceOutput
	{
		[DataMember]
		public XBeeAddress64 DestinationAddress { get; set; }
		[DataMember]
		public byte OutputNumber { get; set; }
		[DataMember]
		public bool OutputState { get; set; }
	}

	public class DeviceOutputUpdate : Update<DeviceOutput, PortSet<DefaultUpdateResponseType, Fault>>
	{
		public DeviceOutputUpdate()
			: base(new DeviceOutput())
		{ }
		public DeviceOutputUpdate(DeviceOutput state)
			: base(state)
		{ }
	}

	#endregion
}
