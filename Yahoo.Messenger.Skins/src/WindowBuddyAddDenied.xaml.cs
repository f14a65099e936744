/*
 * Shows a window telling the user that someone declined their request to be added to a Messenger
 * list. Each text element fills itself from a skin string, with an English fallback, when it
 * loads. The texts read the sender from Args, so Args must be set before the window's content
 * loads. When the decliner sent a message, the message line is shown and the window grows by 60
 * units upward. The window can be dragged with the left button and closed with Escape, and it is
 * checked for being in view whenever its size changes after loading.
 */
namespace Yahoo.Messenger.Skins
{
	using System;
	using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Yahoo.Messenger.YmCore;
    using BralaNex;
    using Yahoo.Shared;
    using Yahoo.SharedWPF;

	public partial class WindowBuddyAddDenied : Window
	{

        /// <summary>
        /// Request details. Null is allowed: the main message then falls back to "User" and the
        /// says line is left as the markup set it.
        /// </summary>
        public BuddyAddDeniedArgs Args
        {
            get
            {
                return _args;
            }
            set
            {
                _args = value;
            }
        }

        #region Construction
        public WindowBuddyAddDenied()
		{
			this.InitializeComponent();
		}

        public void OnClose(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            DragMove();

        }
        /// <summary>
        /// Shadows Window.DragMove, which throws InvalidOperationException unless the left button
        /// is down. The check means the mouse handler never calls it without the button held.
        /// </summary>
        public void DragMove()
        {
            if (System.Windows.Input.Mouse.LeftButton == MouseButtonState.Pressed)
            {
                base.DragMove();
            }
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        public void btnClose_Loaded(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                btn.Content = SkinManager.loadStringFromSkinResourceDictionary("BuddyAddRequestDeniedClose", "Close");
            }
        }

        public void TextBlock_Header_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock tb = sender as TextBlock;
            if (tb != null)
            { 
                tb.Text = SkinManager.loadStringFromSkinResourceDictionary("BuddyAddRequestDeniedHeader", "Add to Yahoo! Messenger List Request Denied");
            }
        }

        public void TextBlock_Says_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock tb = sender as TextBlock;
            // The line is filled and shown only when there is both a user and a non-empty message;
            // otherwise it keeps whatever visibility the markup gives it.
            if (   tb != null
                && Args != null
                && Args.user != null
                && !String.IsNullOrEmpty(Args.message) )
            {
                string sFormat = SkinManager.loadStringFromSkinResourceDictionary("BuddyAddRequestDeniedSays", "{0} says: {1}");
                tb.Text = String.Format(sFormat, Args.user.yahooUserId, Args.message);
                tb.Visibility = Visibility.Visible;
                // Growing by 60 while moving Top up by 60 keeps the bottom edge in place. For
                // example, Top 400 with Height 200 becomes Top 340 with Height 260, and the window
                // still ends at 600.
                Height += 60;
                Top -= 60;
            }
        }

        public void TextBlock_Message_Loaded(object sender, RoutedEventArgs e)
        {
            TextBlock tb = sender as TextBlock;
            if (tb != null)
            {
                string sFormat = SkinManager.loadStringFromSkinResourceDictionary("BuddyAddRequestDeniedMessage", "{0} has denied your request to add them to your Yahoo! Messenger List.");
                // Falls back to the word "User" when no Args or no user were given.
                tb.Text = String.Format(sFormat, (Args != null && Args.user != null) ? Args.user.yahooUserId : "User");
            }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            // Skipped before the window has loaded; after that, every size change calls the helper
            // that keeps the window in view.
            if (this.IsLoaded)
            {
                WpfUtils.EnsureWindowIsInView(this, false);
            }
        }
        #endregion
        #region Private
        private BuddyAddDeniedArgs _args;
        #endregion
    }
}
