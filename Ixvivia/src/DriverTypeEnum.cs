/*
 * Device categories returned by DriverResponse.GetDeviceType; zero means Unknown.
 */
using Newtonsoft.Json.Linq;
using Crestron.SimplSharp;

namespace Ixvivia
{
	public enum DriverTypeEnum
	{
		Unknown = 0,
		OneWay = 1,
		TwoWay = 2,
		TwoWayAngle = 3,
		TopDownBottomUp = 4,
	}
}
