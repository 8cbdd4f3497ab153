/*
 * UDP link to the hub. Init sets the remote endpoint, taken from IXVIVIA_HUB_ADDRESS or a fallback
 * address, port 32100, plus local port 32101. Start opens a UDPServer and arms one async receive,
 * and Send posts ASCII datagrams to the remote endpoint. Each received datagram is decoded and
 * raised as OnDataReceived before the receive is armed again. Init must run before Start and Send,
 * because both use the endpoints it builds.
 */
using System;
using System.Linq;
using System.Text;

using Crestron.SimplSharp;                          			// For Basic SIMPL# Classes
using Crestron.SimplSharp.CrestronSockets;

namespace Ixvivia
{
	public class IxviviaTransport  
	{
		#region EVENT HANDLERS
		public delegate void OnDataReceivedHandler(object sender, DataReceivedArgs Args);
		public event OnDataReceivedHandler OnDataReceived;

		public delegate void OnConnectionHandler(object sender, bool connection);
		public event OnConnectionHandler OnConnectionChanged;
		
		public event EventHandler<EventArgs> OnDataSended;
		
		#endregion
		
		bool EnableLogging = true;
		
		UDPServer udpServer;
		
		IPAddress RemoteAddress;
		int RemotePort;		
		IPAddress LocalAddress;
		int LocalPort;
		
		int BufferSize = 65535;
		
		IPEndPoint _localEndPoint;
		IPEndPoint _remoteEndPoint;
		
		public IxviviaTransport()
		{
		}

		public void Init()
		{
			CrestronConsole.PrintLine("Transport> Initialize");
			
			try 
			{
				// An unset variable falls back to the default address; an unparsable value throws
				// here and leaves the endpoints null.
				RemoteAddress = IPAddress.Parse(Environment.GetEnvironmentVariable("IXVIVIA_HUB_ADDRESS") ?? "238.0.0.18");
				RemotePort = 32100;

				LocalAddress = IPAddress.Any;
				LocalPort = 32101;
				
				_remoteEndPoint = new IPEndPoint(RemoteAddress, RemotePort);
				_localEndPoint = new IPEndPoint(RemoteAddress, LocalPort);
			} 
			catch (Exception e)
			{
				LogError("Transport>Init EX: {0}", e.Message);
				LogError("Transport>Init ST: {0}", e.StackTrace);
			}
		}

		public void Start()
		{
			try 
			{
				udpServer = new UDPServer(_localEndPoint, LocalPort, BufferSize);
				
				CrestronConsole.PrintLine("start server");
				// The returned error codes are only printed, and OnConnectionChanged(true) fires
				// whatever they are.
				SocketErrorCodes udpServerEnable = udpServer.EnableUDPServer(_localEndPoint.Address, _localEndPoint.Port);
				
				CrestronConsole.PrintLine("EnableUDPServer: " + udpServerEnable);
				// Arms a single receive; DataReceived arms the next one after each datagram.
				SocketErrorCodes receiveError = udpServer.ReceiveDataAsync(DataReceived);
				
				CrestronConsole.PrintLine("ReceiveDataAsync: " + receiveError);
				
				if (OnConnectionChanged != null) { OnConnectionChanged(this, true); }
			} 
			catch (Exception e)
			{
				LogError("Transport>Start EX: {0}", e.Message);
				LogError("Transport>Start ST: {0}", e.StackTrace);
			}
		}

		public void Stop()
		{
			try 
			{
				// A second call finds udpServer null and only raises the disconnect event again.
				if (udpServer != null)
				{
					udpServer.DisableUDPServer();
					udpServer.Dispose();
					udpServer = null;
				}
				
				if (OnConnectionChanged != null) { OnConnectionChanged(this, false); }
			}
			catch (Exception e)
			{
				LogError("Transport>Stop EX: {0}", e.Message);
				LogError("Transport>Stop ST: {0}", e.StackTrace);
			}
		}
		
		public void SetLogging(ushort enable)
		{
			CrestronConsole.PrintLine("Transport> Logging: ({0})", enable);
			EnableLogging = enable == 1;
		}
		
		public void GetDeviceList()
		{
			if (EnableLogging) { CrestronConsole.PrintLine("GetDeviceList"); }
			
			// Built by hand as the same JSON that a parameterless DriverCommand serializes to.
			string msg = "{\"msgType\":\"GetDeviceList\",\"msgID\":\"" + DateTime.Now.ToString("yyyyMMddHHmmss") + "\"}";
			
			Send(msg);
		}
		
		public void Send(string message)
		{
			if (EnableLogging) { CrestronConsole.PrintLine("TX: ({0}) {1} to {2}", message.Length, message, _remoteEndPoint.Address); }
			
			// Without a server, it recreates one through Stop and Start and then sends again; this
			// raises a disconnect event followed by a connect event.
			if (udpServer == null)
			{
				LogError("udpServer is null, restarting");
				
				Stop();
				Start();
				Send(message);
				return;
			}
			
			try 
			{
				// ASCII encoding turns any non-ASCII character into '?'.
				byte[] buffer = System.Text.Encoding.ASCII.GetBytes(message);
				
				udpServer.SendDataAsync(buffer, buffer.Length, _remoteEndPoint, DataSended);
			} 
			catch (Exception e)
			{
				LogError("Transport>Send EX: {0}", e.Message);
				LogError("Transport>Send ST: {0}", e.StackTrace);
			}
		}
		
		/// <summary>
		/// Completion callback of an async send; the byte count is not passed on.
		/// </summary>
		void DataSended(UDPServer server, int numberOfBytesSent)
		{
			if (OnDataSended != null) { OnDataSended(this, EventArgs.Empty); }
		}
		
		void DataReceived(UDPServer server, int numberOfBytesReceived)
		{
			try 
			{
				// A zero-length receive raises no event but still re-arms listening in the finally
				// block.
				if (numberOfBytesReceived > 0) 
				{
					string message = Encoding.ASCII.GetString(server.IncomingDataBuffer, 0, numberOfBytesReceived);
					// The sender's address travels with the text in DataReceivedArgs.
					string ip = server.IPAddressLastMessageReceivedFrom;

					if (EnableLogging) { CrestronConsole.PrintLine("RX: ({0}) {1} from {2}", numberOfBytesReceived, message, ip); }
					
					if (OnDataReceived != null) { OnDataReceived(this, new DataReceivedArgs(message, ip)); }
				}
			}
			catch (Exception e)
			{
				LogError("Transport>DataReceived EX: {0}", e.Message);
				LogError("Transport>DataReceived ST: {0}", e.StackTrace);
			}
			finally
			{
				// always continue listening, also after a packet that could not be handled
				if (udpServer != null) { udpServer.ReceiveDataAsync(DataReceived); }
			}
		}

		/// <summary>
		/// Same routing as the protocol's LogError: the console while logging is on, the controller
		/// error log otherwise.
		/// </summary>
		void LogError(string message, params object[] args)
		{
			if (EnableLogging) { CrestronConsole.PrintLine(string.Format(message, args)); } 
			else { ErrorLog.Error(string.Format(message, args)); }
		}
	}
}
