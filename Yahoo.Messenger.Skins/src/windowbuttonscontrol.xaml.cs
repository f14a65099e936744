/*
 * Hosts the window's buttons and shows the feedback button only when a non-empty feedback URL is
 * stored for the current user in the registry.
 */
namespace Yahoo.Messenger.Skins
{
	using System.Security.Permissions;
	using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using Yahoo.Messenger.YmCore;
    using Yahoo.Shared;
    using Microsoft.Win32;

	public partial class WindowButtonsControl : System.Windows.Controls.UserControl
	{
		public WindowButtonsControl()
		{
			this.InitializeComponent();
		}

        /// <summary>
        /// Reads FeedbackUrl from HKEY_CURRENT_USER under Software\Yahoo\MessengerForVista, opened
        /// read-only. The button gets the URL as its CommandParameter and is made visible only when
        /// the key exists, the value is a string and that string is not empty. A missing key, a
        /// missing value (returned as the empty-string default), a non-string value or a sender
        /// that is not a ButtonBase leaves the button as the markup set it.
        /// </summary>
        private void FeedbackButton_Loaded(object sender, RoutedEventArgs e)
        {
            // This is set through the installer.
            RegistryKey feedbackkey = Registry.CurrentUser.OpenSubKey(@"Software\Yahoo\MessengerForVista", false);
            if (feedbackkey != null)
            {
                object val = feedbackkey.GetValue(@"FeedbackUrl", string.Empty);
                // The key is closed right after the value is read, before any UI work, and on
                // every path once it has been opened.
                feedbackkey.Close();
                if (val is string)
                {
                    string url = (string)val;
                    if (!string.IsNullOrEmpty(url))
                    {
                        ButtonBase feedbackButton = sender as ButtonBase;
                        if (feedbackButton != null)
                        {
                            feedbackButton.CommandParameter = url;
                            feedbackButton.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
        }
        #region Public Calls and Properties
		#region Properties
		#endregion

		#region Methods
		#endregion
		#endregion

		#region Private Calls and Properties
		#region Properties
		#endregion

		#region Methods
		#endregion
		#endregion
	}
}
