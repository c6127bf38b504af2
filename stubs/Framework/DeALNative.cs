// Stand-in for the native sound device that TeldaRel.DeAL drives (the engine plug-in that plays
// the game's sound banks). No sound is made: it keeps which banks are loaded and which sounds
// play. Sound data is not read, so a sound lasts no time: it plays only while it is paused, and
// ends once it is resumed.
using System.Collections.Generic;

namespace DeALDevice
{
    public static class DeALNative
    {
        private class Voice
        {
            public string Bank;
            public bool Paused;
        }

        private static readonly HashSet<string> banks = new HashSet<string>();
        private static readonly Dictionary<int, Voice> voices = new Dictionary<int, Voice>();
        private static int nextVoice = 1;

        public static bool IsInitialized { get; private set; }

        public static bool Initialize()
        {
            IsInitialized = true;
            return true;
        }

        /// <summary> Loads a bank; false for a bank with no name. </summary>
        public static bool LoadBank(string bankName)
        {
            if (string.IsNullOrEmpty(bankName))
            {
                return false;
            }
            banks.Add(bankName);
            return true;
        }

        /// <summary> Unloads a bank and stops its sounds. </summary>
        public static void UnloadBank(string bankName)
        {
            banks.Remove(bankName);
            foreach (var pair in new List<KeyValuePair<int, Voice>>(voices))
            {
                if (pair.Value.Bank == bankName)
                {
                    voices.Remove(pair.Key);
                }
            }
        }

        public static bool IsBankLoaded(string bankName)
        {
            return bankName != null && banks.Contains(bankName);
        }

        /// <summary> Starts a sound of a loaded bank; its voice number, or 0 when the bank is not loaded. </summary>
        public static int Play(string bankName, string eventName)
        {
            if (!IsBankLoaded(bankName) || string.IsNullOrEmpty(eventName))
            {
                return 0;
            }
            int voice = nextVoice++;
            voices[voice] = new Voice { Bank = bankName };
            return voice;
        }

        public static bool IsPlaying(int voice)
        {
            Voice v;
            if (!voices.TryGetValue(voice, out v))
            {
                return false;
            }
            if (!v.Paused)
            {
                voices.Remove(voice);
            }
            return v.Paused;
        }

        public static void Stop(int voice)
        {
            voices.Remove(voice);
        }

        public static void SetPause(int voice, bool paused)
        {
            Voice v;
            if (voices.TryGetValue(voice, out v))
            {
                v.Paused = paused;
            }
        }
    }
}
