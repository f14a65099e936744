using System.Collections.Generic;

namespace Yahoo.Messenger.YmCore
{
    /// <summary>
    /// The skin's sounds by name.
    /// </summary>
    public static class SoundManager
    {
        private static Dictionary<string, Sound> _sounds = new Dictionary<string, Sound>();

        public static void Clear()
        {
            _sounds.Clear();
        }

        public static void Add(Sound sound)
        {
            _sounds[sound.Name] = sound;
        }

        /// <summary>
        /// Plays the sound of that name; an unknown name plays nothing.
        /// </summary>
        public static void PlaySound(string name)
        {
            Sound sound;
            if (_sounds.TryGetValue(name, out sound))
            {
                sound.Play();
            }
        }
    }
}
