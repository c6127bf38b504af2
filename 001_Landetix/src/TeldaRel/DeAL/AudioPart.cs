namespace TeldaRel.DeAL
{
    /// <summary>
    /// A part of the audio that loads in the background: wait for IsEternalStatus, then check IsAvailable.
    /// </summary>
    public abstract class AudioPart
    {
        public AudioPartStatus Status { get; protected set; }

        public bool IsAvailable
        {
            get { return this.Status == AudioPartStatus.READY; }
        }

        public bool IsEternalStatus
        {
            get { return this.Status != AudioPartStatus.Loading && this.Status != AudioPartStatus.WillBeRemoved; }
        }
    }
}
