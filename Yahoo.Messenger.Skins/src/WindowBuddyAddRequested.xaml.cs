/*
 * Shows another user's request to add the current user to their Messenger list and sends the
 * answer through SessionManager.Current. Text elements fill themselves from skin strings with
 * English fallbacks when they load, using the requester's name, id and optional message from Args,
 * which must be set before loading. The Loaded handlers of the two radio buttons and the reason
 * text box store those controls in fields, and Finish reads them later. Allow accepts the request,
 * Do not allow declines it with the typed reason, and with neither checked nothing is sent. Return
 * triggers Finish, the window can be dragged with the left button, and it is checked for being in
 * view after size changes.
 */
namespace Yahoo.Messenger.Skins
{
	using System;
	using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Yahoo.Messenger.Skins;
    using Yahoo.Messenger.YmCore;
    using Yahoo.Shared;
    using Yahoo.SharedWPF;
    using BralaNex;

	public partial class WindowBuddyAddRequested : Window
	{
        #region Construction
        public WindowBuddyAddRequested()
		{
			this.InitializeComponent();
		}


        # region Private
        /// <summary>
        /// Request details. When null, the message text is left unset and the says line is
        /// collapsed.
        /// </summary>
        private BuddyAddRequestedArgs _Args;
        #endregion
		#endregion

		#region Public Calls and Properties
        public BuddyAddRequestedArgs Args
        {
            get { return _Args; }
            set { _Args = value; }
        }
		#endregion
 
		#region Private Calls and Properties
        /// <summary>
        /// Filled by the Loaded handlers below and read by Finish; they stay null until those
        /// controls have loaded.
        /// </summary>
        private RadioButton radioButtonAllow;
        private RadioButton radioButtonDisallow;
        private TextBox textBoxDisallowReason;
		#region Properties
        #endregion
        #region Event Handlers
        
        #region Loaded Events
        private void OnTextBlockMessageLoaded(object sender, EventArgs args)
        {
            TextBlock tbMessage = sender as TextBlock;
            if (Args != null && Args.user != null)
            {
                // For example, first name A, last name B and id c give "A B (c)", which fills the
                // {0} of the skin string.
                string userAndId = string.Format("{0} {1} ({2})", Args.firstName, Args.lastName, Args.user.yahooUserId);
                string messageString = SkinManager.loadStringFromSkinResourceDictionary("BuddyAddRequested", "{0} would like to add you to his or her Messenger List.");
                tbMessage.Text = String.Format(messageString, userAndId);
            }

        }

        private void OnTextBlockSaysLoaded(object sender, EventArgs args)
        {
            TextBlock tbSays = sender as TextBlock;
            if (Args != null && Args.user != null && !String.IsNullOrEmpty(Args.message))
            {
                // show the buddy's message
                string sFormat = SkinManager.loadStringFromSkinResourceDictionary("BuddyAddReqeuestedSays", "{0} says: {1}");
                tbSays.Text = String.Format(sFormat, Args.user.yahooUserId, Args.message);
            }
            else
            {
                // With no user or an empty message, the line is collapsed so it takes no space.
                tbSays.Visibility = Visibility.Collapsed;
            }
        
        }

        private void OnTextBlockPromptLoaded(object sender, EventArgs args)
        {
            TextBlock tbPrompt = sender as TextBlock;
            tbPrompt.Text = SkinManager.loadStringFromSkinResourceDictionary("BuddyAddRequestedPrompt", "What do you want to do?");
        }

        private void OnTextBlockHeaderLoaded(object sender, EventArgs args)
        {
            TextBlock tbHeader = sender as TextBlock;
            tbHeader.Text =  SkinManager.loadStringFromSkinResourceDictionary("BuddyAddRequestedHeader", "Add to Messenger List Request");
        }

        private void OnTextBoxDisallowReasonLoaded(object sender, EventArgs args)
        {
            textBoxDisallowReason = sender as TextBox;
            
            // These handlers are attached on each load and removed in the Unloaded handler, so
            // every attach is paired with a removal when the text box leaves the tree.
            textBoxDisallowReason.Unloaded += new RoutedEventHandler(textBoxDisallowReason_Unloaded);
            textBoxDisallowReason.MouseDown += new MouseButtonEventHandler(textBoxDisallowReason_MouseDown);
            textBoxDisallowReason.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(textBoxDisallowReason_PreviewMouseLeftButtonDown);
        }

