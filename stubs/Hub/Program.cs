// Stand-in for the shade hub. The hub is a device and is not rebuilt here.
// This is a plain program that keeps each shade's state and answers the way the hub does:
// JSON over UDP. It listens on 127.0.0.1:32100 and replies to the sender's IP address at port 32101.
// Usage: dotnet run --project stubs/Hub -- stubs/Hub/shades.json   (runs until killed, Ctrl+C)

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Hub
{
	class Shade
	{
		public string name;
		public string mac;
		public string deviceType;
		public int type;
		public int wirelessMode;
		public int currentPosition;
		public int currentAngle;
		public int batteryLevel;
		public int rssi;
		public int currentPosition_T;
		public int currentPosition_B;
		public int batteryLevel_T;
		public int batteryLevel_B;
	}

	class HubConfig
	{
		public string mac;
		public string token;
		public string secretKey;
		public List<Shade> shades = new List<Shade>();
	}

	static class Program
	{
		const string HubAddress = "127.0.0.1";
		const int ListenPort = 32100;
		const int ReplyPort = 32101;
		const string HubDeviceType = "02000002";

		static HubConfig config;
		static string accessToken;
		static UdpClient udp;

		static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.WriteLine("usage: Hub <shades.json>");
				return 1;
			}
			config = JsonConvert.DeserializeObject<HubConfig>(File.ReadAllText(args[0]));
			accessToken = MakeAccessToken(config.token, config.secretKey);

			udp = new UdpClient(new IPEndPoint(IPAddress.Parse(HubAddress), ListenPort));
			Console.WriteLine("hub " + config.mac + " listening on " + HubAddress + ":" + ListenPort + ", " + config.shades.Count + " shades, replies to port " + ReplyPort);

			while (true)
			{
				IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
				byte[] bytes;
				try
				{
					bytes = udp.Receive(ref from);
				}
				catch (SocketException e)
				{
					// On Windows a refused earlier reply can surface here; keep listening.
					Console.WriteLine("socket error: " + e.Message);
					continue;
				}
				string text = Encoding.UTF8.GetString(bytes);
				Console.WriteLine("RX " + text);
				try
				{
					Handle(text, new IPEndPoint(from.Address, ReplyPort));
				}
				catch (Exception e)
				{
					Console.WriteLine("error: " + e.Message);
				}
			}
		}

		// AES-128-ECB, PKCS7, key = ASCII of the secret key, plaintext = UTF-8 of the token,
		// upper-case hex, first 32 characters.
		static string MakeAccessToken(string token, string secretKey)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = Encoding.ASCII.GetBytes(secretKey);
				byte[] cipher = aes.EncryptEcb(Encoding.UTF8.GetBytes(token), PaddingMode.PKCS7);
				string hex = Convert.ToHexString(cipher);
				return hex.Length > 32 ? hex.Substring(0, 32) : hex;
			}
		}

		static void Handle(string text, IPEndPoint to)
		{
			JObject msg = JObject.Parse(text);
			string msgType = (string)msg["msgType"];
			switch (msgType)
			{
				case "GetDeviceList":
					Send(DeviceList(), to);
					break;
				case "ReadDevice":
				case "WriteDevice":
					ReadOrWrite(msgType, msg, to);
					break;
				default:
					Console.WriteLine("ignored unknown msgType " + (msgType ?? "(none)"));
					break;
			}
		}

		static JObject DeviceList()
		{
			JArray list = new JArray();
			list.Add(new JObject { ["mac"] = config.mac, ["deviceType"] = HubDeviceType });
			foreach (Shade s in config.shades)
				list.Add(new JObject { ["mac"] = s.mac, ["deviceType"] = s.deviceType });
			return new JObject
			{
				["msgType"] = "GetDeviceListAck",
				["mac"] = config.mac,
				["deviceType"] = HubDeviceType,
				["token"] = config.token,
				["data"] = list
			};
		}

		static void ReadOrWrite(string msgType, JObject msg, IPEndPoint to)
		{
			string mac = (string)msg["mac"];
			string token = (string)msg["AccessToken"];
			if (token != accessToken)
			{
				Send(Result(msgType, mac, "AccessToken error"), to);
				return;
			}
			Shade shade = config.shades.Find(s => string.Equals(s.mac, mac, StringComparison.OrdinalIgnoreCase));
			if (shade == null)
			{
				Send(Result(msgType, mac, "device not found"), to);
				return;
			}

			// form (a): "data": { name: int, ... }
			if (msg["data"] is JObject data)
			{
				foreach (JProperty p in data.Properties())
					Apply(shade, p.Name, ToInt(p.Value));
			}
			// form (b): "service": name, "targetArr": [v] or [v1, v2]
			string service = (string)msg["service"];
			if (!string.IsNullOrEmpty(service) && msg["targetArr"] is JArray arr && arr.Count > 0)
			{
				Apply(shade, service, ToInt(arr[0]));
				// two-value form: targetPosition [position, angle]; operation [op, op] uses only the first
				if (service == "targetPosition" && arr.Count > 1)
					Apply(shade, "targetAngle", ToInt(arr[1]));
			}

			Send(State(msgType + "Ack", shade), to);
			Send(State("Report", shade), to);
		}

		static int ToInt(JToken t)
		{
			return t.Type == JTokenType.String ? int.Parse((string)t) : (int)t;
		}

		static void Apply(Shade s, string name, int v)
		{
			switch (name)
			{
				case "operation":
					if (v == 1) { s.currentPosition = 0; s.currentAngle = 0; }
					else if (v == 0) { s.currentPosition = 100; s.currentAngle = 180; }
					// 2 stop and 5 status: no change
					break;
				case "targetPosition":
					s.currentPosition = v;
					break;
				case "targetAngle":
					s.currentAngle = v;
					break;
				case "operation_T":
					if (v == 1) SetTop(s, 0);
					else if (v == 0) SetTop(s, 100);
					break;
				case "operation_B":
					if (v == 1) SetBottom(s, 0);
					else if (v == 0) SetBottom(s, 100);
					break;
				case "targetPosition_T":
					SetTop(s, v);
					break;
				case "targetPosition_B":
					SetBottom(s, v);
					break;
				default:
					Console.WriteLine("ignored unknown field " + name);
					break;
			}
		}

		// Keep top <= bottom.
		static void SetTop(Shade s, int v)
		{
			s.currentPosition_T = v;
			if (s.currentPosition_T > s.currentPosition_B)
				s.currentPosition_B = s.currentPosition_T;
		}

		static void SetBottom(Shade s, int v)
		{
			s.currentPosition_B = v;
			if (s.currentPosition_B < s.currentPosition_T)
				s.currentPosition_T = s.currentPosition_B;
		}

		static JObject Result(string msgType, string mac, string result)
		{
			return new JObject
			{
				["msgType"] = msgType + "Ack",
				["mac"] = mac,
				["actionResult"] = result
			};
		}

		static JObject State(string msgType, Shade s)
		{
			return new JObject
			{
				["msgType"] = msgType,
				["mac"] = s.mac,
				["deviceType"] = s.deviceType,
				["data"] = new JObject
				{
					["type"] = s.type,
					["wirelessMode"] = s.wirelessMode,
					["currentPosition"] = s.currentPosition,
					["currentAngle"] = s.currentAngle,
					["batteryLevel"] = s.batteryLevel,
					["RSSI"] = s.rssi,
					["currentPosition_T"] = s.currentPosition_T,
					["currentPosition_B"] = s.currentPosition_B,
					["batteryLevel_T"] = s.batteryLevel_T,
					["batteryLevel_B"] = s.batteryLevel_B
				}
			};
		}

		static void Send(JObject reply, IPEndPoint to)
		{
			string text = reply.ToString(Formatting.None);
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			udp.Send(bytes, bytes.Length, to);
			Console.WriteLine("TX " + text);
		}
	}
}
