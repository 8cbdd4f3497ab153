/*
 * Gives the device a transport with no physical link. It reports itself connected from
 * construction, while sending, starting and stopping only write log lines, so commands leave
 * through the device's own events instead.
 */
using Crestron.SimplSharp;

using Crestron.RAD.Common.Enums;
using Crestron.RAD.Common.Transports;
using Crestron.RAD.Common.BasicDriver;

using SelteDex;


namespace Telmero.Shades.Ixvivia.Paired.TwoWayAngle
{
    public class DeviceTransport : ATransportDriver
    {
        public DeviceTransport() {
            Log("Transport ctor");
            this.IsConnected = true;
        }

        public override void SendMethod(string message, object[] paramaters)
        {
            // Only the first parameter, or an empty string when there is none, is logged next to
            // the message.
            Log($"SendMethod - msg: {message} params: { ((paramaters != null && paramaters.Length > 0 ? paramaters[0] : null) ?? "")}" );
        }

        public override void Start()
        {
            Log("Transport Start");
        }

        public override void Stop()
        {
            Log("Transport Stop");
        }

    } // DeviceTransport...
}
