// Stand-in for the SIMPL+ runtime (Crestron.Logos.SplusObjects, Crestron.Logos.SplusLibrary,
// Amib.Threading), not the real runtime: module base with its signal lists and lifecycle, signals,
// parameters and strings. A host creates a module, sets its parameters, runs its lifecycle, sets
// its inputs (which runs their handlers at once on the caller's thread) and reads its outputs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using Crestron.SimplSharp;

namespace Amib.Threading.Internal
{
	public delegate object SmartThreadSPLUSGLobalEventHandler(object eventInfo);
}

namespace Crestron.Logos.SplusLibrary
{
	public static class Functions
	{
		public static bool TestForTrue(int value) { return value != 0; }

		public static int BoolToInt(bool value) { return value ? 1 : 0; }
	}
}

namespace Crestron.Logos.SplusObjects
{
	using Amib.Threading.Internal;

	public enum CrestronStringEncoding
	{
		eEncodingASCII = 0
	}

	public class SignalEventArgs : EventArgs
	{
		public object Signal { get; private set; }

		public SignalEventArgs(object signal) { Signal = signal; }
	}

	public class SplusExecutionContext
	{
		public int SourceCodeLine { get; set; }
	}

	public class InputChangeHandlerWrapper
	{
		readonly SmartThreadSPLUSGLobalEventHandler _handler;

		/// <summary>
		/// runOnOwnThread is ignored here and Run calls the handler synchronously on the thread
		/// that set the input, unlike the SIMPL+ runtime, which runs event handlers on threads of
		/// its own; a handler that blocks therefore blocks the host's SetValue call.
		/// </summary>
		public InputChangeHandlerWrapper(SmartThreadSPLUSGLobalEventHandler handler, bool runOnOwnThread) { _handler = handler; }

		internal void Run(object signal) { _handler(new SignalEventArgs(signal)); }
	}

	public abstract class SplusSignal
	{
		public uint Index { get; private set; }

		/// <summary>Raised when an output is written, for the host.</summary>
		public event EventHandler Changed;

		protected SplusSignal(uint index) { Index = index; }

		protected void RaiseChanged() { Changed?.Invoke(this, EventArgs.Empty); }

		protected void RunHandlers(List<InputChangeHandlerWrapper> handlers)
		{
			foreach (InputChangeHandlerWrapper handler in handlers.ToList())
				handler.Run(this);
		}
	}

	public class DigitalInput : SplusSignal
	{
		public List<InputChangeHandlerWrapper> OnDigitalPush { get; } = new List<InputChangeHandlerWrapper>();

		public List<InputChangeHandlerWrapper> OnDigitalRelease { get; } = new List<InputChangeHandlerWrapper>();

		public ushort Value { get; private set; }

		public DigitalInput(uint index, SplusObject owner) : base(index) { }

		/// <summary>Host entry: a rising edge runs the push handlers, a falling edge the release handlers.</summary>
		public void SetValue(ushort value)
		{
			ushort old = Value;
			Value = (ushort)(value != 0 ? 1 : 0);
			if (old == 0 && Value == 1)
				RunHandlers(OnDigitalPush);
			else if (old == 1 && Value == 0)
				RunHandlers(OnDigitalRelease);
		}
	}

	public class AnalogInput : SplusSignal
	{
		public List<InputChangeHandlerWrapper> OnAnalogChange { get; } = new List<InputChangeHandlerWrapper>();

		public ushort UshortValue { get; private set; }

		public AnalogInput(uint index, SplusObject owner) : base(index) { }

		public void SetValue(ushort value)
		{
			UshortValue = value;
			RunHandlers(OnAnalogChange);
		}
	}

	public class StringInput : SplusSignal
	{
		readonly int _size;
		string _value = string.Empty;

		public List<InputChangeHandlerWrapper> OnSerialChange { get; } = new List<InputChangeHandlerWrapper>();

		public StringInput(uint index, int size, SplusObject owner) : base(index) { _size = size; }

		public void SetValue(string value)
		{
			_value = value.Length > _size ? value.Substring(0, _size) : value;
			RunHandlers(OnSerialChange);
		}

		public override string ToString() { return _value; }

		public static implicit operator string(StringInput input) { return input._value; }
	}

	public class DigitalOutput : SplusSignal
	{
		int _value;

		public DigitalOutput(uint index, SplusObject owner) : base(index) { }

		public int Value
		{
			get { return _value; }
			set
			{
				_value = value;
				RaiseChanged();
			}
		}

		public override string ToString() { return _value.ToString(); }
	}

	public class AnalogOutput : SplusSignal
	{
		ushort _value;

		public AnalogOutput(uint index, SplusObject owner) : base(index) { }

		public ushort Value
		{
			get { return _value; }
			set
			{
				_value = value;
				RaiseChanged();
			}
		}

		public override string ToString() { return _value.ToString(); }
	}

	public class StringOutput : SplusSignal
	{
		public string Value { get; private set; } = string.Empty;

		public StringOutput(uint index, SplusObject owner) : base(index) { }

