using System;

using Crestron.SimplSharp;

using Newtonsoft.Json.Linq;

using SelteDex;

namespace Telmero.Shades.Ixvivia.PlatformIp
{
	public partial class DriverProtocol
	{
		/// <summary>
		/// This method stores the hub's token and the devices it lists, each with its own retry timer.
		/// </summary>
		/// <param name="gateway"></param>
		/// <param name="parsed"></param>
		void ProcessGetDeviceListAck(string gateway, JObject parsed)
		{
			if (EnableLogging)
				CrestronConsole.PrintLine("ProcessGetDeviceListAck: " + gateway);

			try
			{
				// A new token is encrypted with the secret key, which starts polling.
				string token = (string)parsed.SelectToken("token");
				if (token != string.Empty && token != Token)
				{
					Token = token;
					SetEncrypt();
				}

				JArray data = (JArray)parsed["data"];
				int count = 0;

				foreach (JToken device in data)
				{
					string mac = (string)device.SelectToken("mac");
					string deviceType = (string)device.SelectToken("deviceType");

					// The hub lists itself too; it is not a shade.
					if (!deviceDict.ContainsKey(mac) && mac != gateway)
					{
						if (EnableLogging)
							CrestronConsole.PrintLine("device list >> type: " + deviceType + " mac: " + mac);

						deviceDict.Add(mac, new DriverDetail(deviceType));
						timerDict.Add(mac, new CTimer(DeviceTimerCallback, mac, Timeout.Infinite));
						count++;
					}
				}

				gatewayDict[gateway] = count;
			}
			catch (Exception e)
			{
				LogError("EX: {0}", e.Message);
				LogError("ST: {0}", e.StackTrace);
			}
		}
	}
}
