/*
 * Drives the gateway's JSON protocol: outgoing messages are serialized DriverMessage objects sent
 * as CommandSets, and each incoming datagram is parsed in ChooseDeconstructMethod and dispatched
 * by its msgType. Status messages go through ProcessUpdate, which either creates a device through
 * the DriverFactory or pushes changed values to an existing IPairedDevice. The factory's Added,
 * Updated and Removed events, subscribed in Connect, keep _pairedDevices and the base gateway's
 * device list in step under _pairedDevicesLock. The poll timer starts idle and is armed by
 * SetEncrypt or by any user command, which also pushes the next poll a full PollTime away.
 */
using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Text;

using Crestron.SimplSharp;
using Crestron.RAD.Common;
using Crestron.RAD.Common.Attributes.Programming;
using Crestron.RAD.Common.BasicDriver;
using Crestron.RAD.Common.Interfaces;
using Crestron.RAD.Common.Transports;
using Crestron.RAD.Common.Enums;
using Crestron.RAD.DeviceTypes.Gateway;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using SelteDex;



namespace Telmero.Shades.Ixvivia.PlatformIp
{
	/// <summary>
	/// This class mainly handles device commands sent to the driver. The driver will create a device class that inherit from the IPairedDevice interface.
	/// </summary>
	public partial class DriverProtocol : AGatewayProtocol
	{
		private readonly Dictionary<string, int> gatewayDict;
		/// <summary>
		/// Stored DriverDetail per mac, holding each device's last known state; ProcessUpdate
		/// merges incoming data into it, and SendDeviceQuery and CreateMessage read its DeviceType.
		/// </summary>
		private readonly Dictionary<string, DriverDetail> deviceDict;
		/// <summary>
		/// Retry timers per mac; a status reply stops the mac's timer, and the timer is re-armed
		/// while ProcessUpdate reports no change.
		/// </summary>
		private readonly Dictionary<string, CTimer> timerDict;

		/// <summary>
		/// SecretKey comes from the user attribute and, together with Token, feeds SetEncrypt;
		/// EncryptedToken is sent in status queries and device commands.
		/// </summary>
		private string SecretKey;
		private string Token;
		private string EncryptedToken;
		private readonly CCriticalSection _pairedDevicesLock = new CCriticalSection();
		/// <summary>
		/// Live device objects keyed by PairedDeviceInformation.Id, which ProcessUpdate looks up by
		/// the message's mac.
		/// </summary>
		private readonly Dictionary<string, IPairedDevice> _pairedDevices;
		private readonly DriverFactory _deviceFactory;

		private CTimer _pollTimer;
		private uint PollTime;
		/// <summary>
		/// True until the first user command; while it is true, every status message is processed
		/// directly, without the retry timers.
		/// </summary>
		private bool IsStartup;

		public DriverProtocol(ISerialTransport transport, byte id) : base(transport, id)
		{
			gatewayDict = new Dictionary<string, int>();
			deviceDict = new Dictionary<string, DriverDetail>();
			timerDict = new Dictionary<string, CTimer>();

			SecretKey = String.Empty; 
			Token = String.Empty;
			EncryptedToken = String.Empty;
			IsStartup = true;

			_pairedDevices = new Dictionary<string, IPairedDevice>();
			_deviceFactory = new DriverFactory();
			// Created idle with Timeout.Infinite; SetEncrypt or OnSendCommand arms it. PollTime
			// defaults to 60000 ms.
			_pollTimer = new CTimer(PollTimerCallback, Timeout.Infinite);
			PollTime = 60000;
		}

		/// <summary>
		/// This method will parse data from Transport before going to ChooseDeconstructMethod
		/// </summary>
		/// <param name="response"></param>
		/// <param name="commandGroup"></param>
		/// <returns></returns>
		protected override ValidatedRxData ResponseValidator(string response, CommonCommandGroupType commandGroup)
		{
			// Every datagram is accepted as-is and tagged HardwareCommand, so all parsing and
			// filtering happens in ChooseDeconstructMethod.
			var data = new ValidatedRxData(true, response) { CommandGroup = CommonCommandGroupType.HardwareCommand };
			return data;
		}

