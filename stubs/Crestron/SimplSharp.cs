// Stand-in for Crestron.SimplSharp (the control processor's SIMPL# library), not the real library:
// console, error log, timers, locks and events done plainly with .NET.
using System;
using System.Threading;

namespace Crestron.SimplSharp
{
	public static class CrestronConsole
	{
		static readonly object _lock = new object();

		public static void PrintLine(string message, params object[] args)
		{
			string text = args != null && args.Length > 0 ? string.Format(message, args) : message;
			lock (_lock) { Console.WriteLine(text); }
		}
	}

	public static class ErrorLog
	{
		public static void Error(string message, params object[] args) { Write("Error", message, args); }

		public static void Warn(string message, params object[] args) { Write("Warn", message, args); }

		static void Write(string level, string message, object[] args)
		{
			CrestronConsole.PrintLine(level + ": " + (args != null && args.Length > 0 ? string.Format(message, args) : message));
		}
	}

	public static class Timeout
	{
		public const int Infinite = -1;
	}

	public delegate void CTimerCallbackFunction(object userSpecific);

	/// <summary>
	/// Runs the callback once after dueTime ms, then every repeatPeriod ms when that is above 0.
	/// </summary>
	public class CTimer : IDisposable
	{
		readonly Timer _timer;

		public CTimer(CTimerCallbackFunction callback, long dueTime) : this(callback, null, dueTime) { }

		public CTimer(CTimerCallbackFunction callback, object userSpecific, long dueTime)
		{
			_timer = new Timer(state => callback(state), userSpecific, Timeout.Infinite, Timeout.Infinite);
			Reset(dueTime);
		}

		public void Reset(long dueTime) { Reset(dueTime, Timeout.Infinite); }

		public void Reset(long dueTime, long repeatPeriod)
		{
			_timer.Change(dueTime < 0 ? Timeout.Infinite : dueTime, repeatPeriod > 0 ? repeatPeriod : Timeout.Infinite);
		}

		public void Stop() { _timer.Change(Timeout.Infinite, Timeout.Infinite); }

		public void Dispose() { _timer.Dispose(); }
	}

	public class CCriticalSection
	{
		readonly object _lock = new object();

		public void Enter() { Monitor.Enter(_lock); }

		public void Leave() { Monitor.Exit(_lock); }
	}

	public class CEvent
	{
		readonly AutoResetEvent _event = new AutoResetEvent(false);

		public void Close() { _event.Close(); }

		public bool Reset() { return _event.Reset(); }

		public bool Set() { return _event.Set(); }

		public bool Wait(int timeOutInMs) { return _event.WaitOne(timeOutInMs); }
	}

	public class CMutex
	{
		readonly Mutex _mutex = new Mutex();

		public void Close() { _mutex.Close(); }

		public void ReleaseMutex() { _mutex.ReleaseMutex(); }

		public bool WaitForMutex() { return _mutex.WaitOne(); }
	}
}
