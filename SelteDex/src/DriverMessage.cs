/*
 * Builds request messages for JSON serialization: the parameterless constructor makes a
 * GetDeviceList request, the others a WriteDevice request for one device whose data holds a single
 * key with an integer value.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SelteDex
{
    public class DriverMessage
    {
        #region Public (Properties)
        [JsonProperty("msgType")]
        public string MsgType { get; set; }

        [JsonProperty("mac")]
        public string Mac { get; set; }

        [JsonProperty("deviceType")]
        public string DeviceType { get; set; }

        [JsonProperty("AccessToken")]
        public string AccessToken { get; set; }

        /// <summary>
        /// Has no setter and is recomputed from the local clock, to the second, on each read, so
        /// messages serialized within the same second share an id.
        /// </summary>
        [JsonProperty("msgID")]
        public string MsgId
        {
            get
            {
                return DateTime.Now.ToString("yyyyMMddHHmmss");
            }
        }

        [JsonProperty("data")]
        public Dictionary<string, int> Data { get; set; }
        #endregion

        #region Constructors
        public DriverMessage()
        {
            this.MsgType = "GetDeviceList";
        }

        /// <summary>
        /// Stores the enum's integer under "operation", so Operation.Stop gives {"operation": 2}.
        /// </summary>
        public DriverMessage(string mac, string deviceType, string accessToken, Operation operation)
        {
            this.MsgType = "WriteDevice";
            this.Mac = mac;
            this.DeviceType = deviceType;
            this.AccessToken = accessToken;
            this.Data = new Dictionary<string, int>();
            this.Data.Add("operation", (int)operation);
        }
        /// <summary>
        /// Uses action as the only data key, so action "x" with value 10 gives {"x": 10}.
        /// </summary>
        public DriverMessage(string mac, string deviceType, string accessToken, string action, int value)
        {
            this.MsgType = "WriteDevice";
            this.Mac = mac;
            this.DeviceType = deviceType;
            this.AccessToken = accessToken;
            this.Data = new Dictionary<string, int>();
            this.Data.Add(action, value);
        }
        #endregion

        public enum Operation : int
        {
            Close = 0,
            Open = 1,
            Stop = 2,
            Status = 5
        }
    }
}