		/// <summary>
		/// This method will process the parsed data from ResponseValidator 
		/// </summary>
		/// <param name="validatedData"></param>
		protected override void ChooseDeconstructMethod(ValidatedRxData validatedData)
		{
			if (EnableLogging)
				CrestronConsole.PrintLine("GatewayProtocol > ChooseDeconstructMethod: " + validatedData.Data);

			try
			{
				JObject parsed = JObject.Parse(validatedData.Data);
				string msgType = (string)parsed.SelectToken("msgType");
				// The mac field is the key used for timerDict, _pairedDevices and deviceDict
				// alike.
				string gateway = (string)parsed.SelectToken("mac");

				switch(msgType)
				{
					case "GetDeviceListAck": 
					{
						ProcessGetDeviceListAck(gateway, parsed);
						break;
					}
					case "Heartbeat":
					case "WriteDeviceAck":
					case "ReadDeviceAck":
					case "Report":
					{
						if(IsStartup)
						{
							ProcessUpdate(gateway, parsed);
							break;
						}

						// After startup, only macs that have a retry timer are updated; the reply
						// stops the timer, and if ProcessUpdate reports no change the timer is
						// re-armed.
						if(timerDict.ContainsKey(gateway))
						{
							if (EnableLogging)
								CrestronConsole.PrintLine("stop the timer");
							timerDict[gateway].Stop();
							if(!ProcessUpdate(gateway, parsed))
							{
								if(_pairedDevices.ContainsKey(gateway))
								{
									// Example: a TravelTime of 10 gives time 5000, so the timer is
									// reset to 6000 ms and the log shows 6 seconds; a TravelTime
									// of 0 or less leaves the timer stopped.
									int time = ((_pairedDevices[gateway].TravelTime) * 500);
									if(time > 0)
									{
										if (EnableLogging)
											CrestronConsole.PrintLine("no change try again, travel time: " + (((time + 1000) / 1000).ToString()) + " seconds");
										timerDict[gateway].Reset(time+1000);
									}
								}
							}
						}
						else
						{
							if (EnableLogging)
								CrestronConsole.PrintLine("gateway missing: " + gateway);
						}
			
						break;
					}
					default:
					{
						CrestronConsole.PrintLine("unknown msgType of " + msgType);
						break;
					}
				}
			}
			catch (Exception e)
			{
				LogError("EX: {0}", e.Message);
				LogError("ST: {0}", e.StackTrace);
			}
		}

		/// <summary>
		/// Handle the changed connection status.
		/// </summary>
		/// <param name="connection"></param>
		protected override void ConnectionChangedEvent(bool connection)
		{
			if (EnableLogging)
				CrestronConsole.PrintLine("GatewayProtocol > ConnectionChangedEvent: " + connection);

			try
			{
				// Base state is updated first, then each paired device receives the new status
				// under the same lock that guards adds and removals.
				base.ConnectionChangedEvent(connection);
				_pairedDevicesLock.Enter();
				foreach (IPairedDevice device in _pairedDevices.Values)
				{
					device.SetConnectionStatus(connection);
				}
			}
			catch (Exception e)
			{
				LogError("EX: {0}", e.Message);
				LogError("ST: {0}", e.StackTrace);
			}
			finally
			{
				_pairedDevicesLock.Leave();
			}
		}

		/// <summary>
		/// This method will handle processing method call parsed data from ChooseDeconstructMethod()
		/// </summary>
		protected override void DeConstructResponse(string response)
		{
			if (EnableLogging)
				CrestronConsole.PrintLine("GatewayProtocol > DeConstructResponse: " + response);

			base.DeConstructResponse(response);
		}

