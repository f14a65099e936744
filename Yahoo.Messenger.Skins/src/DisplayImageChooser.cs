using System;
using System.Windows;
using System.Windows.Controls;
using Yahoo.SharedWPF;
using Yahoo.Messenger.YmCore;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;

namespace Yahoo.Messenger.Skins
{
    /// <summary>
    /// Popup control for Display Image selection
    /// </summary>
    public partial class DisplayImageChooser : PopupControl
    {
        #region Data Members

        /// <summary>
        /// Each current value has an original twin. OnOpened sets both from the user, and OnClosed
        /// saves only if a pair differs.
        /// </summary>
        BralaNex.DisplayType _displayType = BralaNex.DisplayType.NOIMAGE;
        BralaNex.DisplayType _originalDisplayType = BralaNex.DisplayType.NOIMAGE;
        String _customDisplayImageFile = String.Empty; // Persists the an YID's display image file thru the lifetime of the Popup control
        String _originalCustomDisplayImageFile = String.Empty;

        /// <summary>
        /// This one instance lives as long as the control. DisplayImage exposes it, and setting
        /// UriString changes the preview.
        /// </summary>
        ImageSourceHelper _displayImageSource = new ImageSourceHelper(); // "Persisted" Image Source used for preview purposes

        #endregion Data Members

        #region Construction

        public DisplayImageChooser()
        {
            // Required to initialize variables
            InitializeComponent();
        }

        #endregion Construction

        #region Overrides

        /// <summary>
        /// Raises the System.Windows.FrameworkElement.Initialized event. This method is invoked whenever IsInitialized is set to true internally.
        /// </summary>
        /// <param name="e">The System.Windows.RoutedEventArgs that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        /// <summary>
        /// Raised when IsOpen is set to true. Restores an YID's display image setting to that specified in the options prefs
        /// </summary>
        /// <param name="e"></param>
        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
                
            // These snapshots are what OnClosed compares against, so the user's state is read
            // again on every open.
            _originalDisplayType = _displayType = SessionManager.Current.CurrentUser.DisplayType;
            _originalCustomDisplayImageFile = _customDisplayImageFile = this.DisplayImage.UriString = SessionManager.Current.CurrentUser.CustomDisplayImageFile;

            // Any display type other than the two below leaves the No Image radio selected.
            RadioButton radio = this.radio_NoImage;

            switch (SessionManager.Current.CurrentUser.DisplayType)
            {
                case BralaNex.DisplayType.DISPLAYIMAGE:
                    radio = this.radio_ShowImage;
                    break;
                case BralaNex.DisplayType.BUDDYICON:
                    radio = this.radio_ShowAvatar;
                    break;
            }

            radio.IsChecked = true; // Needed in case its already checked, since the handler wont fire
            radio.Focus();
        }

        /// <summary>
        /// Closing is the only place the choice is saved. Double-clicking a radio closes the popup,
        /// so it commits too.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // If the file has changed or the display option has, update the user
            // Otherwise do not do anything, even if user clicks apply

            if (_customDisplayImageFile != _originalCustomDisplayImageFile || _displayType != _originalDisplayType)
            {
                if (SessionManager.Current.CurrentUser != null)
                {
                    // A custom file is saved only when the image radio is the final choice. With
                    // any other type, only DisplayType is written and a browsed file is dropped.
                    if (_displayType == BralaNex.DisplayType.DISPLAYIMAGE)
                    {
                        SessionManager.Current.CurrentUser.DisplayImageFile = _customDisplayImageFile; // This will toggle display type to image, so set it after
                    }
                    else
                    {
                        SessionManager.Current.CurrentUser.DisplayType = _displayType;
                    }
                }
            }
            else
            {
                // Set the preview properties to null if nothings have changed.
                SessionManager.Current.CurrentUser.PreviewDisplayType = null;
                SessionManager.Current.CurrentUser.PreviewDisplayImageFile = null;
            }

            base.OnClosed(e);
        }

        #endregion Overrides

        #region Event Handlers

        /// <summary>
        /// Raised when the state of any radio button changes. Refreshes this popup control with the
        /// appropriate state of this display image chooser
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Each radio's Tag must exactly match a DisplayType member name. Enum.Parse is
            // case-sensitive and throws on an unknown name.
            _displayType = (BralaNex.DisplayType) Enum.Parse(typeof(BralaNex.DisplayType), (sender as RadioButton).Tag as string);

            // Update preview state with changes
            if (SessionManager.Current.CurrentUser != null)
            {
                // This only drives the preview. The user's real DisplayType is written in
                // OnClosed.
                SessionManager.Current.CurrentUser.PreviewDisplayType = _displayType;
            }
        }

        /// <summary>
        /// Raised when any of the radio buttons has been double clicked. This is
        /// to ensure Select/Check behavior of the radio buttons.
        /// </summary>
        private void Button_DoubleClick(object sender, RoutedEventArgs e)
        {
            this.IsOpen = false;
        }

        /// <summary>
        /// Raised when user wants to open the file dialog and choose a display user file
        /// </summary>
        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog browseDialog = new OpenFileDialog();

            browseDialog.CheckFileExists = true;
            browseDialog.CheckPathExists = true;
            string allImageFiles = "*.BMP;*.ICO;*.GIF;*.JPG;*.JPEG;*.PNG;*.TIF;*.TIFF";
            browseDialog.Filter = String.Format("Image Files({0})|{0}|All files (*.*)|*.*", allImageFiles); 
            browseDialog.FilterIndex = 0;
            browseDialog.Multiselect = false;
            browseDialog.ValidateNames = true;

            // Auto-close is switched off and the content disabled while the modal dialog runs, so
            // focus moving to the dialog does not close or alter the popup. Both are restored
            // afterwards.
            PopupControl.AutoCloseMode autoClose = this.AutoClose;
            this.AutoClose = PopupControl.AutoCloseMode.None;
            this.Child.IsEnabled = false;
            bool? result = browseDialog.ShowDialog(Window.GetWindow(this));
            this.Child.IsEnabled = true;
            this.AutoClose = autoClose;

            // A null or false result means the dialog was cancelled, and the previous file stays.
            if (result.HasValue && result.Value)
            {
                // Picking a file does not check the image radio. It is saved only if that radio is
                // selected at close.
                _customDisplayImageFile = this.DisplayImage.UriString = browseDialog.FileName;

                // Update preview state with changes
                SessionManager.Current.CurrentUser.PreviewDisplayImageFile = _customDisplayImageFile;
            }
        }

        #endregion Event Handlers

        #region Properties

        public ImageSourceHelper DisplayImage
        {
            get { return _displayImageSource; }
        }

        #endregion Properties
    }
}
