using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// Desktop composition (glass). Where dwmapi is absent (before Vista, or no desktop window
    /// manager at all) composition counts as off and BlurClientArea does nothing.
    /// </summary>
    public class DesktopWindowManager
    {
        private static DesktopWindowManager _current = null;

        [StructLayout(LayoutKind.Sequential)]
        private struct MARGINS
        {
            public int cxLeftWidth;
            public int cxRightWidth;
            public int cyTopHeight;
            public int cyBottomHeight;
        }

        [DllImport("dwmapi.dll", PreserveSig = false)]
        private static extern bool DwmIsCompositionEnabled();

        [DllImport("dwmapi.dll", PreserveSig = false)]
        private static extern void DwmExtendFrameIntoClientArea(IntPtr hwnd, ref MARGINS margins);

        public static DesktopWindowManager Current
        {
            get
            {
                if (_current == null)
                {
                    _current = new DesktopWindowManager();
                }
                return _current;
            }
        }

        public bool IsCompositionEnabled
        {
            get
            {
                try
                {
                    return DwmIsCompositionEnabled();
                }
                catch (DllNotFoundException)
                {
                }
                catch (EntryPointNotFoundException)
                {
                }
                catch (COMException)
                {
                }
                return false;
            }
        }

        /// <summary>
        /// Extends the glass frame into the window's client area by the given margins. Needs the
        /// window's handle, so it is called from OnSourceInitialized or later.
        /// </summary>
        public static void BlurClientArea(Window window, Thickness margins)
        {
            if (window == null || !Current.IsCompositionEnabled)
            {
                return;
            }

            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            HwndSource source = HwndSource.FromHwnd(hwnd);
            if (source == null)
            {
                return;
            }

            // The glass shows only where WPF draws transparent.
            source.CompositionTarget.BackgroundColor = Colors.Transparent;

            MARGINS m = new MARGINS();
            m.cxLeftWidth = (int)margins.Left;
            m.cxRightWidth = (int)margins.Right;
            m.cyTopHeight = (int)margins.Top;
            m.cyBottomHeight = (int)margins.Bottom;
            try
            {
                DwmExtendFrameIntoClientArea(hwnd, ref m);
            }
            catch (COMException)
            {
            }
        }
    }
}
