using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using System.Security.Permissions;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using BralaNex;
using Yahoo.Messenger.YmCore;

namespace Yahoo.Messenger.Skins
{
    /// <summary>
    /// Interaction logic for AboutDialogControl.xaml
    /// </summary>
    public partial class AboutDialogControl : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Declared here but not read or written anywhere in this class.
        /// </summary>
        private Button _moveButton = null;
        /// <summary>
        /// Filled once in the constructor and read by both TextBlock Loaded handlers.
        /// </summary>
        private FileVersionInfo _appFileVersionInfo;
        /// <summary>
        /// Kept so the Activated handler can be detached later, both when the parent is replaced
        /// and when this dialog unloads.
        /// </summary>
        private BaseWindow _parentWindow = null;

        #region INotifyPropertyChange MEMBERS
        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
        #endregion

        public AboutDialogControl()
        {
            InitializeComponent();

            // Routes ApplicationCommands.Close to this window, so any element inside that raises
            // Close shuts the dialog.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, Close_Executed));

            this.Unloaded += new RoutedEventHandler(AboutDialogControl_Unloaded);

            // Obtain version information from assembly
            this._appFileVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
        }

        /// <summary>
        /// Detaches from the parent so the parent no longer reactivates this dialog after it has
        /// unloaded.
        /// </summary>
        void AboutDialogControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_parentWindow != null)
            {
                // A new delegate still removes the earlier subscription, because delegate equality
                // compares the target and the method.
                _parentWindow.Activated -= new EventHandler(_parentWindow_Activated);
            }
        }

        void _parentWindow_Activated(object sender, EventArgs e)
        {
            this.Activate();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Calls the guarded DragMove below rather than the base one directly.
            DragMove();
        }

        private void Close_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// OnCancel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnCancel(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// DragMove
        /// </summary>
        public void DragMove()
        {
            // Window.DragMove throws InvalidOperationException unless the left button is down, so
            // the check avoids that exception when the press has already ended.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                base.DragMove();
            }
        }

        /// <summary>
        /// Handle the Loaded Event the resulting TextBlock for the Title
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnTitleTextBlockLoaded(object sender, EventArgs e)
        {
            // If either the product name or the file version is empty, the title keeps whatever
            // text the XAML gave it.
            if (this._appFileVersionInfo.ProductName != string.Empty && this._appFileVersionInfo.FileVersion != string.Empty)
            {
                TextBlock title = sender as TextBlock;

                if (title != null)
                {
                   // For example, product "Messenger" with version "1.0" gives "Messenger (1.0)".
                   title.Text = string.Format("{0} ({1})", this._appFileVersionInfo.ProductName, this._appFileVersionInfo.FileVersion);
                }
            }
        }

        /// <summary>
        /// Handle the Loaded Event the resulting TextBlock for the Copyrigth
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnCopyrightTextBlockLoaded(object sender, EventArgs e)
        {
            TextBlock copyright = sender as TextBlock;

            if (this._appFileVersionInfo.LegalCopyright != string.Empty && copyright != null)
            {
                copyright.Text = this._appFileVersionInfo.LegalCopyright;
            }
        }

        // ParentWindow property
        public BaseWindow ParentWindow
        {
            get { return _parentWindow; }
            set
            {
                // The handler is removed from the old parent before the field changes, so at most
                // one parent drives activation.
                if (_parentWindow != null)
                    _parentWindow.Activated -= new EventHandler(_parentWindow_Activated);

                _parentWindow = value;
                if (_parentWindow != null)
                    _parentWindow.Activated += new EventHandler(_parentWindow_Activated);

                RaisePropertyChanged("ParentWindow");
            }
        }
    }
}
