/*
 * Runs the device-list and update exchange with the hub over IxviviaTransport. Init wires the
 * transport events and starts the transport. Incoming JSON goes through DataReceived, which passes
 * list acks to ProcessGetDeviceListAck and write acks or reports to ProcessUpdate; these raise
 * DriverListUpdated and DriverResponseUpdated. A list ack carrying a new token drives SetEncrypt,
 * which AES-encrypts that token with the secret key and only then arms the poll timer. Every write
 * command carries that encrypted token, and known devices live in deviceDict keyed by mac, so
 * SendCommand ids must be macs that a list ack has already added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Crestron.SimplSharp;                          			// For Basic SIMPL# Classes
using Crestron.SimplSharp.CrestronSockets;
using Crestron.SimplSharp.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixvivia
{
	public class IxviviaProtocol
	{		
		/// <summary>
		/// Needs both the configured secret and a token from a list ack. It returns while either is
		/// empty, and on any length or crypto failure it leaves EncryptedToken and the poll timer
		/// as they were.
		/// </summary>
		void SetEncrypt()
		{
			if (EnableLogging) { CrestronConsole.PrintLine("Protocol > SetEncrypt"); }

			if (SecretKey == string.Empty || Token == string.Empty) { return; }

			if (SecretKey.Length < SecretKeyLength)
			{
				LogError("Entered secret should be at least {0} characters, length: {1}", SecretKeyLength, SecretKey.Length);
				return;           
			}
			if (Token.Length < TokenLength)
			{
				LogError("Received token should be at least {0} characters, value: {1}", TokenLength, Token);
				return;
			}
			try 
			{
				byte[] tokenbytes = System.Text.Encoding.UTF8.GetBytes(Token);
				byte[] keybytes = System.Text.Encoding.ASCII.GetBytes(SecretKey);

				// AES with a 128-bit key in ECB mode, so no IV is passed; the ASCII bytes of the
				// secret form the key.
				var aes = new RijndaelManaged { Mode = CipherMode.ECB, Padding = PaddingMode.PKCS7, KeySize = 128 };
				using (var encryptor = aes.CreateEncryptor(keybytes, null)) 
				{
					byte[] encodedTokenBytes = encryptor.TransformFinalBlock(tokenbytes, 0, tokenbytes.Length);
					// Hex of the cipher text without dashes, cut to 32 characters, which is the
					// first 16-byte block. A 16-character ASCII token encrypts to two blocks
					// because PKCS7 adds a whole padding block, yet only the first block is kept.
					EncryptedToken = BitConverter.ToString(encodedTokenBytes).Replace("-", string.Empty).Substring(0, 32);
					// First poll after one second, then one every pollTime milliseconds.
					if (EncryptedToken != string.Empty) { _pollTimer.Reset(1000, pollTime); }
				}
				CrestronConsole.PrintLine("EncryptedToken generated");
			} 
			catch (Exception e)
			{
				LogError("Protocol>SetEncrypt EX: {0}", e.Message);
				LogError("Protocol>SetEncrypt ST: {0}", e.StackTrace);
			}
		}

		#region DRIVER
		public delegate void OnListHandler(object sender, ListEventArgs args);
		/// <summary>
		/// Raised for a device whose update reports a changed "type" member, with the type taken
		/// from DriverResponse.GetDeviceType.
		/// </summary>
		public event OnListHandler DriverListUpdated;

		public delegate void OnUpdateHandler(object sender, ResponseEventArgs args);
		/// <summary>
		/// Raised with the stored DriverResponse after an ack or report when IsStartup is set or
		/// Update reports a change.
		/// </summary>
		public event OnUpdateHandler DriverResponseUpdated;

		IxviviaTransport _transport;

		/// <summary>
		/// Gateway mac mapped to the number of devices newly added by that gateway's latest list
		/// ack.
		/// </summary>
		readonly Dictionary<string, int> gatewayDict = new Dictionary<string, int>();
		/// <summary>
		/// Device mac mapped to its accumulated state; only list acks add entries, while updates,
		/// commands and polling read them.
		/// </summary>
		readonly Dictionary<string, DriverResponse> deviceDict = new Dictionary<string, DriverResponse>();

		bool EnableLogging = true;

		string SecretKey;
		string Token;
		string EncryptedToken;
		/// <summary>
		/// Minimum lengths checked by SetEncrypt before any encryption is attempted.
		/// </summary>
		readonly ushort SecretKeyLength = 16;
		readonly ushort TokenLength = 16;

		CTimer _pollTimer;
		/// <summary>
		/// Poll interval in milliseconds, one minute.
		/// </summary>
		uint pollTime = 60000;

		bool IsStartup = true;

		public IxviviaProtocol()
		{
		}

		public void Init(string secret, IxviviaTransport transport)
		{
			CrestronConsole.PrintLine("Protocol > Init");

			SecretKey = secret;

			_transport = transport;

			try 
			{
				// Removing each handler before adding it keeps a repeated Init from subscribing
				// the handlers twice.
				_transport.OnConnectionChanged -= ConnectionChanged;
				_transport.OnConnectionChanged += ConnectionChanged;
				
				_transport.OnDataReceived -= DataReceived;
				_transport.OnDataReceived += DataReceived;
				
				_transport.OnDataSended -= DataSended;
				_transport.OnDataSended += DataSended;
				
				_transport.Init();
				CrestronConsole.PrintLine("Protocol> Init Transport");
				_transport.Start();
				CrestronConsole.PrintLine("Protocol> Start Transport");
				
				// Created stopped with Timeout.Infinite; only SetEncrypt arms it, once an
				// encrypted token exists.
				_pollTimer = new CTimer(PollTimerCallback, Timeout.Infinite);
			} 
			catch (Exception e)
			{
				LogError("Protocol>Init EX: {0}", e.Message);
				LogError("Protocol>Init ST: {0}", e.StackTrace);
			}
		}

		public void Stop()
		{
			CrestronConsole.PrintLine("Protocol> Stop");

			// Logs the disconnect locally first. _transport.Stop then raises its own
			// OnConnectionChanged(false) while the handlers are still attached, so the disconnect
			// is logged twice. deviceDict and gatewayDict are kept.
			ConnectionChanged(this, false);

			try 
			{
				_transport.Stop();

				_transport.OnConnectionChanged -= ConnectionChanged;
				_transport.OnDataReceived -= DataReceived;
				_transport.OnDataSended -= DataSended;
				
				if (_pollTimer != null)
				{
					_pollTimer.Stop();
					_pollTimer.Dispose();
					_pollTimer = null;
				}
			} 
			catch (Exception e) 
			{
				LogError("Protocol>Stop EX: {0}", e.Message);
				LogError("Protocol>Stop ST: {0}", e.StackTrace);
			}
		}

		public void SetLogging(ushort enable)
		{
			CrestronConsole.PrintLine("Protocol> Logging: ({0})", enable);

			// Any value other than 1 turns logging off, and LogError then writes to the error log
			// instead.
			EnableLogging = enable == 1;
		}

		void ConnectionChanged(object sender, bool connection)
		{
			if (EnableLogging) { CrestronConsole.PrintLine("OnConnectionChanged > connection: " + connection); }
		}

		public void DataSended(object sender, EventArgs e)
		{
			if (EnableLogging) { CrestronConsole.PrintLine("Protocol> DataSended"); }
		}

		public void DataReceived(object sender, DataReceivedArgs args)
		{
			string received = args.IncomingDataBuffer;
			
			if (EnableLogging) { CrestronConsole.PrintLine("Protocol> DataReceived: ({0}) {1}", received.Length, received); }
			
			try 
			{
				// A packet that is not JSON throws here and is only logged.
				JObject parsed = JObject.Parse(received);
				
				JToken actionResult;
				if (parsed.TryGetValue("actionResult", out actionResult)) 
				{
					string message = actionResult.Value<string>();
					// The hub rejected the encrypted token, and the packet is dropped without
					// further handling.
					if (message == "AccessToken error") 
					{
						LogError("DataReceived Error: {0}, check secret key is correct", message);
						return;
					}
				}

				string msgType = (string)parsed.SelectToken("msgType");
				// This top-level mac is passed to the handlers as the gateway mac.
				string mac = (string)parsed.SelectToken("mac");

				switch(msgType)
				{
					// Heartbeats and read acks are accepted but ignored.
					case "Heartbeat":
						break;
						
					case "ReadDeviceAck":
						break;

					case "GetDeviceListAck":
						ProcessGetDeviceListAck(mac, parsed);
						break;

					case "WriteDeviceAck":
					case "Report":						
						ProcessUpdate(mac, parsed);
						break;

					default:
						LogError("unknown msgType of {0}", msgType);
						break;
				}
			} 
			catch (Exception e)
			{
				LogError("Protocol>DataReceived EX: {0}", e.Message);
				LogError("Protocol>DataReceived ST: {0}", e.StackTrace);
			}
		}

		public void SendCommand(string id, string cmd, string arg)
		{
			if (EnableLogging) { CrestronConsole.PrintLine("Protocol> SendCommand id: {0} cmd: {1} arg: {2}", id, cmd, arg); }
			
			// Each command pushes the next poll a full pollTime away, so polling runs only after a
			// minute without commands; nothing is reset until an encrypted token exists.
			if (!string.IsNullOrEmpty(EncryptedToken) && _pollTimer != null) { _pollTimer.Reset(pollTime, pollTime); } // restart polltimer
			
			try 
			{
				DriverCommand msg = CreateMessage(id, cmd, arg);
				// CreateMessage returns null after logging its own exception, for example for an
				// id that is not in deviceDict.
				if (msg == null) { LogError("error creating message id: {0} cmd: {1} arg: {2}", id, cmd, arg); return; }
				
				SendDriverCommand(msg);
			} 
			catch (Exception e) 
			{
				LogError("Protocol>SendCommand EX: {0}", e.Message);
				LogError("Protocol>SendCommand ST: {0}", e.StackTrace);
			}
		}

		public void SendDeviceListCommand()
		{
			SendDriverCommand(new DriverCommand());
		}
		
		/// <summary>
		/// Sends a WriteDevice "operation" command with value 5 to a mac already in deviceDict;
		/// unknown macs are skipped.
		/// </summary>
		void SendDeviceQuery(string mac)
		{
			if (deviceDict.ContainsKey(mac)) 
			{
				string deviceType = deviceDict[mac].DeviceType;
				
				DriverCommand msg = new DriverCommand(mac, deviceType, EncryptedToken, "operation", 5);
				
				SendDriverCommand(msg);
			}
		}
		
		void SendDriverCommand(DriverCommand driverMessage)
		{
			try 
			{
				JsonSerializerSettings serializationSettings = new JsonSerializerSettings
				{
					NullValueHandling = NullValueHandling.Ignore
				};

				// Null fields are omitted, so a device-list request serializes to just msgType and
				// msgID.
				string sendMsg = JsonConvert.SerializeObject(driverMessage, Formatting.None, serializationSettings);

				if (_transport == null) { CrestronConsole.PrintLine("transport is null"); }
				else { _transport.Send(sendMsg); }
			} 
			catch (Exception e)
			{
				LogError("Protocol>SendDriverCommand EX: {0}", e.Message);
				LogError("Protocol>SendDriverCommand ST: {0}", e.StackTrace);
			}
		}

		/// <summary>
		/// The gateway argument is used only for logging, and the device mac is read again from the
		/// message. Returns whether Update reported a change, and false for an unknown mac or any
		/// exception.
		/// </summary>
		bool ProcessUpdate(string gateway, JObject parsed)
		{
			if (EnableLogging) { CrestronConsole.PrintLine("ProcessUpdate: " + gateway); }

			bool needRefresh = false;
			
			try 
			{
				string mac = (string)parsed.SelectToken("mac");
				
				string type = (string)parsed.SelectToken("deviceType");
				var data = (JObject)parsed["data"];
				
				if (!deviceDict.ContainsKey(mac))
				{
					LogError("{0} does not exist in deviceDict", mac);
					return false;
				}
				
				// A fresh DriverResponse of the reported type is built from data and merged into
				// the stored one; updMembers receives the changed members.
				needRefresh = deviceDict[mac].Update(new DriverResponse(type).Init(data), out Dictionary<string, ushort> updMembers);
				
				if (IsStartup || needRefresh)
				{
					if (DriverResponseUpdated != null)
					{
						DriverResponseUpdated(this, new ResponseEventArgs(mac, deviceDict[mac]));
					}
				}
				
				// A changed "type" member makes list listeners hear about the device with its
				// current type.
				if (updMembers.Keys.Contains("type")) 
				{
					if (DriverListUpdated != null)
					{
						DriverTypeEnum curType = deviceDict[mac].GetDeviceType();

						CrestronConsole.PrintLine("*** device init >> type: {0} mac: {1} ***", curType, mac);
						
						DriverListUpdated(this, new ListEventArgs(mac, curType));
					}
				}
			} 
			catch (Exception e)
			{
				LogError("Protocol>ProcessUpdate EX: {0}", e.Message);
				LogError("Protocol>ProcessUpdate ST: {0}", e.StackTrace);
			}

			return needRefresh;
		}

		void ProcessGetDeviceListAck(string gateway, JObject parsed)
		{
			if (EnableLogging) { CrestronConsole.PrintLine("ProcessGetDeviceListAck: " + gateway); }
			
			try 
			{				
				string token = (string)parsed.SelectToken("token");
				// A token that differs from the stored one replaces it and regenerates the
				// encrypted token, which restarts polling.
				if (token != string.Empty && token != Token)
				{
					Token = token;
					SetEncrypt();
				}
				
				JArray data = (JArray)parsed["data"];
				int count = 0;
				
				foreach (JToken device in data)
				{
					string mac = (string)device.SelectToken("mac");
					string deviceType = (string)device.SelectToken("deviceType");

					// Only macs not yet in deviceDict are added, and the gateway's own entry in
					// the list is skipped.
					if (!deviceDict.ContainsKey(mac) && mac != gateway)
					{
						CrestronConsole.PrintLine("*** device list >> type: {0} mac: {1} ***", deviceType, mac);

						deviceDict.Add(mac, new DriverResponse(deviceType));						
						count++;
					}
				}

				// Stores how many devices this ack added, not the total: a first ack listing three
				// new devices stores 3, and an identical repeat stores 0.
				if (gatewayDict.ContainsKey(gateway)) { gatewayDict[gateway] = count; } 
				else { gatewayDict.Add(gateway, count); }
			} 
			catch (Exception e)
			{
				LogError("Protocol>ProcessGetDeviceListAck EX: {0}", e.Message);
				LogError("Protocol>ProcessGetDeviceListAck ST: {0}", e.StackTrace);
			}
		}

		/// <summary>
		/// Maps a command name and a string argument to a DriverCommand; any unrecognised cmd
		/// yields a device-list request.
		/// </summary>
		DriverCommand CreateMessage(string id, string cmd, string par)
		{
			DriverCommand msg = null;
			try 
			{
				switch(cmd)
				{
					default:
						msg = new DriverCommand();
						break;

					case "targetPosition_A":
					{
						// par "40|30" gives position 40 and angle 30, sent as targetArr [40, 30]
						// with method WriteTargetPosition.
						string[] pars = par.Split('|');
						int position = int.Parse(pars[0]);
						int angle = int.Parse(pars[1]);
						msg = new DriverCommand(id, deviceDict[id].DeviceType, EncryptedToken, "targetPosition", position, angle);
						break;
					}

					case "operation_A":
						// The single value is sent twice, so "2" gives targetArr [2, 2] under
						// service "operation".
						msg = new DriverCommand(id, deviceDict[id].DeviceType, EncryptedToken, "operation", int.Parse(par), int.Parse(par));
						break;

					case "operation":
					case "operation_T":
					case "operation_B":
						// cmd is used as the service unchanged, so "operation_T" gives method
						// "WriteOperation_T".
						msg = new DriverCommand(id, deviceDict[id].DeviceType, EncryptedToken, cmd, int.Parse(par));
						break;

					case "targetPosition":
					case "targetAngle":
					case "targetPosition_T":
					case "targetPosition_B":
						msg = new DriverCommand(id, deviceDict[id].DeviceType, EncryptedToken, cmd, int.Parse(par));
						break;						
				}
			} 
			catch (Exception e)
			{
				LogError("Protocol>CreateMessage EX: {0}", e.Message);
				LogError("Protocol>CreateMessage ST: {0}", e.StackTrace);
			}
			return msg;
		}
		
		/// <summary>
		/// With logging on it dumps both tables. It then queries each known device and asks for the
		/// device list again, which can bring a new token or new devices.
		/// </summary>
		void PollTimerCallback(object userSpecific) 
		{
			if (EnableLogging)
			{
				CrestronConsole.PrintLine("DriverProtocol > PollTimerCallback");
				
				CrestronConsole.PrintLine("deviceDict");
				foreach (KeyValuePair<string, DriverResponse> pair in deviceDict) { CrestronConsole.PrintLine("key: " + pair.Key + " val: " + pair.Value); }
				
				CrestronConsole.PrintLine("gatewayDict");
				foreach (KeyValuePair<string, int> pair in gatewayDict) { CrestronConsole.PrintLine("key: " + pair.Key + " val: " + pair.Value); }
			}
			
			foreach (string mac in deviceDict.Keys) { SendDeviceQuery(mac); }
			
			SendDeviceListCommand();
		}
		
		/// <summary>
		/// Errors go to the console while logging is on and to the controller error log otherwise,
		/// so they are recorded in either mode.
		/// </summary>
		void LogError(string message, params object[] args)
		{
			if (EnableLogging) { CrestronConsole.PrintLine(string.Format(message, args)); } 
			else { ErrorLog.Error(string.Format(message, args)); }
		}
		
		#endregion
	}
}
