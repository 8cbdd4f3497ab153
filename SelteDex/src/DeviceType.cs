/*
 * Categories that DriverDetail.GetDeviceType picks from wireless mode and type code.
 */
namespace SelteDex
{
    public enum DeviceType
    {
        Unknown = 0,
        OneWay,
        TwoWay,
        TwoWayAngle,
        TopDownBottomUp
    }
}
