// Stand-in for the Crestron RAD driver framework's basic driver (Crestron.RAD.Common.BasicDriver),
// not the real library: protocol base, driver base, commands and results, done plainly.
using System;
using Crestron.RAD.Common.Enums;
using Crestron.RAD.Common.Events;
using Crestron.RAD.Common.Transports;

namespace Crestron.RAD.Common.BasicDriver
{
	public interface IOperationResult
	{
		OperationResultCode ResultCode { get; }
	}

	public class OperationResult : IOperationResult
	{
		public OperationResultCode ResultCode { get; private set; }

		public OperationResult(OperationResultCode resultCode) { ResultCode = resultCode; }
	}

	public class ValidatedRxData
	{
		public bool Ready { get; private set; }

		public string Data { get; private set; }

		public CommonCommandGroupType CommandGroup { get; set; }

		public ValidatedRxData(bool ready, string data)
		{
			Ready = ready;
			Data = data;
		}
	}

	public class CommandSet
	{
		public string CommandName { get; private set; }

		public string Command { get; private set; }

		public CommonCommandGroupType CommandGroup { get; private set; }

		public CommandSet(string commandName, string command, CommonCommandGroupType commandGroup)
		{
			CommandName = commandName;
			Command = command;
			CommandGroup = commandGroup;
		}
	}

	/// <summary>
	/// Data from the transport goes through DeConstructResponse, ResponseValidator and
	/// ChooseDeconstructMethod; the transport's connection changes reach ConnectionChangedEvent;
	/// SendCommand hands the command text to the transport.
	/// </summary>
	public abstract class ABaseDriverProtocol
	{
		readonly ISerialTransport _transport;

		public byte Id { get; private set; }

		public bool EnableLogging { get; set; }

		public Action<string> CustomLogger { get; set; }

		public bool IsConnected { get; protected set; }

		protected object DriverData { get; private set; }

		protected ABaseDriverProtocol(ISerialTransport transport, byte id)
		{
			_transport = transport;
			Id = id;
			transport.DataReceived += DeConstructResponse;
			transport.ConnectionStateChanged += ConnectionChangedEvent;
		}

		public void Initialize(object driverData) { DriverData = driverData; }

		protected virtual void DeConstructResponse(string response)
		{
			ValidatedRxData validatedData = ResponseValidator(response, CommonCommandGroupType.Unknown);
			if (validatedData != null && validatedData.Ready)
				ChooseDeconstructMethod(validatedData);
		}

		protected virtual ValidatedRxData ResponseValidator(string response, CommonCommandGroupType commandGroup)
		{
			return new ValidatedRxData(true, response) { CommandGroup = commandGroup };
		}

		protected abstract void ChooseDeconstructMethod(ValidatedRxData validatedData);

		protected virtual void ConnectionChangedEvent(bool connection) { IsConnected = connection; }

		protected void SendCommand(CommandSet commandSet)
		{
			_transport.Send(commandSet.Command, new object[] { commandSet.CommandName });
		}

		public virtual void SetUserAttribute(string attributeId, string attributeValue) { }

		public virtual void SetUserAttribute(string attributeId, bool attributeValue) { }

		public virtual void SetUserAttribute(string attributeId, ushort attributeValue) { }

		public virtual void Dispose() { }

		protected void Log(string message) { RadLog.Write(EnableLogging, CustomLogger, message); }
	}

	/// <summary>
	/// Driver base: Connect and Disconnect start and stop the transport, user attributes go to the
	/// protocol, setting Connected raises ConnectedChanged.
	/// </summary>
	public abstract class ABasicDriver
	{
		bool _connected;

		public byte Id { get; protected set; }

		public ATransportDriver ConnectionTransport { get; protected set; }

		public ABaseDriverProtocol Protocol { get; protected set; }

		public bool EnableLogging { get; set; }

		protected object DriverData { get; set; }

		protected bool InternalEnableLogging { get { return EnableLogging; } }

		protected Action<string> InternalCustomLogger { get; set; }

		protected bool InternalEnableRxDebug { get; set; }

		protected bool InternalEnableTxDebug { get; set; }

		public event EventHandler<ValueEventArgs<bool>> ConnectedChanged;

		public bool Connected
		{
			get { return _connected; }
			protected set
			{
				_connected = value;
				ConnectedChanged?.Invoke(this, new ValueEventArgs<bool>(value));
			}
		}

		public virtual void Connect() { ConnectionTransport.Start(); }

		public virtual void Disconnect() { ConnectionTransport.Stop(); }

		public void SetUserAttribute(string attributeId, string attributeValue) { Protocol.SetUserAttribute(attributeId, attributeValue); }

		public void SetUserAttribute(string attributeId, bool attributeValue) { Protocol.SetUserAttribute(attributeId, attributeValue); }

		public void SetUserAttribute(string attributeId, ushort attributeValue) { Protocol.SetUserAttribute(attributeId, attributeValue); }

		protected void Log(string message) { RadLog.Write(EnableLogging, InternalCustomLogger, message); }
	}
}
