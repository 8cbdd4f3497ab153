/*
 * Tracks the last known state of one driver as numeric fields mapped to JSON keys. Init fills the
 * fields from a JSON object, Update merges a newer snapshot into this one and reports which fields
 * changed, and GetDeviceType classifies the driver from its wireless mode and type code. Update
 * expects a second instance, typically one built and filled by Init, and DoneCheck carries state
 * from one Update call to the next.
 */
using Common = SelteDex;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace SelteDex
{
    public class DriverDetail
    {
        #region Public (Properties)
        /// <summary>
        /// Flip-flop flag toggled by every Update call and never filled by Init.
        /// </summary>
        [JsonProperty("doneCheck")]
        public bool DoneCheck { get; set; }

        [JsonProperty("deviceType")]
        public string DeviceType { get; set; }

        /// <summary>
        /// Serialized under "Type", while Init reads the lowercase "type" key, and the key match in
        /// Init's switch is case-sensitive.
        /// </summary>
        [JsonProperty("Type")]
        public int Type { get; set; }

        [JsonProperty("currentPosition")]
        public int CurrentPosition { get; set; }

        [JsonProperty("currentAngle")]
        public int CurrentAngle { get; set; }

        [JsonProperty("batteryLevel")]
        public int BatteryLevel { get; set; }

        /// <summary>
        /// 0 one-way; 1 two-way
        /// </summary>
        [JsonProperty("wirelessMode")]
        public int WirelessMode { get; set; }

        [JsonProperty("currentPosition_T")]
        public int CurrentPosition_T { get; set; }

        [JsonProperty("currentPosition_B")]
        public int CurrentPosition_B { get; set; }

        [JsonProperty("batteryLevel_T")]
        public int BatteryLevel_T { get; set; }

        [JsonProperty("batteryLevel_B")]
        public int BatteryLevel_B { get; set; }

        /// <summary>
        /// Init fills this from the "RSSI" key, while serialization and Update's dictionary use
        /// "rssi".
        /// </summary>
        [JsonProperty("rssi")]
        public int Rssi { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// All numeric fields start at zero and DoneCheck at false, so the first Update does not
        /// force a refresh and an incoming zero counts as unchanged.
        /// </summary>
        public DriverDetail(string deviceType)
        {
            this.DeviceType = deviceType;
            this.Type = 0;
            this.CurrentPosition = 0;
            this.CurrentAngle = 0;
            this.BatteryLevel = 0;
            this.WirelessMode = 0;
            this.CurrentPosition_T = 0;
            this.CurrentPosition_B = 0;
            this.BatteryLevel_T = 0;
            this.BatteryLevel_B = 0;
            this.Rssi = 0;
            this.DoneCheck = false;
        }
        #endregion

        #region Public (Methods)
        /// <summary>
        /// Copies each differing field from other into this instance and lists the new values in
        /// dict under its own key names, such as "currentPositionT" rather than the JSON
        /// "currentPosition_T". Type, WirelessMode and DeviceType are never compared or copied.
        /// Returns true when a position or angle changed, or on every second call because of
        /// DoneCheck; other must not be null.
        /// </summary>
        public bool Update(DriverDetail other, out Dictionary<string, int> dict)
        {
            bool needRefresh = false;
            // Starting from false, calls 1, 3, 5 return false unless a position or angle changed,
            // while calls 2, 4, 6 always return true.
            if (this.DoneCheck)
            {
                this.DoneCheck = false;
                needRefresh = true;
            }
            else
            {
                this.DoneCheck = true;
            }

            // dict is always a new instance, empty when nothing differs, and each key is added at
            // most once, so Add cannot throw here.
            dict = new Dictionary<string, int>();
            if (other.CurrentPosition != this.CurrentPosition)
            {
                needRefresh = true;
                dict.Add("currentPosition", other.CurrentPosition);
                this.CurrentPosition = other.CurrentPosition;
            }

            if (other.CurrentAngle != this.CurrentAngle)
            {
                needRefresh = true;
                dict.Add("currentAngle", other.CurrentAngle);
                this.CurrentAngle = other.CurrentAngle;
            }

            // Battery and RSSI changes are reported in dict but do not by themselves make the
            // method return true.
            if (other.BatteryLevel != this.BatteryLevel)
            {
                dict.Add("batteryLevel", other.BatteryLevel);
                this.BatteryLevel = other.BatteryLevel;
            }

            if (other.CurrentPosition_T != this.CurrentPosition_T)
            {
                needRefresh = true;
                dict.Add("currentPositionT", other.CurrentPosition_T);
                this.CurrentPosition_T = other.CurrentPosition_T;
            }

            if (other.CurrentPosition_B != this.CurrentPosition_B)
            {
                needRefresh = true;
                dict.Add("currentPositionB", other.CurrentPosition_B);
                this.CurrentPosition_B = other.CurrentPosition_B;
            }

            if (other.BatteryLevel_T != this.BatteryLevel_T)
            {
                dict.Add("batteryLevelT", other.BatteryLevel_T);
                this.BatteryLevel_T = other.BatteryLevel_T;
            }

            if (other.BatteryLevel_B != this.BatteryLevel_B)
            {
                dict.Add("batteryLevelB", other.BatteryLevel_B);
                this.BatteryLevel_B = other.BatteryLevel_B;
            }

            if (other.Rssi != this.Rssi)
            {
                dict.Add("rssi", other.Rssi);
                this.Rssi = other.Rssi;
            }

            return needRefresh;
        }

        /// <summary>
        /// Sets only fields whose key appears in data: unknown keys are skipped and absent keys
        /// keep their current values. The (int) conversions throw if a value can't convert to an
        /// integer. Returns this so construction and filling can chain.
        /// </summary>
        public DriverDetail Init(JObject data)
        {
            foreach (KeyValuePair<string, JToken> kv in data)
            {
                switch (kv.Key)
                {
                    case "type":
                        this.Type = (int)kv.Value;
                        break;
                    case "wirelessMode":
                        this.WirelessMode =(int)kv.Value;
                        break;
                    case "currentPosition":
                        this.CurrentPosition = (int)kv.Value;
                        break;
                    case "currentAngle":
                        this.CurrentAngle = (int)kv.Value;
                        break;
                    case "batteryLevel":
                        this.BatteryLevel = (int)kv.Value;
                        break;
                    case "currentPosition_T":
                        this.CurrentPosition_T = (int)kv.Value;
                        break;
                    case "currentPosition_B":
                        this.CurrentPosition_B = (int)kv.Value;
                        break;
                    case "batteryLevel_T":
                        this.BatteryLevel_T = (int)kv.Value;
                        break;
                    case "batteryLevel_B":
                        this.BatteryLevel_B = (int)kv.Value;
                        break;
                    case "RSSI":
                        this.Rssi = (int)kv.Value;
                        break;
                }
            }

            return this;
        }

        /// <summary>
        /// A wireless mode of 0 yields OneWay whatever the type code; otherwise the listed codes
        /// give TwoWayAngle, 9 gives TopDownBottomUp and any other code, including 0, gives TwoWay.
        /// For example WirelessMode 1 with Type 9 is TopDownBottomUp, while WirelessMode 0 with
        /// Type 9 is OneWay.
        /// </summary>
        public DeviceType GetDeviceType()
        {
            if (this.WirelessMode == 0)
            {
                return Common.DeviceType.OneWay;
            }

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
                    return Common.DeviceType.TwoWayAngle;
                case 9:
                    return Common.DeviceType.TopDownBottomUp;
                default:
                    return Common.DeviceType.TwoWay;
            }
        }
        /// <summary>
        /// Eleven space-separated values in declaration order, from DeviceType to Rssi, with
        /// DoneCheck left out.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1} {2} {3} {4} {5} {6} {7} {8} {9} {10}", this.DeviceType, this.Type,
                this.CurrentPosition, this.CurrentAngle, this.BatteryLevel, this.WirelessMode, this.CurrentPosition_T,
                this.CurrentPosition_B, this.BatteryLevel_T, this.BatteryLevel_B, this.Rssi);
        }
        #endregion
    }
}
