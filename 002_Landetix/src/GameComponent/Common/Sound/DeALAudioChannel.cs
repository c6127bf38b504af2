using TeldaRel.DeAL;

namespace Landetix.GameComponent.Common.Sound
{
	/// <summary>
	/// One of the mixer's channels (BGM, SE, voice). The settings scale its initial volume by the
	/// player's choice (SetVolume); it is available once the audio project is.
	/// </summary>
	public class DeALAudioChannel
	{
		public DeALAudioChannel(string name, float initialVolume = 1f)
		{
			Name = name;
			InitialVolume = initialVolume;
			Volume = initialVolume;
		}

		public string Name { get; private set; }

		public float InitialVolume { get; private set; }

		public float Volume { get; private set; }

		public bool IsAvailable
		{
			get { return AudioControlManager.IsAudioProjectAvailable; }
		}

		public void SetVolume(float volume)
		{
			Volume = volume < 0f ? 0f : volume;
		}
	}
}