		public void Connect()
		{
			if (EnableLogging)
				CrestronConsole.PrintLine("GatewayProtocol > Connect");

			try
			{
				// Removing the handler before adding it keeps exactly one subscription when
				// Connect is called again.
				_deviceFactory.DeviceStatusChanged -= this.Factory_PairedDeviceStatusChanged;
				_deviceFactory.DeviceStatusChanged += this.Factory_PairedDeviceStatusChanged;

				SendDeviceListCommand();
			}
			catch (Exception e)
			{
				LogError("EX: {0}", e.Message);
				LogError("ST: {0}", e.StackTrace);
			}
		}

		public void Disconnect()
		{
			if (EnableLogging)
				CrestronConsole.PrintLine("GatewayProtocol > Disconnect");

			try
			{
				// After this, devices the factory creates are no longer added to the gateway.
				_deviceFactory.DeviceStatusChanged -= this.Factory_PairedDeviceStatusChanged;
			}
			catch (Exception e)
			{
				LogError("EX: {0}", e.Message);
				LogError("ST: {0}", e.StackTrace);
			}
		}

		public override void Dispose()
		{
			if (EnableLogging)
				CrestronConsole.PrintLine("GatewayProtocol > Dispose");

			try
			{
				// All timers and devices are released under the device lock; devices that don't
				// implement IDisposable are just dropped from the map.
				this._pairedDevicesLock.Enter();
				foreach (var timer in timerDict.Values)
				{
					timer.Stop();
					timer.Dispose();
				}
				timerDict.Clear();

				if (_pollTimer != null)
				{
					_pollTimer.Stop();
					_pollTimer.Dispose();
					_pollTimer = null;
				}

				foreach (var device in _pairedDevices.Values)
				{
					(device as IDisposable)?.Dispose();
				}
				_pairedDevices.Clear();
			}
			catch (Exception e)
			{
				LogError("EX: {0}", e.Message);
				LogError("ST: {0}", e.StackTrace);
			}
			finally
			{
				this._pairedDevicesLock.Leave();
			}
		}

		public override void SetUserAttribute(string attributeId, ushort attributeValue)
		{
			if (EnableLogging)
				CrestronConsole.PrintLine($"NUMBER_ATTRIB: name: {attributeId} value: {attributeValue}");

			if (attributeId == "PollTimeout")
			{
				// The attribute is in seconds, so 30 gives 30000 ms; the new value only takes
				// effect the next time the poll timer is reset.
				PollTime = ((uint)attributeValue) * 1000;
			}
		}

		public override void SetUserAttribute(string attributeId, string attributeValue)
		{
			if (EnableLogging)
				CrestronConsole.PrintLine($"STRING_ATTRIB: name: {attributeId} value: {(attributeId == "SecretKey" ? "****" : attributeValue)}");

			if (attributeId == "SecretKey")
			{
				// Setting the key recomputes the encrypted token and, on success, restarts
				// polling.
				SecretKey = attributeValue;
				SetEncrypt();
			}
		}

		/// <summary>
		/// This method handles state updates of IPairedDevice devices.
		/// </summary>
		/// <param name="gateway"></param>
		/// <param name="parsed"></param>
		/// <returns></returns>
		bool ProcessUpdate(string gateway, JObject parsed)
		{
			if (EnableLogging)
				CrestronConsole.PrintLine("ProcessUpdate: " + gateway);

			string mac = (string)parsed.SelectToken("mac");
			string devicetype = (string)parsed.SelectToken("deviceType");
			JObject data = (JObject)parsed["data"];

			IPairedDevice device = null;
			if (_pairedDevices.ContainsKey(mac))
				device = _pairedDevices[mac];

			// An unseen mac is created from its stored DriverDetail rather than updated; true is
			// returned even when no detail is stored, so ChooseDeconstructMethod schedules no
			// retry.
			if (device == null)
			{
				if (EnableLogging)
					CrestronConsole.PrintLine("New: " + mac);

				if (deviceDict.ContainsKey(mac))
				{
					DriverDetail driverDetail = deviceDict[mac].Init(data);
					_deviceFactory.CreateDevice(mac, driverDetail);
				}
				return true;
			}

			if (deviceDict.ContainsKey(mac))
			{
				// The incoming data is wrapped in a fresh DriverDetail of the reported deviceType;
				// Update merges it into the stored detail and outputs the values to push to the
				// device.
				DriverDetail driverDetail = new DriverDetail(devicetype).Init(data);
				bool result = deviceDict[mac].Update(driverDetail, out Dictionary<string, int> driverQueryValues);

				if (EnableLogging)
					CrestronConsole.PrintLine("Update: " + mac + " " + result);

				foreach (KeyValuePair<string, int> kvp in driverQueryValues)
				{
					device.UpdatePropertyValue(kvp.Key, kvp.Value);
				}

				// A false result here makes ChooseDeconstructMethod re-arm the retry timer.
				return result;
			}

			return false;
		}

