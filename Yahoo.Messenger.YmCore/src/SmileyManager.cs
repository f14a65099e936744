using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using Yahoo.Shared;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// Holds the skin's smileys. Load reads a XAML resource whose root is a list of Smiley
    /// elements (a SmileyCollection) or a ResourceDictionary holding them.
    /// </summary>
    public static class SmileyManager
    {
        private static List<Smiley> _smileys = new List<Smiley>();

        internal static IList<Smiley> Smileys
        {
            get { return _smileys; }
        }

        /// <summary>
        /// Replaces the smileys with those of the resource; a resource that cannot be loaded
        /// leaves no smileys.
        /// </summary>
        public static void Load(string packUri)
        {
            List<Smiley> smileys = new List<Smiley>();
            try
            {
                object root = Application.LoadComponent(new Uri(packUri, UriKind.RelativeOrAbsolute));
                IEnumerable items = root is ResourceDictionary ? (root as ResourceDictionary).Values : root as IEnumerable;
                if (items != null)
                {
                    foreach (object item in items)
                    {
                        if (item is Smiley)
                        {
                            smileys.Add(item as Smiley);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(OSUtils.TraceSwitch.TraceError, string.Format("cannot load smileys from {0}: {1}", packUri, ex.Message));
            }
            _smileys = smileys;
        }
    }
}
