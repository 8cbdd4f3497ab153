namespace Telmero.Shades.Ixvivia.Paired.TopDownBottomUp
{
    using System;
    using SelteDex;
    using Crestron.RAD.Common.BasicDriver;
    using Crestron.RAD.Common.Transports;

    /// <summary>
    /// Ixvivia specific device protocol class
    /// </summary>
    public class DeviceProtocol : ABaseDriverProtocol
    {
        /// <summary>
        /// Attribute event handler
        /// </summary>
        /// <param name="sender"> Object that raised the event</param>
        /// <param name="args"> Event info</param>
        public delegate void AttributeEventHandler(
            object sender,
            AttributeEventArgs args);

        /// <summary>
        /// Attribute change event handler
        /// </summary>
        public event AttributeEventHandler AttributeEvent;

        /// <summary>
        /// Attribute change event handler
        /// </summary>
        internal event EventHandler<AttributeEventArgs> UserAttributeChanged;

        /// <summary> Initializes a new instance of the <see cref="DeviceProtocol" /> class. </summary>
        /// <param name="transport">The Serial transport for this driver.</param>
        /// <param name="id">device id</param>
        public DeviceProtocol(ISerialTransport transport, byte id)
            : base(transport, id)
        {
            // The base class takes the id as a byte.
            Log(string.Format(
                "Protocol ctor : id {0} tsport type: {1}",
                id,
                transport.TransportType));
        }

        /// <summary>
        /// Overridable master connection changed event
        /// </summary>
        /// <remarks>
        /// Since this method is overridable, it is recommended that child classes, call this base method
        /// after completing the overriding method.
        /// </remarks>
        /// <param name="connection">Is the connection connected.</param>
        protected override void ConnectionChangedEvent(bool connection)
        {
            // Connection changes are only logged here; the device tracks connection state through
            // its own Connected property.
            Log(string.Format("ConnectionChangedEvent (bool) - connection: {0}", connection));
        }

        /// <summary>
        /// Reviews the received and validated message to determine which command group the message is for
        /// and passes the data to the appropriate method.
        /// </summary>
        /// <param name="validatedData">The validated data structure containing
        /// the command group and associated data.</param>
        protected override void ChooseDeconstructMethod(ValidatedRxData validatedData)
        {
            // Received data is only logged; device feedback arrives instead through the gateway
            // calling UpdatePropertyValue.
            Log(string.Format(
                    "ChooseDeconstructMethod (ValidatedRxData) - cmd grp: {0} data: {1}",
                    validatedData.CommandGroup,
                    validatedData.Data));
        }

        /// <summary>
        /// Set a user attribute value
        /// </summary>
        /// <param name="attributeId">The attribute identifier</param>
        /// <param name="attributeValue">The value to set the attribute to </param>
        /// <remarks>
        /// This method is overidden from the ABaseDriverProtocol to ensure that when a string attribute
        /// value is set via <see cref="ABaseDriverProtocol.SetUserAttributes(string[],bool)"/>, the
        /// correct Protocol.SetUserAttribute method is used.
        /// </remarks>
        public override void SetUserAttribute(string attributeId, string attributeValue)
        {
            // String attributes are only logged and never raise AttributeEvent, so a "battery" or
            // "travel" value sent as a string has no effect.
            Log(string.Format(
                    "SetUserAttribute (string) - id: {0} value: {1}",
                    attributeId,
                    attributeValue));
        }

        /// <summary>
        /// Set a user attribute value
        /// </summary>
        /// <param name="attributeId">The attribute identifier</param>
        /// <param name="attributeValue">The value to set the attribute to </param>
        /// <remarks>
        /// This method is overidden from the ABaseDriverProtocol to ensure that when a boolean attribute
        /// value is set via <see cref="ABaseDriverProtocol.SetUserAttributes(string[],bool)"/>, the
        /// correct Protocol.SetUserAttribute method is used.
        /// </remarks>
        public override void SetUserAttribute(string attributeId, bool attributeValue)
        {
            // Boolean attributes are likewise only logged.
            Log(string.Format(
                    "SetUserAttribute (bool) - id: {0} value: {1}",
                    attributeId,
                    attributeValue.ToString()));
        }

        /// <summary>
        /// Set a user attribute value
        /// </summary>
        /// <param name="attributeId">The attribute identifier</param>
        /// <param name="attributeValue">The value to set the attribute to </param>
        /// <remarks>
        /// This method is overidden from the ABaseDriverProtocol to ensure that when a ushort attribute
        /// value is set via <see cref="ABaseDriverProtocol.SetUserAttributes(string[],bool)"/>, the
        /// correct Protocol.SetUserAttribute method is used.
        /// </remarks>
        public override void SetUserAttribute(string attributeId, ushort attributeValue)
        {
            // Only ushort attributes reach the device, and they arrive as a decimal string that
            // int.Parse and ushort.Parse accept there.
            Log(string.Format("USHORT ID: {0}, VALUE: {1}", attributeId, attributeValue));

            // This is invoked without a null check; it relies on the device subscribing before
            // Initialize, and it throws NullReferenceException if no handler is attached.
            AttributeEvent(
                this,                                       // object that raised the event
                new AttributeEventArgs(
                    string.Empty,                           // ID
                    attributeId,
                    attributeValue.ToString() // new value
                ));
        }
    } // DeviceProtocol
}  // namespaceTelmero.Shades.Ixvivia.Paired.TopDownBottomUp