		/// <summary>
		/// This method will encrypt the token in order to  setup polling
		/// </summary>
		void SetEncrypt()
		{
			if (EnableLogging)
				CrestronConsole.PrintLine("DriverProtocol > SetEncrypt");

			// Both the key and the token are needed; until both are set, no token is produced and
			// polling is not started here.
			if (SecretKey == string.Empty || Token == string.Empty)
				return;

			try
			{
				byte[] plainTextBytes = Encoding.UTF8.GetBytes(Token);
				byte[] keyBytes = Encoding.ASCII.GetBytes(SecretKey);

				// AES with a 128-bit size in ECB mode and PKCS7 padding, keyed by the ASCII bytes
				// of SecretKey; a key length the cipher rejects ends in the catch below and leaves
				// EncryptedToken unchanged.
				RijndaelManaged rijndaelManaged = new RijndaelManaged
				{
					Mode = CipherMode.ECB,
					Padding = PaddingMode.PKCS7,
					KeySize = 128
				};
				using (ICryptoTransform encryptor = rijndaelManaged.CreateEncryptor(keyBytes, null))
				{
					byte[] result = encryptor.TransformFinalBlock(plainTextBytes, 0, plainTextBytes.Length);
					encryptor.Dispose();

					// Hex-encodes the ciphertext and keeps the first 32 hex digits, the first
					// 16-byte block; for example, a 20-byte token pads to 32 bytes (64 digits), of
					// which 32 are kept.
					EncryptedToken = BitConverter.ToString(result).Replace("-", string.Empty).Substring(0, 32);

					if (EncryptedToken != string.Empty)
					{
						// The first poll runs after 1 s, then every PollTime.
						_pollTimer.Reset(1000, PollTime);
					}
				}
				CrestronConsole.PrintLine("ET: " + (EncryptedToken != string.Empty ? "set" : "empty"));
			}
			catch (Exception e)
			{
				LogError("EX: {0}", e.Message);
				LogError("ST: {0}", e.StackTrace);
			}
		}

		/// <summary>
		/// This method periodically queries every known device and then requests the device list.
		/// </summary>
		/// <param name="userSpecific"></param>
		void PollTimerCallback(object userSpecific)
		{
			if (EnableLogging)
				CrestronConsole.PrintLine("DriverProtocol > PollTimerCallback");

			// Retry timers are stopped so they do not overlap the full poll; each detail is
			// flagged DoneCheck, every known mac is queried for status, and the device list is
			// requested last.
			foreach (var timer in timerDict.Values)
			{
				timer.Stop();
			}

			foreach (var detail in deviceDict.Values)
			{
				detail.DoneCheck = true;
			}

			foreach (string mac in deviceDict.Keys)
			{
				SendDeviceQuery(mac);
			}

			SendDeviceListCommand();
		}

		void DeviceTimerCallback(object userSpecific)
		{
			// The timer's state object is the mac it was created for.
			string mac = (string)userSpecific;
			SendDeviceQuery(mac);
		}

		/// <summary>
		/// This method pass the serialized device command (as a string) to the transport. 
		/// </summary>
		/// <param name="driverMessage"></param>
		void SendDriverMessage(DriverMessage driverMessage)
		{
			// Null members are left out of the JSON, and the message type doubles as the
			// CommandSet name.
			JsonSerializerSettings settings = new JsonSerializerSettings
			{
				NullValueHandling = NullValueHandling.Ignore
			};
			string message = JsonConvert.SerializeObject(driverMessage, Formatting.None, settings);
			CommandSet cs = new CommandSet(driverMessage.MsgType, message, CommonCommandGroupType.HardwareCommand);
			SendCommand(cs);
		}

