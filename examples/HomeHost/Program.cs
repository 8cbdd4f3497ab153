// An example host doing the home-automation host's part for the platform driver (a stand-in, not
// the real host). It creates DriverGateway, sets its logging, calls Initialize (ICloudConnected),
// hands it the user attributes, connects and disconnects it, shows each paired shade as a "tile"
// (prints its commits and programmable events) and passes the tile's commands to it.
// Usage: HomeHost [--log] [UI folder]   (commands on standard input; "help" lists them)
// IXVIVIA_HUB_ADDRESS (e.g. 127.0.0.1) replaces the hub's multicast group in the driver.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Crestron.RAD.Common.Attributes.Programming;
using Crestron.RAD.Common.BasicDriver;
using Crestron.RAD.DeviceTypes.ExtensionDevice;
using Crestron.RAD.DeviceTypes.Gateway;
using Telmero.Shades.Ixvivia.PlatformIp;

namespace HomeHost
{
	static class Program
	{
		/// <summary>
		/// Guards _tiles and all console output; because C# locks are reentrant, Print can take it
		/// again inside OnPairedDevicesChanged without deadlocking.
		/// </summary>
		static readonly object _lock = new object();
		/// <summary>
		/// Each id maps to the device instance already subscribed, so OnPairedDevicesChanged can
		/// tell new, replaced and removed devices apart.
		/// </summary>
		static readonly Dictionary<string, AExtensionDevice> _tiles = new Dictionary<string, AExtensionDevice>();
		/// <summary>
		/// Each key is a command word; [0] is its syntax and [1] its description. Run prints [0]
		/// whenever a case breaks out on bad arguments.
		/// </summary>
		static readonly Dictionary<string, string[]> _usage = new Dictionary<string, string[]>
		{
			{ "secret", new[] { "secret <key>", "gateway SecretKey attribute (16 characters)" } },
			{ "poll", new[] { "poll <seconds>", "gateway PollTimeout attribute" } },
			{ "connect", new[] { "connect", "gateway Connect" } },
			{ "disconnect", new[] { "disconnect", "gateway Disconnect" } },
			{ "list", new[] { "list", "paired devices with their committed properties" } },
			{ "cmd", new[] { "cmd <id> <command> [param]", "tile command (open close stop, openT closeT stopT, openB closeB stopB)" } },
			{ "set", new[] { "set <id> <property> <value>", "tile slider (currentPosition, currentAngle, currentPositionT, currentPositionB)" } },
			{ "op", new[] { "op <id> <OperationName> <int>", "programmable operation (SetPosition, SetAngle, SetPositionTop, SetPositionBottom)" } },
			{ "attr", new[] { "attr <id> battery|travel <n>", "device attribute (low battery threshold, travel time)" } },
			{ "ui", new[] { "ui <id>", "the device's UI definition" } },
			{ "help", new[] { "help", "this list; quit (or end of input) leaves" } }
		};

		static DriverGateway _gateway;
		static AGatewayProtocol _protocol;
		static string _uiFolder;
		static bool _log;

		static int Main(string[] args)
		{
			_log = args.Contains("--log");
			// Example: "HomeHost --log ./ui" turns logging on and uses ./ui; with no folder
			// argument, UI under the program's base directory is used.
			_uiFolder = args.FirstOrDefault(a => !a.StartsWith("--")) ?? Path.Combine(AppContext.BaseDirectory, "UI");

			// The host's part: create the driver, set logging before Initialize (which hands it on
			// to the transport and protocol), then watch the protocol's list of paired devices.
			_gateway = new DriverGateway { EnableLogging = _log };
			_gateway.Initialize();
			// The as-cast yields null when the protocol is not an AGatewayProtocol, and the
			// program then exits with code 1.
			_protocol = _gateway.Protocol as AGatewayProtocol;
			if (_protocol == null)
			{
				Print("ERROR the gateway did not initialize (no protocol)");
				return 1;
			}
			_protocol.PairedDevicesChanged += OnPairedDevicesChanged;

			// Used only in the ready line; the fallback text is printed when the variable is
			// absent.
			string hub = Environment.GetEnvironmentVariable("IXVIVIA_HUB_ADDRESS") ?? "238.0.0.18 (IXVIVIA_HUB_ADDRESS unset)";
			Print("HomeHost ready: hub " + hub + ", UI folder " + _uiFolder + ", logging " + (_log ? "on" : "off") + "; type help");

			string line;
			while ((line = Console.ReadLine()) != null)
			{
				// A null separator splits on whitespace, and RemoveEmptyEntries drops the gaps, so
				// "cmd  A1B2 open" gives three words.
				string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0)
					continue;
				if (words[0] == "quit")
					break;
				try
				{
					Run(words);
				}
				catch (Exception e)
				{
					// method.Invoke wraps the operation's own exception in
					// TargetInvocationException; unwrapping it prints the real cause.
					Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
					Print("ERROR " + inner.GetType().Name + ": " + inner.Message);
				}
			}

