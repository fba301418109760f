/*
 * A DSS service that drives a single serial XBee controller held in _controller and reports its
 * settings through _state. ConnectHandler merges the request with the stored settings, tests or
 * searches for a device, creates the controller, attaches the sample handler, saves the settings
 * and then connects. DisconnectHandler disconnects, detaches the handler and drops the controller.
 * Text and digital output updates reach the controller only while it exists. Samples raised by the
 * controller become DataSampleUpdate notifications to subscribers. Exclusive handlers serialize
 * changes to _controller and _state, while Get and HttpGet run concurrently.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using W3C.Soap;

using Microsoft.Ccr.Core;
using Microsoft.Dss.Core;
using Microsoft.Dss.Core.Attributes;
using Microsoft.Dss.ServiceModel.Dssp;
using Microsoft.Dss.ServiceModel.DsspServiceBase;

namespace TelraRa.Robotics.XBee
{
	#region Service Class

	/// <summary>
	/// TelraRa XBee Service
	/// </summary>
	[DisplayName("TelraRa XBeeService")]
	[Description("Provides access to remote XBee devices")]
	[Contract(Contract.Identifier)]
	class XBeeService : DsspServiceBase
	{
		/// <summary>
		/// ConnectHandler treats a requested Baud below this as unset, so a request with Baud 0
		/// keeps the stored rate, which is 9600 on first start.
		/// </summary>
		private const int MinBaudRate = 300;
		
		private XBeeServiceImpl _controller;

		/// <summary>
		/// Filled from the store file by the initial state partner when that file exists; otherwise
		/// it stays null until Start supplies defaults.
		/// </summary>
		[ServiceState(StateTransform = "TelraRa.Robotics.XBee.XBeeServiceState.xslt")]
		[InitialStatePartner(Optional = true, ServiceUri = "/mountpoint/store/TelraRa.XBeeServiceState.xml")]
		private XBeeServiceState _state = null;		

		[ServicePort("/XBeeService", AllowMultipleInstances=false)]
		private XBeeServiceOperations _mainPort = new XBeeServiceOperations();        

        /// <summary>
        /// Holds the subscriber list used by SubscribeHandler and by the notifications sent from
        /// _controller_DataSampleReceived.
        /// </summary>
        [SubscriptionManagerPartner]
        Microsoft.Dss.Services.SubscriptionManager.SubscriptionManagerPort _submgrPort = new Microsoft.Dss.Services.SubscriptionManager.SubscriptionManagerPort();

		//Need to listen for data-samples from the controller
		[EmbeddedResource("TelraRa.Robotics.XBee.XBeeServiceState.xslt")]
		private string _transform = null;
		private EventHandler<DataSampleReceivedArgs> _dataSampleReceivedHandler;

		public XBeeService(DsspServiceCreationPort creationPort)
			: base(creationPort)
		{
			// Created once, so the same delegate instance is added to the controller's event on
			// connect and removed on disconnect.
			_dataSampleReceivedHandler = new EventHandler<DataSampleReceivedArgs>(_controller_DataSampleReceived);
		}

		protected override void Start()
		{
			// Create initial state, if required
			if (_state == null)
			{
				// SerialPort stays null here, so the first connect searches for a device.
				_state = new XBeeServiceState {
					Baud = 9600,
					ApiMode = "Escaped"
				};
			}
			base.Start();
		}

		/// <summary>
		/// Concurrent handlers may run together but never alongside the Exclusive ones, so they do
		/// not see _state partway through an update.
		/// </summary>
		[ServiceHandler(ServiceHandlerBehavior.Concurrent)]
		public virtual IEnumerator<ITask> GetHandler(Get get)
		{
			get.ResponsePort.Post(_state);
			yield break;
		}

		[ServiceHandler(ServiceHandlerBehavior.Concurrent)]
		public IEnumerator<ITask> HttpGetHandler(Microsoft.Dss.Core.DsspHttp.HttpGet httpGet)
		{
			// Sends the state together with the embedded XSLT so it can be rendered as a page.
			httpGet.ResponsePort.Post(new Microsoft.Dss.Core.DsspHttp.HttpResponseType(System.Net.HttpStatusCode.OK, _state, _transform));
			yield break;
		}

		/// <summary>
		/// Handles connections via UI
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		[ServiceHandler(ServiceHandlerBehavior.Exclusive)]
		public IEnumerator<ITask> ConnectHandler(Connect request)
		{
			DefaultUpdateResponseType response = new DefaultUpdateResponseType();

			// Each unset field falls back to the stored value; for example, a request with only
			// SerialPort set keeps the stored Baud and ApiMode.
			XBeeServiceState state = new XBeeServiceState();
			state.Baud = (request.Body.Baud < MinBaudRate ? _state.Baud : request.Body.Baud);
			state.ApiMode = (String.IsNullOrEmpty(request.Body.ApiMode) ? _state.ApiMode : request.Body.ApiMode);
			state.SerialPort = (String.IsNullOrEmpty(request.Body.SerialPort) ? _state.SerialPort : request.Body.SerialPort);

			// No-op if already connected.
			if (_controller != null && _controller.IsConnected)
			{
				request.ResponsePort.Post(response);
				yield break;
			}

			// A port is used only if TestXBeeDevice accepts it; otherwise FindXBeeDevice searches,
			// and an empty result faults the request. Any exception here clears _controller, so
			// later calls see no controller.
			try
			{
				// Find, or test, the indicated device.
				if (String.IsNullOrEmpty(state.SerialPort) || 
					!XBeeServiceImpl.TestXBeeDevice(state.SerialPort, state.Baud, state.ApiMode))
				{
					state.SerialPort = XBeeServiceImpl.FindXBeeDevice(state.Baud, state.ApiMode);
					if (String.IsNullOrEmpty(state.SerialPort))
						throw new Exception("No XBee device found.");
				}

				// Create the controller on known good serial port
				_controller = new XBeeServiceImpl(state.SerialPort, state.Baud, state.ApiMode);

				// hook up listening for any data samples
				_controller.DataSampleReceived += _dataSampleReceivedHandler;

				// Only update state after controller successfully instantiated.
				_state = state;
				SaveState(_state);
			}
			catch (Exception ex)
			{
				//return error fault on request port to prevent additional nots from being posted
				SoapFault fault = new SoapFault("Error from XBee service.", ex);
				LogError(fault.ToString());
				request.ResponsePort.Post(fault);
				_controller = null;
				yield break;
			}

			// Now connect to the piped object
			try
			{
				// Runs only after the controller exists and its settings are saved; IsConnected is
				// copied from the controller so Get reports its status.
				_controller.Connect();
				_state.IsConnected = _controller.IsConnected;
			}
			catch (Exception e)
			{
				SoapFault fault = new SoapFault(String.Format("{0}: Error - failed to connect to the controller.", _controller.Class) , e);
				LogError(fault.ToString());
				request.ResponsePort.Post(fault);
				yield break;
			}

			LogInfo(String.Format("Successfully connected to the {0} controller device on {1}.", _controller.Class, _controller.ComPortName));
			request.ResponsePort.Post(response);
		}


		/// <summary>
		/// Succeeds even with no controller. The handler is detached and the controller dropped
		/// after a successful Disconnect or when it was already not connected; if Disconnect
		/// throws, both stay in place.
		/// </summary>
		[ServiceHandler(ServiceHandlerBehavior.Exclusive)]
		public IEnumerator<ITask> DisconnectHandler(Disconnect request)
		{
			DefaultUpdateResponseType response = new DefaultUpdateResponseType();

			if (_controller != null)
			{
				if (_controller.IsConnected)
				{
					try
					{
						_controller.Disconnect();
						_state.IsConnected = _controller.IsConnected;
					}
					catch (Exception e)
					{
						SoapFault fault = new SoapFault(String.Format("{0}: Error - failed to disconnect from the controller.", _controller.Class), e);
						LogError(fault.ToString());
						request.ResponsePort.Post(fault);
						yield break;
					}
				}
				_controller.DataSampleReceived -= _dataSampleReceivedHandler;
				LogInfo(String.Format("Successfully disconnected from the {0} controller device.", _controller.Class));
				_controller = null;
			}
			request.ResponsePort.Post(response);
		}

		[ServiceHandler(ServiceHandlerBehavior.Exclusive)]
		public IEnumerator<ITask> DeviceMessageUpdateHandler(DeviceMessageUpdate sendMessage)
		{
            // With no controller the request gets a fault; otherwise the controller answers it once
            // the delivery status arrives.
            if (_controller != null)
            {
                // Only exceptions thrown while handing the message to the controller are reported
                // here, naming the destination by its high and low address halves in hex.
                try
                {
                    _controller.SendMessageToEndPoint(sendMessage);
                }
                catch (Exception e)
                {
                    SoapFault fault = new SoapFault(
                        String.Format("{0}: Error - failed to send message to device SH=0x{1:x}, SL=0x{2:x}: {3}", 
                        _controller.Class, 
                        sendMessage.Body.DestinationAddress.AddressHigh, 
                        sendMessage.Body.DestinationAddress.AddressLow,
                        e.Message), e);
                    LogError(fault.ToString());
                    sendMessage.ResponsePort.Post(fault);
                }
            }
            else
                sendMessage.ResponsePort.Post(new SoapFault("Error from XBee service: no controller connected."));
			yield break;
		}

		/// <summary>
		/// Registers the subscriber with the subscription manager, which then passes it the
		/// DataSampleUpdate notifications.
		/// </summary>
		[ServiceHandler]
		public void SubscribeHandler(Subscribe subscribe)
		{
            //Using the base SubscribeHelper since we need to send a <Notify> not <Replace>
            base.SubscribeHelper(_submgrPort, subscribe.Body, subscribe.ResponsePort);
		}

		[ServiceHandler(ServiceHandlerBehavior.Exclusive)]
		public IEnumerator<ITask> DeviceOutputUpdateHandler(DeviceOutputUpdate sendMessage)
		{
   	         // As with text messages, the controller answers the request, and with no controller it
   	         // gets a fault.
   	         if (_controller != null)
            {
                try
                {
                    // A failure here yields a fault naming the destination in the same hex form as
                    // text messages.
                    _controller.SendDigitalOutputToEndPoint(sendMessage);
                }
                catch (Exception e)
                {
                    SoapFault fault = new SoapFault(
                        String.Format("{0}: Error - failed to send DIO message to device SH=0x{1:x}, SL=0x{2:x}: {3}", 
                        _controller.Class, 
                        sendMessage.Body.DestinationAddress.AddressHigh, 
                        sendMessage.Body.DestinationAddress.AddressLow,
                        e.Message), e);
                    LogError(fault.ToString());
                    sendMessage.ResponsePort.Post(fault);
                }
            }
            else
                sendMessage.ResponsePort.Post(new SoapFault("Error from XBee service: no controller connected."));
			yield break;
		}

		//handler to controller data sample receieved event
		private void _controller_DataSampleReceived(object sender, DataSampleReceivedArgs e)
		{
			// The supply voltage is computed only when bit 7 of the analog mask is set, and is 0
			// otherwise. Reading 7 is scaled by 1200/1024 in integer arithmetic, so 1023 gives
			// 1198 and 512 gives 600.
			DataSample dataSample = new DataSample{
				SourceAddress = e.SourceAddress,
				SourceSerialNumber = e.SourceSerialNumber,
				DigitalChannelMask = e.DigitalChannelMask,
				DigitalIO = e.DigitalIO,
				AnalogChannelMask = e.AnalogChannelMask,
				AnalogIO = e.AnalogIO,
				SupplyVoltage = e.AnalogChannelMask.DIO[7] ? //Supply voltage as determined by xbee response sample (10bit) converted to mV for a 1.2V reference.
						(ushort)(e.AnalogIO[7]*1200/1024) : (ushort)0
			};

			// Delivered through _submgrPort to each subscriber registered by SubscribeHandler.
			base.SendNotification<DataSampleUpdate>(_submgrPort, new DataSampleUpdate(dataSample));
		}

	}

	#endregion


	#region Contract Class

	/// <summary>
	/// Identifier is the value the Contract attribute on XBeeService refers to.
	/// </summary>
	public sealed class Contract
	{
		[DataMember]
		public const string Identifier = "http://schemas.telrara.com/2010/05/xbeeservice.html";
	}

	#endregion
}
