// An example host doing the SIMPL program's part (a stand-in for the control processor's program,
// not the real runtime): it creates the COMMUNICATIONS module and one module of each shade kind,
// sets their parameters, runs their lifecycle, prints every output change and sets inputs from
// lines read on standard input. The modules' own Trace lines go to the console as they are.
//
//   IXVIVIA_HUB_ADDRESS=127.0.0.1 dotnet run --project examples/SimplHost -- --token <secret key>
//       [--oneway <mac>] [--twoway <mac>] [--tilt <mac>] [--tdbu <mac>] [--batterylow <n>]
//   then lines like: comms ENABLE 1, twoway POSITION 50, tdbu DOWN push, oneway ID$ <mac>, help, quit
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Crestron.Logos.SplusObjects;
using Crestron.SimplSharp;
using UserModule_IXVIVIA_COMMUNICATIONS;
using UserModule_IXVIVIA_ONE_WAY;
using UserModule_IXVIVIA_TOP_DOWN_BOTTOM_UP;
using UserModule_IXVIVIA_TWO_WAY;
using UserModule_IXVIVIA_TWO_WAY_ANGLE;

namespace SimplHost
{
	/// <summary>One module as the program sees it: its inputs and parameters by signal name.</summary>
	class Module
	{
		public string Name;
		public SplusObject Object;
		public readonly Dictionary<string, object> Inputs = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		public readonly Dictionary<string, object> Parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
	}

	static class Program
	{
		const string Usage = "usage: SimplHost --token <secret key> [--oneway <mac>] [--twoway <mac>] [--tilt <mac>] [--tdbu <mac>] [--batterylow <n>]";

		static readonly List<Module> Modules = new List<Module>();

