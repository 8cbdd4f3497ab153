/*
 * Event data reporting that a paired device was added, removed or updated; status and device are
 * fixed at construction because their setters are private.
 */
using System;

namespace SelteDex
{
    public enum DeviceStatus
    {
        Added,
        Removed,
        Updated
    }

    public class StatusEventArgs : EventArgs
    {
        #region (Public Properties)

        public DeviceStatus Status { get; private set; }

        public IPairedDevice Device { get; private set; }

        #endregion

        #region (Constructors)

        public StatusEventArgs(DeviceStatus status, IPairedDevice device)
        {
            this.Status = status;
            this.Device = device;
        }

        #endregion
    }
}
