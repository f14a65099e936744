using System;
using System.IO;
using System.Windows.Media;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// A named sound file, its path relative to the program's folder. A missing file plays
    /// nothing.
    /// </summary>
    public class Sound
    {
        private string _name;
        private string _relativePath;
        private MediaPlayer _player = null;

        public Sound(string name, string relativePath)
        {
            _name = name;
            _relativePath = relativePath;
        }

        public string Name
        {
            get { return _name; }
        }

        public void Play()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _relativePath);
            if (!File.Exists(path))
            {
                return;
            }

            // The player is kept so the sound is not collected while it plays.
            if (_player == null)
            {
                _player = new MediaPlayer();
                _player.Open(new Uri(path, UriKind.Absolute));
            }
            _player.Stop();
            _player.Play();
        }
    }
}
