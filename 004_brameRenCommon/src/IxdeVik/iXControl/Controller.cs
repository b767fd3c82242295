/*
 * Wraps the native iXControl library through P/Invoke, covering capture triggering, readiness
 * checks, forced black update, camera and accessories power, logging and closing the device.
 * Whether the hardware and its power control are present is probed once, lazily, on a separate
 * thread. That result is cached until RecheckStatus replaces the cache. Native calls return Result
 * codes where 0 is success and negative values are failures, and the Check calls report their
 * state through a ref UInt16.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace IxdeVik.iXControl
{
    /// <summary>
    /// Backed by a 16-bit short, the type the native calls return.
    /// </summary>
    public enum Result : short
    {
        Success = 0,
        Error = -1,
        IoError = -2,
        HardwareError = -3,
        InvalidParam = -4,
        SystemNotReady = -5,
    }

    public static class Controller
    {
        /// <summary>
        /// Every import below resolves against this library name, which is loaded on the first
        /// call, so a missing file surfaces only then as an exception.
        /// </summary>
        private const string Dll = "P1iXControlCpp64.dll";

        /// <summary>
        /// Private: callers reach the availability probes only through HasHardware and
        /// HasPowerControlHardware.
        /// </summary>
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        private static extern Result iXControl_CheckAvailable();

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        private static extern Result iXControl_CheckPowerControlAvailable();

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern Result iXControl_TriggerCapture();

        /// <summary>
        /// Native code writes the flag into pReady; because it is passed by ref, the caller's
        /// variable must already be initialized.
        /// </summary>
        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern Result iXControl_CheckSystemReady(ref UInt16 pReady);

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern Result iXControl_CheckAndResetMepFlag(ref UInt16 pWasSet);

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern Result iXControl_EnableForcedBlackUpdate();

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern Result iXControl_DisableForcedBlackUpdate();

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern Result iXControl_CheckForcedBlackUpdate(ref UInt16 pEnable);

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern Result iXControl_WakeCamera();

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern Result iXControl_EnableCameraPower();

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern Result iXControl_DisableCameraPower();

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern Result iXControl_CheckCameraPower(ref UInt16 pEnable);

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern Result iXControl_EnableAccessoriesPower();

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern Result iXControl_DisableAccessoriesPower();

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        public static extern Result iXControl_CheckAccessoriesPower(ref UInt16 pEnable);

        /// <summary>
        /// Callback the native side invokes with a context pointer and one log line, marshalled as
        /// a managed string.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void IXCTRL_Loger(IntPtr context, String line);

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        private static extern Result iXControl_CloseDevice();

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iXControl_RecheckStatus();

        [DllImport(Dll, CallingConvention = CallingConvention.Cdecl)]
        private static extern void iXControl_SetLogger(IntPtr context, IXCTRL_Loger logger);

        /// <summary>
        /// Snapshot of both probe results; both are false when the probe failed or threw.
        /// </summary>
        struct HardwareStatus
        {
            public Boolean IsHardwareEnabled;
            public Boolean IsPowerControlEnabled;
        }

        /// <summary>
        /// Builds a fresh lazy probe; ExecutionAndPublication makes concurrent first readers run
        /// the probe once and share its result.
        /// </summary>
        private static Lazy<HardwareStatus> CreateStatusChecker()
        {
            return new Lazy<HardwareStatus>(() =>
            {
                Result hardwareState = Result.Error;
                Result powerControlState = Result.Error;

                // The probe runs on its own thread while the caller blocks on Join, so the result
                // is complete before the factory returns.
                var s = new Thread(() =>
                {
                    // A missing native DLL (or a failing probe) leaves both states at Error.
                    try
                    {
                        // If this first call throws, the second is skipped and powerControlState
                        // stays Error.
                        hardwareState = iXControl_CheckAvailable();
                        powerControlState = iXControl_CheckPowerControlAvailable();
                    }
                    catch (Exception) { }
                });

                s.Start();
                s.Join();

                // Only an exact Success counts: Error, IoError or any other code gives false.
                return new HardwareStatus
                {
                    IsHardwareEnabled = hardwareState == Result.Success,
                    IsPowerControlEnabled = powerControlState == Result.Success
                };
            }, LazyThreadSafetyMode.ExecutionAndPublication);
        }

        /// <summary>
        /// Shared process-wide and replaced wholesale by RecheckStatus; a caller already holding
        /// the old instance keeps its cached result.
        /// </summary>
        private static Lazy<HardwareStatus> _hardwareChecker = CreateStatusChecker();

        /// <summary>
        /// The first read triggers the blocking probe; later reads return the cached value.
        /// </summary>
        public static Boolean HasHardware
        {
            get { return _hardwareChecker.Value.IsHardwareEnabled; }
        }

        public static Boolean HasPowerControlHardware
        {
            get { return _hardwareChecker.Value.IsPowerControlEnabled; }
        }

        public static Result CloseDevice()
        {
            return iXControl_CloseDevice();
        }

        /// <summary>
        /// Asks the native side to recheck, then swaps in a new lazy probe, so the next HasHardware
        /// or HasPowerControlHardware read probes again instead of returning the old result.
        /// </summary>
        public static void RecheckStatus()
        {
            iXControl_RecheckStatus();
            _hardwareChecker = CreateStatusChecker();
        }

        /// <summary>
        /// Registers the logger with a null context pointer; the caller must keep the delegate
        /// referenced while native code may still call it, since marshalling does not keep it
        /// alive.
        /// </summary>
        public static void SetLogger(IXCTRL_Loger logger)
        {
            iXControl_SetLogger(IntPtr.Zero, logger);
        }
    }
}
