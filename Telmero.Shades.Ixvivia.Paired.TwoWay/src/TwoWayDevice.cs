/*
 * Presents one paired blind to the platform as an extension device with six properties, seeded
 * from the DriverDetail and published by Commit. UI commands arrive in DoCommand and leave as
 * CommandEventArgs on SendCommandEvent. Attributes from the DeviceProtocol pass through
 * OnAttributeChange, which keeps the battery threshold and travel time and re-raises them on
 * SendAttributeEvent. Every property write goes through UpdatePropertyLogic, which raises Opened,
 * Closed or LowBattery before storing the value. Construction order matters: the properties exist
 * before they are seeded, and the protocol is built on the transport.
 */
using System;
using System.Collections.Generic;

using Crestron.SimplSharp;

using Crestron.RAD.Common;
using Crestron.RAD.Common.Interfaces.ExtensionDevice;
using Crestron.RAD.Common.Enums;
using Crestron.RAD.Common.Events;
using Crestron.RAD.Common.BasicDriver;
using Crestron.RAD.Common.Transports;
using Crestron.RAD.Common.Attributes.Programming;
using Crestron.RAD.DeviceTypes.ExtensionDevice;
using Crestron.RAD.DeviceTypes.Gateway;

using SelteDex;
using Telmero.Shades.Ixvivia.Paired.TwoWayAngle;

