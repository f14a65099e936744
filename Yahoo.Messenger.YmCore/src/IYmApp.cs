using System.Windows;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// What the running application offers to its parts beyond YmAppBase.
    /// </summary>
    public interface IYmApp
    {
        /// <summary>
        /// Returns the first open window with this Name, or null.
        /// </summary>
        Window FindWindow(string name);
    }
}
