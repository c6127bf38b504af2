using System;
using System.Collections;
using DeALDevice;
using UnityEngine;

namespace TeldaRel.DeAL
{
    /// <summary>
    /// A bank of sounds, loaded on the audio device in the background. Its sounds play once it is
    /// READY; Unload marks it WillBeRemoved until the device has let it go.
    /// </summary>
    public class AudioBank : AudioPart
    {
        internal AudioBank(string bankName)
        {
            this.BankName = bankName;
            this.Status = AudioPartStatus.Loading;
            JobManager.Run(new Job(this.LoadRoutine(), "AudioBank Load " + bankName));
        }

        public string BankName { get; private set; }

        public AudioEvent PlayEvent(string eventName, float fadeTime = 0f)
        {
            return this.PlayEvent(eventName, null, null, null);
        }

        public AudioEvent PlayEvent(string eventName, Action<PlayCompletedAudioNotice> onCompleted)
        {
            return this.PlayEvent(eventName, onCompleted, null, null);
        }

        /// <summary>
        /// Plays eventName, at emitter's place for a 3D sound; null when the bank is not READY or
        /// has no such sound. userData rides along for the caller.
        /// </summary>
        public AudioEvent PlayEvent(string eventName, Action<PlayCompletedAudioNotice> onCompleted, Transform emitter, object userData)
        {
            if (!this.IsAvailable)
            {
                Debug.LogWarning("AudioBank " + this.BankName + " is not ready (" + this.Status + "), " + eventName + " is not played");
                return null;
            }
            int voice = DeALNative.Play(this.BankName, eventName);
            if (voice == 0)
            {
                return null;
            }
            return new AudioEvent(this.BankName, eventName, voice, onCompleted);
        }

        public void Unload()
        {
            if (this.Status == AudioPartStatus.WillBeRemoved || this.Status == AudioPartStatus.Removed)
            {
                return;
            }
            this.Status = AudioPartStatus.WillBeRemoved;
            JobManager.Run(new Job(this.UnloadRoutine(), "AudioBank Unload " + this.BankName));
        }

        private IEnumerator LoadRoutine()
        {
            while (AudioControlManager.AudioProject.Status == AudioPartStatus.Loading)
            {
                yield return null;
            }
            if (!AudioControlManager.AudioProject.IsAvailable)
            {
                this.Status = AudioPartStatus.DISABLE;
                yield break;
            }
            this.Status = DeALNative.LoadBank(this.BankName) ? AudioPartStatus.READY : AudioPartStatus.BrokenData;
        }

        private IEnumerator UnloadRoutine()
        {
            yield return null;
            DeALNative.UnloadBank(this.BankName);
            AudioControlManager.AudioProject.RemoveBank(this);
            this.Status = AudioPartStatus.Removed;
        }
    }
}
