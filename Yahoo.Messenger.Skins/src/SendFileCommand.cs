/*
 * Works as a plain ICommand, not a routed one: the parameter is the user, and Execute shows a
 * multi-select open-file dialog and hands the chosen paths, with Application.Current.MainWindow,
 * to FileTransferSessionControl.BeginNewFileTransfer.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using Yahoo.Messenger.YmCore;

namespace Yahoo.Messenger.Skins
{
    /// <summary>
    /// FileTransferSessionControl.BeginNewFileTransferCommand: asks for the files to send to the
    /// user given as parameter and sends them. Only online users who can take files qualify.
    /// </summary>
    public class SendFileCommand : ICommand
    {
        /// <summary>
        /// Forwarding to RequerySuggested makes WPF ask CanExecute again after input or focus
        /// changes.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            DiabloUser user = parameter as DiabloUser;
            return user != null && user.IsOnline && user.IsCapableOf(BralaNex.Capabilities.CAPABILITY_FILE_TRANSFER);
        }

        public void Execute(object parameter)
        {
            DiabloUser user = parameter as DiabloUser;

            // Execute may be called without CanExecute, so a null or incapable user returns before
            // any dialog opens.
            if (!CanExecute(user))
            {
                return;
            }

            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = true;
            dialog.CheckFileExists = true;

            // Cancel gives false, and nothing is sent.
            if (dialog.ShowDialog() == true)
            {
                FileTransferSessionControl.BeginNewFileTransfer(user, Application.Current.MainWindow, new ArrayList(dialog.FileNames));
            }
        }
    }
}
