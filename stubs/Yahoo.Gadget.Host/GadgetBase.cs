// Stands in for the gadget host's base control (a desktop gadget host program that cannot be had
// here). A gadget derives from it; the host shows it and names its settings file.
using System.ComponentModel;
using System.Windows.Controls;

namespace Yahoo.Gadget.Host
{
    public class GadgetBase : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// The file holding this instance's settings. The host sets it before showing the gadget.
        /// </summary>
        public string SettingsFile { get; set; }

        /// <summary>
        /// The gadget's settings object; it registers itself here when made.
        /// </summary>
        internal GadgetSettingsBase Settings { get; set; }

        /// <summary>
        /// The host calls this when it closes the gadget.
        /// </summary>
        public void SaveSettings()
        {
            if (Settings != null)
            {
                Settings.HostSave();
            }
        }
    }
}
