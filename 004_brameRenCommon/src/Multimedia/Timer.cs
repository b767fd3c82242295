using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace brameRen.Common.Multimedia
{
	///<summary>
	/// Provides a class for using the Windows multimedia timer, which is more
	/// accurate than the Threading.Timer and Forms.Timer.
	/// </summary>
	/// <remarks>
	///	Note: Must be in separate class from Timer because Timer is generic and the
	///	      static constructor gets called for each new type used for the generic.
	/// </remarks>
	internal static class TimerpPInvokes {
		/// <summary>
		/// Success code for timeGetDevCaps and timeKillEvent. timeSetEvent returns a timer id
		/// instead.
		/// </summary>
		public const int TimerrNoerror = 0;                     // success

		/// <summary>
		/// This is filled once per process by the static constructor. Its result code is not
		/// checked, so the value is whatever timeGetDevCaps left in it.
		/// </summary>
		private static readonly TimerCaps Caps;

		/// <summary>
		/// Static constructor to initialize timer caps.
		/// </summary>
		static TimerpPInvokes() {
			// One time initialization of capabilities.
			timeGetDevCaps(ref Caps, Marshal.SizeOf(Caps));
		}

		/// <summary>Capabilities used for creating new timers</summary>
		public static TimerCaps Capabilities {
			get {
				return Caps;
			}
		}

		/// <summary>The delegate called when a multimedia timer expires.</summary>
		public delegate void TimeProc(int id, int msg, int user, int param1, int param2);

		/// <summary>Gets timer capabilities.</summary>
		[DllImport("winmm.dll")]
		public static extern int timeGetDevCaps(ref TimerCaps caps, int sizeOfTimerCaps);

		/// <summary>Creates and starts a multimedia timer.</summary>
		[DllImport("winmm.dll")]
		public static extern int timeSetEvent(int delay, int resolution, TimeProc proc, int user, int mode);

		/// <summary>Destroys a specified timer started with the timeSetEvent function.</summary>
		[DllImport("winmm.dll")]
		public static extern int timeKillEvent(int id);
	}

	/// <summary>
	/// Static class to create multi-media timers.
	/// </summary>
	public static class Timer {
		/// <summary>Creates a multimedia timer for a specific class</summary>
		/// <param name="context">Class type.  It also ensures that the callback
		/// is only called for a class of this type.</param>
		public static Timer<T> Create<T>(T context) where T : class
		{
			// T is inferred from context, so callers need not name it. The class constraint rules
			// out value types.
			return new Timer<T>(context);
		}
	}

	public class TimerStartException : ApplicationException {
		/// <summary>
		/// Only a message is carried, with no inner exception or error code.
		/// </summary>
		public TimerStartException(string message) : base(message) {}
	}
}
