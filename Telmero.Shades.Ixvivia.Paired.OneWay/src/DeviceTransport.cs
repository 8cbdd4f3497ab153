/*
 * Provides a transport that never opens a real link: it reports itself connected from
 * construction, and its sends, starts and stops only log.
 */
using Crestron.RAD.Common.Transports;
using System;

namespace Telmero.Shades.Ixvivia.Paired.OneWay
{
    public class DeviceTransport : ATransportDriver
    {
        public DeviceTransport()
        {
            Log("Transport ctor");

            // Connected from the start, because neither Start nor Stop changes this flag.
            IsConnected = true;
        }

        public override void SendMethod(string message, object[] paramaters)
        {
            // Logs only the first parameter, or an empty string when there are none or that one is
            // null.
            Log(String.Format("SendMethod - msg: {0} params: {1}", message, (paramaters != null && paramaters.Length > 0 ? paramaters[0] : null) ?? ""));
        }

        public override void Start()
        {
            Log("Transport Start");
        }

        public override void Stop()
        {
            Log("Transport Stop");
        }
    }
}
