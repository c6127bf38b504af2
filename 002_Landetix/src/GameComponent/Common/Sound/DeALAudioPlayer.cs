using TeldaRel;
using TeldaRel.DeAL;
using UnityEngine;

namespace Landetix.GameComponent.Common.Sound
{
	/// <summary>
	/// Plays one event of a bank from a scene object: the bank is loaded when the object wakes,
	/// and the sound plays on Play (or at start, when set so) and stops on Stop or with the object.
	/// </summary>
	public class DeALAudioPlayer : GameBehaviour
	{
		[SerializeField]
		protected string bankName;

		[SerializeField]
		protected string soundEventName;

		[SerializeField]
		public bool playOnStart = false;

		public string BankName
		{
			get { return bankName; }
			set { bankName = value; }
		}

		public string SoundEventName
		{
			get { return soundEventName; }
			set { soundEventName = value; }
		}

		/// <summary> The sound that plays now, or last played; null before any. </summary>
		public AudioEvent AudioEvent { get; private set; }

		protected virtual void Awake()
		{
			Singleton<DeALAudio>.Instance.LoadBank(bankName);
		}

		protected virtual void Start()
		{
			if (playOnStart)
			{
				Play();
			}
		}

		public void Play()
		{
			AudioEvent = Singleton<DeALAudio>.Instance.Play(bankName, soundEventName);
		}

		public void Stop()
		{
			if (AudioEvent != null)
			{
				AudioEvent.Stop();
			}
		}

		protected virtual void OnDestroy()
		{
			Stop();
		}
	}
}
