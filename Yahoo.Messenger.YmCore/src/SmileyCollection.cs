using System.Collections.ObjectModel;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// A list of smileys. A new collection starts with the smileys SmileyManager has loaded.
    /// </summary>
    public class SmileyCollection : ObservableCollection<Smiley>
    {
        public SmileyCollection()
        {
            foreach (Smiley smiley in SmileyManager.Smileys)
            {
                Add(smiley);
            }
        }
    }
}