		void SendDeviceListCommand()
		{
			// Sent on Connect and at the end of each poll.
			DriverMessage driverMessage = new DriverMessage();
			SendDriverMessage(driverMessage);
		}

		void SendDeviceQuery(string mac)
		{
			// Unknown macs are skipped, since the query needs the stored device type.
			if (deviceDict.ContainsKey(mac))
			{
				string devicetype = deviceDict[mac].DeviceType;
				DriverMessage driverMessage = new DriverMessage(mac, devicetype, EncryptedToken, DriverMessage.Operation.Status);
				SendDriverMessage(driverMessage);
			}
		}

		/// <summary>
		/// DeviceFactory device status delegate callback.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		void Factory_PairedDeviceStatusChanged(object sender, StatusEventArgs args)
		{
			// Any status not listed here is ignored.
			switch (args.Status)
			{
				case DeviceStatus.Added:
					AddPairedDevice(args.Device);
					break;

				case DeviceStatus.Updated:
					UpdatePairedDevice(args.Device);
					break;

				case DeviceStatus.Removed:
					RemovePairedDevice(args.Device);
					break;
			}
		}

        /// <summary>
        /// This method create the device IPairedDevice. 
        /// </summary>
        /// <param name="pairedDevice"></param>
        void AddPairedDevice(IPairedDevice pairedDevice)
        {
			if (EnableLogging)
				CrestronConsole.PrintLine("GatewayProtocol > AddPairedDevice");

			// The device gets the current connection state and is hooked to OnSendCommand before
			// it is registered with the base gateway and stored; an existing entry with the same
			// Id is overwritten without being disposed.
			pairedDevice.SetConnectionStatus(IsConnected);
            pairedDevice.SendCommandEvent += this.OnSendCommand;
            AddPairedDevice(pairedDevice.PairedDeviceInformation, pairedDevice as ABasicDriver);

			try
			{
				_pairedDevicesLock.Enter();
				_pairedDevices[pairedDevice.PairedDeviceInformation.Id] = pairedDevice;
			}
			catch (Exception e)
			{
				LogError("EX: {0}", e.Message);
				LogError("ST: {0}", e.StackTrace);
			}
			finally
			{
				this._pairedDevicesLock.Leave();
			}
        }

		/// <summary>
		/// This method is called when the device wants to send command.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="ev"></param>
        public void OnSendCommand(object sender, System.EventArgs ev)
        {
			if (EnableLogging)
				CrestronConsole.PrintLine("GatewayProtocol > OnSendCommand");

			// A user command pushes the next poll a full PollTime away, and it arms the poll timer
			// if the timer was idle.
			_pollTimer.Reset(PollTime, PollTime);

			try
			{
				// Ends startup mode, so later status messages go through the retry-timer path in
				// ChooseDeconstructMethod.
				IsStartup = false;
				CommandEventArgs commandEventArgs = (CommandEventArgs)ev;

				if (EnableLogging)
					CrestronConsole.PrintLine($"OnSendCommand - id: {commandEventArgs.Id} cmd: {commandEventArgs.Command} params: {commandEventArgs.Params}");

				string message = CreateMessage(commandEventArgs.Id, commandEventArgs.Command, commandEventArgs.Params);

				if (EnableLogging)
					CrestronConsole.PrintLine("Message: " + message);

				CommandSet cs = new CommandSet("SendCommand", message, CommonCommandGroupType.HardwareCommand);
				SendCommand(cs);
			}
			catch (Exception e)
			{
				LogError("EX: {0}", e.Message);
				LogError("ST: {0}", e.StackTrace);
			}
		}

