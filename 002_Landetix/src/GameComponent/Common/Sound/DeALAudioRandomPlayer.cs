using TeldaRel;
using UnityEngine;

namespace Landetix.GameComponent.Common.Sound
{
	/// <summary>
	/// Plays, over and over, one event of a bank picked at random, each after a random wait of
	/// minInterval to maxInterval seconds (thunder with a lightning effect, say); while Mute is set
	/// the turns pass silently.
	/// </summary>
	public class DeALAudioRandomPlayer : GameBehaviour
	{
		[SerializeField]
		private string bankName;

		[SerializeField]
		private string[] soundEventNames = new string[0];

		[SerializeField]
		private float minInterval = 3f;

		[SerializeField]
		private float maxInterval = 8f;

		private float wait;

		public bool Mute { get; set; }

		private void Awake()
		{
			Singleton<DeALAudio>.Instance.LoadBank(bankName);
			wait = Random.Range(minInterval, maxInterval);
		}

		private void Update()
		{
			wait -= Time.deltaTime;
			if (wait > 0f)
			{
				return;
			}
			wait = Random.Range(minInterval, maxInterval);
			if (!Mute && soundEventNames.Length > 0 && Singleton<DeALAudio>.Instance.IsBankLoaded(bankName))
			{
				Singleton<DeALAudio>.Instance.Play(bankName, soundEventNames[Random.Range(0, soundEventNames.Length)]);
			}
		}
	}
}
