/*
 * Gateway driver that wires a DriverTransport to a DriverProtocol and forwards connect and
 * disconnect to both the base gateway and the protocol. Initialize must run before Connect or
 * Disconnect, because both cast the Protocol property to DriverProtocol. Initialize, Connect and
 * Disconnect write exceptions to the error log instead of throwing.
 */
using System;
using Crestron.SimplSharp;

using Crestron.RAD.Common.Attributes.Programming;
using Crestron.RAD.Common.Transports;
using Crestron.RAD.Common.Enums;
using Crestron.RAD.Common.BasicDriver;
using Crestron.RAD.Common.Interfaces;
using Crestron.RAD.DeviceTypes.Gateway;

namespace Telmero.Shades.Ixvivia.PlatformIp
{
	/// <summary>
	/// Inherits AGateway type and ICloudConnected interface
	/// </summary>
	public class DriverGateway : AGateway, ICloudConnected, ISerial
	{
		public void Initialize()
		{
			try
			{
				// The transport and protocol get the gateway's logging settings, as the paired
				// devices hand theirs on.
				var transport = new DriverTransport
				{
					EnableLogging = InternalEnableLogging,
					CustomLogger = InternalCustomLogger,
					EnableRxDebug = InternalEnableRxDebug,
					EnableTxDebug = InternalEnableTxDebug
				};
				transport.Initialize();
				// The transport is initialized and stored before the protocol is built, because
				// the protocol's constructor takes it.
				ConnectionTransport = transport;

				var protocol = new DriverProtocol(transport, Id)
				{
					EnableLogging = InternalEnableLogging,
					CustomLogger = InternalCustomLogger
				};
				protocol.Initialize(DriverData);
				Protocol = protocol;
			}
			catch (Exception e)
			{
				LogError("EX: {0}", e.Message);
				LogError("ST: {0}", e.StackTrace);
			}
		}

		public override void Connect()
		{
			try
			{
				// The base gateway connects first; then the protocol subscribes to factory events
				// and requests the device list.
				base.Connect();
				((DriverProtocol)Protocol).Connect();
			}
			catch (Exception e)
			{
				LogError("EX: {0}", e.Message);
				LogError("ST: {0}", e.StackTrace);
			}
		}

		public override void Disconnect()
		{
			try
			{
				// Mirrors Connect: the base gateway goes first, then the protocol stops receiving
				// factory events.
				base.Disconnect();
				((DriverProtocol)Protocol).Disconnect();
			}
			catch (Exception e)
			{
				LogError("EX: {0}", e.Message);
				LogError("ST: {0}", e.StackTrace);
			}
		}

		private void LogError(string message, params object[] args)
		{
			ErrorLog.Error(string.Format(message, args));
		}
	}
}
