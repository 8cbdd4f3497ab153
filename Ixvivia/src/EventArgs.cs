using System;

namespace Ixvivia
{
	/// <summary>A shade found on the hub; Index is its 1-based place among shades of its type.</summary>
	public class ListEventArgs : EventArgs
	{
		public string Id;
		public DriverTypeEnum Type;
		public ushort Index;

		public ListEventArgs(string id, DriverTypeEnum type)
		{
			Id = id;
			Type = type;
		}
	}

	public class ResponseEventArgs : EventArgs
	{
		public string Id;
		public DriverResponse Response;

		public ResponseEventArgs(string id, DriverResponse response)
		{
			Id = id;
			Response = response;
		}
	}

	/// <summary>State is 1 when the hub link is enabled, 0 when it is not.</summary>
	public class EnabledEventArgs : EventArgs
	{
		public ushort State;

		public EnabledEventArgs(ushort state)
		{
			State = state;
		}
	}

	public class DataReceivedArgs : EventArgs
	{
		public string IncomingDataBuffer;
		public string IPAddress;

		public DataReceivedArgs(string message, string ip)
		{
			IncomingDataBuffer = message;
			IPAddress = ip;
		}
	}
}