			// Leaving unloads the driver: a connected gateway is disconnected first.
			if (_protocol.IsConnected)
				_gateway.Disconnect();
			Print("bye");
			return 0;
		}

		/// <summary>
		/// Each case returns on success, while a failed argument check breaks to the usage line at
		/// the end. Example: "poll abc" fails TryParse and prints "usage: poll &lt;seconds&gt;".
		/// Because default returns, _usage is looked up only for known words.
		/// </summary>
		static void Run(string[] w)
		{
			string name = w[0];
			switch (name)
			{
				case "help":
					foreach (string[] usage in _usage.Values)
						Print("  " + usage[0].PadRight(32) + usage[1]);
					return;
				case "secret":
					if (w.Length != 2) break;
					_gateway.SetUserAttribute("SecretKey", w[1]);
					Print("OK SecretKey set");
					return;
				case "poll":
				{
					// The value must fit a ushort, so "poll 70000" falls back to the usage line.
					if (w.Length != 2 || !ushort.TryParse(w[1], out ushort seconds)) break;
					_gateway.SetUserAttribute("PollTimeout", seconds);
					Print("OK PollTimeout " + seconds);
					return;
				}
				case "connect":
					if (w.Length != 1) break;
					_gateway.Connect();
					Print("OK connect, connected=" + _protocol.IsConnected);
					return;
				case "disconnect":
					if (w.Length != 1) break;
					_gateway.Disconnect();
					Print("OK disconnect, connected=" + _protocol.IsConnected);
					return;
				case "list":
				{
					if (w.Length != 1) break;
					var devices = Devices();
					if (devices.Count == 0)
						Print("no paired devices");
					foreach (var d in devices)
						Print("DEVICE " + d.Key + " " + DeviceType(d.Key) + " " + Properties(d.Value));
					return;
				}
				case "cmd":
				{
					if (w.Length < 3) break;
					AExtensionDevice device = Find(w[1], out string id);
					// Words after the command become its parameters; "cmd A1B2 open" passes an
					// empty array.
					IOperationResult result = device.HostDoCommand(w[2], w.Skip(3).ToArray());
					Print("RESULT " + id + " " + w[2] + " " + result.ResultCode);
					return;
				}
				case "set":
				{
					if (w.Length != 4) break;
					AExtensionDevice device = Find(w[1], out string id);
					// The value goes to the device as a string, not as a number.
					IOperationResult result = device.HostSetPropertyValue(w[2], w[3]);
					Print("RESULT " + id + " " + w[2] + "=" + w[3] + " " + result.ResultCode);
					return;
				}
				case "op":
				{
					if (w.Length != 4 || !int.TryParse(w[3], out int value)) break;
					AExtensionDevice device = Find(w[1], out string id);
					// Example: "op A1B2 SetPosition 40" finds the public method whose
					// ProgrammableOperation name is SetPosition and invokes it with 40.
					MethodInfo method = device.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
						.FirstOrDefault(m => m.GetCustomAttribute<ProgrammableOperationAttribute>()?.Name == w[2]);
					if (method == null)
					{
						string known = string.Join(", ", device.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
							.Select(m => m.GetCustomAttribute<ProgrammableOperationAttribute>()?.Name).Where(n => n != null));
						Print("no operation " + w[2] + " on " + id + " (has: " + (known.Length > 0 ? known : "none") + ")");
						return;
					}
					method.Invoke(device, new object[] { value });
					Print("OK " + id + " " + w[2] + " " + value);
					return;
				}
				case "attr":
				{
					// Only battery and travel are accepted, and their value must fit a ushort.
					if (w.Length != 4 || (w[2] != "battery" && w[2] != "travel") || !ushort.TryParse(w[3], out ushort value)) break;
					AExtensionDevice device = Find(w[1], out string id);
					device.SetUserAttribute(w[2], value);
					Print("OK " + id + " " + w[2] + " " + value);
					return;
				}
				case "ui":
				{
					if (w.Length != 2) break;
					AExtensionDevice device = Find(w[1], out string id);
					Print(device.HostGetUiDefinition(_uiFolder) ?? "no UI definition (" + id + " " + DeviceType(id) + " in " + _uiFolder + ")");
					return;
				}
				default:
					Print("unknown command " + name + "; commands: " + string.Join(", ", _usage.Keys) + ", quit");
					return;
			}
			Print("usage: " + _usage[name][0]);
		}