namespace Telmero.Shades.Ixvivia.Paired.TwoWay
{
    /// <summary>
    /// Device side of one paired two-way blind, as TwoWayAngleDevice without the angle; it uses
    /// TwoWayAngle's DeviceProtocol and DeviceTransport.
    /// </summary>
    public class TwoWayDevice : 
        AExtensionDevice, 
        IPairedDevice
    {
        /// <summary>
        /// Normal and offline icon names; OnConnectedChanged switches deviceIcon between them.
        /// </summary>
        private readonly string icCurrent;
        private readonly string icDisabled;
        private readonly GatewayPairedDeviceInformation _pairedDeviceInfo;
        private readonly Dictionary<string, IPropertyValue> _properties = new Dictionary<string, IPropertyValue>();

        private readonly string _id;     // Device internal id/ same one used when the program calls  SetDriverPropertyValue
        private readonly string _name;     

        // Class data
        private int _battery;
        /// <summary>
        /// Filled from the "travel" attribute, parsed as a ushort in OnAttributeChange.
        /// </summary>
        public ushort TravelTime { get; set; }

        /// <summary>
        /// Outgoing commands and incoming attributes are re-raised here for whatever subscribes.
        /// </summary>
        public event EventHandler SendCommandEvent;
        public event EventHandler SendAttributeEvent;

        public TwoWayDevice(string id, DriverDetail driverDetail) 
        {
            icCurrent = "icShadesOpen";
            icDisabled = "icShadesOpenDisabled";

            // Set class defaults
            this.TravelTime = 0;

            // Setup basic information
            this._id = id;
            // The same text becomes the deviceName property in InitalizeDeviceDefinition.
            this._name = "TwoWay " + id;
            this._battery = 0;

            // This needs to be changed when adding new device type
            this._pairedDeviceInfo = new GatewayPairedDeviceInformation(
                _id,                            // id
                _name,                          // displayName
                "Two Way Driver",               // displayDescription
                "Ixvivia",                        // brand
                "Model",                        // model
                "TwoWay",                       // category
                driverDetail.DeviceType);       // deviceType

            // Must run before InitalizeDeviceDefinition, which casts entries by key; a missing
            // entry would throw KeyNotFoundException there.
            this.CreateDeviceDefinition();

            this.ConnectionTransport = new DeviceTransport()
            {
                EnableLogging = this.InternalEnableLogging,
                CustomLogger = this.InternalCustomLogger,
                EnableRxDebug = InternalEnableRxDebug,
                EnableTxDebug = InternalEnableTxDebug,
            };

            // The protocol is built on the transport created just above and is identified by this
            // device's Id.
            var deviceProtocol = new DeviceProtocol(this.ConnectionTransport, this.Id)
            {
                EnableLogging = this.InternalEnableLogging,
                CustomLogger = this.InternalCustomLogger,
            };

            // The handler is attached before Initialize, so it is in place for any attribute the
            // protocol raises from then on.
            deviceProtocol.AttributeEvent += this.OnAttributeChange;
            deviceProtocol.Initialize(this.DriverData);

            this.DeviceProtocol = deviceProtocol;
            // Connection changes drive the titleState and deviceIcon properties.
            this.ConnectedChanged += OnConnectedChanged;

            this.InitalizeDeviceDefinition(driverDetail);
        }

        private void CreateDeviceDefinition()
        {
			this._properties["titleState"] = base.CreateProperty<string>(new PropertyDefinition("titleState", string.Empty, DevicePropertyType.Text));
			this._properties["deviceIcon"] = base.CreateProperty<string>(new PropertyDefinition("deviceIcon", string.Empty, DevicePropertyType.Text));
			this._properties["deviceName"] = base.CreateProperty<string>(new PropertyDefinition("deviceName", string.Empty, DevicePropertyType.Text));
			// Position is limited to 0 to 100 in steps of 1; battery and rssi are defined without
			// a range.
			this._properties["currentPosition"] = base.CreateProperty<int>(new PropertyDefinition("currentPosition", string.Empty, DevicePropertyType.Numeric, 0.0, 100.0, 1.0));
			this._properties["batteryLevel"] = base.CreateProperty<int>(new PropertyDefinition("batteryLevel", string.Empty, DevicePropertyType.Numeric));
			this._properties["rssi"] = base.CreateProperty<int>(new PropertyDefinition("rssi", string.Empty, DevicePropertyType.Numeric));
		}

        /// <summary>
        /// Values are assigned but not committed here; the first Commit, for example from Connect,
        /// publishes them.
        /// </summary>
        private void InitalizeDeviceDefinition(DriverDetail driverDetail)
        {
			// Assign state to each of the property
			((PropertyValue<string>)this._properties["titleState"]).Value = "Online";
			((PropertyValue<string>)this._properties["deviceIcon"]).Value = icCurrent;
			((PropertyValue<string>)this._properties["deviceName"]).Value = _name;

            ((PropertyValue<int>)this._properties["currentPosition"]).Value = driverDetail.CurrentPosition;
            ((PropertyValue<int>)this._properties["batteryLevel"]).Value = driverDetail.BatteryLevel;
            ((PropertyValue<int>)this._properties["rssi"]).Value = driverDetail.Rssi;
        }

        /// <summary>
        /// Example: false sets titleState "Offline" and the disabled icon, then Commit publishes
        /// both together.
        /// </summary>
        private void OnConnectedChanged(object sender, ValueEventArgs<bool> e)
		{
			bool isConnected = e.Value;
            CrestronConsole.PrintLine("Connection changed: {0}", isConnected);
			((PropertyValue<string>)this._properties["titleState"]).Value = (isConnected ? "Online" : "Offline");
			((PropertyValue<string>)this._properties["deviceIcon"]).Value = (isConnected ? icCurrent : icDisabled);
            this.Commit();
		}

        /// <summary>
        /// Implement the down logic: if you trigger certain features on a set event
        /// and/or you want to log changes
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyKey"></param>
        /// <param name="value"></param>
        private bool UpdatePropertyLogic<T>(string propertyKey, T value)
        {
            // Both the new and the stored values are compared as text, so an int 50 and a stored
            // 50 count as equal.
            string newValue = Convert.ToString(value);

            // validate the object exists
            if (!_properties.ContainsKey(propertyKey))
            {
                // Missing key - unknown value..
                if (EnableLogging)
                    CrestronConsole.PrintLine($"missing property - prop: {propertyKey} value: {newValue}");
                // A false result makes both SetDriverPropertyValue overloads skip Commit.
                return false;
            }

            // The cast needs T to match the type the property was created with; writing a string
            // to an int property throws InvalidCastException.
            var currentValueObj = (PropertyValue<T>)_properties[propertyKey];
            var currentValueStr = currentValueObj.Value.ToString();

            // The log line is written only when the value changes; an unchanged value still goes
            // ahead.
            if ((newValue != currentValueStr) && EnableLogging)
                CrestronConsole.PrintLine($"property update - prop: {propertyKey} value: {newValue}");

            switch (propertyKey)
            {
                // Trace: stored "100" and new "40" raises Opened; stored "40" and new "100" raises
                // Closed; a value going from 40 to 60 raises neither.
                case "currentPosition":
                    // Position 100 is closed and 0 is open here, so leaving 100 raises Opened and
                    // arriving at 100 raises Closed; a repeated 100 raises no Opened.
                    if (currentValueStr == "100" && newValue != "100")
                    {
                        Opened?.Invoke();
                    }
                    else if (newValue == "100")
                    {
                        // This branch also fires when the stored value is already 100, so writing
                        // 100 twice raises Closed twice.
                        Closed?.Invoke();
                    }
                break;

                case "batteryLevel":
                    // _battery is the threshold from the "battery" attribute, and 0 turns the
                    // check off. With a threshold of 20, levels 20 and 15 each raise LowBattery
                    // and 21 does not; the event repeats on every update at or below the
                    // threshold, not only when it is crossed.
                    if ((_battery > 0) && (Convert.ToInt32(value) <= _battery))
                    {
                        LowBattery?.Invoke();
                    }
                break;

                // The rssi and text properties end here; they are logged and then stored like the
                // others.
                default:
                    Log($"untracked property : {propertyKey}");
                break;
            }
            
            // The events above fire before this store, so a handler still reads the old value from
            // the property.
            currentValueObj.Value = value;
            return true;
        }

        // *************************************
        // IPairedDevice Elements
        // *************************************

        public GatewayPairedDeviceInformation PairedDeviceInformation => this._pairedDeviceInfo;

        /// <summary>
        /// Set the connection status : true == online , false == offline
        /// </summary>
        /// <param name="connected"></param>
        public void SetConnectionStatus(bool connected)
        {
            this.Connected = connected;
        }

        public void OnConnectionChanged(bool isConnected)
        {
            Log($"BASE: Connection Changed: {isConnected}");
            // Does the same as SetConnectionStatus, with a log line first.
            this.Connected = isConnected;
        }

        /// <summary>
        /// Get a property based on the property name
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyKey"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool GetPropertyValue<T>(string propertyKey, out T value)
		{
			bool isAvailable = false;
			value = default(T);
			if (this._properties.ContainsKey(propertyKey))
			{
				IPropertyValue propertyValue = this._properties[propertyKey];
				// The result reports whether a value is available, not whether the key exists; an
				// unknown key gives false and default(T).
				isAvailable = propertyValue.IsValueAvailable;
				value = ((PropertyValue<T>)propertyValue).Value;
			}

			return isAvailable;
		}

        public bool UpdatePropertyValue<T>(string propertyKey, T value)
        {
            if (EnableLogging)
                CrestronConsole.PrintLine("UpdateProperty: name:{0} key: {1} value: {2}", _name, propertyKey, value.ToString());
            // Goes through the three-argument overload, which updates and commits but sends no
            // command; that overload returns Success on every path.
            return this.SetDriverPropertyValue<T>(_id, propertyKey, value).ResultCode == OperationResultCode.Success;
        }

        // *************************************
        // Device Protocol Callback handlers
        // *************************************

        public void OnAttributeChange(object sender, AttributeEventArgs args)
        {
            CrestronConsole.PrintLine($"AttributeChange - name:{_name} key: {args.AttributeId} value: {args.Value}");

            // Save off raw data coming in...
            switch (args.AttributeId)
            {
                case "battery":
                    // Int32.Parse throws on non-numeric text, and the exception leaves this
                    // handler before SendAttributeEvent is raised.
                    _battery = Int32.Parse(args.Value);
                break;

                case "travel":
                    TravelTime = UInt16.Parse(args.Value);
                break;
            }

            // Send update to the simpl driver
            SendAttributeEvent?.Invoke(sender, args);
        }

        // Send a command to the device...
        public void OnSendCommand(object sender, CommandEventArgs args)
        {
            if (EnableLogging)
                CrestronConsole.PrintLine("Send Event - name: {0} cmd: {1} params: {2} ", _name, args.Command, args.Params);
            SendCommandEvent?.Invoke(sender, args);
        }

        // *************************************
        // Base Implementations
        // *************************************

        // Implements the interface for connecting to device..
        public override void Connect()
        {
            // Nothing is sent to the hub; marking the device connected and committing is enough to
            // show it Online.
            this.Connected = true;
            this.Commit();
        }

        protected override string GetUiDefinition(string uiFolderPath)
        {
            // Example: device type "TwoWay" looks for TwoWay.xml in the UI folder; a missing file
            // gives null.
            string deviceUiFile = System.IO.Path.Combine(uiFolderPath, this._pairedDeviceInfo.DeviceType + ".xml");
            if (!System.IO.File.Exists(deviceUiFile))
            {
                Log($"ERROR: Ui Definition file not found. Path: {deviceUiFile}");
                return null;
            }

            Log($"UI Definition file found. Path: '{deviceUiFile}'");
            return System.IO.File.ReadAllText(deviceUiFile, System.Text.Encoding.UTF8);
        }

		protected override IOperationResult DoCommand(string command, string[] parameters)
		{
			OperationResult result = new OperationResult(OperationResultCode.Success);

			try
			{
                // Only the first parameter is used, and "0" stands in when none is given.
                string param = parameters != null && parameters.Length > 0 ? parameters[0] : "0";

                Log($"OUT_CMD id: {this._id} Command: {command} params: {param}");

                switch (command)
				{
                    case "open":
                        {
                            SendCommandEvent(this, new CommandEventArgs( this._id, "operation", "1"));
                            ((PropertyValue<int>)this._properties["currentPosition"]).Value = 0;
                            this.Commit();
                        }
                    break;

                    case "close":
                        {
                            SendCommandEvent(this, new CommandEventArgs(this._id, "operation", "0"));
                            ((PropertyValue<int>)this._properties["currentPosition"]).Value = 100;
                            this.Commit();
                        }
                    break;

                    case "stop":
                        {
                            // Stop leaves the stored position as it is.
                            SendCommandEvent(this, new CommandEventArgs(this._id, "operation", "2"));
                        }
                    break;

                    case "currentPosition":
                        {
                            // The value is passed on as text; a slider at 40 sends targetPosition
                            // "40".
                            SendCommandEvent(this, new CommandEventArgs(this._id, "targetPosition", param));
                        }
                        break;

                    default:
                        // An unknown command is logged, but the result stays Success.
                        Log($"ERROR: Unknown command: {command}");
                        break;
                }
			}
			catch (Exception ex)
			{
				ErrorLog.Warn($"EX msg: {ex.Message}");
				// Any exception in the switch turns into an Error result instead of propagating to
				// the host.
				result = new OperationResult(OperationResultCode.Error);
			}

			return result;
		}

        protected override IOperationResult SetDriverPropertyValue<T>(string propertyKey, T value)
        {
            Log($"SetDriverPropertyValue: key: {propertyKey} val: {Convert.ToString(value)}");
            // The property key is reused as the command name in DoCommand. Of the properties, only
            // currentPosition maps to a command; the others are committed and then logged as
            // unknown commands.
            bool updateResult = this.UpdatePropertyLogic<T>(propertyKey, value);
            if (updateResult)
            {
                this.Commit();
            }
            return this.DoCommand(propertyKey, new string[] { value.ToString() });
        }

		/// <summary>
		/// objectId is only logged: lookup uses propertyKey alone, and this overload never sends a
		/// command.
		/// </summary>
		protected override IOperationResult SetDriverPropertyValue<T>(string objectId, string propertyKey, T value)
		{
            Log($"SetDriverPropertyValue: id: {objectId} key: {propertyKey} val: {Convert.ToString(value)}");
            bool updateResult = this.UpdatePropertyLogic<T>(propertyKey, value);
			if (updateResult)
			{
				this.Commit();
			}
			return new OperationResult(OperationResultCode.Success);
		}

        // *************************************
        // External operations exposed to the Eisc program. Includes value checking and attribute tagging
        // *************************************

		[ProgrammableOperation("SetPosition")]
		public void SetPosition([Display("^lblSetPosition")] [Unit(Unit.Percentage)] [Default(0)] [Min(0)] [Max(100)] int level)
		{
			// Example: SetPosition(40) raises Opened if the stored value was 100, commits 40, then
			// DoCommand sends targetPosition "40".
			this.SetDriverPropertyValue("currentPosition", level);
		}

		// *************************************
		// Event Handlers exposed to  Eisc program through the Crestron Driver tab
		// *************************************
		[ProgrammableEvent("Opened")]
		public event Action Opened;
		[ProgrammableEvent("Closed")]
		public event Action Closed;
		[ProgrammableEvent("Low Battery")]
		public event Action LowBattery;
	}
}
