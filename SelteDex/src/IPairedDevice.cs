using System;
using System.Linq;
using Crestron.RAD.DeviceTypes.Gateway;

namespace SelteDex
{
    /// <summary>
    /// Contract each paired shade meets toward the gateway. Outgoing traffic leaves through the two
    /// send events, and incoming hub data arrives through OnAttributeChange and OnSendCommand.
    /// </summary>
    public interface IPairedDevice
    {
		/// <summary>
		/// Paired Device Information
		/// </summary>
        GatewayPairedDeviceInformation PairedDeviceInformation { get; }

        /// <summary>
        /// Time taken by the device to move from a position to another.
        /// </summary>
        ushort TravelTime { get; set; }

        /// <summary>
        /// Event raised when commands needs to be sent
        /// </summary>
        event EventHandler SendCommandEvent;

        /// <summary>
        /// Event raised when attributes needs to be sent
        /// </summary>
        event EventHandler SendAttributeEvent;

        /// <summary>
        /// Sets the device connection status.
        /// </summary>
        /// <param name="connected">true indicates the device is connected</param>
        void SetConnectionStatus(bool connected);

        /// <summary>
        /// Triggered when the connection changes.
        /// </summary>
        /// <param name="isConnected"></param>
        void OnConnectionChanged(bool isConnected);

        /// <summary>
        /// Gets the property value for the current object
        /// </summary>
        /// <typeparam name="T">Type of value being queried</typeparam>
        /// <param name="propertyKey">Property being queried</param>
        /// <param name="value">Value of the property being queried</param>
        /// <returns>Indicates whether the query was successful in finding the necessary value</returns>
        bool GetPropertyValue<T>(string propertyKey, out T value);

        /// <summary>
        /// Updates the properties values keeping the ramp properties in sync
		/// Raises the PropertyChanged event if the update goes through.
        /// </summary>
        /// <typeparam name="T">Type of value to update</typeparam>
        /// <param name="propertyKey">Property being updated</param>
        /// <param name="value">New property value</param>
        /// <returns>Indicates whether the update was successful</returns>
        bool UpdatePropertyValue<T>(string propertyKey, T value);

        /// <summary>
        /// Updates the Properties based on the result of fetch
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="args">Arguments that includes the attributes and values</param>
        void OnAttributeChange(object sender, AttributeEventArgs args);

        /// <summary>
        /// Send action command
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="args">Arguments that includes the action and the parameters</param>
        void OnSendCommand(object sender, CommandEventArgs args);
    }
}
