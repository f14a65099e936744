using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// Base of the skins' windows: asks UserApprovesClose before closing, ends the application
    /// when a window with CausesAppShutdown closes, moves the window when it is dragged by its
    /// background and notes changes of desktop composition in DWMchanged.
    /// </summary>
    public class BaseWindow : Window, INotifyPropertyChanged
    {
        private const int WM_DWMCOMPOSITIONCHANGED = 0x031E;

        private bool _causesAppShutdown = false;
        private bool _dwmChanged = false;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// When true, closing this window shuts the application down.
        /// </summary>
        public bool CausesAppShutdown
        {
            get { return _causesAppShutdown; }
            set
            {
                if (_causesAppShutdown != value)
                {
                    _causesAppShutdown = value;
                    RaisePropertyChanged("CausesAppShutdown");
                }
            }
        }

        /// <summary>
        /// Set when desktop composition was switched on or off while the window existed.
        /// </summary>
        public bool DWMchanged
        {
            get { return _dwmChanged; }
            set
            {
                if (_dwmChanged != value)
                {
                    _dwmChanged = value;
                    RaisePropertyChanged("DWMchanged");
                }
            }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Asked when the window is about to close; false keeps it open.
        /// </summary>
        protected virtual bool UserApprovesClose()
        {
            return true;
        }

        /// <summary>
        /// Called after the user has dragged the window to a new place.
        /// </summary>
        protected virtual void OnDragMoveComplete()
        {
        }

        /// <summary>
        /// Shows the window and takes it out of the minimized state.
        /// </summary>
        public void ShowRestored()
        {
            Show();
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                source.AddHook(new HwndSourceHook(WndProc));
            }
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_DWMCOMPOSITIONCHANGED)
            {
                DWMchanged = true;
            }
            return IntPtr.Zero;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // Clicks that a control inside the window took are not drags.
            if (!e.Handled && e.ButtonState == MouseButtonState.Pressed)
            {
                DragMove();
                OnDragMoveComplete();
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            if (!e.Cancel && !UserApprovesClose())
            {
                e.Cancel = true;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            if (CausesAppShutdown && Application.Current != null)
            {
                Application.Current.Shutdown();
            }
        }
    }
}
