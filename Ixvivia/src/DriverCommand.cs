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
		
		public DriverCommand(string m, string t, string tk, string op, int arg)
		{
			msgType = "WriteDevice";
			msgID = getTime();
			
			mac = m;
			AccessToken = tk;
			deviceType = t;
			
			targetArr = new int[]{arg};
			
			service = op;
			method = "Write" + op.Substring(0,1).ToUpper() + op.Substring(1);
		}
		
		public DriverCommand(string m, string t, string tk, string op, int p, int a)
		{
			msgType = "WriteDevice";
			msgID = getTime();
			
			mac = m;
			AccessToken = tk;
			deviceType = t;
			
			targetArr = new int[]{p, a};
			
			service = op;
			method = "Write" + op.Substring(0,1).ToUpper() + op.Substring(1);
		}
		
		string getTime()
		{
			return DateTime.Now.ToString("yyyyMMddHHmmss");
		}
	}
}