		/// <summary>
		/// Returns an empty string when building or serializing the message throws.
		/// </summary>
		string CreateMessage(string id, string cmd, string par)
		{
			DriverMessage driverMessage;
			string message = string.Empty;
			try
			{
				// Only these commands carry an integer value parsed from par, so "50" becomes 50;
				// any other command yields the parameterless message. A non-numeric par or a mac
				// missing from deviceDict throws and is logged.
				switch (cmd)
				{
					case "operation":
					case "operation_T":
					case "operation_B":
					case "targetPosition":
					case "targetAngle":
					case "targetPosition_T":
					case "targetPosition_B":
						{
							driverMessage = new DriverMessage(id, deviceDict[id].DeviceType, EncryptedToken, cmd, Int32.Parse(par));
							break;
						}
					default:
						{
							driverMessage = new DriverMessage();
							break;
						}
				}
				// Serialized with default settings, so null members are included, unlike in
				// SendDriverMessage.
				message = JsonConvert.SerializeObject(driverMessage);
			}
			catch (Exception e)
			{
				LogError("EX: {0}", e.Message);
				LogError("ST: {0}", e.StackTrace);
			}
			return message;
		}

        void UpdatePairedDevice(IPairedDevice updatedPairedDevice)
        {
			if (EnableLogging)
				CrestronConsole.PrintLine("GatewayProtocol > UpdatePairedDevice");

			// The base gateway is updated even when the Id is not in _pairedDevices; only a stored
			// instance that differs is swapped.
			updatedPairedDevice.SetConnectionStatus(IsConnected);
            UpdatePairedDevice(updatedPairedDevice.PairedDeviceInformation.Id, updatedPairedDevice.PairedDeviceInformation);
            try
            {
                _pairedDevicesLock.Enter();

                if (_pairedDevices.TryGetValue(updatedPairedDevice.PairedDeviceInformation.Id, out IPairedDevice oldDevice))
                {
                    // For the same instance there is nothing to swap; the finally block still
                    // releases the lock.
                    if (oldDevice == updatedPairedDevice)
                        return;

                    // The new instance is stored and sends its commands before the old one is
                    // disposed, so the map never holds a disposed device.
                    _pairedDevices[updatedPairedDevice.PairedDeviceInformation.Id] = updatedPairedDevice;
                    oldDevice.SendCommandEvent -= this.OnSendCommand;
                    updatedPairedDevice.SendCommandEvent += this.OnSendCommand;
                    if (oldDevice is IDisposable)
                    {
                        (oldDevice as IDisposable).Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                LogError("EX: {0}", e.Message);
                LogError("ST: {0}", e.StackTrace);
            }
            finally
            {
                _pairedDevicesLock.Leave();
            }
        }

        void RemovePairedDevice(IPairedDevice pairedDevice)
        {
			if (EnableLogging)
				CrestronConsole.PrintLine("GatewayProtocol > RemovePairedDevice");

			try
			{
				_pairedDevicesLock.Enter();
				// Removal from the base gateway and from the map happen together under the lock;
				// an unknown Id leaves both untouched.
				if (_pairedDevices.ContainsKey(pairedDevice.PairedDeviceInformation.Id))
				{
					RemovePairedDevice(pairedDevice.PairedDeviceInformation.Id);
					_pairedDevices.Remove(pairedDevice.PairedDeviceInformation.Id);
				}
			}
			catch (Exception e)
			{
				LogError("EX: {0}", e.Message);
				LogError("ST: {0}", e.StackTrace);
			}
			finally
			{
				_pairedDevicesLock.Leave();
			}

			try
			{
				// Disposal runs outside the lock and happens even when the device was not in the
				// map.
				if (pairedDevice is IDisposable)
				{
					(pairedDevice as IDisposable).Dispose();
				}
			}
			catch (Exception e)
			{
				LogError("EX: {0}", e.Message);
				LogError("ST: {0}", e.StackTrace);
			}
		}

		void LogError(string message, params object[] args)
		{
			// With logging on, errors go only to the console; otherwise they go to the error log.
			if (EnableLogging)
				CrestronConsole.PrintLine(string.Format(message, args));
			else
				ErrorLog.Error(string.Format(message, args));
		}
	}
}
