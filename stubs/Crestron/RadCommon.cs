// Stand-in for the Crestron RAD driver framework's common library (Crestron.RAD.Common.*), not the
// real library: the transport/protocol plumbing, results, enums, events and attributes that the
// platform driver calls, done plainly.
using System;
using Crestron.SimplSharp;
using Crestron.RAD.Common.Enums;
using Crestron.RAD.Common.Transports;

namespace Crestron.RAD.Common.Enums
{
	public enum CommonCommandGroupType
	{
		Unknown = 0,
		HardwareCommand
	}

	public enum OperationResultCode
	{
		Success = 0,
		Error,
		Failed
	}

	public enum DevicePropertyType
	{
		String,
		Text,
		Numeric,
		Integer
	}
}

namespace Crestron.RAD.Common.Events
{
	public class ValueEventArgs<T> : EventArgs
	{
		public T Value { get; private set; }

		public ValueEventArgs(T value) { Value = value; }
	}
}

namespace Crestron.RAD.Common.Interfaces
{
	/// <summary>A driver the host sets up by calling Initialize.</summary>
	public interface ICloudConnected
	{
		void Initialize();
	}

	public interface ISerial { }
}

namespace Crestron.RAD.Common.Attributes.Programming
{
	public enum Unit
	{
		Percent,
		Percentage
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class ProgrammableOperationAttribute : Attribute
	{
		public string Name { get; private set; }

		public ProgrammableOperationAttribute(string name) { Name = name; }
	}

	[AttributeUsage(AttributeTargets.Event)]
	public class ProgrammableEventAttribute : Attribute
	{
		public string Name { get; private set; }

		public ProgrammableEventAttribute(string name) { Name = name; }
	}

	[AttributeUsage(AttributeTargets.Parameter)]
	public class DisplayAttribute : Attribute
	{
		public DisplayAttribute(string label) { }
	}

	[AttributeUsage(AttributeTargets.Parameter)]
	public class UnitAttribute : Attribute
	{
		public UnitAttribute(Unit unit) { }
	}

	[AttributeUsage(AttributeTargets.Parameter)]
	public class DefaultAttribute : Attribute
	{
		public DefaultAttribute(int value) { }
	}

	[AttributeUsage(AttributeTargets.Parameter)]
	public class MinAttribute : Attribute
	{
		public MinAttribute(int value) { }
	}

	[AttributeUsage(AttributeTargets.Parameter)]
	public class MaxAttribute : Attribute
	{
		public MaxAttribute(int value) { }
	}
}

namespace Crestron.RAD.Common
{
	/// <summary>The drivers' Log: nothing unless logging is on, then the custom logger or the console.</summary>
	internal static class RadLog
	{
		internal static void Write(bool enabled, Action<string> customLogger, string message)
		{
			if (!enabled)
				return;
			if (customLogger != null)
				customLogger(message);
			else
				CrestronConsole.PrintLine(message);
		}
	}
}

namespace Crestron.RAD.Common.Transports
{
	public interface ISerialTransport
	{
		string TransportType { get; }

		event Action<string> DataReceived;

		event Action<bool> ConnectionStateChanged;

		void Send(string message, object[] parameters);
	}

	/// <summary>
	/// Base of the transports: DataHandler hands received text to the protocol, ConnectionChanged
	/// reports the link state, Send reaches SendMethod.
	/// </summary>
	public abstract class ATransportDriver : ISerialTransport
	{
		public bool EnableLogging { get; set; }

		public Action<string> CustomLogger { get; set; }

		public bool EnableRxDebug { get; set; }

		public bool EnableTxDebug { get; set; }

		public bool IsConnected { get; protected set; }

		public string TransportType { get { return GetType().Name; } }

		public event Action<string> DataReceived;

		public event Action<bool> ConnectionStateChanged;

		public abstract void SendMethod(string message, object[] paramaters);

		public abstract void Start();

		public abstract void Stop();

		public void Send(string message, object[] parameters)
		{
			if (EnableTxDebug)
				Log("TX: " + message);
			SendMethod(message, parameters);
		}

		protected void DataHandler(string data)
		{
			if (EnableRxDebug)
				Log("RX: " + data);
			DataReceived?.Invoke(data);
		}

		protected void ConnectionChanged(bool connection)
		{
			IsConnected = connection;
			ConnectionStateChanged?.Invoke(connection);
		}

		protected void Log(string message) { RadLog.Write(EnableLogging, CustomLogger, message); }
	}
}
