// Stand-in for the Crestron RAD driver framework's device types (extension device, gateway), not
// the real library: property store and Commit, the host's entries into a device, and the gateway's
// list of paired devices, done plainly.
using System;
using System.Collections.Generic;
using System.Linq;
using Crestron.RAD.Common.BasicDriver;
using Crestron.RAD.Common.Enums;
using Crestron.RAD.Common.Interfaces.ExtensionDevice;
using Crestron.RAD.Common.Transports;

namespace Crestron.RAD.Common.Interfaces.ExtensionDevice
{
	public interface IPropertyValue
	{
		bool IsValueAvailable { get; }

		object ObjectValue { get; }
	}

	public class PropertyValue<T> : IPropertyValue
	{
		T _value;

		public bool IsValueAvailable { get; private set; }

		public object ObjectValue { get { return _value; } }

		public T Value
		{
			get { return _value; }
			set
			{
				_value = value;
				IsValueAvailable = true;
			}
		}
	}

	public class PropertyDefinition
	{
		public string Key { get; private set; }

		public string Label { get; private set; }

		public DevicePropertyType Type { get; private set; }

		public double Min { get; private set; }

		public double Max { get; private set; }

		public double Step { get; private set; }

		public PropertyDefinition(string key, string label, DevicePropertyType type) : this(key, label, type, 0, 0, 0) { }

		public PropertyDefinition(string key, string label, DevicePropertyType type, double min, double max, double step)
		{
			Key = key;
			Label = label;
			Type = type;
			Min = min;
			Max = max;
			Step = step;
		}
	}
}

namespace Crestron.RAD.DeviceTypes.ExtensionDevice
{
	/// <summary>
	/// A device shown as a tile. CreateProperty keeps the values, Commit publishes them to the host
	/// (CommittedProperties, Committed); the host runs DoCommand, SetDriverPropertyValue and
	/// GetUiDefinition through the public Host* entries.
	/// </summary>
	public abstract class AExtensionDevice : ABasicDriver
	{
		readonly Dictionary<string, IPropertyValue> _properties = new Dictionary<string, IPropertyValue>();

		public IDictionary<string, object> CommittedProperties { get; private set; }

		public event EventHandler Committed;

		protected ABaseDriverProtocol DeviceProtocol
		{
			get { return Protocol; }
			set { Protocol = value; }
		}

		protected AExtensionDevice()
		{
			CommittedProperties = new Dictionary<string, object>();
		}

		protected PropertyValue<T> CreateProperty<T>(PropertyDefinition definition)
		{
			PropertyValue<T> property = new PropertyValue<T>();
			_properties[definition.Key] = property;
			return property;
		}

		protected void Commit()
		{
			CommittedProperties = _properties.Where(p => p.Value.IsValueAvailable).ToDictionary(p => p.Key, p => p.Value.ObjectValue);
			Committed?.Invoke(this, EventArgs.Empty);
		}

		protected abstract string GetUiDefinition(string uiFolderPath);

		protected abstract IOperationResult DoCommand(string command, params string[] parameters);

		protected abstract IOperationResult SetDriverPropertyValue<T>(string propertyKey, T value);

		protected abstract IOperationResult SetDriverPropertyValue<T>(string objectId, string propertyKey, T value);

		public string HostGetUiDefinition(string uiFolderPath) { return GetUiDefinition(uiFolderPath); }

		public IOperationResult HostDoCommand(string command, params string[] parameters) { return DoCommand(command, parameters); }

		/// <summary>A tile control sets a property: the text is read as the property's own type.</summary>
		public IOperationResult HostSetPropertyValue(string propertyKey, string value)
		{
			IPropertyValue property;
			if (_properties.TryGetValue(propertyKey, out property) && property is PropertyValue<int>)
				return SetDriverPropertyValue(propertyKey, int.Parse(value));
			return SetDriverPropertyValue(propertyKey, value);
		}
	}
}

namespace Crestron.RAD.DeviceTypes.Gateway
{
	public class GatewayPairedDeviceInformation
	{
		public string Id { get; private set; }

		public string Name { get; private set; }

		public string Description { get; private set; }

		public string Manufacturer { get; private set; }

		public string Model { get; private set; }

		public string DeviceType { get; private set; }

		public string DeviceSubType { get; private set; }

		public GatewayPairedDeviceInformation(string id, string name, string description, string manufacturer, string model, string deviceType, string deviceSubType)
		{
			Id = id;
			Name = name;
			Description = description;
			Manufacturer = manufacturer;
			Model = model;
			DeviceType = deviceType;
			DeviceSubType = deviceSubType;
		}

		public override string ToString() { return Id + " " + DeviceType; }
	}

	public abstract class AGateway : ABasicDriver { }

	/// <summary>Keeps the list of paired devices that the host reads.</summary>
	public abstract class AGatewayProtocol : ABaseDriverProtocol
	{
		public Dictionary<string, GatewayPairedDeviceInformation> PairedDeviceInformation { get; private set; }

		public Dictionary<string, ABasicDriver> PairedDevices { get; private set; }

		public event EventHandler PairedDevicesChanged;

		protected AGatewayProtocol(ISerialTransport transport, byte id) : base(transport, id)
		{
			PairedDeviceInformation = new Dictionary<string, GatewayPairedDeviceInformation>();
			PairedDevices = new Dictionary<string, ABasicDriver>();
		}

		protected void AddPairedDevice(GatewayPairedDeviceInformation information, ABasicDriver device)
		{
			PairedDeviceInformation[information.Id] = information;
			PairedDevices[information.Id] = device;
			PairedDevicesChanged?.Invoke(this, EventArgs.Empty);
		}

		protected void UpdatePairedDevice(string id, GatewayPairedDeviceInformation information)
		{
			PairedDeviceInformation[id] = information;
			PairedDevicesChanged?.Invoke(this, EventArgs.Empty);
		}

		protected void RemovePairedDevice(string id)
		{
			PairedDeviceInformation.Remove(id);
			PairedDevices.Remove(id);
			PairedDevicesChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
