namespace Telmero.Shades.Ixvivia.Paired.TopDownBottomUp
{
    using Crestron.RAD.Common.Transports;

    /// <summary>
    /// Ixvivia transport class
    /// </summary>
    public class DeviceTransport : ATransportDriver
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceTransport" /> class.
        /// </summary>
        public DeviceTransport()
        {
            // Outgoing traffic goes through gateway events, not this transport.
            Log("Transport ctor");
            // Marked connected at once, since no physical link is opened.
            IsConnected = true;
        }

        /// <summary>
        /// Sends the string over the transport layer.
        /// </summary>
        /// <param name="message">The string message to be sent</param>
        /// <param name="paramaters">The array paramaters used to send the string.</param>
        /// <remarks>
        /// Calls LogStringLength method in the base class before sending the string
        /// </remarks>
        public override void SendMethod(string message, object[] paramaters)
        {
            // Only the first parameter is logged; a null or empty array logs an empty string.
            Log(string.Format("SendMethod - msg: {0} params: {1}", message, (paramaters != null && paramaters.Length > 0 ? paramaters[0] : null) ?? ""));
        }

        /// <summary>
        /// Start the transport layer.  Once started the driver and therefore the
        /// device should be online.
        /// </summary>
        public override void Start()
        {
            Log("Transport Start");
        }

        /// <summary>
        /// Stop the transport layer
        /// </summary>
        public override void Stop()
        {
            Log("Transport Stop");
        }
    } // DeviceTransport
}  //  Telmero.Shades.Ixvivia.Paired.TopDownBottomUp
