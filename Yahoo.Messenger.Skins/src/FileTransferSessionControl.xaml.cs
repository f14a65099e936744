/*
 * Window for one file transfer, built from the file-transfer message of a conversation. The static
 * ShowSessions scans a conversation's messages and opens one window for each session not yet
 * shown, and BeginNewFileTransfer starts an outgoing transfer through the conversation's channel.
 * Each window subscribes to its session's PropertyChanged and redraws through UpdateState on every
 * state or progress change, unsubscribing when it closes. The buttons call the channel's accept,
 * decline or cancel methods with a fresh YCPError and show a message box only if the call reports
 * failure; the new state then comes back through the session event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using BralaNex;
using Yahoo.Messenger.YmCore;

namespace Yahoo.Messenger.Skins
{
    /// <summary>
    /// One file transfer of a conversation, sent or received: the files, the state and the
    /// progress. The receiver accepts into a folder or declines; either side can cancel until the
    /// transfer ends.
    /// </summary>
    public partial class FileTransferSessionControl : Window
    {
        /// <summary>
        /// Asks for files and sends them to the DiabloUser given as parameter.
        /// </summary>
        public static ICommand BeginNewFileTransferCommand = new SendFileCommand();

        // The transfers that already have a window, so a conversation shown again opens none twice.
        private static List<IInviteSession> _shownSessions = new List<IInviteSession>();

        /// <summary>
        /// The invitation message, handed back to the channel when accepting or declining.
        /// </summary>
        private IFileTransferMessage _invite;
        private YahooFileTransferInviteSession _session;

        public FileTransferSessionControl(Conversation conversation, IFileTransferMessage invite)
        {
            InitializeComponent();

            _invite = invite;
            // Cast with as; ShowSessions constructs windows only for messages whose session is
            // this type, which the next line relies on.
            _session = invite.session as YahooFileTransferInviteSession;
            _session.PropertyChanged += new PropertyChangedEventHandler(Session_PropertyChanged);

            // Incoming names the sender and outgoing the recipient, both being the conversation's
            // other party.
            tbHeader.Text = String.Format(_session.isIncoming ? "{0} wants to send you:" : "Sending to {0}:", conversation.OtherParty.DisplayText);
            tbFiles.Text = String.Join(Environment.NewLine, _session.fileNames);

            // Draws the starting state before any session event arrives.
            UpdateState();
        }

        /// <summary>
        /// Invites the user to take the files through the conversation's file transfer channel.
        /// The invitation comes back as a message of the conversation, which shows its window.
        /// </summary>
        public static void BeginNewFileTransfer(DiabloUser user, Window owner, ArrayList filePaths)
        {
            Conversation conversation = SessionManager.Current.Conversations.FindOrCreateConversation(user);
            // A default YCPError means success, so it cannot show a skipped call; that is why the
            // null checks are repeated in the failure test below.
            YCPError error = new YCPError();

            if (conversation != null && conversation.FileTransferChannel != null)
            {
                conversation.FileTransferChannel.beginNewFileTransfer(filePaths, ref error);
            }

            if (conversation == null || conversation.FileTransferChannel == null || !error.Succeeded())
            {
                StyledMessageBox.Show(owner, String.Format("The files could not be sent to {0}.", user.DisplayText), "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Opens a window, owned by the conversation's window, for each file transfer of the
        /// conversation that has none yet.
        /// </summary>
        public static void ShowSessions(Conversation conversation, Window owner)
        {
            foreach (Message message in conversation.Messages)
            {
                // Only a FileTransferMessage wrapping an IFileTransferMessage with a
                // YahooFileTransferInviteSession qualifies.
                IFileTransferMessage invite = message.OriginalPELRAREXMessage as IFileTransferMessage;

                if (message is FileTransferMessage && invite != null && invite.session is YahooFileTransferInviteSession && !_shownSessions.Contains(invite.session))
                {
                    // Recorded before the window is built; the list is static and nothing here
                    // removes entries, so a session gets at most one window for the life of the
                    // process, even after that window closes.
                    _shownSessions.Add(invite.session);

                    FileTransferSessionControl window = new FileTransferSessionControl(conversation, invite);
                    // Owned by the conversation window, so it stays above that window.
                    window.Owner = owner;
                    window.Show();
                }
            }
        }

        private void Session_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateState();
        }

        private void UpdateState()
        {
            InviteSessionState state = _session.inviteSessionState;

            // Cast to double before dividing so the fraction is not truncated, for example 512 of
            // 2048 bytes gives 0.25; a zero total shows 0 instead of dividing.
            pbProgress.Value = _session.totalBytes > 0 ? (double)_session.bytesTransferred / _session.totalBytes : 0;

            // Accept and Decline only while invited; Cancel only while the invite is sent or the
            // transfer runs.
            btnAccept.Visibility = state == InviteSessionState.ISS_INVITED ? Visibility.Visible : Visibility.Collapsed;
            btnDecline.Visibility = btnAccept.Visibility;
            btnCancel.Visibility = (state == InviteSessionState.ISS_INVITESENT || state == InviteSessionState.ISS_ACCEPTED) ? Visibility.Visible : Visibility.Collapsed;

            switch (state)
            {
                case InviteSessionState.ISS_INVITED:
                    tbState.Text = "Accept to choose a folder for the files.";
                    break;
                case InviteSessionState.ISS_INVITESENT:
                    tbState.Text = "Waiting for the other party to accept...";
                    break;
                case InviteSessionState.ISS_ACCEPTED:
                    // Whole kilobytes by integer division, so 1500 of 4096 bytes reads 1 of 4 KB.
                    tbState.Text = String.Format("Transferring... {0} of {1} KB", _session.bytesTransferred / 1024, _session.totalBytes / 1024);
                    break;
                case InviteSessionState.ISS_COMPLETED:
                    // The receiver's folder is taken from the first target path, which exists once
                    // the invite was accepted.
                    tbState.Text = _session.isIncoming
                        ? String.Format("Transfer complete. The files are in {0}", Path.GetDirectoryName(_session.filePaths[0]))
                        : "Transfer complete.";
                    break;
                case InviteSessionState.ISS_DECLINED:
                    tbState.Text = "The transfer was declined.";
                    break;
                // Every other state, cancellation included, lands here; a reason such as offline
                // is appended when the session has one.
                default:
                    tbState.Text = String.IsNullOrEmpty(_session.cancelReason)
                        ? "The transfer was cancelled."
                        : String.Format("The transfer was cancelled ({0}).", _session.cancelReason);
                    break;
            }
        }

        private void Accept_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = "Save the files in:";
            dialog.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

            // A dismissed dialog does nothing and the invite stays pending.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                YCPError error = new YCPError();
                ((IFileTransferChannel)_session.channel).acceptInvite(_invite, dialog.SelectedPath, ref error);
                // On success the window changes only when the session raises its event.
                ShowError(error, "The files cannot be saved in that folder.");
            }
        }

        private void Decline_Click(object sender, RoutedEventArgs e)
        {
            YCPError error = new YCPError();
            ((IFileTransferChannel)_session.channel).declineInvite(_invite, ref error);
            ShowError(error, "The transfer could not be declined.");
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            YCPError error = new YCPError();
            // cancelSession is on the channel interface the session exposes, so no cast is needed
            // here.
            _session.channel.cancelSession(_session, ref error);
            ShowError(error, "The transfer could not be cancelled.");
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Shared by the three buttons.
        /// </summary>
        private void ShowError(YCPError error, string message)
        {
            if (!error.Succeeded())
            {
                StyledMessageBox.Show(this, message, "", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Removing an equal delegate detaches the handler, so later session changes no longer
            // reach this closed window.
            _session.PropertyChanged -= new PropertyChangedEventHandler(Session_PropertyChanged);
        }
    }
}
