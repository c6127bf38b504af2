using System;
using System.Collections;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.NPCWarField.Model.Character;
using TeldaRel.DeAL;
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	/// <summary>
	/// Plays the NPC war field's character talk behind the map: the talk's lines one after another,
	/// each line the event of the same name in its own voice bank. Play goes on from the line it
	/// had reached; Stop cuts the line that is playing.
	/// </summary>
	public class BackgroundCharacterTalkController : GameBehaviour
	{
		private CharacterTalk characterTalk;
		private IEnumerator talkContents;
		private Coroutine playing;
		private AudioEvent playingLine;

		public void Initialize(CharacterTalk characterTalk)
		{
			this.characterTalk = characterTalk;
		}

		public void Play(Action callback)
		{
			Stop(null);
			if (characterTalk == null || !characterTalk.HasTalkToPlay)
			{
				if (callback != null)
				{
					callback();
				}
				return;
			}
			if (talkContents == null)
			{
				talkContents = characterTalk.GetTalkContentIterator();
			}
			playing = StartCoroutine(PlayRoutine(callback));
		}

		private IEnumerator PlayRoutine(Action callback)
		{
			while (talkContents.MoveNext())
			{
				string bank = (talkContents.Current as WarFieldCharacterTalkContentMasterEntry).Bank;
				DeALAudio.Instance.LoadBank(bank);
				bool finished = false;
				playingLine = DeALAudio.Instance.Play(bank, bank, notice => finished = true);
				while (playingLine != null && !finished)
				{
					yield return null;
				}
				playingLine = null;
			}
			playing = null;
			if (callback != null)
			{
				callback();
			}
		}

		public void Stop(Action callback)
		{
			if (playing != null)
			{
				StopCoroutine(playing);
				playing = null;
			}
			if (playingLine != null)
			{
				playingLine.Stop();
				playingLine = null;
			}
			if (callback != null)
			{
				callback();
			}
		}
	}
}