		static int Main(string[] args)
		{
			var options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
			{
				{ "--token", "" }, { "--oneway", "" }, { "--twoway", "" }, { "--tilt", "" }, { "--tdbu", "" }, { "--batterylow", "20" }
			};
			for (int i = 0; i < args.Length; i++)
			{
				if (!options.ContainsKey(args[i]) || i + 1 >= args.Length)
				{
					Console.Error.WriteLine(Usage);
					return 2;
				}
				options[args[i]] = args[++i];
			}
			ushort batteryLow;
			if (!ushort.TryParse(options["--batterylow"], out batteryLow))
			{
				Console.Error.WriteLine("--batterylow takes a number from 0 to 65535");
				return 2;
			}
			string hub = Environment.GetEnvironmentVariable("IXVIVIA_HUB_ADDRESS");
			Console.WriteLine("hub address: " + (hub ?? "238.0.0.18 (IXVIVIA_HUB_ADDRESS not set)"));

			Start("comms", new UserModuleClass_IXVIVIA_COMMUNICATIONS("comms", "1", CrestronStringEncoding.eEncodingASCII),
				new Dictionary<string, object> { { "TOKEN", options["--token"] } });
			Start("oneway", new UserModuleClass_IXVIVIA_ONE_WAY("oneway", "2", CrestronStringEncoding.eEncodingASCII),
				new Dictionary<string, object> { { "DEVICEID", options["--oneway"] } });
			Start("twoway", new UserModuleClass_IXVIVIA_TWO_WAY("twoway", "3", CrestronStringEncoding.eEncodingASCII),
				new Dictionary<string, object> { { "DEVICEID", options["--twoway"] }, { "BATTERYLOWLEVEL", batteryLow } });
			Start("tilt", new UserModuleClass_IXVIVIA_TWO_WAY_ANGLE("tilt", "4", CrestronStringEncoding.eEncodingASCII),
				new Dictionary<string, object> { { "DEVICEID", options["--tilt"] }, { "BATTERYLOWLEVEL", batteryLow } });
			Start("tdbu", new UserModuleClass_IXVIVIA_TOP_DOWN_BOTTOM_UP("tdbu", "5", CrestronStringEncoding.eEncodingASCII),
				new Dictionary<string, object> { { "DEVICEID", options["--tdbu"] }, { "BATTERYLOWLEVEL", batteryLow } });

			Console.WriteLine("ready: <module> <SIGNAL> <value|push>, help, quit");
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0)
					continue;
				if (Console.IsInputRedirected)
					CrestronConsole.PrintLine("> " + line);
				if (line == "quit")
					break;
				if (line == "help")
					Help();
				else
					Command(line);
			}
			return 0;
		}

		/// <summary>Display name of a signal field: ID__DOLLAR__ is ID$.</summary>
		static string SignalName(string field) { return field.Replace("__DOLLAR__", "$"); }

		/// <summary>
		/// Finds the module's signals and parameters by field name, hooks its outputs and runs its
		/// lifecycle as the runtime does, setting the parameters before InitializationComplete.
		/// </summary>
		static void Start(string name, SplusObject module, Dictionary<string, object> parameters)
		{
			var entry = new Module { Name = name, Object = module };
			Modules.Add(entry);
			module.LogosSplusInitialize();

			foreach (FieldInfo field in module.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
			{
				object value = field.GetValue(module);
				string signal = SignalName(field.Name);
				if (value is DigitalInput || value is AnalogInput || value is StringInput)
					entry.Inputs[signal] = value;
				else if (value is StringParameter || value is UShortParameter)
					entry.Parameters[signal] = value;
				else if (value is DigitalOutput || value is AnalogOutput || value is StringOutput)
					Watch(name, signal, (SplusSignal)value);
				else if (value is InOutArray<StringOutput> outputs)
				{
					int index = 1;
					foreach (StringOutput output in outputs)
						Watch(name, signal + "[" + index++ + "]", output);
				}
			}

			module.LogosSimplSharpInitialize();
			foreach (KeyValuePair<string, object> parameter in parameters)
			{
				object target;
				if (!entry.Parameters.TryGetValue(parameter.Key, out target))
					Console.WriteLine(name + " has no parameter " + parameter.Key);
				else if (target is StringParameter text)
					text.Value = (string)parameter.Value;
				else
					((UShortParameter)target).Value = (ushort)parameter.Value;
			}
			module.InitializationComplete();
			module.FunctionMain(null);
		}

		static void Watch(string module, string signal, SplusSignal output)
		{
			output.Changed += (sender, e) => CrestronConsole.PrintLine("{0} {1} = {2}", module, signal, sender);
		}

		/// <summary>Runs "module SIGNAL value": digital and analog take a number (digital also push), strings the rest of the line.</summary>
		static void Command(string line)
		{
			string[] parts = line.Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries);
			Module module = Modules.FirstOrDefault(m => m.Name.Equals(parts[0], StringComparison.OrdinalIgnoreCase));
			if (module == null)
			{
				Console.WriteLine("unknown module '" + parts[0] + "' (help lists them)");
				return;
			}
			object input;
			if (parts.Length < 2 || !module.Inputs.TryGetValue(SignalName(parts[1]), out input))
			{
				Console.WriteLine(parts.Length < 2 ? "no signal given for " + module.Name : "unknown input '" + parts[1] + "' on " + module.Name);
				return;
			}
			string value = parts.Length > 2 ? parts[2].Trim() : "";
			ushort number;
			try
			{
				if (input is StringInput text)
					text.SetValue(value);
				else if (input is DigitalInput digital && value.Equals("push", StringComparison.OrdinalIgnoreCase))
				{
					digital.SetValue(1);
					digital.SetValue(0);
				}
				else if (!ushort.TryParse(value, out number))
					Console.WriteLine(parts[1] + " on " + module.Name + " takes a number from 0 to 65535" + (input is DigitalInput ? " or push" : ""));
				else if (input is DigitalInput digitalInput)
					digitalInput.SetValue(number);
				else
					((AnalogInput)input).SetValue(number);
			}
			catch (Exception e)
			{
				Console.WriteLine("setting " + module.Name + " " + parts[1] + " failed: " + e.Message);
			}
		}

		static void Help()
		{
			Console.WriteLine("lines: <module> <SIGNAL> <value>, <module> <SIGNAL> push (digital: 1 then 0), help, quit");
			foreach (Module module in Modules)
			{
				IEnumerable<string> inputs = module.Inputs.Select(i =>
					i.Key + (i.Value is DigitalInput ? " (digital)" : i.Value is AnalogInput ? " (analog)" : " (string)"));
				Console.WriteLine("  " + module.Name + ": " + string.Join(", ", inputs));
			}
		}
	}
}
