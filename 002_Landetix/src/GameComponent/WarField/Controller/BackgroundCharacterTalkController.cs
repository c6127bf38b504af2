using System;
using System.Collections;
using UnityEngine;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.WarField.Model.Character;
using TeldaRel.DeAL;

namespace Landetix.GameComponent.WarField.Controller
{
	/// <summary>
	/// Plays the characters' talk behind the war field: the talk's lines one after another, each
	/// line the event of the same name in its own voice bank. Play goes on from the line it had
	/// reached; Stop cuts the line that is playing.
	/// </summary>
	public class BackgroundCharacterTalkController : GameBehaviour
	{
		private Func<bool> hasTalkToPlay;
		private Func<IEnumerator> getTalkContentIterator;
		private IEnumerator talkContents;
		private Coroutine playing;
		private AudioEvent playingLine;

		public void Initialize(CharacterTalk characterTalk)
		{
			if (characterTalk == null)
			{
				Initialize(null, null);
			}
			else
			{
				Initialize(() => characterTalk.HasTalkToPlay, characterTalk.GetTalkContentIterator);
			}
		}

		/// <summary> The talk by its two members, so that the NPC war field's own CharacterTalk plays here too. </summary>
		protected void Initialize(Func<bool> hasTalkToPlay, Func<IEnumerator> getTalkContentIterator)
		{
			this.hasTalkToPlay = hasTalkToPlay;
			this.getTalkContentIterator = getTalkContentIterator;
		}

		public void Play(Action callback)
		{
			Stop();
			if (hasTalkToPlay == null || !hasTalkToPlay())
			{
				if (callback != null)
				{
					callback();
				}
				return;
			}
			if (talkContents == null)
			{
				talkContents = getTalkContentIterator();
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

		public void Stop(Action callback = null)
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
