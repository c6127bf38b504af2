using System;
using System.Collections;
using DeALDevice;

namespace TeldaRel.DeAL
{
    /// <summary>
    /// One sound playing from a bank. It ends by itself or by Stop; then IsEternalStatus turns true
    /// and the completion callback gets a PlayCompletedAudioNotice, once.
    /// </summary>
    public class AudioEvent
    {
        private readonly int voice;

        private readonly Action<PlayCompletedAudioNotice> onCompleted;

        internal AudioEvent(string bankName, string eventName, int voice, Action<PlayCompletedAudioNotice> onCompleted)
        {
            this.BankName = bankName;
            this.EventName = eventName;
            this.voice = voice;
            this.onCompleted = onCompleted;
            JobManager.Run(new Job(this.WatchRoutine(), "AudioEvent " + bankName + "/" + eventName));
        }

        public string BankName { get; private set; }

        public string EventName { get; private set; }

        /// <summary> True once the sound has ended. </summary>
        public bool IsEternalStatus { get; private set; }

        /// <summary> True while the sound has not ended. </summary>
        public bool IsAvailable
        {
            get { return !this.IsEternalStatus; }
        }

        public void Stop()
        {
            DeALNative.Stop(this.voice);
            this.Complete(true);
        }

        /// <summary> Fades the sound out over fadeTime seconds of game time, then stops it. </summary>
        public void Stop(float fadeTime)
        {
            JobManager.Run(new Job(this.FadeOutRoutine(fadeTime), "AudioEvent fade " + this.BankName + "/" + this.EventName));
        }

        private IEnumerator FadeOutRoutine(float fadeTime)
        {
            float end = UnityEngine.Time.time + fadeTime;
            while (!this.IsEternalStatus && UnityEngine.Time.time < end)
            {
                yield return null;
            }
            this.Stop();
        }

        public void Pause()
        {
            DeALNative.SetPause(this.voice, true);
        }

        public void Resume()
        {
            DeALNative.SetPause(this.voice, false);
        }

        private IEnumerator WatchRoutine()
        {
            // The caller gets the event before it can end.
            yield return null;
            while (!this.IsEternalStatus && DeALNative.IsPlaying(this.voice))
            {
                yield return null;
            }
            this.Complete(false);
        }

        private void Complete(bool isStopped)
        {
            if (this.IsEternalStatus)
            {
                return;
            }
            this.IsEternalStatus = true;
            if (this.onCompleted != null)
            {
                this.onCompleted(new PlayCompletedAudioNotice(this, isStopped));
            }
        }
    }
}
