using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// The known skins and the current one. Making a skin current loads it; setting null unloads
    /// the current skin.
    /// </summary>
    public class SkinManager : ObservableCollection<SkinDefinition>
    {
        private static SkinManager _current = null;
        private SkinDefinition _currentSkin = null;

        public static SkinManager Current
        {
            get
            {
                if (_current == null)
                {
                    _current = new SkinManager();
                }
                return _current;
            }
        }

        public SkinDefinition CurrentSkin
        {
            get { return _currentSkin; }
            set
            {
                if (_currentSkin == value)
                {
                    return;
                }

                if (_currentSkin != null && _currentSkin.SkinObject != null)
                {
                    _currentSkin.SkinObject.Unload();
                }

                _currentSkin = value;

                if (_currentSkin != null && _currentSkin.SkinObject != null)
                {
                    _currentSkin.SkinObject.Load();
                }

                OnPropertyChanged(new PropertyChangedEventArgs("CurrentSkin"));
            }
        }

        public static void ShowUI(bool bVisible)
        {
            SkinDefinition skin = Current.CurrentSkin;
            if (skin != null && skin.SkinObject != null)
            {
                skin.SkinObject.ShowUI(bVisible);
            }
        }

        /// <summary>
        /// A string resource of the current skin (merged into the application's resources), or the
        /// fallback when there is no application yet or the key is not a string resource.
        /// </summary>
        public static string loadStringFromSkinResourceDictionary(string key, string fallback)
        {
            if (Application.Current == null)
            {
                return fallback;
            }

            string value = Application.Current.TryFindResource(key) as string;
            return value ?? fallback;
        }
    }
}
