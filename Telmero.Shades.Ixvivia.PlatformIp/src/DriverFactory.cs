/*
 * Turns a DriverDetail into the matching paired-device object for one of four device types and
 * announces it with an Added status through DeviceStatusChanged, which the protocol subscribes to
 * so it can register the device. Any failure, including an unrecognized type or an exception from
 * a device constructor, is written to the error log and no event is raised.
 */
using System;

using Crestron.SimplSharp;

using SelteDex;
using Telmero.Shades.Ixvivia.Paired.OneWay;
using Telmero.Shades.Ixvivia.Paired.TwoWay;
using Telmero.Shades.Ixvivia.Paired.TwoWayAngle;
using Telmero.Shades.Ixvivia.Paired.TopDownBottomUp;

namespace Telmero.Shades.Ixvivia.PlatformIp
{
	/// <summary>
	/// Creates IPairedDevice
	/// Handles adding of devices
	/// </summary>
	public class DriverFactory
	{
		/// <summary>
		/// Raised once for each device that is created; if nothing is subscribed, the device is
		/// created and then dropped.
		/// </summary>
		internal event EventHandler<StatusEventArgs> DeviceStatusChanged;

		public DriverFactory()
		{
		}

		#region ~ Public Methods ~ 

		public void CreateDevice(string id, DriverDetail driverDetail)
		{
			try
			{
				IPairedDevice device = null;

				DeviceType type = driverDetail.GetDeviceType();
				CrestronConsole.PrintLine("Creating Device: ID = {0} Type = {1}", id, type);
				CrestronConsole.PrintLine("ToString: " + driverDetail.ToString());

				switch(type)
				{
					case DeviceType.OneWay:
					{
						device = new OneWayDevice(id, driverDetail);
						break;
					}
					case DeviceType.TwoWay:
					{
						device = new TwoWayDevice(id, driverDetail);
						break;
					}
					case DeviceType.TwoWayAngle:
					{
						device = new TwoWayAngleDevice(id, driverDetail);
						break;
					}
					case DeviceType.TopDownBottomUp:
					{
						device = new TopDownBottomUpDevice(id, driverDetail);
						break;
					}
					default:
					{
						// Thrown into the catch below, so an unrecognized type is only logged.
						throw new Exception("Device not found");
					}
				}

				if(device != null)
				{
					DeviceStatusChanged?.Invoke(this, new StatusEventArgs(DeviceStatus.Added, device));
				}
			}
			catch (Exception e)
			{
				LogError("EX: {0}", e.Message);
				LogError("ST: {0}", e.StackTrace);
			}
		}

		#endregion ~ Public Methods ~

		#region ~ Private Methods ~ 

		private void LogError(string message, params object[] args)
		{
			ErrorLog.Error(string.Format(message, args));
		}

		#endregion ~ Private Methods ~
	}
}
