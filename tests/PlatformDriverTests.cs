// The platform driver as the host runs it (DriverGateway, DriverProtocol, DriverTransport,
// DriverFactory and the paired devices), with the test playing the hub.
using System;
using System.IO;
using System.Linq;
using Crestron.RAD.Common.Enums;
using Crestron.RAD.DeviceTypes.ExtensionDevice;
using Crestron.RAD.DeviceTypes.Gateway;
using SelteDex;
using Telmero.Shades.Ixvivia.Paired.TopDownBottomUp;
using Telmero.Shades.Ixvivia.Paired.TwoWay;
using Telmero.Shades.Ixvivia.PlatformIp;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ixvivia.Tests
{
	/// <summary>
	/// Each test gets a fresh FakeHub and DriverGateway. Dispose disconnects the gateway and
	/// disposes its protocol before it disposes the hub.
	/// </summary>
	public sealed class PlatformDriverTests : IDisposable
	{
		/// <summary>
		/// One shade per kind the driver tells apart. The kind each shade becomes comes from the
		/// Status it reports, not from its mac.
		/// </summary>
		const string OneWayMac = "f0e1d2c3b4a50001", TwoWayMac = "f0e1d2c3b4a50002", TiltMac = "f0e1d2c3b4a50003", TdbuMac = "f0e1d2c3b4a50004";

		readonly FakeHub _hub = new FakeHub();
		readonly DriverGateway _gateway = new DriverGateway();

		/// <summary>
		/// The protocol seen as AGatewayProtocol, which gives PairedDevices and
		/// PairedDeviceInformation. The unknown-command test casts it to DriverProtocol instead, to
		/// reach OnSendCommand.
		/// </summary>
		AGatewayProtocol Protocol { get { return (AGatewayProtocol)_gateway.Protocol; } }

		public void Dispose()
		{
			_gateway.Disconnect();
			_gateway.Protocol.Dispose();
			_hub.Dispose();
		}

		/// <summary>
		/// Unlike the control-system tests, RSSI is -60 here and currentAngle is always 0. One
		/// battery value fills all three battery fields.
		/// </summary>
		static object Status(int wirelessMode, int type, int position = 0, int battery = 90, int positionT = 0, int positionB = 0)
		{
			return new { type, wirelessMode, currentPosition = position, currentAngle = 0, batteryLevel = battery, RSSI = -60,
				currentPosition_T = positionT, currentPosition_B = positionB, batteryLevel_T = battery, batteryLevel_B = battery };
		}

		/// <summary>Connects the driver and lets the hub list the shades and report each one's kind.</summary>
		AExtensionDevice Connect(string mac, object status, ushort pollTimeout = 60)
		{
			Connect(pollTimeout, (mac, status));
			return (AExtensionDevice)Protocol.PairedDevices[mac];
		}

		/// <summary>
		/// PollTimeout and the secret key are set after Initialize and before Connect. The secret
		/// key matters because the writes that follow must carry FakeHub.AccessToken().
		/// </summary>
		void Connect(ushort pollTimeout, params (string mac, object status)[] shades)
		{
			_gateway.Initialize();
			_gateway.SetUserAttribute("PollTimeout", pollTimeout);
			_gateway.SetUserAttribute("SecretKey", FakeHub.Key);
			_gateway.Connect();
			Assert.NotNull(_hub.Next("GetDeviceList"));
			_hub.SendList(shades.Select(s => s.mac).ToArray());
			foreach (var (mac, status) in shades)
			{
				// The driver queries each listed shade with a WriteDevice. Answering that query
				// with a WriteDeviceAck that carries the status is what pairs the shade here.
				Assert.NotNull(NextWrite(mac));
				_hub.SendStatus("WriteDeviceAck", mac, status);
			}
			// Waits until every listed shade is paired.
			FakeHub.WaitFor(() => Protocol.PairedDevices.Count == shades.Length);
		}

		JObject NextWrite(string mac)
		{
			// Matches only WriteDevice messages for this mac, so list requests and writes to other
			// shades are passed over.
			return _hub.Next(m => (string)m["msgType"] == "WriteDevice" && (string)m["mac"] == mac);
		}

		[Fact]
		public void ConnectAsksForTheListAndEachPolledShadeBecomesADeviceOfItsKind()
		{
			_gateway.Initialize();
			_gateway.SetUserAttribute("SecretKey", FakeHub.Key);
			_gateway.Connect();
			Assert.NotNull(_hub.Next("GetDeviceList"));

			_hub.SendList(OneWayMac, TwoWayMac, TiltMac, TdbuMac);
			var kinds = new[] { (OneWayMac, 0, 1), (TwoWayMac, 1, 1), (TiltMac, 1, 2), (TdbuMac, 1, 9) };
			foreach (var (mac, mode, type) in kinds)
			{
				JObject query = NextWrite(mac);
				Assert.Equal(FakeHub.AccessToken(), (string)query["AccessToken"]);
				// The pairing query is a write of operation 5 that carries the hub's access token.
				Assert.Equal(5, (int)query["data"]["operation"]);
				_hub.SendStatus("WriteDeviceAck", mac, Status(mode, type));
			}

			FakeHub.WaitFor(() => Protocol.PairedDevices.Count == 4);
			// In listed order: (0,1) becomes OneWay, (1,1) becomes TwoWay, (1,2) becomes
			// TwoWayAngle and (1,9) becomes TopDownBottomUp.
			Assert.Equal(new[] { "OneWay", "TwoWay", "TwoWayAngle", "TopDownBottomUp" },
				kinds.Select(k => Protocol.PairedDeviceInformation[k.Item1].DeviceType));
		}

		[Fact]
		public void ReportsUpdateTheDeviceAndAnUnchangedReportAfterACommandQueriesAgainAfterTheTravelTime()
		{
			AExtensionDevice device = Connect(TwoWayMac, Status(1, 1, position: 0));
			// A Heartbeat carries state as well: it commits position 40 and battery 70.
			_hub.SendStatus("Heartbeat", TwoWayMac, Status(1, 1, position: 40, battery: 70));
			FakeHub.WaitFor(() => (int)device.CommittedProperties["currentPosition"] == 40 && (int)device.CommittedProperties["batteryLevel"] == 70);

			// With travel set to 2, a Report after the stop command that repeats position 40 is
			// followed by a new operation 5 query, which the test waits for.
			device.SetUserAttribute("travel", (ushort)2);
			device.HostDoCommand("stop");
			Assert.NotNull(NextWrite(TwoWayMac));
			_hub.SendStatus("Report", TwoWayMac, Status(1, 1, position: 40, battery: 70));
			JObject query = NextWrite(TwoWayMac);
			Assert.Equal(5, (int)query["data"]["operation"]);
		}

		[Fact]
		public void OneWayOpenCloseStopReachTheHubAsOperations()
		{
			AExtensionDevice device = Connect(OneWayMac, Status(0, 1));
			// open, close and stop each return Success and go out as operation 1, 0 and 2, each
			// carrying the access token.
			foreach (var (command, operation) in new[] { ("open", 1), ("close", 0), ("stop", 2) })
			{
				Assert.Equal(OperationResultCode.Success, device.HostDoCommand(command).ResultCode);
				JObject write = NextWrite(OneWayMac);
				Assert.Equal(operation, (int)write["data"]["operation"]);
				Assert.Equal(FakeHub.AccessToken(), (string)write["AccessToken"]);
			}
		}

		[Fact]
		public void TwoWayCommandsPositionAndOpenedClosedLowBatteryEvents()
		{
			var device = (TwoWayDevice)Connect(TwoWayMac, Status(1, 1, position: 0));
			int opened = 0, closed = 0, low = 0;
			device.Opened += () => opened++;
			device.Closed += () => closed++;
			device.LowBattery += () => low++;

			// close goes out as operation 0, and setting currentPosition to "50" goes out as
			// targetPosition 50. Opened has counted once by the time that write is seen.
			device.HostDoCommand("close");
			Assert.Equal(0, (int)NextWrite(TwoWayMac)["data"]["operation"]);
			device.HostSetPropertyValue("currentPosition", "50");
			Assert.Equal(50, (int)NextWrite(TwoWayMac)["data"]["targetPosition"]);
			Assert.Equal(1, opened);

			// battery 20 sets the low threshold. A report of position 100 with battery 15 raises
			// Closed and LowBattery, and a later 30 raises Opened a second time.
			device.SetUserAttribute("battery", (ushort)20);
			_hub.SendStatus("Report", TwoWayMac, Status(1, 1, position: 100, battery: 15));
			FakeHub.WaitFor(() => closed == 1 && low == 1);
			_hub.SendStatus("Report", TwoWayMac, Status(1, 1, position: 30, battery: 15));
			FakeHub.WaitFor(() => opened == 2);
		}

		[Fact]
		public void TiltShadeSetPositionAndSetAngleOperations()
		{
			var device = (Telmero.Shades.Ixvivia.Paired.TwoWayAngle.TwoWayAngleDevice)Connect(TiltMac, Status(1, 2));
			device.SetPosition(30);
			Assert.Equal(30, (int)NextWrite(TiltMac)["data"]["targetPosition"]);
			device.SetAngle(90);
			Assert.Equal(90, (int)NextWrite(TiltMac)["data"]["targetAngle"]);
			// The committed angle already reads 90 after the write, and the test sent no report.
			Assert.Equal(90, (int)device.CommittedProperties["currentAngle"]);
		}

		[Fact]
		public void TopDownBottomUpRailCommandsPositionsAndEvents()
		{
			var device = (TopDownBottomUpDevice)Connect(TdbuMac, Status(1, 9, positionT: 0, positionB: 50));
			string events = "";
			// Handlers append in firing order, so the wait also proves that BottomClosed fires
			// directly before Closed.
			device.BottomClosed += () => events += "BottomClosed ";
			device.Closed += () => events += "Closed ";
			device.LowBattery += () => events += "LowBattery ";

			device.SetUserAttribute("battery", (ushort)20);
			_hub.SendStatus("Report", TdbuMac, Status(1, 9, positionT: 0, positionB: 100, battery: 10));
			FakeHub.WaitFor(() => events.Contains("BottomClosed Closed") && events.Contains("LowBattery"));

			// openT goes out as operation_T 0, stopB as operation_B 2 and closeB as operation_B 0.
			// The two set calls go out as targetPosition_T and targetPosition_B.
			device.HostDoCommand("openT");
			Assert.Equal(0, (int)NextWrite(TdbuMac)["data"]["operation_T"]);
			device.HostDoCommand("stopB");
			Assert.Equal(2, (int)NextWrite(TdbuMac)["data"]["operation_B"]);
			device.SetPositionTop(40);
			Assert.Equal(40, (int)NextWrite(TdbuMac)["data"]["targetPosition_T"]);
			device.SetPositionBottom(80);
			Assert.Equal(80, (int)NextWrite(TdbuMac)["data"]["targetPosition_B"]);
			device.HostDoCommand("closeB");
			Assert.Equal(0, (int)NextWrite(TdbuMac)["data"]["operation_B"]);
			// closeB has already committed currentPositionB 100, with no report sent by the test.
			Assert.Equal(100, (int)device.CommittedProperties["currentPositionB"]);
		}

		[Fact]
		public void AReportRepeatingTheClosedPositionRaisesNoOpened()
		{
			// Pairs both shades in one Connect through the params overload.
			Connect(60, (TiltMac, Status(1, 2, position: 0)), (TdbuMac, Status(1, 9, positionT: 0, positionB: 50)));
			var tilt = (Telmero.Shades.Ixvivia.Paired.TwoWayAngle.TwoWayAngleDevice)Protocol.PairedDevices[TiltMac];
			var tdbu = (TopDownBottomUpDevice)Protocol.PairedDevices[TdbuMac];
			int opened = 0, bottomOpened = 0;
			tilt.Opened += () => opened++;
			tdbu.BottomOpened += () => bottomOpened++;

			// Both shades are commanded closed first, so reports that repeat the closed position
			// 100 raise no Opened or BottomOpened. A later 30 and 60 then raise one each.
			tilt.HostDoCommand("close");
			tdbu.HostDoCommand("closeB");
			_hub.SendStatus("Report", TiltMac, Status(1, 2, position: 100, battery: 80));
			_hub.SendStatus("Report", TdbuMac, Status(1, 9, positionT: 0, positionB: 100, battery: 80));
			// Battery 80 is the sign that both reports were handled before the counts are checked.
			FakeHub.WaitFor(() => (int)tilt.CommittedProperties["batteryLevel"] == 80 && (int)tdbu.CommittedProperties["batteryLevelB"] == 80);
			Assert.Equal(0, opened);
			Assert.Equal(0, bottomOpened);

			_hub.SendStatus("Report", TiltMac, Status(1, 2, position: 30));
			_hub.SendStatus("Report", TdbuMac, Status(1, 9, positionT: 0, positionB: 60));
			FakeHub.WaitFor(() => opened == 1 && bottomOpened == 1);
		}

		[Fact]
		public void PollTimeoutSetsHowOftenEveryShadeIsQueried()
		{
			// With pollTimeout 1, after pairing the hub sees another query, then a list request,
			// then another query for the shade.
			Connect(TwoWayMac, Status(1, 1), pollTimeout: 1);
			Assert.NotNull(NextWrite(TwoWayMac));
			Assert.NotNull(_hub.Next("GetDeviceList"));
			Assert.NotNull(NextWrite(TwoWayMac));
		}

		[Fact]
		public void TilesShowOfflineWhenTheLinkGoesDownAndOnlineWhenItComesBack()
		{
			AExtensionDevice device = Connect(OneWayMac, Status(0, 1));
			// Disconnect and Connect change titleState and deviceIcon right away: the asserts
			// follow the calls with no wait.
			_gateway.Disconnect();
			Assert.Equal("Offline", device.CommittedProperties["titleState"]);
			Assert.Equal("icShadesOpenDisabled", device.CommittedProperties["deviceIcon"]);
			_gateway.Connect();
			Assert.Equal("Online", device.CommittedProperties["titleState"]);
			Assert.Equal("icShadesOpen", device.CommittedProperties["deviceIcon"]);
		}

		[Fact]
		public void AnUnknownCommandAsksForTheListAndAnUnknownShadeGetsNoWrite()
		{
			Connect(TwoWayMac, Status(1, 1));
			var protocol = (DriverProtocol)_gateway.Protocol;
			// An unknown command name for a known shade brings a list request. An unknown mac, or
			// a non-numeric value for operation, brings no WriteDevice within the short wait.
			protocol.OnSendCommand(this, new CommandEventArgs(TwoWayMac, "bogus", "1"));
			Assert.NotNull(_hub.Next("GetDeviceList"));
			protocol.OnSendCommand(this, new CommandEventArgs("ffffffffffffffff", "operation", "1"));
			protocol.OnSendCommand(this, new CommandEventArgs(TwoWayMac, "operation", "open"));
			Assert.Null(_hub.Next(m => (string)m["msgType"] == "WriteDevice", 500));
		}

		[Fact]
		public void EachShadeKindGivesItsUiDefinition()
		{
			AExtensionDevice device = Connect(TdbuMac, Status(1, 9));
			// The UI folder under the base directory yields the TopDownBottomUp definition with
			// the openT command. The base directory itself yields null.
			string ui = device.HostGetUiDefinition(Path.Combine(AppContext.BaseDirectory, "UI"));
			Assert.Contains("deviceType=\"TopDownBottomUp\"", ui);
			Assert.Contains("command=\"openT\"", ui);
			Assert.Null(device.HostGetUiDefinition(AppContext.BaseDirectory));
		}
	}
}
