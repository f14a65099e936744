using System.Collections.ObjectModel;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// The entries of the status menu.
    /// </summary>
    public class StatusMessages : ObservableCollection<StatusMessage>
    {
    }
}
