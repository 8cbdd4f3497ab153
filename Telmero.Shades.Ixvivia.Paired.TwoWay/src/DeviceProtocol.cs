/*
 * Takes values pushed into the driver and turns the unsigned-integer ones into attribute events;
 * every other override only writes a log line. A ushort given to SetUserAttribute is wrapped with
 * its attribute id and its value as text, then raised through AttributeEvent. The owning device
 * subscribes to that event in its constructor, so the value reaches the device's attribute
 * handling. Received data, connection changes and string or bool attributes change no state here.
 */
using System;

using Crestron.SimplSharp;

using Crestron.RAD.Common.Enums;
using Crestron.RAD.Common.BasicDriver;
using Crestron.RAD.Common.Transports;

using SelteDex;

namespace Telmero.Shades.Ixvivia.Paired.TwoWayAngle
{
    public class DeviceProtocol : ABaseDriverProtocol
    {
        public delegate void AttributeEventHandler(object sender, AttributeEventArgs args);
        public event AttributeEventHandler AttributeEvent;

        internal event EventHandler<AttributeEventArgs> UserAttributeChanged;

        public DeviceProtocol(ISerialTransport transport, byte id)
        : base(transport, id)
        {
            Log($"Protocol ctor : id {id} tsport type: {transport.TransportType}");
        }

        protected override void ConnectionChangedEvent(bool connection)
        {
            Log($"ConnectionChangedEvent (bool) - connection: {connection}");
        }

        protected override void ChooseDeconstructMethod(ValidatedRxData validatedData)
        {
            Log($"ChooseDeconstructMethod (ValidatedRxData) - cmd grp: {validatedData.CommandGroup} data: {validatedData.Data}");
        }

        public override void SetUserAttribute(string attributeId, string attributeValue)
        {
            Log($"SetUserAttribute (string) - id: {attributeId} value: {attributeValue}");
        }

        public override void SetUserAttribute(string attributeId, bool attributeValue)
        {
            Log($"SetUserAttribute (bool) - id: {attributeId} value: {attributeValue.ToString()}");
        }

        public override void SetUserAttribute(string attributeId, UInt16 attributeValue)
        {
            Log($"USHORT ID: {attributeId}, VALUE: {attributeValue}");
            // The value goes out as decimal text, e.g. 3000 becomes "3000", so handlers must parse
            // it back; the first argument is always an empty string.
            AttributeEvent(this, new AttributeEventArgs(string.Empty, attributeId, attributeValue.ToString()));
        }
    }
}
