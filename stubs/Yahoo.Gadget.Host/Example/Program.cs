// Stands in for the gadget host program (a desktop gadget host that cannot be had here): it shows
// one YmGadgetControl in a small window, names the file its settings live in and saves them on close.
using System;
using System.IO;
using System.Windows;
using Yahoo.Messenger.YmGadgetWPF;

namespace Yahoo.Gadget.Host.Example
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            // The settings file of this gadget instance: the first argument, or one in the user's
            // local application data.
            string settingsFile = Path.GetFullPath(args.Length > 0 ? args[0] :
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Yahoo.Gadget.Host", "YmGadget.settings"));
            Directory.CreateDirectory(Path.GetDirectoryName(settingsFile));

            YmGadgetControl gadget = new YmGadgetControl();
            gadget.SettingsFile = settingsFile;

            Window window = new Window();
            window.Title = "Messenger gadget";
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.ResizeMode = ResizeMode.NoResize;
            window.Topmost = true;
            window.Content = gadget;
            window.Closing += delegate { gadget.SaveSettings(); };
            new Application().Run(window);
        }
    }
}
