namespace TeldaRel.DeAL
{
    /// <summary>
    /// Handed to a sound's completion callback: which sound ended, and whether it was stopped
    /// before its end.
    /// </summary>
    public class PlayCompletedAudioNotice
    {
        public PlayCompletedAudioNotice(AudioEvent audioEvent, bool isStopped)
        {
            this.AudioEvent = audioEvent;
            this.IsStopped = isStopped;
        }

        public AudioEvent AudioEvent { get; private set; }

        public bool IsStopped { get; private set; }
    }
}
