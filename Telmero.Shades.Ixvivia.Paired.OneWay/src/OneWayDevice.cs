/*
 * Models a paired one-way shade with three UI properties: title state, icon and name. It maps the
 * open, close and stop commands to an "operation" event with the values 1, 0 and 2, raised through
 * SendCommandEvent. The constructor builds the property table first, then attaches the
 * logging-only transport and protocol, subscribes to connection changes and fills the properties
 * with online defaults. OnConnectedChanged later switches the title and icon between online and
 * offline. Property writes go through SetDriverPropertyValue, which updates the table, commits and
 * then hands the key to DoCommand.
 */
using SelteDex;
using Crestron.RAD.Common.BasicDriver;
using Crestron.RAD.Common.Enums;
using Crestron.RAD.Common.Events;
using Crestron.RAD.Common.Interfaces;
using Crestron.RAD.Common.Interfaces.ExtensionDevice;
using Crestron.RAD.Common.Transports;
using Crestron.RAD.DeviceTypes.ExtensionDevice;
using Crestron.RAD.DeviceTypes.Gateway;
using Crestron.SimplSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Telmero.Shades.Ixvivia.Paired.OneWay
{
    public class OneWayDevice : AExtensionDevice, IPairedDevice
    {
        public ushort TravelTime { get; set; }

        /// <summary>
        /// Filled once by CreateDeviceDefinition with three string-typed keys, and every cast in
        /// the class assumes the value type matches the stored property.
        /// </summary>
        private readonly Dictionary<string, IPropertyValue> _properties = new Dictionary<string, IPropertyValue>();
        private readonly string icCurrent;
        private readonly string icDisabled;
        /// <summary>
        /// Identity given to the gateway through PairedDeviceInformation; its DeviceType also names
        /// the UI definition file.
        /// </summary>
        private readonly GatewayPairedDeviceInformation _pairedDeviceInfo;
        private readonly string _id;
        private readonly string _name;

        /// <summary>
        /// Raised by DoCommand for each recognized command and by OnSendCommand; the arguments
        /// carry the device id, the key "operation" and the value.
        /// </summary>
        public event EventHandler SendCommandEvent;
        public event EventHandler SendAttributeEvent;

        // Constructor -----------------------------------------
        public OneWayDevice(string id, DriverDetail driverDetail)
        {
            TravelTime = 0;

            icCurrent = "icShadesOpen";
            icDisabled = "icShadesOpenDisabled";

            _id = id;
            _name = "OneWay " + id;

            this._pairedDeviceInfo = new GatewayPairedDeviceInformation(_id
                                                                        , _name
                                                                        , "One Way Shade Driver"
                                                                        , "Ixvivia"
                                                                        , "Model"
                                                                        , "OneWay"
                                                                        , driverDetail.DeviceType);

            // The properties must exist before InitalizeDeviceDefinition, at the end of the
            // constructor, casts and sets them.
            CreateDeviceDefinition();

            // The transport takes the device's logging and debug settings so that its log lines
            // follow the same switches.
            this.ConnectionTransport = new DeviceTransport
                                            {
                                                EnableLogging = this.InternalEnableLogging,
                                                CustomLogger = this.InternalCustomLogger,
                                                EnableRxDebug = this.InternalEnableRxDebug,
                                                EnableTxDebug = this.InternalEnableTxDebug
                                            };

            var protocol = new DeviceProtocol(
                                                    this.ConnectionTransport,
                                                    this.Id
                                                    )
            {
                EnableLogging = this.InternalEnableLogging,
                CustomLogger = this.InternalCustomLogger
            };

            // The protocol is initialized with DriverData before it is assigned, so DeviceProtocol
            // never holds an uninitialized instance.
            protocol.Initialize(this.DriverData);

            this.DeviceProtocol = protocol;

            // Subscribed before the first commit so that every later connection change refreshes
            // the title and icon.
            base.ConnectedChanged += OnConnectedChanged;

            InitalizeDeviceDefinition();
        }

        // helper methods -----------------------------------------
        void CreateDeviceDefinition()
        {
            // Each property starts as an empty string of type String until
            // InitalizeDeviceDefinition fills it.
            _properties["titleState"] = CreateProperty<string>(new PropertyDefinition("titleState", string.Empty, DevicePropertyType.String));
            _properties["deviceIcon"] = CreateProperty<string>(new PropertyDefinition("deviceIcon", string.Empty, DevicePropertyType.String));
            _properties["deviceName"] = CreateProperty<string>(new PropertyDefinition("deviceName", string.Empty, DevicePropertyType.String));
        }

        /// <summary>
        /// Sets the connected-state values and commits them together; Connect calls it too, so
        /// reconnecting restores "Online" and the active icon.
        /// </summary>
        void InitalizeDeviceDefinition()
        {
            ((PropertyValue<string>)_properties["titleState"]).Value = "Online";
            ((PropertyValue<string>)_properties["deviceIcon"]).Value = icCurrent;
            ((PropertyValue<string>)_properties["deviceName"]).Value = _name;

            Commit();
        }

        /// <summary>
        /// For example, false gives "Offline" and icShadesOpenDisabled; the device name is left
        /// unchanged.
        /// </summary>
        void OnConnectedChanged(object sender, ValueEventArgs<bool> e)
        {
            bool connectionChange = e.Value;
            CrestronConsole.PrintLine("Connection changed: {0}", connectionChange);

            ((PropertyValue<string>)_properties["titleState"]).Value = connectionChange ? "Online" : "Offline";
            ((PropertyValue<string>)_properties["deviceIcon"]).Value = connectionChange ? icCurrent : icDisabled;
            Commit();
        }

        //brief used for setting the property's (as defined by 'PropertyKey') value -
        //returns true if the property exists and was set
        private bool UpdatePropertyLogic<T>(string propertyKey, T value)
        {
            string newValStr = Convert.ToString(value);

            // An unknown key returns false, so the caller skips Commit, but the write still
            // reaches DoCommand.
            if (!_properties.ContainsKey(propertyKey))
            {
                if (EnableLogging)
                    CrestronConsole.PrintLine(string.Format("missing property - prop: {0} value: {1}"
                                                , propertyKey, newValStr));

                return false;
            }

            // The string forms are compared, so writing "Online" over "Online" logs nothing,
            // though the value is still stored.
            string oldValStr = ((PropertyValue<T>)_properties[propertyKey]).Value.ToString();

            // This logs only when the value changes.
            if (newValStr != oldValStr && EnableLogging)
                CrestronConsole.PrintLine(string.Format("property update - prop: {0} value: {1}", propertyKey, newValStr));

            Log(string.Format("untracked property : {0}", propertyKey));

            ((PropertyValue<T>)_properties[propertyKey]).Value = value;
            return true;
        }

        // IPairedDevice methods -----------------------------------------
        public GatewayPairedDeviceInformation PairedDeviceInformation { get { return _pairedDeviceInfo; } 	}

        /// <summary>
        /// OnConnectionChanged sets the same flag and also logs.
        /// </summary>
        public void SetConnectionStatus(bool connected)
        {
            base.Connected = connected;
        }

        public void OnConnectionChanged(bool isConnected)
        {
            Log(string.Format("BASE: Connection Changed: {0}", isConnected));
            base.Connected = isConnected;
        }

        /// <summary>
        /// Returns false with default(T) when the key is missing. Otherwise the stored value is
        /// returned even when IsValueAvailable is false, so callers must check the result.
        /// </summary>
        public bool GetPropertyValue<T>(string propertyKey, out T value)
        {
            bool availible = false;
            value = default(T);

            if (_properties.ContainsKey(propertyKey))
            {
                var prop = ((IPropertyValue)_properties[propertyKey]);
                availible = prop.IsValueAvailable;
                value = (((PropertyValue<T>)prop).Value);
            }

            return availible;
        }

        public bool UpdatePropertyValue<T>(string propertyKey, T value)
        {
            if (EnableLogging)
                CrestronConsole.PrintLine("UpdateProperty: name:{0} key: {1} value: {2}",
                                            _name,
                                            propertyKey,
                                            value.ToString());

            // Reports true only when SetDriverPropertyValue succeeds, and that result in turn
            // comes from DoCommand.
            return SetDriverPropertyValue(propertyKey, value).ResultCode == OperationResultCode.Success;
        }

        public void OnAttributeChange(object sender, AttributeEventArgs args)
        {
            Log("OnAttributeChange.invoke: " + this._pairedDeviceInfo);
            // Forwards the original sender and arguments unchanged to subscribers.
            SendAttributeEvent?.Invoke(sender, args);
        }

        public void OnSendCommand(object sender, CommandEventArgs args)
        {
            if (EnableLogging)
                CrestronConsole.PrintLine("Send Event - name: {0} cmd: {1} params: {2} ",
                                                this._name,
                                                args.Command,
                                                args.Params);

            // Passes the command through with the caller's sender, unlike DoCommand, which uses
            // this device as the sender.
            SendCommandEvent?.Invoke(sender, args);
        }

        // IExtendedDevice methods -----------------------------------------
        public override void Connect()
        {
            // Forces the connected state and reapplies the online defaults in one commit.
            base.Connected = true;
            InitalizeDeviceDefinition();
        }

        protected override string GetUiDefinition(string uiFolderPath)
        {
            // The file name is the paired device type plus ".xml" in the given folder. A missing
            // file returns null instead of throwing.
            string path = Path.Combine(uiFolderPath, this._pairedDeviceInfo.DeviceType + ".xml");

            if (!File.Exists(path))
            {
                Log(string.Format("ERROR: Ui Definition file not found. Path: {0}", path));
                return null;
            }

            Log(string.Format("UI Definition file found. Path: '{0}'", path));

            return File.ReadAllText(path, Encoding.UTF8);
        }

        protected override IOperationResult DoCommand(string command, string[] parameters)
        {
            try
            {
                // Defaults to "0" when no parameter is given. The value is only logged, because
                // the events below carry fixed values.
                string param = "0";
                if (parameters != null && parameters.Length > 0)
                {
                    param = parameters[0];
                }
                Log(string.Format("OUT_CMD id: {0} Command: {1} params: {2}", _id, command, param));

                //let the paired device know a command was sent
                switch (command)
                {
                    // For example, "open" becomes the event (id, "operation", "1"); "close" and
                    // "stop" send "0" and "2".
                    case "open":
                        SendCommandEvent(this, new CommandEventArgs(_id, "operation", "1"));
                        break;

                    case "close":
                        SendCommandEvent(this, new CommandEventArgs(_id, "operation", "0"));
                        break;

                    case "stop":
                        SendCommandEvent(this, new CommandEventArgs(_id, "operation", "2"));
                        break;

                    // An unknown command is only logged and still falls through to a Success
                    // result.
                    default:
                        Log(string.Format("ERROR: Unknown command: {0}", command));
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown by an event handler is logged as a warning and returned as
                // an Error result.
                ErrorLog.Warn(string.Format("EX msg: {0}", ex.Message));
                return new OperationResult(OperationResultCode.Error);
            }

            return new OperationResult(OperationResultCode.Success);
        }

        //setting a propert means you are changing the value in the shade as if your changing the property of the device
        protected override IOperationResult SetDriverPropertyValue<T>(string propertyKey, T value)
        {
            Log(string.Format("SetDriverPropertyValue: key: {0} val: {1}", propertyKey, Convert.ToString(value)));

            // Commits only when the key exists, so title, icon or name changes reach the UI at
            // once.
            if (UpdatePropertyLogic(propertyKey, value))
                Commit();

            // The property key is used as the command: "titleState" is logged as unknown and
            // returns Success, while "open" raises an operation 1 event.
            return this.DoCommand(propertyKey, new[] { value.ToString() });
        }

        /// <summary>
        /// The object-scoped overload only logs and always reports Success without touching any
        /// property.
        /// </summary>
        protected override IOperationResult SetDriverPropertyValue<T>(string objectId, string propertyKey, T value)
        {
            Log("SetDriverPropertyValue - unused");
            return new OperationResult(OperationResultCode.Success);
        }
    }
}
