// Stands in for the gadget host's settings base class (a desktop gadget host program that cannot
// be had here): per-instance string settings, key -> value, kept in the instance's settings file,
// one "key<TAB>value" a line. It uses no WPF type, so settings code runs without a window.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace Yahoo.Gadget.Host
{
    [Serializable]
    public class GadgetSettingsBase : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        protected GadgetSettingsBase()
        {
        }

        protected GadgetSettingsBase(GadgetBase gadget)
        {
            FileName = gadget.SettingsFile;
            gadget.Settings = this;
        }

        /// <summary>
        /// The settings file; null keeps the settings in memory only.
        /// </summary>
        public string FileName { get; set; }

        protected virtual void Load()
        {
        }

        protected virtual void Save()
        {
        }

        internal void HostSave()
        {
            Save();
        }

        /// <summary>
        /// The stored value, or null when the key is absent.
        /// </summary>
        protected string ReadString(string key)
        {
            string value;
            Values.TryGetValue(key, out value);
            return value;
        }

        /// <summary>
        /// Stores the value and writes the settings file at once.
        /// </summary>
        protected void WriteString(string key, string value)
        {
            Values[key] = value;
            if (!string.IsNullOrEmpty(FileName))
            {
                List<string> lines = new List<string>();
                foreach (KeyValuePair<string, string> pair in Values)
                {
                    lines.Add(pair.Key + "\t" + pair.Value);
                }
                File.WriteAllLines(FileName, lines.ToArray());
            }
        }

        Dictionary<string, string> Values
        {
            get
            {
                // Read from the file on first use.
                if (_values == null)
                {
                    _values = new Dictionary<string, string>();
                    if (!string.IsNullOrEmpty(FileName) && File.Exists(FileName))
                    {
                        foreach (string line in File.ReadAllLines(FileName))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0)
                            {
                                _values[line.Substring(0, tab)] = line.Substring(tab + 1);
                            }
                        }
                    }
                }
                return _values;
            }
        }
        Dictionary<string, string> _values;
    }
}
