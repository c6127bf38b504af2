using System.Collections;
using System.Collections.Generic;
using DeALDevice;

namespace TeldaRel.DeAL
{
    /// <summary>
    /// The game's audio: it starts the audio device, and holds the banks by name.
    /// </summary>
    public class AudioProject : AudioPart
    {
        private readonly Dictionary<string, AudioBank> banks = new Dictionary<string, AudioBank>();

        internal AudioProject()
        {
            this.Status = AudioPartStatus.Loading;
            JobManager.Run(new Job(this.InitializeRoutine(), "AudioProject Initialize"));
        }

        /// <summary>
        /// The bank of that name, which starts loading the first time it is asked for; null for no name.
        /// A bank that is being removed is handed back as it is: wait for its end and ask again.
        /// </summary>
        public AudioBank GetBank(string bankName)
        {
            if (string.IsNullOrEmpty(bankName))
            {
                return null;
            }
            AudioBank bank;
            if (!this.banks.TryGetValue(bankName, out bank))
            {
                bank = new AudioBank(bankName);
                this.banks[bankName] = bank;
            }
            return bank;
        }

        internal void RemoveBank(AudioBank bank)
        {
            AudioBank current;
            if (this.banks.TryGetValue(bank.BankName, out current) && current == bank)
            {
                this.banks.Remove(bank.BankName);
            }
        }

        private IEnumerator InitializeRoutine()
        {
            yield return null;
            this.Status = DeALNative.Initialize() ? AudioPartStatus.READY : AudioPartStatus.ERROR;
        }
    }
}
