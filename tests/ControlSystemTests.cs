// The SIMPL+ modules run as the runtime stand-in runs them, with the test playing the hub.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UserModule_IXVIVIA_COMMUNICATIONS;
using UserModule_IXVIVIA_ONE_WAY;
using UserModule_IXVIVIA_TOP_DOWN_BOTTOM_UP;
using UserModule_IXVIVIA_TWO_WAY;
using UserModule_IXVIVIA_TWO_WAY_ANGLE;
using Xunit;
using static Ixvivia.Tests.Module;

namespace Ixvivia.Tests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so every test gets its own FakeHub and, through
	/// Enable, its own COMMUNICATIONS module.
	/// </summary>
	public sealed class ControlSystemTests : IDisposable
	{
		readonly FakeHub _hub = new FakeHub();
		/// <summary>
		/// Stays null in tests that never call Enable, which is why Dispose checks it before
		/// dropping ENABLE.
		/// </summary>
		UserModuleClass_IXVIVIA_COMMUNICATIONS _comms;

		public void Dispose()
		{
			// ENABLE is dropped before the hub is disposed, so the module's link is released while
			// the hub it talks to still exists.
			if (_comms != null)
				Set(_comms, "ENABLE", 0);
			_hub.Dispose();
		}

		/// <summary>
		/// Builds the data a report carries for one shade. RSSI is fixed at 60, which
		/// TwoWayPositionAndFeedback expects on RSSI_FB, and one battery value fills all three
		/// battery fields; for example, Status(1, 1, position: 100, battery: 15) gives
		/// currentPosition 100 and batteryLevel 15.
		/// </summary>
		static object Status(int wirelessMode, int type, int position = 0, int angle = 0, int battery = 90, int positionT = 0, int positionB = 0)
		{
			return new { type, wirelessMode, currentPosition = position, currentAngle = angle, batteryLevel = battery, RSSI = 60,
				currentPosition_T = positionT, currentPosition_B = positionB, batteryLevel_T = battery, batteryLevel_B = battery };
		}

		/// <summary>
		/// Enables the link through the COMMUNICATIONS module, lets the hub list the shades and report
		/// each one's kind (wirelessMode, type), and waits until the module lists them.
		/// </summary>
		void Enable(params (string mac, int wirelessMode, int type)[] shades)
		{
			// The token is given at Start, before ENABLE rises; the first test shows that a blank
			// token leaves ENABLED at 0 and sends nothing.
			_comms = Start<UserModuleClass_IXVIVIA_COMMUNICATIONS>(("TOKEN", FakeHub.Key));
			Set(_comms, "ENABLE", 1);
			// Waits for the module's list request first, so the list and the reports below arrive
			// only after the module has asked.
			Assert.NotNull(_hub.Next("GetDeviceList"));
			_hub.SendList(shades.Select(s => s.mac).ToArray());
			// Each report carries wirelessMode and type, and these decide which list the shade
			// lands on; in these tests (1,1) lands on TWOWAY and (1,2) on TILT, as the first test
			// asserts.
			foreach (var shade in shades)
				_hub.SendStatus("Report", shade.mac, Status(shade.wirelessMode, shade.type));
			// Waits shade by shade until each one shows on any of the four lists; Index gives 0
			// when the shade is absent, so a result above 0 means it is listed.
			foreach (var shade in shades)
				FakeHub.WaitFor(() => new[] { "ONEWAY", "TWOWAY", "TILT", "TDBU" }.Any(list => Index(list, shade.mac) > 0));
		}

		/// <summary>The shade's place on one of the COMMUNICATIONS module's lists, 0 when it is not there.</summary>
		int Index(string list, string mac)
		{
			// Reads slots 1 to 32 of the list output and compares each with the mac.
			// FirstOrDefault falls back to 0 when nothing matches, which works only because the
			// slots start at 1; a mac on TWOWAY[2] gives 2.
			return Enumerable.Range(1, 32).FirstOrDefault(i => Out(_comms, list + "[" + i + "]") == mac);
		}

		/// <summary>The next command for the shade, passing over the poll's status queries.</summary>
		JObject NextCommand(string mac, string service)
		{
			// The poll's queries carry 5 as the first target value, so that value is filtered out.
			// A command that itself sent 5 would be skipped here too.
			return _hub.Next(m => (string)m["mac"] == mac && (string)m["service"] == service && (int)m["targetArr"][0] != 5);
		}

		[Fact]
		public void EnableNeedsATokenListsShadesByTypeAndReleaseDisables()
		{
			var blank = Start<UserModuleClass_IXVIVIA_COMMUNICATIONS>(("TOKEN", ""));
			Set(blank, "ENABLE", 1);
			Assert.Equal("0", Out(blank, "ENABLED"));
			// Nothing may reach the hub within the short wait while the token is blank, not even a
			// list request.
			Assert.Null(_hub.Next(m => true, 500));

			// The shade module is started before Enable, so ENABLED_FB at 1 shows that enabling
			// reaches a shade that is already running.
			var shade = Start<UserModuleClass_IXVIVIA_TWO_WAY>(("DEVICEID", "c1000000000000a1"));
			Enable(("c1000000000000a1", 1, 1), ("c1000000000000a2", 1, 2), ("c1000000000000a3", 1, 1));
			Assert.Equal("1", Out(_comms, "ENABLED"));
			Assert.Equal("1", Out(shade, "ENABLED_FB"));
			Assert.True(Index("TWOWAY", "c1000000000000a1") > 0);
			// a1 and a3 share kind (1,1), so a3 takes the TWOWAY slot directly after a1 in the
			// order the hub listed them, while a2 goes to TILT.
			Assert.Equal(Index("TWOWAY", "c1000000000000a1") + 1, Index("TWOWAY", "c1000000000000a3"));
			Assert.True(Index("TILT", "c1000000000000a2") > 0);

			// Logging is switched on and then off first, so the next check proves that a falling
			// LOGGING_ON stops the TX lines, and not only that logging starts off.
			Set(_comms, "LOGGING_ON", 1);
			Set(_comms, "LOGGING_ON", 0);
			Assert.DoesNotContain("TX:", Module.Console(() => Push(shade, "UP")));
			Set(_comms, "LOGGING_ON", 1);
			Assert.Contains("TX:", Module.Console(() => Push(shade, "UP")));

			// Dropping ENABLE clears both the module's ENABLED and the shade's ENABLED_FB.
			Set(_comms, "ENABLE", 0);
			Assert.Equal("0", Out(_comms, "ENABLED"));
			Assert.Equal("0", Out(shade, "ENABLED_FB"));
		}

		[Fact]
		public void AnAccessTokenErrorIsReportedAndChangesNoFeedback()
		{
			var shade = Start<UserModuleClass_IXVIVIA_TWO_WAY>(("DEVICEID", "c6000000000000f1"));
			Enable(("c6000000000000f1", 1, 1));
			// The feedback is first brought to 30, so the later check can show that the error ack,
			// which carries 90, left it unchanged.
			_hub.SendStatus("Report", "c6000000000000f1", Status(1, 1, position: 30));
			FakeHub.WaitFor(() => Out(shade, "CURRENTPOSITION_FB") == "30");
			string log = Module.Console(() =>
			{
				// The ack names the error but still holds a position. The sleep gives the module
				// time to handle it while Module.Console captures the log.
				_hub.Send(new { msgType = "WriteDeviceAck", mac = "c6000000000000f1", actionResult = "AccessToken error", data = new { currentPosition = 90 } });
				System.Threading.Thread.Sleep(500);
			});
			Assert.Contains("AccessToken error, check secret key is correct", log);
			Assert.Equal("30", Out(shade, "CURRENTPOSITION_FB"));
		}

		[Fact]
		public void OneWayPushesReachTheHubOnlyWhileEnabledAndIdChangesTheTarget()
		{
			var shade = Start<UserModuleClass_IXVIVIA_ONE_WAY>(("DEVICEID", "c2000000000000b1"));
			// Before Enable, a push sends nothing within the short wait.
			Push(shade, "UP");
			Assert.Null(_hub.Next(m => true, 300));

			// Both shades report wirelessMode 0.
			Enable(("c2000000000000b1", 0, 1), ("c2000000000000b2", 0, 1));
			Push(shade, "UP");
			// UP, STOP and DOWN go out as operation 1, 2 and 0 in the first slot of targetArr.
			Assert.Equal(1, (int)NextCommand("c2000000000000b1", "operation")["targetArr"][0]);
			Push(shade, "STOP");
			Assert.Equal(2, (int)NextCommand("c2000000000000b1", "operation")["targetArr"][0]);
			// Changing ID$ at run time retargets later commands: DOWN goes to b2 and carries the
			// access token the hub checks.
			Set(shade, "ID__DOLLAR__", "c2000000000000b2");
			Push(shade, "DOWN");
			JObject down = NextCommand("c2000000000000b2", "operation");
			Assert.Equal(0, (int)down["targetArr"][0]);
			Assert.Equal(FakeHub.AccessToken(), (string)down["AccessToken"]);
		}

		[Fact]
		public void TwoWayPositionAndFeedback()
		{
			// With BATTERYLOWLEVEL at 20, a battery of 15 sets BATTERYLOW_FB and a battery of 80
			// clears it again.
			var shade = Start<UserModuleClass_IXVIVIA_TWO_WAY>(("DEVICEID", "c3000000000000c1"), ("BATTERYLOWLEVEL", 20));
			Enable(("c3000000000000c1", 1, 1), ("c3000000000000c2", 1, 1));
			Set(shade, "POSITION", 50);
			JObject position = NextCommand("c3000000000000c1", "targetPosition");
			Assert.Equal(50, (int)position["targetArr"][0]);
			Assert.Equal("WriteDevice", (string)position["msgType"]);

			// A position of 100 gives DOWN_FB 1 with UP_FB 0, and the later 40 gives UP_FB 1 with
			// DOWN_FB 0.
			_hub.SendStatus("Report", "c3000000000000c1", Status(1, 1, position: 100, battery: 15));
			FakeHub.WaitFor(() => Out(shade, "DOWN_FB") == "1");
			Assert.Equal("0", Out(shade, "UP_FB"));
			Assert.Equal("100", Out(shade, "CURRENTPOSITION_FB"));
			Assert.Equal("15", Out(shade, "BATTERYLEVEL_FB"));
			Assert.Equal("1", Out(shade, "BATTERYLOW_FB"));
			Assert.Equal("60", Out(shade, "RSSI_FB"));

			_hub.SendStatus("Report", "c3000000000000c1", Status(1, 1, position: 40, battery: 80));
			FakeHub.WaitFor(() => Out(shade, "UP_FB") == "1");
			Assert.Equal("0", Out(shade, "DOWN_FB"));
			Assert.Equal("0", Out(shade, "BATTERYLOW_FB"));

			// After ID$ names c2, a report for c2 drives the feedback. The wait checks both values
			// because the feedback held 40 and UP_FB before.
			Set(shade, "ID__DOLLAR__", "c3000000000000c2");
			_hub.SendStatus("Report", "c3000000000000c2", Status(1, 1, position: 100));
			FakeHub.WaitFor(() => Out(shade, "CURRENTPOSITION_FB") == "100" && Out(shade, "DOWN_FB") == "1");
		}

		[Fact]
		public void TwoWayAngleSendsTheAngleAndShowsItsFeedback()
		{
			var shade = Start<UserModuleClass_IXVIVIA_TWO_WAY_ANGLE>(("DEVICEID", "c4000000000000d1"), ("BATTERYLOWLEVEL", 20));
			Enable(("c4000000000000d1", 1, 2), ("c4000000000000d2", 1, 2));
			// ANGLE goes out as a targetAngle write. The report that follows maps position 20 and
			// angle 135 to POSITION_FB and ANGLE_FB.
			Set(shade, "ANGLE", 45);
			Assert.Equal(45, (int)NextCommand("c4000000000000d1", "targetAngle")["targetArr"][0]);
			_hub.SendStatus("Report", "c4000000000000d1", Status(1, 2, position: 20, angle: 135));
			FakeHub.WaitFor(() => Out(shade, "ANGLE_FB") == "135");
			Assert.Equal("20", Out(shade, "POSITION_FB"));

			Set(shade, "ID__DOLLAR__", "c4000000000000d2");
			_hub.SendStatus("Report", "c4000000000000d2", Status(1, 2, position: 60, angle: 30));
			FakeHub.WaitFor(() => Out(shade, "ANGLE_FB") == "30" && Out(shade, "POSITION_FB") == "60");
		}

		[Fact]
		public void TopDownBottomUpPushesPositionsAndRailFeedback()
		{
			var shade = Start<UserModuleClass_IXVIVIA_TOP_DOWN_BOTTOM_UP>(("DEVICEID", "c5000000000000e1"), ("BATTERYLOWLEVEL", 20));
			// Both shades report kind (1,9), which lands them on a list that Enable accepts.
			Enable(("c5000000000000e1", 1, 9), ("c5000000000000e2", 1, 9));
			// A single DOWN push sends two writes: the top rail to 0 and the bottom rail to 100.
			Push(shade, "DOWN");
			Assert.Equal(0, (int)NextCommand("c5000000000000e1", "targetPosition_T")["targetArr"][0]);
			Assert.Equal(100, (int)NextCommand("c5000000000000e1", "targetPosition_B")["targetArr"][0]);
			// TOP_STOP goes out as operation_T 2, and BOTTOM_POSITION 70 goes out as
			// targetPosition_B 70.
			Push(shade, "TOP_STOP");
			Assert.Equal(2, (int)NextCommand("c5000000000000e1", "operation_T")["targetArr"][0]);
			Set(shade, "BOTTOM_POSITION", 70);
			Assert.Equal(70, (int)NextCommand("c5000000000000e1", "targetPosition_B")["targetArr"][0]);

			// Top 0 with bottom 100 sets DOWN_FB, BOTTOM_DOWN_FB and TOP_UP_FB. A battery of 10 is
			// under the low level of 20.
			_hub.SendStatus("Report", "c5000000000000e1", Status(1, 9, positionT: 0, positionB: 100, battery: 10));
			FakeHub.WaitFor(() => Out(shade, "DOWN_FB") == "1");
			Assert.Equal("1", Out(shade, "BOTTOM_DOWN_FB"));
			Assert.Equal("1", Out(shade, "TOP_UP_FB"));
			Assert.Equal("100", Out(shade, "BOTTOM_POSITION_FB"));
			Assert.Equal("1", Out(shade, "BATTERYLOW_FB"));

			// TOP DOWN sends the top rail to where the bottom rail last reported.
			Push(shade, "TOP_DOWN");
			Assert.Equal(100, (int)NextCommand("c5000000000000e1", "targetPosition_T")["targetArr"][0]);

			// After ID$ names another shade, that shade's reports drive the feedback.
			Set(shade, "ID__DOLLAR__", "c5000000000000e2");
			_hub.SendStatus("Report", "c5000000000000e2", Status(1, 9, positionT: 20, positionB: 60));
			FakeHub.WaitFor(() => Out(shade, "TOP_POSITION_FB") == "20" && Out(shade, "BOTTOM_POSITION_FB") == "60");
		}
	}
}
