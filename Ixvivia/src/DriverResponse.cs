using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Ixvivia
{
	/// <summary>
	/// Shade status as the hub reports it. The _T and _B fields hold the top and bottom rails of a
	/// top-down bottom-up shade.
	/// </summary>
	public class DriverResponse
	{
		public string DeviceType;
		public int Type;
		public int WirelessMode;
		public int CurrentPosition;
		public int CurrentAngle;
		public int BatteryLevel;
		public int CurrentPosition_T;
		public int CurrentPosition_B;
		public int BatteryLevel_T;
		public int BatteryLevel_B;
		public int Rssi;

		public DriverResponse(string deviceType)
		{
			DeviceType = deviceType;
		}

		/// <summary>
		/// Fills fields from the hub's data object and returns this instance; unknown keys are
		/// ignored.
		/// </summary>
		public DriverResponse Init(JObject data)
		{
			foreach (KeyValuePair<string, JToken> kv in data)
			{
				switch (kv.Key)
				{
					case "type": Type = (int)kv.Value; break;
					case "wirelessMode": WirelessMode = (int)kv.Value; break;
					case "currentPosition": CurrentPosition = (int)kv.Value; break;
					case "currentAngle": CurrentAngle = (int)kv.Value; break;
					case "batteryLevel": BatteryLevel = (int)kv.Value; break;
					case "currentPosition_T": CurrentPosition_T = (int)kv.Value; break;
					case "currentPosition_B": CurrentPosition_B = (int)kv.Value; break;
					case "batteryLevel_T": BatteryLevel_T = (int)kv.Value; break;
					case "batteryLevel_B": BatteryLevel_B = (int)kv.Value; break;
					case "RSSI": Rssi = (int)kv.Value; break;
				}
			}
			return this;
		}

		/// <summary>
		/// Copies changed fields from other and returns whether a position or angle changed; dict
		/// holds every changed value, and "type" when the type or wireless mode changed, so the
		/// shade's kind is known again.
		/// </summary>
		public bool Update(DriverResponse other, out Dictionary<string, ushort> dict)
		{
			bool needRefresh = false;
			dict = new Dictionary<string, ushort>();

			if (other.Type != Type || other.WirelessMode != WirelessMode)
			{
				dict.Add("type", (ushort)other.Type);
				Type = other.Type;
				WirelessMode = other.WirelessMode;
			}

			needRefresh |= Copy("currentPosition", other.CurrentPosition, ref CurrentPosition, dict);
			needRefresh |= Copy("currentAngle", other.CurrentAngle, ref CurrentAngle, dict);
			needRefresh |= Copy("currentPosition_T", other.CurrentPosition_T, ref CurrentPosition_T, dict);
			needRefresh |= Copy("currentPosition_B", other.CurrentPosition_B, ref CurrentPosition_B, dict);
			Copy("batteryLevel", other.BatteryLevel, ref BatteryLevel, dict);
			Copy("batteryLevel_T", other.BatteryLevel_T, ref BatteryLevel_T, dict);
			Copy("batteryLevel_B", other.BatteryLevel_B, ref BatteryLevel_B, dict);
			Copy("rssi", other.Rssi, ref Rssi, dict);

			return needRefresh;
		}

		static bool Copy(string key, int value, ref int field, Dictionary<string, ushort> dict)
		{
			if (value == field) { return false; }
			dict.Add(key, (ushort)value);
			field = value;
			return true;
		}

		/// <summary>
		/// One-way shades report no position, so wireless mode 0 wins over any type code; unlisted
		/// type codes are two-way.
		/// </summary>
		public DriverTypeEnum GetDeviceType()
		{
			if (WirelessMode == 0) { return DriverTypeEnum.OneWay; }

			switch (Type)
			{
				case 2:
				case 5:
				case 15:
				case 21:
				case 27:
				case 28:
				case 29:
				case 30:
					return DriverTypeEnum.TwoWayAngle;
				case 9:
					return DriverTypeEnum.TopDownBottomUp;
				default:
					return DriverTypeEnum.TwoWay;
			}
		}

		public override string ToString()
		{
			return string.Format("{0} {1} {2} {3} {4} {5} {6} {7} {8} {9} {10}", DeviceType, Type, CurrentPosition, CurrentAngle,
				BatteryLevel, WirelessMode, CurrentPosition_T, CurrentPosition_B, BatteryLevel_T, BatteryLevel_B, Rssi);
		}
	}
}
