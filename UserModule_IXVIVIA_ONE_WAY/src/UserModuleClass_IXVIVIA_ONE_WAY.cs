/*
 * Sends shade open, close and stop commands for one device ID through an `IxviviaDevice`, gated by
 * an enabled feedback output. `LogosSplusInitialize` creates the signals and hooks the push and
 * change handlers, and `LogosSimplSharpInitialize` creates the device object. `FunctionMain` waits
 * for initialization, seeds `ID` from the `DEVICEID` parameter and subscribes to the device
 * class's static `EnabledEvent`. That event drives `ENABLED_FB`, which every push handler checks
 * before sending. `ID` is shared state: the parameter sets it at start, and the `ID$` input
 * replaces it later.
 */
using System;
using Crestron.SimplSharp;
using Crestron.Logos.SplusObjects;
using Crestron.Logos.SplusLibrary;

namespace UserModule_IXVIVIA_ONE_WAY
{
	public class UserModuleClass_IXVIVIA_ONE_WAY:
		SplusObject
	{
		/// <summary>
		/// Index keys for the signal and parameter lists filled in `LogosSplusInitialize`; inputs,
		/// outputs, string inputs and parameters are separate lists, so 0 appears in several.
		/// </summary>
		private const uint UP__DigitalInput__ = 0u;
		private const uint DOWN__DigitalInput__ = 1u;
		private const uint STOP__DigitalInput__ = 2u;
		private const uint ID__DOLLAR____AnalogSerialInput__ = 0u;
		private const uint ENABLED_FB__DigitalOutput__ = 0u;
		private const uint DEVICEID__Parameter__ = 10u;

		private DigitalInput UP;
		private DigitalInput DOWN;
		private DigitalInput STOP;
		private StringInput ID__DOLLAR__;
		private DigitalOutput ENABLED_FB;
		private Ixvivia.IxviviaDevice SHADES;
		/// <summary>
		/// Device ID sent with every command, held in a 16-character ASCII buffer; written by
		/// `FunctionMain` and the `ID$` change handler, read by the three push handlers.
		/// </summary>
		private CrestronString ID;
		private StringParameter DEVICEID;
		private SplusNVRAM _SplusNVRAM;

		/// <summary>
		/// Static, so one lock is shared by every instance of this module.
		/// </summary>
		private static CCriticalSection g_criticalSection = new CCriticalSection();

		/// <summary>
		/// On an `UP` push, writes a trace with the current feedback value and ID, then calls
		/// `OpenStd` only while `ENABLED_FB` is high; a push while disabled is traced but sends
		/// nothing.
		/// </summary>
		private object UP_OnPush_0(object eventInfo)
		{
			SignalEventArgs eventArgs = (SignalEventArgs)eventInfo;
			try
			{
				try
				{
					SplusExecutionContext context = SplusThreadStartCode(eventArgs);
					context.SourceCodeLine = 93;
					Trace("[{0:d}] Sending UP to {1}", (ushort)ENABLED_FB.Value, ID);
					context.SourceCodeLine = 94;
					if (Functions.TestForTrue(ENABLED_FB.Value))
					{
						context.SourceCodeLine = 94;
						// `ID` is converted at push time, so the latest `ID$` value is used.
						SHADES.OpenStd(ID.ToString());
					}
				}
				catch (Exception ex)
				{
					// Exceptions go to the framework handler rather than out of the event thread.
					ObjectCatchHandler(ex);
				}
			}
			finally
			{
				// Runs whether or not the body threw, ending the event with the same arguments it
				// started with.
				ObjectFinallyHandler(eventArgs);
			}
			return this;
		}

		/// <summary>
		/// Same pattern as the `UP` handler, but sends `CloseStd`.
		/// </summary>
		private object DOWN_OnPush_1(object eventInfo)
		{
			SignalEventArgs eventArgs = (SignalEventArgs)eventInfo;
			try
			{
				try
				{
					SplusExecutionContext context = SplusThreadStartCode(eventArgs);
					context.SourceCodeLine = 99;
					Trace("[{0:d}] Sending DOWN to {1}", (ushort)ENABLED_FB.Value, ID);
					context.SourceCodeLine = 100;
					if (Functions.TestForTrue(ENABLED_FB.Value))
					{
						context.SourceCodeLine = 100;
						SHADES.CloseStd(ID.ToString());
					}
				}
				catch (Exception ex)
				{
					ObjectCatchHandler(ex);
				}
			}
			finally
			{
				ObjectFinallyHandler(eventArgs);
			}
			return this;
		}

		/// <summary>
		/// Same pattern as the `UP` handler, but sends `StopStd`.
		/// </summary>
		private object STOP_OnPush_2(object eventInfo)
		{
			SignalEventArgs eventArgs = (SignalEventArgs)eventInfo;
			try
			{
				try
				{
					SplusExecutionContext context = SplusThreadStartCode(eventArgs);
					context.SourceCodeLine = 105;
					Trace("[{0:d}] Sending STOP to {1}", (ushort)ENABLED_FB.Value, ID);
					context.SourceCodeLine = 106;
					if (Functions.TestForTrue(ENABLED_FB.Value))
					{
						context.SourceCodeLine = 106;
						SHADES.StopStd(ID.ToString());
					}
				}
				catch (Exception ex)
				{
					ObjectCatchHandler(ex);
				}
			}
			finally
			{
				ObjectFinallyHandler(eventArgs);
			}
			return this;
		}

		/// <summary>
		/// Replaces `ID` with the new `ID$` value, overriding the `DEVICEID` parameter for all
		/// later pushes.
		/// </summary>
		private object ID__DOLLAR___OnChange_3(object eventInfo)
		{
			SignalEventArgs eventArgs = (SignalEventArgs)eventInfo;
			try
			{
				try
				{
					SplusExecutionContext context = SplusThreadStartCode(eventArgs);
					context.SourceCodeLine = 111;
					Trace("Using {0} as the device id", ID__DOLLAR__);
					context.SourceCodeLine = 112;
					ID.UpdateValue(ID__DOLLAR__);
				}
				catch (Exception ex)
				{
					ObjectCatchHandler(ex);
				}
			}
			finally
			{
				ObjectFinallyHandler(eventArgs);
			}
			return this;
		}

		/// <summary>
		/// Handler for the static `EnabledEvent`; the parameter named `sender` carries the event
		/// arguments, and their `State` becomes `ENABLED_FB`. Because the event is static, each
		/// instance receives every enabled change, not just ones for its own ID.
		/// </summary>
		public void ONENABLEDEVENT(object sender)
		{
			Ixvivia.EnabledEventArgs enabledArgs = (Ixvivia.EnabledEventArgs)sender;
			try
			{
				SplusExecutionContext context = SplusSimplSharpDelegateThreadStartCode();
				context.SourceCodeLine = 117;
				ENABLED_FB.Value = (int)enabledArgs.State;
			}
			finally
			{
				ObjectFinallyHandler();
			}
		}

		public override object FunctionMain(object obj)
		{
			try
			{
				try
				{
					SplusExecutionContext context = SplusFunctionMainStartCode();
					context.SourceCodeLine = 127;
					// Blocks until initialization completes, so `DEVICEID` is populated before it
					// is copied into `ID`.
					WaitForInitializationComplete();
					context.SourceCodeLine = 128;
					ID.UpdateValue(DEVICEID);
					context.SourceCodeLine = 129;
					try
					{
						// The event is static on IxviviaDevice, so every module instance subscribes
						// to it; the shared static lock serializes those subscriptions across
						// instances.
						g_criticalSection.Enter();
						Ixvivia.IxviviaDevice.EnabledEvent += new Ixvivia.IxviviaDevice.EnabledEventHandler(ONENABLEDEVENT);
					}
					finally
					{
						g_criticalSection.Leave();
					}
				}
				catch (Exception ex)
				{
					ObjectCatchHandler(ex);
				}
			}
			finally
			{
				ObjectFinallyHandler();
			}
			return obj;
		}

		public override void LogosSplusInitialize()
		{
			_SplusNVRAM = new SplusNVRAM(this);
			// Sized to 16 characters, matching the `ID$` input.
			ID = new CrestronString(CrestronStringEncoding.eEncodingASCII, 16, this);

			UP = new DigitalInput(UP__DigitalInput__, this);
			m_DigitalInputList.Add(UP__DigitalInput__, UP);

			DOWN = new DigitalInput(DOWN__DigitalInput__, this);
			m_DigitalInputList.Add(DOWN__DigitalInput__, DOWN);

			STOP = new DigitalInput(STOP__DigitalInput__, this);
			m_DigitalInputList.Add(STOP__DigitalInput__, STOP);

			ENABLED_FB = new DigitalOutput(ENABLED_FB__DigitalOutput__, this);
			m_DigitalOutputList.Add(ENABLED_FB__DigitalOutput__, ENABLED_FB);

			ID__DOLLAR__ = new StringInput(ID__DOLLAR____AnalogSerialInput__, 16, this);
			m_StringInputList.Add(ID__DOLLAR____AnalogSerialInput__, ID__DOLLAR__);

			DEVICEID = new StringParameter(DEVICEID__Parameter__, this);
			m_ParameterList.Add(DEVICEID__Parameter__, DEVICEID);

			// Handlers are attached to push events only, so releasing an input does nothing.
			UP.OnDigitalPush.Add(new InputChangeHandlerWrapper(new Amib.Threading.Internal.SmartThreadSPLUSGLobalEventHandler(UP_OnPush_0), false));
			DOWN.OnDigitalPush.Add(new InputChangeHandlerWrapper(new Amib.Threading.Internal.SmartThreadSPLUSGLobalEventHandler(DOWN_OnPush_1), false));
			STOP.OnDigitalPush.Add(new InputChangeHandlerWrapper(new Amib.Threading.Internal.SmartThreadSPLUSGLobalEventHandler(STOP_OnPush_2), false));
			ID__DOLLAR__.OnSerialChange.Add(new InputChangeHandlerWrapper(new Amib.Threading.Internal.SmartThreadSPLUSGLobalEventHandler(ID__DOLLAR___OnChange_3), false));

			_SplusNVRAM.PopulateCustomAttributeList(true);
			NVRAM = _SplusNVRAM;
		}

		public override void LogosSimplSharpInitialize()
		{
			// Each instance gets its own device object, although the enabled state comes from the
			// shared static event.
			SHADES = new Ixvivia.IxviviaDevice();
		}

		public UserModuleClass_IXVIVIA_ONE_WAY(string InstanceName, string ReferenceID, CrestronStringEncoding nEncodingType):
		base(InstanceName, ReferenceID, nEncodingType)
		{
		}

		/// <summary>
		/// Returns 1 or 0 rather than a bool.
		/// </summary>
		public int IsNull(object obj)
		{
			return obj == null ? 1 : 0;
		}

		/// <summary>
		/// NVRAM structure with no fields, assigned to `NVRAM` at the end of initialization.
		/// </summary>
		[SplusStructAttribute(-1, true, false)]
		public class SplusNVRAM:
			SplusStructureBase
		{
			public SplusNVRAM(SplusObject caller):
			base(caller)
			{
			}
		}

		/// <summary>
		/// Wraps `CEvent` so `Reset`, `Set` and `Wait` return 1 or 0 instead of a bool; for
		/// example, `Wait` returns 0 when the base wait returns false.
		/// </summary>
		public class __CEvent__:
			CEvent
		{
			public __CEvent__()
			{
			}

			public new void Close()
			{
				base.Close();
			}

			public new int Reset()
			{
				return base.Reset() ? 1 : 0;
			}

			public new int Set()
			{
				return base.Set() ? 1 : 0;
			}

			public new int Wait(int timeOutInMs)
			{
				return base.Wait(timeOutInMs) ? 1 : 0;
			}
		}

		/// <summary>
		/// Wraps `CMutex` the same way; `WaitForMutex` returns 1 when the base call returns true,
		/// otherwise 0.
		/// </summary>
		public class __CMutex__:
			CMutex
		{
			public __CMutex__()
			{
			}

			public new void Close()
			{
				base.Close();
			}

			public new void ReleaseMutex()
			{
				base.ReleaseMutex();
			}

			public new int WaitForMutex()
			{
				return base.WaitForMutex() ? 1 : 0;
			}
		}
	}
}
