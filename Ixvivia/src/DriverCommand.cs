/*
 * Message object serialized to JSON for the hub. The parameterless constructor builds a
 * device-list request, and the others build a write request for one device carrying one or two
 * integer targets. Fields left null are dropped by the sender's serializer settings.
 */
using System;
using Newtonsoft.Json;

using Crestron.SimplSharp;

namespace Ixvivia
{
	public class DriverCommand
	{
		public string msgType;
		public string msgID;

		public string service;
		public string method;
		
		public string mac;
		public string AccessToken;
		public string deviceType;
		
		public int[] targetArr;
		
		public string serviceValue;
		
		public DriverCommand()
		{
			msgType = "GetDeviceList";
			msgID = getTime();
		}
		
		public DriverCommand(string mac, string deviceType, string accessToken, string operation, int value)
		{
			msgType = "WriteDevice";
			msgID = getTime();
			
			this.mac = mac;
			AccessToken = accessToken;
			this.deviceType = deviceType;
			
			targetArr = new int[]{value};
			
			service = operation;
			// Capitalizes the first letter, so "targetAngle" gives method "WriteTargetAngle"; an
			// empty operation makes Substring throw.
			method = "Write" + operation.Substring(0,1).ToUpper() + operation.Substring(1);
		}
		
		public DriverCommand(string mac, string deviceType, string accessToken, string operation, int position, int angle)
		{
			msgType = "WriteDevice";
			msgID = getTime();
			
			this.mac = mac;
			AccessToken = accessToken;
			this.deviceType = deviceType;
			
			targetArr = new int[]{position, angle};
			
			service = operation;
			method = "Write" + operation.Substring(0,1).ToUpper() + operation.Substring(1);
		}
		
		string getTime()
		{
			// Second resolution, so two commands built within the same second share a msgID.
			return DateTime.Now.ToString("yyyyMMddHHmmss");
		}
	}
}
