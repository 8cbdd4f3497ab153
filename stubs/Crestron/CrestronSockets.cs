// Stand-in for Crestron.SimplSharp.CrestronSockets (not the real library): a UDP server over a real
// .NET UDP socket, with the address types the SIMPL# library uses.
using System;
using System.Net.Sockets;
using System.Text;

namespace Crestron.SimplSharp.CrestronSockets
{
	public class IPAddress
	{
		internal readonly System.Net.IPAddress Address;

		IPAddress(System.Net.IPAddress address) { Address = address; }

		public static readonly IPAddress Any = new IPAddress(System.Net.IPAddress.Any);

		public static IPAddress Parse(string address) { return new IPAddress(System.Net.IPAddress.Parse(address)); }

		public override string ToString() { return Address.ToString(); }
	}

	public class IPEndPoint
	{
		public IPAddress Address { get; private set; }

		public int Port { get; private set; }

		public IPEndPoint(IPAddress address, int port)
		{
			Address = address;
			Port = port;
		}
	}

	/// <summary>
	/// Only three codes exist in this stub, while the Crestron enum has many more failure codes,
	/// none of which this stub returns.
	/// </summary>
	public enum SocketErrorCodes
	{
		SOCKET_OK = 0,
		SOCKET_OPERATION_PENDING = 1,
		SOCKET_NOT_CONNECTED = 2
	}

	public delegate void UDPServerSendCallback(UDPServer server, int numberOfBytesSent);

	public delegate void UDPServerReceiveCallback(UDPServer server, int numberOfBytesReceived);

	/// <summary>
	/// Listens on the local port given at construction; EnableUDPServer binds it with address reuse
	/// and joins the group when the address given is a multicast one.
	/// </summary>
	public class UDPServer : IDisposable
	{
		readonly int _localPort;
		UdpClient _client;

		public byte[] IncomingDataBuffer { get; private set; }

		public string IPAddressLastMessageReceivedFrom { get; private set; }

		public UDPServer(IPEndPoint endPoint, int localPort, int bufferSize)
		{
			_localPort = localPort;
			IncomingDataBuffer = new byte[bufferSize];
		}

		/// <summary>
		/// This stub returns SOCKET_OK whenever it returns at all: a failed bind or multicast join
		/// throws a .NET SocketException out of this call instead of giving one of the Crestron
		/// error codes.
		/// </summary>
		public SocketErrorCodes EnableUDPServer(IPAddress address, int port)
		{
			_client = new UdpClient();
			_client.ExclusiveAddressUse = false;
			_client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			_client.Client.Bind(new System.Net.IPEndPoint(System.Net.IPAddress.Any, _localPort));
			if ((address.Address.GetAddressBytes()[0] & 0xF0) == 0xE0)
				_client.JoinMulticastGroup(address.Address);
			return SocketErrorCodes.SOCKET_OK;
		}

		public void DisableUDPServer()
		{
			if (_client != null)
				_client.Close();
			_client = null;
		}

		public SocketErrorCodes SendDataAsync(byte[] data, int length, IPEndPoint endPoint, UDPServerSendCallback callback)
		{
			UdpClient client = _client;
			if (client == null)
				return SocketErrorCodes.SOCKET_NOT_CONNECTED;
			client.SendAsync(data, length, new System.Net.IPEndPoint(endPoint.Address.Address, endPoint.Port))
				.ContinueWith(t => { if (!t.IsFaulted) callback(this, t.Result); });
			return SocketErrorCodes.SOCKET_OPERATION_PENDING;
		}

		public SocketErrorCodes ReceiveDataAsync(UDPServerReceiveCallback callback)
		{
			UdpClient client = _client;
			if (client == null)
				return SocketErrorCodes.SOCKET_NOT_CONNECTED;
			client.ReceiveAsync().ContinueWith(t =>
			{
				if (t.IsFaulted || t.IsCanceled)
					return;
				int length = Math.Min(t.Result.Buffer.Length, IncomingDataBuffer.Length);
				Array.Copy(t.Result.Buffer, IncomingDataBuffer, length);
				IPAddressLastMessageReceivedFrom = t.Result.RemoteEndPoint.Address.ToString();
				callback(this, length);
			});
			return SocketErrorCodes.SOCKET_OPERATION_PENDING;
		}

		public void Dispose() { DisableUDPServer(); }
	}
}
