using System;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// A view that reports when it starts and finishes rebuilding its items.
    /// </summary>
    public interface INotifyViewRefresh
    {
        event EventHandler BeginRefresh;
        event EventHandler RefreshComplete;
    }
}
