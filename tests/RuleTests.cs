// The rules the jobs rest on: how hub status is read and compared, and which kind a shade is.
using System.Collections.Generic;
using Ixvivia;
using Newtonsoft.Json.Linq;
using SelteDex;
using Xunit;

namespace Ixvivia.Tests
{
	public class RuleTests
	{
		/// <summary>
		/// Hub fixture: wirelessMode 1 with type 9, which both kinds of detail read as
		/// top-down/bottom-up, position 70 on the bottom rail and RSSI -50.
		/// </summary>
		const string Hub = "{\"type\":9,\"wirelessMode\":1,\"currentPosition_B\":70,\"RSSI\":-50,\"unknown\":1}";

		[Fact]
		public void DriverDetailUpdateNamesChangesAndOnlyMovesOrTheEverySecondCallAskForARefresh()
		{
			var detail = new DriverDetail("10000000");
			var battery = new DriverDetail("10000000") { BatteryLevel = 50, Rssi = -70 };
			// From a blank detail, a battery and RSSI change alone returns false yet still names
			// both keys in the changes.
			Assert.False(detail.Update(battery, out Dictionary<string, int> changed));
			Assert.Equal(new[] { "batteryLevel", "rssi" }, changed.Keys);

			// Feeding the same values again changes nothing, but this second call returns true.
			Assert.True(detail.Update(battery, out changed));
			Assert.Empty(changed);

			// A position change returns true, is reported under "currentPositionT" without the
			// underscore, and is copied into the detail.
			var moved = new DriverDetail("10000000") { BatteryLevel = 50, Rssi = -70, CurrentPosition_T = 30 };
			Assert.True(detail.Update(moved, out changed));
			Assert.Equal(30, changed["currentPositionT"]);
			Assert.Equal(30, detail.CurrentPosition_T);
		}

		/// <summary>
		/// Wireless mode 0 gives one-way whatever the type; with mode 1, type 2 is angle, 9
		/// top-down/bottom-up and 3 plain two-way.
		/// </summary>
		[Theory]
		[InlineData(0, 9, SelteDex.DeviceType.OneWay)]
		[InlineData(1, 2, SelteDex.DeviceType.TwoWayAngle)]
		[InlineData(1, 9, SelteDex.DeviceType.TopDownBottomUp)]
		[InlineData(1, 3, SelteDex.DeviceType.TwoWay)]
		public void DriverDetailKindFollowsWirelessModeThenTypeCode(int wirelessMode, int type, SelteDex.DeviceType expected)
		{
			Assert.Equal(expected, new DriverDetail("10000000") { WirelessMode = wirelessMode, Type = type }.GetDeviceType());
		}

		[Fact]
		public void DriverDetailInitReadsTheHubKeys()
		{
			DriverDetail detail = new DriverDetail("10000000").Init(JObject.Parse(Hub));
			Assert.Equal(SelteDex.DeviceType.TopDownBottomUp, detail.GetDeviceType());
			Assert.Equal(70, detail.CurrentPosition_B);
			Assert.Equal(-50, detail.Rssi);
		}

		[Fact]
		public void DriverResponseUpdateNamesATypeChangeAndOnlyMovesAskForARefresh()
		{
			var response = new DriverResponse("10000000");
			// The first update from a blank response reports "type" among the changes and adopts
			// the hub's kind and position.
			Assert.True(response.Update(new DriverResponse("10000000").Init(JObject.Parse(Hub)), out Dictionary<string, ushort> changed));
			Assert.Contains("type", changed.Keys);
			Assert.Equal(DriverTypeEnum.TopDownBottomUp, response.GetDeviceType());
			Assert.Equal(70, response.CurrentPosition_B);

			var battery = new DriverResponse("10000000").Init(JObject.Parse(Hub));
			battery.BatteryLevel_B = 10;
			// Only the bottom battery differs, so no refresh is asked and only that key is named.
			Assert.False(response.Update(battery, out changed));
			Assert.Equal(new[] { "batteryLevel_B" }, changed.Keys);
		}

		/// <summary>
		/// DriverResponse uses its own type codes: 28 for angle and 1 for plain two-way.
		/// </summary>
		[Theory]
		[InlineData(0, 2, DriverTypeEnum.OneWay)]
		[InlineData(1, 28, DriverTypeEnum.TwoWayAngle)]
		[InlineData(1, 9, DriverTypeEnum.TopDownBottomUp)]
		[InlineData(1, 1, DriverTypeEnum.TwoWay)]
		public void DriverResponseKindFollowsWirelessModeThenTypeCode(int wirelessMode, int type, DriverTypeEnum expected)
		{
			Assert.Equal(expected, new DriverResponse("10000000") { WirelessMode = wirelessMode, Type = type }.GetDeviceType());
		}
	}
}
