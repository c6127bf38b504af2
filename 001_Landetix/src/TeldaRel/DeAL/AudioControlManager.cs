namespace TeldaRel.DeAL
{
    /// <summary>
    /// The way in to the game's audio: the one AudioProject, started on first use.
    /// </summary>
    public static class AudioControlManager
    {
        private static AudioProject audioProject;

        public static AudioProject AudioProject
        {
            get
            {
                if (audioProject == null)
                {
                    audioProject = new AudioProject();
                }
                return audioProject;
            }
        }

        public static bool IsAudioProjectAvailable
        {
            get { return AudioProject.IsAvailable; }
        }
    }
}