		public void UpdateValue(string value)
		{
			Value = value;
			RaiseChanged();
		}

		public override string ToString() { return Value; }
	}

	/// <summary>Signal array indexed from 1.</summary>
	public class InOutArray<T> : IEnumerable<T>
	{
		readonly T[] _items;

		public InOutArray(uint size, SplusObject owner) { _items = new T[size]; }

		public T this[int index]
		{
			get { return _items[index - 1]; }
			set { _items[index - 1] = value; }
		}

		public T this[uint index]
		{
			get { return this[(int)index]; }
			set { this[(int)index] = value; }
		}

		public IEnumerator<T> GetEnumerator() { return ((IEnumerable<T>)_items).GetEnumerator(); }

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class StringParameter
	{
		public uint Index { get; private set; }

		/// <summary>Set by the host before the module's FunctionMain runs.</summary>
		public string Value { get; set; } = string.Empty;

		public StringParameter(uint index, SplusObject owner) { Index = index; }

		public override string ToString() { return Value; }

		public static implicit operator string(StringParameter parameter) { return parameter.Value; }
	}

	public class UShortParameter
	{
		public uint Index { get; private set; }

		public ushort Value { get; set; }

		public UShortParameter(uint index, SplusObject owner) { Index = index; }
	}

	public class CrestronString
	{
		readonly int _size;
		string _value = string.Empty;

		public CrestronString(CrestronStringEncoding encoding, int size, SplusObject owner) { _size = size; }

		public void UpdateValue(string value) { _value = value.Length > _size ? value.Substring(0, _size) : value; }

		public override string ToString() { return _value; }

		public static implicit operator string(CrestronString value) { return value._value; }
	}

	public class SocketInfo
	{
		public SocketInfo(int socketNumber, SplusObject owner) { }

		public string ResolveHostName(string hostName)
		{
			IPAddress address = Dns.GetHostAddresses(hostName).FirstOrDefault();
			return address == null ? string.Empty : address.ToString();
		}
	}

	public static class InitialParametersClass
	{
		public static Func<string, string> ResolveHostName { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class SplusStructAttribute : Attribute
	{
		public SplusStructAttribute(int size, bool isNvram, bool isPacked) { }
	}

	public class SplusStructureBase
	{
		public SplusStructureBase(SplusObject owner) { }

		public void PopulateCustomAttributeList(bool includeAll) { }
	}

	/// <summary>
	/// Module base. The host runs LogosSplusInitialize, LogosSimplSharpInitialize, sets the
	/// parameters, calls InitializationComplete and then FunctionMain.
	/// </summary>
	public abstract class SplusObject
	{
		readonly ManualResetEvent _initializationComplete = new ManualResetEvent(false);

		protected Dictionary<uint, DigitalInput> m_DigitalInputList = new Dictionary<uint, DigitalInput>();
		protected Dictionary<uint, DigitalOutput> m_DigitalOutputList = new Dictionary<uint, DigitalOutput>();
		protected Dictionary<uint, AnalogInput> m_AnalogInputList = new Dictionary<uint, AnalogInput>();
		protected Dictionary<uint, AnalogOutput> m_AnalogOutputList = new Dictionary<uint, AnalogOutput>();
		protected Dictionary<uint, StringInput> m_StringInputList = new Dictionary<uint, StringInput>();
		protected Dictionary<uint, StringOutput> m_StringOutputList = new Dictionary<uint, StringOutput>();
		protected Dictionary<uint, object> m_ParameterList = new Dictionary<uint, object>();

		public string InstanceName { get; private set; }

		public string ReferenceID { get; private set; }

		public SplusStructureBase NVRAM { get; set; }

		protected SplusObject(string instanceName, string referenceId, CrestronStringEncoding encoding)
		{
			InstanceName = instanceName;
			ReferenceID = referenceId;
		}

		public abstract void LogosSplusInitialize();

		public virtual void LogosSimplSharpInitialize() { }

		public abstract object FunctionMain(object obj);

		/// <summary>Host entry: the program's initialization is done, WaitForInitializationComplete returns.</summary>
		public void InitializationComplete() { _initializationComplete.Set(); }

		protected void WaitForInitializationComplete() { _initializationComplete.WaitOne(); }

		protected SplusExecutionContext SplusThreadStartCode(SignalEventArgs args) { return new SplusExecutionContext(); }

		protected SplusExecutionContext SplusSimplSharpDelegateThreadStartCode() { return new SplusExecutionContext(); }

		protected SplusExecutionContext SplusFunctionMainStartCode() { return new SplusExecutionContext(); }

		protected void ObjectCatchHandler(Exception e) { Trace("Exception: {0}", e); }

		protected void ObjectFinallyHandler(SignalEventArgs args) { }

		protected void ObjectFinallyHandler() { }

		protected void Trace(string message, params object[] args)
		{
			CrestronConsole.PrintLine("[" + InstanceName + "] " + (args != null && args.Length > 0 ? string.Format(message, args) : message));
		}
	}
}
