// Test helpers: the test plays the hub on 127.0.0.1 (the hub address setting points the code there),
// and runs the SIMPL+ modules the way the runtime stand-in does.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Crestron.Logos.SplusObjects;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ixvivia.Tests
{
	/// <summary>Receives what the code sends to the hub on port 32100 and answers to port 32101.</summary>
	public sealed class FakeHub : IDisposable
	{
		public const string HubMac = "a0b0c0d0e0f00000";
		public const string Key = "0123456789abcdef";
		public const string Token = "ABCDEFGHIJKLMNOP";

		readonly UdpClient _udp;
		readonly BlockingCollection<string> _received = new BlockingCollection<string>();

		public FakeHub()
		{
			Environment.SetEnvironmentVariable("IXVIVIA_HUB_ADDRESS", "127.0.0.1");
			_udp = new UdpClient();
			_udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			_udp.Client.Bind(new IPEndPoint(IPAddress.Loopback, 32100));
			new Thread(() =>
			{
				try
				{
					IPEndPoint from = null;
					while (true)
						_received.Add(Encoding.UTF8.GetString(_udp.Receive(ref from)));
				}
				catch (Exception) { }
			}) { IsBackground = true }.Start();
		}

		/// <summary>The hub's token encrypted with the key: the AccessToken a write must carry.</summary>
		public static string AccessToken()
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = Encoding.ASCII.GetBytes(Key);
				byte[] cipher = aes.EncryptEcb(Encoding.UTF8.GetBytes(Token), PaddingMode.PKCS7);
				return Convert.ToHexString(cipher).Substring(0, 32);
			}
		}

		/// <summary>The next message received that matches, or null after the timeout.</summary>
		public JObject Next(Func<JObject, bool> match, int timeoutMs = 3000)
		{
			Stopwatch clock = Stopwatch.StartNew();
			string text;
			while (_received.TryTake(out text, Math.Max(0, timeoutMs - (int)clock.ElapsedMilliseconds)))
			{
				JObject message = text.StartsWith("{") ? JObject.Parse(text) : new JObject { ["raw"] = text };
				if (match(message))
					return message;
			}
			return null;
		}

		public JObject Next(string msgType, int timeoutMs = 3000)
		{
			return Next(m => (string)m["msgType"] == msgType, timeoutMs);
		}

		public void Send(object message)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(JObject.FromObject(message).ToString(Newtonsoft.Json.Formatting.None));
			_udp.Send(bytes, bytes.Length, new IPEndPoint(IPAddress.Loopback, 32101));
		}

		public void SendList(params string[] macs)
		{
			var data = new[] { new { mac = HubMac, deviceType = "02000002" } }
				.Concat(macs.Select(m => new { mac = m, deviceType = "10000000" }));
			Send(new { msgType = "GetDeviceListAck", mac = HubMac, deviceType = "02000002", token = Token, data });
		}

		/// <summary>A status message for one shade; data holds the keys the code reads.</summary>
		public void SendStatus(string msgType, string mac, object data)
		{
			Send(new { msgType, mac, deviceType = "10000000", data });
		}

		public void Dispose() { _udp.Close(); }

		public static void WaitFor(Func<bool> condition, int timeoutMs = 3000)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (!condition() && clock.ElapsedMilliseconds < timeoutMs)
				Thread.Sleep(20);
			Assert.True(condition(), "condition not met in time");
		}
	}

	/// <summary>Creates a SIMPL+ module and drives it as the runtime stand-in does, by signal name.</summary>
	public static class Module
	{
		public static T Start<T>(params (string name, object value)[] parameters) where T : SplusObject
		{
			T module = (T)Activator.CreateInstance(typeof(T), typeof(T).Name, "1", CrestronStringEncoding.eEncodingASCII);
			module.LogosSplusInitialize();
			module.LogosSimplSharpInitialize();
			foreach (var (name, value) in parameters)
			{
				object parameter = Field(module, name);
				if (parameter is StringParameter text)
					text.Value = (string)value;
				else
					((UShortParameter)parameter).Value = Convert.ToUInt16(value);
			}
			module.InitializationComplete();
			module.FunctionMain(null);
			return module;
		}

		public static object Field(SplusObject module, string name)
		{
			return module.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(module);
		}

		public static void Set(SplusObject module, string name, object value)
		{
			object signal = Field(module, name);
			if (signal is DigitalInput digital)
				digital.SetValue(Convert.ToUInt16(value));
			else if (signal is AnalogInput analog)
				analog.SetValue(Convert.ToUInt16(value));
			else
				((StringInput)signal).SetValue((string)value);
		}

		public static void Push(SplusObject module, string name)
		{
			Set(module, name, 1);
			Set(module, name, 0);
		}

		/// <summary>An output's value; "TILT[1]" names the first element of an output array.</summary>
		public static string Out(SplusObject module, string name)
		{
			int bracket = name.IndexOf('[');
			if (bracket < 0)
				return Field(module, name).ToString();
			var array = (System.Collections.IEnumerable)Field(module, name.Substring(0, bracket));
			return array.Cast<object>().ElementAt(int.Parse(name.Substring(bracket + 1).TrimEnd(']')) - 1).ToString();
		}

		/// <summary>What the action prints to the console.</summary>
		public static string Console(Action action)
		{
			TextWriter console = System.Console.Out;
			StringWriter captured = new StringWriter();
			System.Console.SetOut(captured);
			try { action(); }
			finally { System.Console.SetOut(console); }
			return captured.ToString();
		}
	}
}