        void textBoxDisallowReason_Unloaded(object sender, RoutedEventArgs e)
        {
            textBoxDisallowReason.Unloaded -= new RoutedEventHandler(textBoxDisallowReason_Unloaded);
            textBoxDisallowReason.MouseDown -= new MouseButtonEventHandler(textBoxDisallowReason_MouseDown);
            textBoxDisallowReason.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(textBoxDisallowReason_PreviewMouseLeftButtonDown);
        }

        void textBoxDisallowReason_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // This is a Preview handler, so it runs before the text box handles the press. It
            // activates the window, which for a window is the window itself, and then gives the
            // window focus.
            Window win = Window.GetWindow(this);
            if (win != null)
            {
                win.Activate();
            }
            this.Focus();
        }

        void textBoxDisallowReason_MouseDown(object sender, MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
        }

        private void OnTextBlockDisallowReasonLabelLoaded(object sender, EventArgs args)
        {
            TextBlock tbLabel = sender as TextBlock;
            tbLabel.Text = SkinManager.loadStringFromSkinResourceDictionary("BuddyAddRequestedDenyReasonLabel", "Enter a message describing why you are declining the request, or to ask for more information (optional):");
        }

        private void OnButtonFinishLoaded(object sender, EventArgs args)
        {
            Button finishButton = sender as Button;
            finishButton.Content = SkinManager.loadStringFromSkinResourceDictionary("ButtonFinish", "Finish");
        }

        private void OnRadioButtonAllowLoaded(object sender, EventArgs args)
        {
            RadioButton button = sender as RadioButton;
            button.Content = SkinManager.loadStringFromSkinResourceDictionary("BuddyAddRequestedAllow", "Allow");
            radioButtonAllow = button;
        }

        private void OnRadioButtonDisallowLoaded(object sender, EventArgs args)
        {
            RadioButton button = sender as RadioButton;
            button.Content = SkinManager.loadStringFromSkinResourceDictionary("BuddyAddRequestedDisallow", "Do not allow");
            radioButtonDisallow = button;
        }
        #endregion
        #region Button and Command Events
		
        /// <summary>
        /// Closes first and then acts on the choice read from the stored fields. Allow is checked
        /// first and returns, so Disallow is looked at only when Allow is not checked. A decline
        /// sends the text box contents as the reason, which may be empty.
        /// </summary>
        private void Finish(object sender, EventArgs args) 
        {
            Close();
            // With no user, nothing is sent, though the window has already closed.
            if (Args.user != null)
            {
                if (radioButtonAllow.IsChecked.HasValue && radioButtonAllow.IsChecked.Value == true)
                {
                    SessionManager.Current.acceptBuddyRequest(Args.user);
                    return;
                }
                if (radioButtonDisallow.IsChecked.HasValue && radioButtonDisallow.IsChecked.Value == true)
                {
                    SessionManager.Current.declineBuddyRequest(Args.user, textBoxDisallowReason.Text);
                }
            }
        }

        private void OnCancel(object sender, EventArgs args) 
        {            
            Close();            
        }
        #endregion
        #endregion
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Return)
            {
                // Return acts like the Finish button. The sender is the window and args is null,
                // and Finish reads neither.
                Finish(this, null);
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            DragMove();

        }
        /// <summary>
        /// Shadows Window.DragMove so that it is only called while the left button is actually
        /// held, which the base method requires.
        /// </summary>
        public void DragMove()
        {
            if (System.Windows.Input.Mouse.LeftButton == MouseButtonState.Pressed)
            {
                base.DragMove();
            }
        }
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            // Size changes before the window has loaded are ignored; later ones call the helper
            // that keeps the window in view.
            if (this.IsLoaded)
            {
                WpfUtils.EnsureWindowIsInView(this, false);
            }
        }
		#endregion
	}
}
