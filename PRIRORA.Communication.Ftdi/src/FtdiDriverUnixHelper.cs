using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using PRIRORA.Severity;
using SafeHandle = System.Runtime.InteropServices.SafeHandle;


namespace PRIRORA.Communication.Ftdi
{
    /// <summary>
    /// This class provides an entry point into a *nix variant native library that is
    /// used by the FTDI layers in the C# communication stack for certain types of communication
    /// events.  In particular, the first use case that needs this level of functionality is
    /// the ReceivedDataEvent class.  On windows this class uses standard facilities.
    /// 
    /// FtdiDriverUnixHelper manages a SafeHandle wrapped around a C pthread_mutex_t/pthread_cond_t
    /// used for synchronization.  This is very similar to the AutoResetEvent class facility provided
    /// by Windows.  This differs from the WindowsReceivedDataEvent and removes the need for a mono version
    /// of WaitHandle.SafeHandle.
    /// </summary>
    public static class FtdiDriverUnixHelper
    {
        /// <summary>
        /// Failures in the native calls below are traced through this source rather than thrown, so
        /// callers only ever see the fallback return values.
        /// </summary>
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("Communication.FtdiDriverUnixHelper", SourceLevels.Information);

        private static class NativeMethods
        {
            /// <summary>
            /// A bare name, so the helper library is resolved beside the program and never against
            /// the process working directory; a missing or mismatched file surfaces as an exception
            /// caught in the wrappers below.
            /// </summary>
            private const string LibraryFileName = "libFtdiUnixHelper.1.dylib";

            [DllImport(LibraryFileName, CallingConvention = CallingConvention.Cdecl)]
            internal static extern nint NativeCreateFtdiEventHandle();

            /// <summary>
            /// Seconds and milliseconds are passed separately so the native side never receives a
            /// millisecond count of 1000 or more.
            /// </summary>
            [DllImport(LibraryFileName, CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool NativeEventTimedWait(SafeHandle eventHandle, int timeoutSecs, int timeoutMs);

            [DllImport(LibraryFileName, CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool NativeEventSignal(SafeHandle eventHandle);
            
            [DllImport(LibraryFileName, CallingConvention = CallingConvention.Cdecl)]
            internal static extern bool NativeDestroyFtdiEventHandle(nint eventHandle);

            [DllImport(LibraryFileName, CallingConvention = CallingConvention.Cdecl)]
            internal static extern float NativeGetCurrentVersion();

            [DllImport(LibraryFileName, CallingConvention = CallingConvention.Cdecl)]
            internal static extern float NativeGetCompatibilityVersion();
        }

        /// <summary>
        /// Creates a payload to be encapsulated into a SafeHandle via a call to the native unix library.
        /// </summary>
        public static IntPtr CreateFtdiEventHandle()
        {
            // A load or entry-point failure is traced and turned into IntPtr.Zero, which
            // SafeHandleZeroOrMinusOneIsInvalid treats as invalid.
            try
            {
                return NativeMethods.NativeCreateFtdiEventHandle();
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(NativeMethods.NativeCreateFtdiEventHandle)} failed with {e}.");
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Waits on the UnixSafeHandleWithEvents payload for a given number of milliseconds to be set
        /// or timeouts expires.
        /// </summary>
        public static bool EventTimedWait(SafeHandle eventHandle, int timeoutSecs, int timeoutMs)
        {
            // Returns false both when the native wait reports failure and when the call itself
            // throws; callers cannot tell the two apart.
            try
            {
                return NativeMethods.NativeEventTimedWait(eventHandle, timeoutSecs, timeoutMs);
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(NativeMethods.NativeEventTimedWait)} failed with {e}.");
            }
            return false;
        }

        /// <summary>
        /// Sets an "event" that has been encapsulated into a SafeHandle as part of the pthread mutex
        /// pthread cond conditional variable wait mechanism.
        /// </summary>
        public static bool EventSignal(SafeHandle eventHandle)
        {
            try
            {
                return NativeMethods.NativeEventSignal(eventHandle);
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(NativeMethods.NativeEventSignal)} failed with {e}.");
            }
            return false;
        }


        /// <summary>
        /// Called from FtdiUnixSafeEventHandle.ReleaseHandle, so it must not throw; any exception
        /// becomes a traced false. It takes the raw handle, since a SafeHandle being released can
        /// no longer be passed to native code.
        /// </summary>
        public static bool DestroyFtdiEventHandle(IntPtr eventHandle)
        {
            try
            {
                return NativeMethods.NativeDestroyFtdiEventHandle(eventHandle);
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(NativeMethods.NativeDestroyFtdiEventHandle)} failed with {e}.");
            }
            return false;
        }

        //
        // Next methods are needed to check mono wrapper method consistency.
        // These must be checked early when the FtdiService shared library initializes.
        //
        public static float GetCurrentVersion()
        {
            // These fallbacks return 0.0f on failure, so a zero version means the library could
            // not be queried.
            try
            {
                return NativeMethods.NativeGetCurrentVersion();
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(NativeMethods.NativeGetCurrentVersion)} failed with {e}.");
            }
            return 0.0f;
        }

        public static float GetCompatibilityVersion()
        {
            try
            {
                return NativeMethods.NativeGetCompatibilityVersion();
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, $"{nameof(NativeMethods.NativeGetCompatibilityVersion)} failed with {e}.");
            }
            return 0.0f;
        }
    }
}
