/*
 * Each public wrapper checks the platform first and only then calls its private extern. Because &&
 * and ?: short-circuit, the extern, and so the DLL, is never reached off Windows, and the wrapper
 * returns false, zero or an empty POINT instead. Callers cannot tell a skipped call from a native
 * failure that returns the same value.
 */
using System;
using System.Runtime.InteropServices;

namespace Yahoo.Shared
{
    /// <summary>
    /// The Win32 calls the shared code makes. Off Windows each wrapper does nothing and reports
    /// failure, because the native libraries are not there.
    /// </summary>
    public static class Win32
    {
        /// <summary>
        /// The index GetWindowLong and SetWindowLong use to read or write a window's extended
        /// styles.
        /// </summary>
        public const int GWL_EXSTYLE = -20;
        public const int WS_EX_TRANSPARENT = 0x20;
        /// <summary>
        /// The null handle, used as the insert-after argument of SetWindowPos.
        /// </summary>
        public static readonly IntPtr HWND_TOP = IntPtr.Zero;

        /// <summary>
        /// Sequential layout keeps X then Y as two 32-bit ints, matching the native POINT that
        /// GetCursorPos fills.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;
        }

        private static bool IsWindows
        {
            // Only Win32NT counts, so Win32Windows and Unix-like platforms both take the
            // non-Windows path.
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }

        public static bool SetProcessWorkingSetSize(IntPtr hProcess, int dwMinimumWorkingSetSize, int dwMaximumWorkingSetSize)
        {
            return IsWindows && NativeSetProcessWorkingSetSize(hProcess, dwMinimumWorkingSetSize, dwMaximumWorkingSetSize);
        }

        public static int GetWindowLong(IntPtr hWnd, int nIndex)
        {
            return IsWindows ? NativeGetWindowLong(hWnd, nIndex) : 0;
        }

        public static int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong)
        {
            return IsWindows ? NativeSetWindowLong(hWnd, nIndex, dwNewLong) : 0;
        }

        public static bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags)
        {
            return IsWindows && NativeSetWindowPos(hWnd, hWndInsertAfter, X, Y, cx, cy, uFlags);
        }

        public static bool GetCursorPos(out POINT lpPoint)
        {
            // An out parameter must be set on every path, including the one that skips the native
            // call, so callers off Windows get (0, 0).
            lpPoint = new POINT();
            return IsWindows && NativeGetCursorPos(out lpPoint);
        }

        [DllImport("kernel32.dll", EntryPoint = "SetProcessWorkingSetSize")]
        private static extern bool NativeSetProcessWorkingSetSize(IntPtr hProcess, int dwMinimumWorkingSetSize, int dwMaximumWorkingSetSize);

        /// <summary>
        /// CharSet.Auto lets the runtime pick the ANSI or wide entry point of GetWindowLong, and
        /// SetWindowLong below does the same.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLong", CharSet = CharSet.Auto)]
        private static extern int NativeGetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong", CharSet = CharSet.Auto)]
        private static extern int NativeSetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        private static extern bool NativeSetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        [DllImport("user32.dll", EntryPoint = "GetCursorPos")]
        private static extern bool NativeGetCursorPos(out POINT lpPoint);
    }
}
