using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;

using Yahoo.Shared;

namespace Yahoo.Messenger.YmCore.Preferences
{
    /// <summary>
    /// Common base of the preference sets. Each set keeps its values as text in
    /// "&lt;type name&gt;.xml" under Application.LocalUserAppDataPath; a value never set has its
    /// default. Every set registers with PreferencesController so that ResetAllPreferences
    /// reaches it.
    /// </summary>
    public abstract class PreferencesBase : INotifyPropertyChangedImpl
    {
        private SerializableDictionary<string, string> _values;

        /// <summary>
        /// Raised after Reset has put every value back to its default.
        /// </summary>
        public event EventHandler SettingsReset;

        protected PreferencesBase()
        {
            Load();
            PreferencesController.Register( this );
        }

        private string FileName
        {
            get { return Path.Combine( System.Windows.Forms.Application.LocalUserAppDataPath, GetType().Name + ".xml" ); }
        }

        /// <summary>
        /// Reads the stored values; a missing or unreadable file gives the defaults.
        /// </summary>
        protected void Load()
        {
            _values = new SerializableDictionary<string, string>();
            if ( File.Exists( FileName ) )
            {
                try
                {
                    using ( FileStream stream = File.OpenRead( FileName ) )
                    {
                        _values = ( SerializableDictionary<string, string> )
                            new XmlSerializer( typeof( SerializableDictionary<string, string> ) ).Deserialize( stream );
                    }
                }
                catch ( InvalidOperationException )
                {
                }
            }
        }

        public virtual void Save()
        {
            using ( FileStream stream = File.Create( FileName ) )
            {
                new XmlSerializer( typeof( SerializableDictionary<string, string> ) ).Serialize( stream, _values );
            }
        }

        /// <summary>
        /// Puts every value back to its default, saves and raises SettingsReset.
        /// </summary>
        public virtual void Reset()
        {
            _values.Clear();
            Save();
            if ( SettingsReset != null )
            {
                SettingsReset( this, EventArgs.Empty );
            }
        }

        protected T GetValue<T>( string name, T defaultValue )
        {
            string text;
            if ( !_values.TryGetValue( name, out text ) )
            {
                return defaultValue;
            }
            return ( T )TypeDescriptor.GetConverter( typeof( T ) ).ConvertFromString( null, CultureInfo.InvariantCulture, text );
        }

        protected void SetValue<T>( string name, T value )
        {
            string text = TypeDescriptor.GetConverter( typeof( T ) ).ConvertToString( null, CultureInfo.InvariantCulture, value );
            string old;
            if ( !_values.TryGetValue( name, out old ) || old != text )
            {
                _values[name] = text;
                RaisePropertyChanged( name );
            }
        }
    }
}
