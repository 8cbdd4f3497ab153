/*
 * Supplies the protocol object that the shade device builds on its transport. Every override only
 * writes a log line, so received data, connection changes and user attributes of each type are
 * recorded but change no state.
 */
using Crestron.RAD.Common.BasicDriver;
using Crestron.RAD.Common.Interfaces;
using Crestron.RAD.Common.Transports;
using System;

namespace Telmero.Shades.Ixvivia.Paired.OneWay
{
    public class DeviceProtocol : ABaseDriverProtocol
    {
        /// <summary>
        /// The id is the driver id passed by the device, and the base class keeps the transport for
        /// its own send and receive handling.
        /// </summary>
        public DeviceProtocol(ISerialTransport transport, byte id) : base(transport, id)
        {
            Log(string.Format("Protocol ctor : id {0} tsport type: {1}",id, transport.TransportType));
        }

        protected override void ConnectionChangedEvent(bool connection)
        {
            Log(string.Format("ConnectionChangedEvent (bool) - connection: {0}", connection));
        }

        /// <summary>
        /// Received data is logged with its command group and is not parsed, so no incoming message
        /// changes the device.
        /// </summary>
        protected override void ChooseDeconstructMethod(ValidatedRxData validatedData)
        {
            Log(String.Format("ChooseDeconstructMethod (ValidatedRxData) - cmd grp: {0} data: {1}", validatedData.CommandGroup, validatedData.Data));
        }

        public override void SetUserAttribute(string attributeId, string attributeValue)
        {
            Log(String.Format("SetUserAttribute (string) - id: {0} value: {1}", attributeId, attributeValue));
        }

        public override void SetUserAttribute(string attributeId, bool attributeValue)
        {
            Log(String.Format("SetUserAttribute (bool) - id: {0} value: {1}", attributeId, attributeValue.ToString()));
        }

        public override void SetUserAttribute(string attributeId, ushort attributeValue)
        {
            Log(String.Format("SetUserAttribute (ushort) - id: {0} value: {1}", attributeId, attributeValue.ToString()));
        }
    }
}
