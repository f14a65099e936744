/*
 * Static helpers for the OS version, a hex MD5 digest of a string, and trimming the process
 * working set on the current thread's dispatcher. TrimWorkingSet queues one trim at SystemIdle
 * priority and ignores further calls until that trim runs. TrimWorkingSetDelayed starts a single
 * DispatcherTimer whose first tick clears it and calls TrimWorkingSet. CancelTrimWorkingSet stops
 * a pending timer. The static fields are read and written without locks.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Forms;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Forms = System.Windows.Forms;
using Drawing = System.Drawing;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace Yahoo.Shared
{
    public static class OSUtils
    {
        #region Switches

        public static System.Diagnostics.TraceSwitch TraceSwitch = new System.Diagnostics.TraceSwitch("DiabloTraceSwitch", "Diablo trace switch");

        #endregion

        #region OS version and type

        public static bool IsWindowsVistaOrHigher
        {
            get
            {
                // Major version 6 is Vista, and any later major version also passes.
                return Environment.OSVersion.Version.Major >= 6;
            }
        }

        #endregion

        #region String operations
        /// <summary>
        /// Returns a one-way hash, not reversible ciphertext: the MD5 of the UTF-16LE bytes of
        /// keystring.
        /// </summary>
        public static string EncryptString(string keystring)
        {
            UnicodeEncoding encoding = new UnicodeEncoding();
            byte[] tmpSource;
            byte[] tmpHash;

            tmpSource = encoding.GetBytes(keystring);
            MD5 md5 = MD5.Create();
            tmpHash = md5.ComputeHash(tmpSource);

            StringBuilder sOutput = new StringBuilder();
            for (int i = 0; i < tmpHash.Length; i++)
            {
                // "x2" writes each byte as two lowercase hex digits, so 10 becomes "0a" and the
                // 16-byte digest becomes 32 characters.
                sOutput.Append(tmpHash[i].ToString("x2"));
            }

            return sOutput.ToString();
        }
        #endregion

        #region Working set

        private static bool _trimWorkingSetAlreadyScheduled = false;

        public static void TrimWorkingSet()
        {
            if (_trimWorkingSetAlreadyScheduled)
                return;

            _trimWorkingSetAlreadyScheduled = true;

            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.SystemIdle, (ZeroArgDelegate)delegate()
            {
                // The flag is cleared when the queued work runs, so a later call can schedule
                // another trim.
                _trimWorkingSetAlreadyScheduled = false;
                // Passing -1 for both sizes is the Win32 request to remove as many pages as
                // possible from the working set.
                Win32.SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, -1, -1);
            });
        }

        #endregion


        #region Delayed working set
        private static DispatcherTimer _trimWorkingSetSizeTimer = null;

        public static void CancelTrimWorkingSet()
        {
            if (_trimWorkingSetSizeTimer != null)
            {
                _trimWorkingSetSizeTimer.Stop();
                _trimWorkingSetSizeTimer = null;
            }
        }

        public static void TrimWorkingSetDelayed(int milliseconds)
        {
            // While a timer is pending, repeated calls keep the first interval and ignore the new
            // milliseconds.
            if (_trimWorkingSetSizeTimer == null)
            {
                _trimWorkingSetSizeTimer = new DispatcherTimer();
                _trimWorkingSetSizeTimer.Interval = new TimeSpan(0, 0, 0, 0, milliseconds);
                _trimWorkingSetSizeTimer.Tick += new EventHandler(_trimWorkingSetSizeTimer_Tick);
                _trimWorkingSetSizeTimer.Start();
            }
        }

        private static void _trimWorkingSetSizeTimer_Tick(object sender, EventArgs e)
        {
            // Stopping and clearing the timer makes it fire once and lets a later
            // TrimWorkingSetDelayed create a fresh timer.
            _trimWorkingSetSizeTimer.Stop();
            _trimWorkingSetSizeTimer = null;
            TrimWorkingSet();
        }
        #endregion
    }
}