		/// <summary>New paired devices become tiles: their commits and programmable events are printed.</summary>
		static void OnPairedDevicesChanged(object sender, EventArgs e)
		{
			// The same lock as Print keeps tile bookkeeping and its output lines from interleaving
			// with other threads.
			lock (_lock)
			{
				foreach (var d in Devices())
				{
					AExtensionDevice known;
					// Only the same instance under the same id is skipped; a new instance under a
					// known id is subscribed as a fresh tile.
					if (_tiles.TryGetValue(d.Key, out known) && known == d.Value)
						continue;
					string id = d.Key;
					AExtensionDevice device = d.Value;
					_tiles[id] = device;
					// Logging is only turned on here, never off.
					if (_log)
						device.EnableLogging = true;
					// The lambdas capture id and device declared inside the loop, so each handler
					// reports its own device.
					device.Committed += (s, a) => Print("COMMIT " + id + " " + Properties(device));
					foreach (EventInfo ev in device.GetType().GetEvents(BindingFlags.Public | BindingFlags.Instance))
					{
						ProgrammableEventAttribute attribute = ev.GetCustomAttribute<ProgrammableEventAttribute>();
						// Only events typed Action that carry a ProgrammableEvent attribute get a
						// printing handler; others are skipped.
						if (attribute == null || ev.EventHandlerType != typeof(Action))
							continue;
						string eventName = attribute.Name;
						ev.AddEventHandler(device, new Action(() => Print("EVENT " + id + " " + eventName)));
					}
					Print("PAIRED " + id + " " + DeviceType(id));
				}
				// ToList copies the stale keys first, because removing from _tiles while
				// enumerating its Keys throws InvalidOperationException.
				foreach (string id in _tiles.Keys.Where(k => !_protocol.PairedDevices.ContainsKey(k)).ToList())
				{
					_tiles.Remove(id);
					Print("REMOVED " + id);
				}
			}
		}

		/// <summary>The paired devices that are tiles (extension devices), by id.</summary>
		static List<KeyValuePair<string, AExtensionDevice>> Devices()
		{
			// ToArray copies the entries before filtering, so later changes to PairedDevices do
			// not affect this list.
			return _protocol.PairedDevices.ToArray()
				.Where(p => p.Value is AExtensionDevice)
				.Select(p => new KeyValuePair<string, AExtensionDevice>(p.Key, (AExtensionDevice)p.Value))
				.ToList();
		}

		/// <summary>A device by its full id (mac) or a unique suffix of it, e.g. its last 4 characters.</summary>
		static AExtensionDevice Find(string key, out string id)
		{
			var devices = Devices();
			// An exact, case-insensitive match wins; only when there is none is a suffix tried.
			// Example: with ids ending C0011 and F0011, "0011" matches both and throws, while
			// "C0011" picks one.
			var matches = devices.Where(d => string.Equals(d.Key, key, StringComparison.OrdinalIgnoreCase)).ToList();
			if (matches.Count == 0)
				matches = devices.Where(d => d.Key.EndsWith(key, StringComparison.OrdinalIgnoreCase)).ToList();
			if (matches.Count == 0)
				throw new ArgumentException("no paired device " + key);
			if (matches.Count > 1)
				throw new ArgumentException("device id " + key + " is not unique: " + string.Join(", ", matches.Select(m => m.Key)));
			id = matches[0].Key;
			return matches[0].Value;
		}

		static string DeviceType(string id)
		{
			GatewayPairedDeviceInformation information;
			// A device with no information entry shows as "?".
			return _protocol.PairedDeviceInformation.TryGetValue(id, out information) ? information.DeviceType : "?";
		}

		static string Properties(AExtensionDevice device)
		{
			return string.Join(" ", device.CommittedProperties.Select(p => p.Key + "=" + p.Value));
		}

		static void Print(string text)
		{
			// Taking the lock keeps each output line whole when several threads print.
			lock (_lock)
				Console.WriteLine(text);
		}
	}
}
