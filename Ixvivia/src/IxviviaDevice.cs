/*
 * Connects many SIMPL+ module instances to one hub link. All state is static, so a command from
 * any instance goes through the same protocol object. The protocol's list and response events are
 * subscribed once and re-raised as static events that every module can handle. Init must run
 * before commands reach anything: it builds a transport, hands it and the secret to the protocol,
 * calls SendDeviceListCommand and reports enabled, while Disable stops the protocol and reports
 * disabled.
 */
using System;
using System.Collections.Generic;

using Crestron.SimplSharp;                          			// For Basic SIMPL# Classes

namespace Ixvivia
{
	/// <summary>
	/// What the SIMPL+ modules call. Every module makes its own IxviviaDevice, but the hub link is
	/// one static protocol with its transport, so a shade module's commands go out on the link that
	/// the COMMUNICATIONS module enabled.
	/// </summary>
	public class IxviviaDevice
	{
		public delegate void UpdateListHandler(ListEventArgs args);
		public static event UpdateListHandler UpdateList;

		public delegate void UpdateEventHandler(ResponseEventArgs args);
		public static event UpdateEventHandler UpdateEvent;

		public delegate void EnabledEventHandler(EnabledEventArgs args);
		public static event EnabledEventHandler EnabledEvent;

		static readonly IxviviaProtocol _protocol = new IxviviaProtocol();
		/// <summary>
		/// Null until the first Init, which is why SetLogging checks it; each Init replaces it.
		/// </summary>
		static IxviviaTransport _transport;

		// Shade macs by type, in the order they were found; a mac keeps its place.
		static readonly Dictionary<DriverTypeEnum, List<string>> _lists = new Dictionary<DriverTypeEnum, List<string>>();

		/// <summary>
		/// Runs once per process, so the protocol handlers are attached once however many instances
		/// the modules create.
		/// </summary>
		static IxviviaDevice()
		{
			_protocol.DriverListUpdated += DriverListUpdated;
			_protocol.DriverResponseUpdated += DriverResponseUpdated;
		}

		public IxviviaDevice()
		{
		}

		public void Init(string secret)
		{
			_transport = new IxviviaTransport();
			_protocol.Init(secret, _transport);
			_protocol.SendDeviceListCommand();

			if (EnabledEvent != null) { EnabledEvent(new EnabledEventArgs(1)); }
		}

		public void Disable()
		{
			_protocol.Stop();

			if (EnabledEvent != null) { EnabledEvent(new EnabledEventArgs(0)); }
		}

		public void SetLogging(ushort enable)
		{
			_protocol.SetLogging(enable);
			if (_transport != null) { _transport.SetLogging(enable); }
		}

		/// <summary>
		/// The values sent are 1 open, 0 close and 2 stop; the _T and _B stop keys take the same 2.
		/// </summary>
		public void OpenStd(string id) { _protocol.SendCommand(id, "operation", "1"); }

		public void CloseStd(string id) { _protocol.SendCommand(id, "operation", "0"); }

		public void StopStd(string id) { _protocol.SendCommand(id, "operation", "2"); }

		public void PositionStd(string id, ushort value) { _protocol.SendCommand(id, "targetPosition", value.ToString()); }

		public void AngleStd(string id, ushort value) { _protocol.SendCommand(id, "targetAngle", value.ToString()); }

		public void PositionTop(string id, ushort value) { _protocol.SendCommand(id, "targetPosition_T", value.ToString()); }

		public void PositionBot(string id, ushort value) { _protocol.SendCommand(id, "targetPosition_B", value.ToString()); }

		public void StopTop(string id) { _protocol.SendCommand(id, "operation_T", "2"); }

		public void StopBot(string id) { _protocol.SendCommand(id, "operation_B", "2"); }

		static void DriverListUpdated(object sender, ListEventArgs args)
		{
			List<string> list;
			// Example: the first TwoWay mac found gets Index 1 and the next gets 2, and a mac
			// reported again keeps its place because Contains blocks a second entry; the index is
			// set inside the lock and the event is raised outside it.
			lock (_lists)
			{
				if (!_lists.TryGetValue(args.Type, out list))
				{
					list = new List<string>();
					_lists.Add(args.Type, list);
				}
				if (!list.Contains(args.Id)) { list.Add(args.Id); }
				args.Index = (ushort)(list.IndexOf(args.Id) + 1);
			}

			if (UpdateList != null) { UpdateList(args); }
		}

		static void DriverResponseUpdated(object sender, ResponseEventArgs args)
		{
			if (UpdateEvent != null) { UpdateEvent(args); }
		}
	}
}
