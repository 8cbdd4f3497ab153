/*
 * Represents one top-down/bottom-up shade, paired behind a gateway, as an extension device that
 * keeps its state in a property dictionary and relays commands and attributes through events. The
 * constructor builds the dictionary entries, wires a DeviceTransport and DeviceProtocol, and seeds
 * the values from DriverDetail; every later cast on _properties relies on those entries existing.
 * Values for a property, whether from UpdatePropertyValue or a programmable operation, pass
 * through SetDriverPropertyValue into UpdatePropertyLogic, which raises the rail and shade events
 * and stores the new value. Only the two-argument SetDriverPropertyValue then calls DoCommand,
 * which turns command names and position keys into SendCommandEvent calls. Attribute values from
 * the protocol reach OnAttributeChange, which stores the battery threshold and travel time and
 * re-raises them on SendAttributeEvent.
 */
namespace Telmero.Shades.Ixvivia.Paired.TopDownBottomUp
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using SelteDex;
    using Crestron.RAD.Common.Attributes.Programming;
    using Crestron.RAD.Common.BasicDriver;
    using Crestron.RAD.Common.Enums;
    using Crestron.RAD.Common.Events;
    using Crestron.RAD.Common.Interfaces.ExtensionDevice;
    using Crestron.RAD.DeviceTypes.ExtensionDevice;
    using Crestron.RAD.DeviceTypes.Gateway;
    using Crestron.SimplSharp;

    /// <summary>
    /// Ixvivia paired device
    /// </summary>
    public class TopDownBottomUpDevice : AExtensionDevice, IPairedDevice
    {
        /// <summary>
        /// Paired device information
        /// </summary>
        private readonly GatewayPairedDeviceInformation _pairedDeviceInfo;

        /// <summary>
        /// Device unique identifier
        /// </summary>
        private readonly string _id;

        /// <summary>
        /// Full device name
        /// </summary>
        private readonly string _name;

        /// <summary>
        /// Full device properties
        /// </summary>
        private readonly Dictionary<string, IPropertyValue> _properties = new Dictionary<string, IPropertyValue>();

        /// <summary>
        /// Battery low value
        /// </summary>
        private int _battery;

        /// <summary>
        /// Icon name written to deviceIcon while connected; used by InitalizeDeviceDefinition and
        /// OnConnectedChanged.
        /// </summary>
        private readonly string icCurrent;
        /// <summary>
        /// Icon name that OnConnectedChanged writes to deviceIcon when the connection is reported
        /// down.
        /// </summary>
        private readonly string icDisabled;

        /// <summary>
        /// Travel time value retrieved from device
        /// </summary>
        // ReSharper disable once MemberCanBePrivate.Global
        public ushort TravelTime { get; set; }

        /// <summary>
        /// Send command event
        /// </summary>
        public event EventHandler SendCommandEvent;

        /// <summary>
        /// Send attribute event
        /// </summary>
        public event EventHandler SendAttributeEvent;

        /// <summary>
        /// Initializes a new instance of the <see cref="TopDownBottomUpDevice" /> class.
        /// </summary>
        /// <param name="id">The device unique identifier</param>
        /// <param name="driverDetail">Device details</param>
        public TopDownBottomUpDevice(string id, DriverDetail driverDetail)
        {
            icCurrent = "icShadesOpen";
            icDisabled = "icShadesOpenDisabled";

            // TravelTime stays 0 until a "travel" attribute reaches OnAttributeChange.
            TravelTime = 0;

            _id = id;
            // The name feeds the paired device information, the deviceName property and log lines;
            // for example id "7" gives "TopDownBottomUp 7".
            _name = "TopDownBottomUp " + id;


            // A zero threshold keeps LowBattery silent in UpdatePropertyLogic until a "battery"
            // attribute sets a positive value.
            _battery = 0;

            // PairedDeviceInformation returns this object, and its DeviceType, taken from
            // driverDetail, selects the UI definition file in GetUiDefinition.
            _pairedDeviceInfo = new GatewayPairedDeviceInformation(
                _id,
                _name,
                "Top Down Bottom Up Shade Driver",
                "Ixvivia",
                "Model",
                "TopDownBottomUp",
                driverDetail.DeviceType);

            // The entries must exist before InitalizeDeviceDefinition and the event handlers run,
            // because they index _properties directly and a missing key throws
            // KeyNotFoundException.
            CreateDeviceDefinition();

            // create transport layer
            ConnectionTransport = new DeviceTransport
            {
                EnableLogging = InternalEnableLogging,
                CustomLogger = InternalCustomLogger,
                EnableRxDebug = InternalEnableRxDebug,
                EnableTxDebug = InternalEnableTxDebug
            };

            // create protocol layer
            var deviceProtocol =
                new DeviceProtocol(ConnectionTransport, Id)
                {
                    EnableLogging = InternalEnableLogging,
                    CustomLogger = InternalCustomLogger
                };
			
            // Subscribing before the protocol is initialized routes ushort attribute values from
            // DeviceProtocol.SetUserAttribute into OnAttributeChange; that method raises
            // AttributeEvent directly, so it needs this subscriber in place.
            deviceProtocol.AttributeEvent += OnAttributeChange;
            deviceProtocol.Initialize(DriverData);
			
            // The protocol is handed to the base DeviceProtocol property only after its handler is
            // attached and it has been initialized with DriverData.
            DeviceProtocol = deviceProtocol;

            // connection events
            ConnectedChanged += OnConnectedChanged;

            // initalize values to device data
            InitalizeDeviceDefinition(driverDetail);
        }

        /// <summary>
        /// Create the device definition values
        /// </summary>
        private void CreateDeviceDefinition()
        {
            // These keys are the exact strings that UpdatePropertyLogic's switch, DoCommand's
            // cases and GetPropertyValue look up.
            _properties["titleState"] = CreateProperty<string>(
                new PropertyDefinition(
                    "titleState",
                    string.Empty,
                    DevicePropertyType.String));

            _properties["deviceIcon"] = CreateProperty<string>(
                new PropertyDefinition(
                    "deviceIcon",
                    string.Empty,
                    DevicePropertyType.String));

            _properties["deviceName"] = CreateProperty<string>(
                new PropertyDefinition(
                    "deviceName",
                    string.Empty,
                    DevicePropertyType.String));


            // Both rail positions are declared with a range of 0 to 100 in steps of 1, the same
            // range SetPositionTop and SetPositionBottom accept.
            _properties["currentPositionT"] = CreateProperty<int>(
                new PropertyDefinition(
                    "currentPositionT",
                    string.Empty,
                    DevicePropertyType.Integer,
                    0,
                    100,
                    1));

            _properties["currentPositionB"] = CreateProperty<int>(
                new PropertyDefinition(
                    "currentPositionB",
                    string.Empty,
                    DevicePropertyType.Integer,
                    0,
                    100,
                    1));

            // Battery levels carry no range; UpdatePropertyLogic compares them against the shared
            // _battery threshold.
            _properties["batteryLevelT"] = CreateProperty<int>(
                new PropertyDefinition(
                    "batteryLevelT",
                    string.Empty,
                    DevicePropertyType.Integer));

            _properties["batteryLevelB"] = CreateProperty<int>(
                new PropertyDefinition(
                    "batteryLevelB",
                    string.Empty,
                    DevicePropertyType.Integer));

            // rssi is seeded from DriverDetail and stored on updates, but it has no case in
            // UpdatePropertyLogic, so each update logs it as untracked.
            _properties["rssi"] = CreateProperty<int>(
                new PropertyDefinition(
                    "rssi",
                    string.Empty,
                    DevicePropertyType.Integer));
        }

        /// <summary>
        /// Initalize the device definition values
        /// </summary>
        /// <param name="driverDetail">Driver detail value</param>
        private void InitalizeDeviceDefinition(DriverDetail driverDetail)
        {
            ((PropertyValue<string>)_properties["titleState"]).Value = "Online";
            ((PropertyValue<string>)_properties["deviceIcon"]).Value = icCurrent;
            ((PropertyValue<string>)_properties["deviceName"]).Value = _name;


            ((PropertyValue<int>)_properties["currentPositionT"]).Value = driverDetail.CurrentPosition_T;
            ((PropertyValue<int>)_properties["currentPositionB"]).Value = driverDetail.CurrentPosition_B;
            ((PropertyValue<int>)_properties["batteryLevelT"]).Value = driverDetail.BatteryLevel_T;
            ((PropertyValue<int>)_properties["batteryLevelB"]).Value = driverDetail.BatteryLevel_B;
            ((PropertyValue<int>)_properties["rssi"]).Value = driverDetail.Rssi;
        }

        /// <summary>
        /// Connection Status changed event handler
        /// </summary>
        /// <param name="sender">Connection object</param>
        /// <param name="e">Connection state</param>
        private void OnConnectedChanged(object sender, ValueEventArgs<bool> e)
        {
            // The event value is the new connection state; title and icon are both derived from
            // it.
            var isConnected = e.Value;

            CrestronConsole.PrintLine(
                "Connection changed: {0}",
                isConnected);

            ((PropertyValue<string>)_properties["titleState"]).Value = isConnected
                ? "Online"
                : "Offline";

            ((PropertyValue<string>)_properties["deviceIcon"]).Value = isConnected
                ? icCurrent
                : icDisabled;

            // Both properties are written before the single Commit call, so title and icon are
            // committed together.
            Commit();
        }

        /// <summary>
        /// Update the property values
        /// </summary>
        /// <typeparam name="T">type</typeparam>
        /// <param name="propertyKey">Property key (name)</param>
        /// <param name="value">Property value</param>
        /// <returns>propeerty update needs to be committed [bool]</returns>
        private bool UpdatePropertyLogic<T>(string propertyKey, T value)
        {
            // Values are compared as strings, so an int 0 becomes "0" and matches the literal
            // checks in the switch below.
            string sValNew = Convert.ToString(value);

            // An unknown key returns false, so the SetDriverPropertyValue overloads skip Commit
            // and nothing is stored.
            if (!_properties.ContainsKey(propertyKey))
            {
                if (EnableLogging)
                {
                    CrestronConsole.PrintLine(
                        string.Format("missing property - prop: {0} value: {1}",
                        propertyKey,
                        sValNew));
                }

                return false;
            }

            // The cast requires T to be the property's stored type; for example passing a long for
            // currentPositionT makes it throw InvalidCastException.
            string sValOld = ((PropertyValue<T>)_properties[propertyKey]).Value.ToString();

            if (EnableLogging)
            {
                if (sValNew != sValOld)
                {
                    CrestronConsole.PrintLine(
                        string.Format("property update - prop: {0} value: {1}",
                        propertyKey,
                        sValNew));
                }
            }

            // The switch runs before the new value is stored, so each case sees its own rail's
            // previous value as sValOld and the other rail's current stored value.
            switch (propertyKey)
            {
                // Top rail events: leaving 0 raises TopOpened (and Opened too when the bottom rail
                // is at 100). Otherwise TopClosed fires only when the new value is 0.
                case "currentPositionT":
                    {
                        // Worked cases: top 0 to 40 with bottom at 100 raises TopOpened then
                        // Opened; top 40 to 0 with bottom at 100 raises TopClosed then Closed;
                        // with bottom at 60 only the rail event fires.
                        var bottomPosition = ((PropertyValue<int>)_properties["currentPositionB"]).Value.ToString();

                        if (sValOld == "0" && sValNew != "0")
                        {
                            TopOpened?.Invoke();

                            if (bottomPosition == "100")
                            {
                                Opened?.Invoke();
                            }
                        }
                        else
                        {
                            if (sValNew == "0")
                            {
                                TopClosed?.Invoke();

                                if (bottomPosition == "100")
                                {
                                    Closed?.Invoke();
                                }
                            }
                        }

                        break;
                    }

                // The bottom rail mirrors the top with 100 as its resting value: leaving 100
                // raises BottomOpened, arriving at 100 raises BottomClosed, and Opened or Closed
                // follows only while the top rail reads 0; for example bottom 100 to 70 with top
                // at 0 raises BottomOpened then Opened.
                case "currentPositionB":
                    {
                        var topPosition = ((PropertyValue<int>)_properties["currentPositionT"]).Value.ToString();

                        if (sValOld == "100" && sValNew != "100")
                        {
                            BottomOpened?.Invoke();

                            if (topPosition == "0")
                            {
                                Opened?.Invoke();
                            }
                        }
                        else
                        {
                            if (sValNew == "100")
                            {
                                BottomClosed?.Invoke();

                                if (topPosition == "0")
                                {
                                    Closed?.Invoke();
                                }
                            }
                        }

                        break;
                    }

                // Both rails share one threshold and the check fires on every qualifying update,
                // not only on crossing it; with _battery at 20, a level of 15 or 20 on either rail
                // raises LowBattery and 21 does not.
                case "batteryLevelT":
                case "batteryLevelB":
                    if (_battery > 0)
                    {
                        if (Convert.ToInt32(value) <= _battery)
                        {
                            LowBattery?.Invoke();
                        }
                    }

                    break;
                // Keys such as titleState or rssi fall through here, yet the value is still stored
                // and true returned, so callers still commit.
                default:
                    Log(string.Format("untracked property : {0}", propertyKey));
                    break;
            }

            ((PropertyValue<T>)_properties[propertyKey]).Value = value;

            // True means the value was stored; old and new are not compared for this result, so
            // rewriting an unchanged value still returns true and triggers Commit.
            return true;
        }

        #region IPairedDevice interface
        /// <summary>
        /// Gets the paired device information
        /// </summary>
        public GatewayPairedDeviceInformation PairedDeviceInformation => _pairedDeviceInfo;

        /// <summary>
        /// Allow gateway driver to set device status offline
        /// </summary>
        /// <param name="connected">Is the driver connected to the gateway</param>
        public void SetConnectionStatus(bool connected)
        {
            // Sets the base Connected property; title and icon follow connection state in
            // OnConnectedChanged, which is subscribed to ConnectedChanged.
            Connected = connected;
        }

        #endregion

        /// <summary>
        /// Passes message on to device internal driver
        /// </summary>
        public void OnConnectionChanged(bool isConnected)
        {
            // Same effect as SetConnectionStatus, with an extra log line.
            Log(string.Format("BASE: Connection Changed: {0}", isConnected));
            Connected = isConnected;
        }

        /// <summary>
        /// Get the device property value
        /// </summary>
        /// <typeparam name="T">Property type</typeparam>
        /// <param name="propertyKey">Key</param>
        /// <param name="value">Value</param>
        /// <returns>Data available</returns>
        public bool GetPropertyValue<T>(string propertyKey, out T value)
        {
            // ReSharper disable once RedundantAssignment
            var result = false;

            // A missing key leaves value at default(T) and returns false.
            value = default(T);
            if (_properties.ContainsKey(propertyKey))
            {
                var propertyValue = _properties[propertyKey];
                // The result reports whether the property holds a value; T must match the stored
                // type or the cast on the next line throws.
                result = propertyValue.IsValueAvailable;
                value = ((PropertyValue<T>)propertyValue).Value;
            }

            return result;
        }

        /// <summary>
        /// Update device property
        /// </summary>
        /// <typeparam name="T">Property type</typeparam>
        /// <param name="propertyKey">Key</param>
        /// <param name="value">Value</param>
        /// <returns>Data available</returns>
        public bool UpdatePropertyValue<T>(string propertyKey, T value)
        {
            if (EnableLogging)
            {
                CrestronConsole.PrintLine(
                    "UpdateProperty: name:{0} key: {1} value: {2}",
                    _name,
                    propertyKey,
                    value.ToString());
            }

            // Routes through the object-scoped overload with this device's id, which stores and
            // commits but sends no command and returns Success whenever it returns, so this is
            // true unless an exception escapes.
            return SetDriverPropertyValue(_id, propertyKey, value).ResultCode == OperationResultCode.Success;
        }

        /// <summary>
        /// Manage attributes
        /// </summary>
        /// <param name="sender">Object that raised the event</param>
        /// <param name="args">Event info</param>
        public void OnAttributeChange(object sender, AttributeEventArgs args)
        {
            // Every attribute change is printed to the console whether or not logging is enabled.
            CrestronConsole.PrintLine(
                "AttributeChange - name:{0} key: {1} value: {2}",
                _name,
                args.AttributeId,
                args.Value);

            // Only "battery" and "travel" are kept locally; every attribute, known or not, is
            // still passed on through SendAttributeEvent.
            switch (args.AttributeId)
            {
                case "battery":
                    // Values raised by DeviceProtocol come from ushort.ToString and parse; since
                    // this handler is public, any other caller must supply a numeric string or
                    // int.Parse throws.
                    _battery = int.Parse(args.Value);
                    break;
                case "travel":
                    // ushort.Parse rejects negatives and values above 65535 with
                    // OverflowException.
                    TravelTime = ushort.Parse(args.Value);
                    break;
            }

            // The sender is forwarded unchanged rather than replaced by this device.
            SendAttributeEvent?.Invoke(sender, args);
        }

        /// <summary>
        /// Manage send commands
        /// </summary>
        /// <param name="sender">Object that raised the event</param>
        /// <param name="args">Event info</param>
        public void OnSendCommand(object sender, CommandEventArgs args)
        {
            if (EnableLogging)
            {
                CrestronConsole.PrintLine(
                "Send Event - name: {0} cmd: {1} params: {2} ",
                _name,
                args.Command,
                args.Params);
            }

            // Commands are only relayed here, and the null-conditional call makes a missing
            // subscriber a no-op, unlike the direct calls in DoCommand.
            SendCommandEvent?.Invoke(sender, args);
        }

        /// <summary>
        /// Connect the device
        /// </summary>
        public override void Connect()
        {
            // Marks the device connected and commits, without starting or touching the transport.
            Connected = true;
            Commit();
        }

        /// <summary>
        /// Get the Ui Definition
        /// </summary>
        /// <param name="uiFolderPath">The folder containing the UI Definition</param>
        /// <returns>The definition in text or null if not available</returns>
        protected override string GetUiDefinition(string uiFolderPath)
        {
            // The file name is the paired DeviceType plus ".xml", so each device type needs its
            // own definition file in uiFolderPath.
            var uiDefinitionFilePath = Path.Combine(uiFolderPath, _pairedDeviceInfo.DeviceType + ".xml");
            if (!File.Exists(uiDefinitionFilePath))
            {
                Log(string.Format("ERROR: Ui Definition file not found. Path: {0}", uiDefinitionFilePath));
                // Null tells the caller no UI definition is available.
                return null;
            }

            Log(string.Format("UI Definition file found. Path: '{0}'", uiDefinitionFilePath));
            return File.ReadAllText(uiDefinitionFilePath, Encoding.UTF8);
        }

        /// <summary>
        /// Commit a command and its parameters
        /// </summary>
        /// <param name="command">Command name</param>
        /// <param name="parameters">Command parameters</param>
        /// <returns>Operation result</returns>
        protected override IOperationResult DoCommand(string command, params string[] parameters)
        {
            try
            {
                // Commands without a parameter, such as openT, default to "0"; only
                // currentPositionT and currentPositionB forward the value.
                var value = "0";
                if (parameters != null && parameters.Length > 0)
                {
                    value = parameters[0];
                }

                Log(string.Format("OUT_CMD id: {0} Command: {1} params: {2}", _id, command, value));

                // Command names are either the per-rail open, close and stop verbs or property
                // keys forwarded by SetDriverPropertyValue(string, T).
                switch (command)
                {
                    // close / Open are dependant on the model
                    case "openT":
                        // These sends need a subscriber on SendCommandEvent; without one the call
                        // throws and the catch below turns it into a Failed result.
                        SendCommandEvent(this, new CommandEventArgs(_id, "operation_T", "0"));
                        // Open
                        ((PropertyValue<int>)_properties["currentPositionT"]).Value = 100;
                        ((PropertyValue<int>)_properties["currentPositionB"]).Value = 100;
                        // Positions are written straight into the dictionary rather than through
                        // UpdatePropertyLogic, so none of the rail or shade events fire for this
                        // change.
                        Commit();
                        break;
                    case "closeT":
                        SendCommandEvent(this, new CommandEventArgs(_id, "operation_T", "1"));
                        // Close
                        ((PropertyValue<int>)_properties["currentPositionT"]).Value = 0;
                        Commit();
                        break;
                    // A stop sends only the command; stored positions keep their last values.
                    case "stopT":
                        SendCommandEvent(this, new CommandEventArgs(_id, "operation_T", "2"));
                        // Stop
                        break;
                    case "openB":
                        SendCommandEvent(this, new CommandEventArgs(_id, "operation_B", "1"));
                        // Open
                        ((PropertyValue<int>)_properties["currentPositionT"]).Value = 0;
                        ((PropertyValue<int>)_properties["currentPositionB"]).Value = 0;
                        Commit();
                        break;
                    case "closeB":
                        SendCommandEvent(this, new CommandEventArgs(_id, "operation_B", "0"));
                        // Close
                        ((PropertyValue<int>)_properties["currentPositionB"]).Value = 100;
                        Commit();
                        break;
                    case "stopB":
                        SendCommandEvent(this, new CommandEventArgs(_id, "operation_B", "2"));
                        // Stop
                        break;
                    // A position key arriving from SetDriverPropertyValue is forwarded as a
                    // target, for example SetPositionTop(40) ends here sending targetPosition_T
                    // with "40".
                    case "currentPositionT":
                        SendCommandEvent(this, new CommandEventArgs(_id, "targetPosition_T", value));
                        break;
                    case "currentPositionB":
                        SendCommandEvent(this, new CommandEventArgs(_id, "targetPosition_B", value));
                        break;
                    // Any other key passed through SetDriverPropertyValue, such as rssi, lands
                    // here and is logged, yet the method still returns Success.
                    default:
                        Log(string.Format("ERROR: Unknown command: {0}", command));
                        break;
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the command is reported as Failed.
                ErrorLog.Warn("EX msg: {0}", ex.Message);
                return new OperationResult(OperationResultCode.Failed);
            }

            return new OperationResult(OperationResultCode.Success);
        }

        /// <summary>
        /// Set an individual device property value
        /// </summary>
        /// <typeparam name="T">type</typeparam>
        /// <param name="propertyKey">Property key (name)</param>
        /// <param name="value">Property value</param>
        /// <returns>Operation result</returns>
        protected override IOperationResult SetDriverPropertyValue<T>(string propertyKey, T value)
        {
            Log(string.Format(
                    "SetDriverPropertyValue: key: {0} val: {1}",
                    propertyKey,
                    Convert.ToString(value)));

            // Local state is stored and committed before DoCommand sends anything, so the property
            // shows the requested value even if sending fails; SetPositionTop(40) stores 40,
            // raising TopOpened if it was 0, commits, then sends targetPosition_T "40".
            if (UpdatePropertyLogic(propertyKey, value))
            {
                Commit();
            }

            // DoCommand's result becomes this method's result.
            return DoCommand(propertyKey, value.ToString());
        }

        /// <summary>
        /// Set an individual device property value
        /// </summary>
        /// <typeparam name="T">type</typeparam>
        /// <param name="objectId">Object identifier</param>
        /// <param name="propertyKey">Property key (name)</param>
        /// <param name="value">Property value</param>
        /// <returns>Operation result</returns>
        protected override IOperationResult SetDriverPropertyValue<T>(
            string objectId,
            string propertyKey,
            T value)
        {
            Log(string.Format(
                "SetDriverPropertyValue: id: {0} key: {1} val: {2}",
                objectId,
                propertyKey,
                Convert.ToString(value)));

            // Unlike the two-argument overload, this one never calls DoCommand, so values are
            // stored and announced without being sent back as commands; objectId is only logged.
            if (UpdatePropertyLogic(propertyKey, value))
            {
                Commit();
            }

            // Success is returned even when the key is unknown and nothing was stored.
            return new OperationResult(OperationResultCode.Success);
        }

        /// <summary>
        /// Set the top rail position
        /// </summary>
        /// <param name="level">Position level</param>
        [ProgrammableOperation("SetPositionTop")]
        public void SetPositionTop(
            [Display("^lblSetPositionTop")]
            [Unit(Unit.Percent)]
            [Default(0)]
            [Min(0)]
            [Max(100)]
            int level)
        {
            // Uses the two-argument SetDriverPropertyValue, so the level is stored, committed and
            // sent as targetPosition_T.
            SetDriverPropertyValue("currentPositionT", level);
        }

        /// <summary>
        /// Set the bottom rail position
        /// </summary>
        /// <param name="level">Position level</param>
        [ProgrammableOperation("SetPositionBottom")]
        public void SetPositionBottom(
            [Display("^lblSetPositionBottom")]
            [Unit(Unit.Percent)]
            [Default(100)]
            [Min(0)]
            [Max(100)]
            int level)
        {
            // Same path for the bottom rail, sent as targetPosition_B; its default of 100 is the
            // value at which UpdatePropertyLogic raises BottomClosed.
            SetDriverPropertyValue("currentPositionB", level);
        }

        /// <summary>
        /// Shade fully opened
        /// </summary>
        [ProgrammableEvent("Opened")]
        public event Action Opened;

        /// <summary>
        /// Shade fully closed
        /// </summary>
        [ProgrammableEvent("Closed")]
        public event Action Closed;

        /// <summary>
        /// Top rail opened
        /// </summary>
        [ProgrammableEvent("Top Opened")]
        public event Action TopOpened;

        /// <summary>
        /// Bottom rail opened
        /// </summary>
        [ProgrammableEvent("Bottom Opened")]
        public event Action BottomOpened;

        /// <summary>
        /// Top rail closed
        /// </summary>
        [ProgrammableEvent("Top Closed")]
        public event Action TopClosed;

        /// <summary>
        /// Bottom rail closed
        /// </summary>
        [ProgrammableEvent("Bottom Closed")]
        public event Action BottomClosed;

        /// <summary>
        /// Battery level at or below the low battery value
        /// </summary>
        [ProgrammableEvent("Low Battery")]
        public event Action LowBattery;
    }
}
