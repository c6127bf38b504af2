/*
 * Shows a splash for a defeated commander and reports when its animation ends. On Start it fills a
 * thumbnail with the bust-up image of the character found by ID in the inventory data, and fills a
 * label with the stored name. It then runs a coroutine that plays a sound and polls the
 * AnimatorData on the same object until it stops. After that it fires OnFinishEvent and then
 * OnFinishAction. Changing CharacterID or CharacterName rebuilds the display. Play restarts the
 * animation, and ShakeMainCamera forwards to the battle camera only if one is assigned.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MateAnimatorExt;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.Battle
{
	[RequireComponent(typeof(UIRoot))]
	public class BattleDefeatCommanderSplash : GameBehaviour
	{
		#region --SerializeField methods--
		[SerializeField]
		private UIThumbnail characterThumbnail;
		[SerializeField]
		private UILabel characterNameLabel;
		[SerializeField]
		private BattleCamera battleCam;
		[SerializeField]
		private int characterID = 0;
		[SerializeField]
		private string characterName = string.Empty;
		#endregion

		#region --Fields--
		private AnimatorData _splashAnimationPlayer;
		#endregion

		#region --Properties--

		public BattleCamera BattleCam
		{
			get { return battleCam; }
			set { battleCam = value; }
		}

		public int CharacterID
		{
			get { return characterID; }
			set
			{
				// The display is rebuilt only when the value really changes, so setting the same
				// ID again does no inventory lookup.
				if (characterID != value)
				{
					characterID = value;
					Rebuild();
				}
			}
		}

		public string CharacterName
		{
			get { return characterName; }
			set
			{
				if (characterName != value)
				{
					characterName = value;
					Rebuild();
				}
			}
		}

		/// <summary>
		/// Starts true, so the splash reads as finished before Start runs; the coroutine clears it
		/// and sets it again when the animation ends.
		/// </summary>
		private bool isFinished = true;
		public bool IsFinished { get { return isFinished; } }
		private AnimatorData splashAnimationPlayer
		{
			get
			{
				// Fetched on first use and cached; if the component is missing the field stays
				// null and the lookup repeats on every access.
				if (_splashAnimationPlayer == null)
					_splashAnimationPlayer = GetComponent<AnimatorData>();
				return _splashAnimationPlayer;
			}
		}

		public System.Action OnFinishAction = null;
		#endregion

		#region --Unity methods--
		private void Start()
		{
			Rebuild();
			StartCoroutine("CompleteCoroutine");
		}

		#endregion
		public void Rebuild()
		{
			// Negative IDs are skipped before the cast to uint, so the cast never wraps; for
			// example -1 would otherwise become 4294967295.
			if (characterID < 0)
				return;

			uint cID = (uint) characterID;

			var characterItemData = Model.Inventory.InventoryDataModel.GetItemData(
				Model.Inventory.InventoryItemType.Character, cID) as Model.Inventory.CharacterItemData;
			// Null both when no item has this ID and when the item is not CharacterItemData,
			// because of the 'as' cast.
			if (characterItemData == null)
			{
				Debug.LogWarning("Invalid character id: " + cID);
				return;
			}

			if (characterThumbnail != null)
			{
				characterThumbnail.ThumbnailPath = characterItemData.BustupImagePath;
			}

			if (characterNameLabel != null)
			{
				characterNameLabel.text = characterName;
			}
		}
		
		[SerializeField]
		public List<EventDelegate> OnFinishEvent = new List<EventDelegate>();
		private System.Collections.IEnumerator CompleteCoroutine()
		{
			isFinished = false;
			// Without an animator the splash finishes at once: no sound plays and neither the
			// finish events nor the action run.
			if(splashAnimationPlayer == null)
			{
				isFinished = true;
				yield break;
			}

			BattleSoundUtil.PlaySE("BattleUISE", "DefeatBoss");
			// One frame passes before isPlaying is first read; if the animation is not playing
			// then, the loop exits at once and the finish steps run.
			yield return null;
			bool isTapSpeedupped = false;
			while (splashAnimationPlayer.isPlaying)
			{
				// The speed-up is applied only once per splash; a later press leaves the scale at
				// 1.75.
				if (!isTapSpeedupped && BattleTapSpeedupUtil.IsScreenPressed)
				{
					splashAnimationPlayer.animScale = 1.75f;
					isTapSpeedupped = true;
				}
				yield return null;
			}
			isFinished = true;

			// The serialized event list runs before the code-assigned action.
			EventDelegate.Execute(OnFinishEvent);
			if (OnFinishAction != null)
			{
				OnFinishAction();
			}
		}

		public void ShakeMainCamera(float magHorizontal, float magVertical, float freq, float time, float inAttenuationRate = 1.0f)
		{
			if (battleCam != null)
			{
				battleCam.Shake(magHorizontal, magVertical, freq, time, inAttenuationRate);
			}
		}

		public void Play()
		{
			if (splashAnimationPlayer != null)
			{
				Debug.Log("play");
				splashAnimationPlayer.Play(0, false);
			}
		}
	}
}
