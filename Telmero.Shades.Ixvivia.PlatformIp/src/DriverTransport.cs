using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

using Crestron.SimplSharp;
using Crestron.RAD.Common.Transports;

namespace Telmero.Shades.Ixvivia.PlatformIp
{
	public class DriverTransport : ATransportDriver
	{
		#region ~ Private properties ~

		UdpClient _udpclient;
		IPAddress RemoteAddress;
		int RemotePort;

		IPAddress LocalAddress;
		int LocalPort;

		IPEndPoint _localEndPoint;
		IPEndPoint _remoteEndPoint;

		#endregion ~ Private properties ~

		public DriverTransport()
		{
		}

		public void Initialize()
		{
			if (EnableLogging)
				CrestronConsole.PrintLine("GatewayTransport > Initialize");

			try
			{
				// Both sending and receiving use this multicast group, or the hub address that
				// IXVIVIA_HUB_ADDRESS sets. Commands go to port 32100 and replies are received on
				// local port 32101.
				RemoteAddress = IPAddress.Parse(Environment.GetEnvironmentVariable("IXVIVIA_HUB_ADDRESS") ?? "238.0.0.18");
				RemotePort = 32100;

				LocalAddress = IPAddress.Any;
				LocalPort = 32101;

				_remoteEndPoint = new IPEndPoint(RemoteAddress, RemotePort);
				_localEndPoint = new IPEndPoint(LocalAddress, LocalPort);
			}
			catch (Exception e)
			{
				LogError("EX: {0}", e.Message);
				LogError("ST: {0}", e.StackTrace);
			}
		}

		/// <summary>
		/// This method set the socket connection to true.
		/// </summary>
		public override void Start()
		{
			if (EnableLogging)
				CrestronConsole.PrintLine("GatewayTransport > Start");

			try
			{
				CreateUdpClient();
			}
			catch (Exception e)
			{
				LogError("EX: {0}", e.Message);
				LogError("ST: {0}", e.StackTrace);
			}
		}

		void CreateUdpClient()
		{
			if (EnableLogging)
				CrestronConsole.PrintLine("GatewayTransport > CreateUdpClient");

			try
			{
				_udpclient = new UdpClient();
				_udpclient.ExclusiveAddressUse = false;

				// Address reuse lets other listeners on the same host share the local port.
				_udpclient.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);

				_udpclient.Client.Bind(_localEndPoint);

				// The socket must be bound before it joins the group, or the multicast traffic is
				// not received. A unicast hub address has no group to join.
				if ((RemoteAddress.GetAddressBytes()[0] & 0xF0) == 0xE0)
					_udpclient.JoinMulticastGroup(RemoteAddress);

				_udpclient.BeginReceive(ReceivedCallback, null);

				// The connection is reported up once the first receive is pending; if any step
				// throws, it is not reported.
				ConnectionChanged(true);
			}
			catch (Exception e)
			{
				LogError("EX: {0}", e.Message);
				LogError("ST: {0}", e.StackTrace);
			}
		}

		/// <summary>
		/// This method will reset the socket connection and set to false.
		/// </summary>
		public override void Stop()
		{
			if (EnableLogging)
				CrestronConsole.PrintLine("GatewayTransport > Stop");

			try
			{
				if (_udpclient != null)
				{
					if (_udpclient.Client != null)
						_udpclient.Client.Close();

					_udpclient.Close();
					_udpclient.Dispose();
				}
			}
			catch (Exception e)
			{
				LogError("EX: {0}", e.Message);
			}
			finally
			{
				_udpclient = null;
			}

			// Disconnection is reported even if closing the socket threw.
			ConnectionChanged(false);
		}

		/// <summary>
		/// This method sends the serialized string from Driver as UTF8 encoding
		/// before sending it to the device.
		/// </summary>
		public override void SendMethod(string message, object[] paramaters)
		{
			if (EnableLogging)
				CrestronConsole.PrintLine("GatewayTransport > SendMethod msg: " + message);

			try
			{
				//Convert the message to a string of bytes and send it
				byte[] byteMessage = Encoding.UTF8.GetBytes(message);
				_udpclient.Send(byteMessage, byteMessage.Length, _remoteEndPoint);				
			}

			catch (Exception e)
			{
				LogError("EX: {0}", e.Message);
				LogError("ST: {0}", e.StackTrace);
			}
		}

		void ReceivedCallback(IAsyncResult ar)
		{
			if (EnableLogging)
				CrestronConsole.PrintLine("GatewayTransport > ReceivedCallback");

			try
			{
				// After Stop has cleared the client, a pending callback returns here instead of
				// throwing.
				if (_udpclient == null)
				{
					LogError("_udpclient is null");
					return;
				}

				IPEndPoint ep = new IPEndPoint(0, 0);
				byte[] data;
				try
				{
					data = _udpclient.EndReceive(ar, ref ep);
				}
				catch (SocketException e) when (e.SocketErrorCode != SocketError.OperationAborted)
				{
					// A socket error on one datagram does not end the receive loop; only closing
					// the socket does.
					LogError("EX: {0}", e.Message);
					_udpclient.BeginReceive(ReceivedCallback, null);
					return;
				}

				// The next receive is posted before this packet is handled, so a failure while
				// handling it does not stop the receive loop.
				_udpclient.BeginReceive(ReceivedCallback, null);

				// Replies are decoded as ASCII while commands are sent as UTF-8, so bytes outside
				// ASCII in a reply will not decode to their original characters.
				string response = Encoding.ASCII.GetString(data);
				DataHandler(response);
			}
			catch (Exception e)
			{
				LogError("EX: {0}", e.Message);
				LogError("ST: {0}", e.StackTrace);
			}
		}

		void LogError(string message, params object[] args)
		{
			if(EnableLogging)
				CrestronConsole.PrintLine(string.Format(message, args));
			else
				ErrorLog.Error(string.Format(message, args));
		}
	}
}
