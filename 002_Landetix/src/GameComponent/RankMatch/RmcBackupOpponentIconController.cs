/*
 * Shows one backup opponent card: the bust-up image of the character in slot 1, the spot name
 * sprite, attribute, rarity, total max life and a point value. Initialize supplies the resource
 * cache and the Animation on this GameObject; Setup, Show and Hide all depend on them, so it must
 * run first. Show plays BackupEnemyIn, or BackupEnemyRivalEff for a rival, and for a rival also
 * switches to a counted-up point after a short delay. A long tap opens the opponent's unit status
 * through a job.
 */
using System;
using System.Collections;
using TeldaRel;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Model.RankMatch;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	public class RmcBackupOpponentIconController : GameBehaviour
	{
		#region Field

		[SerializeField]
		private UITexture characterImageTexture;
		[SerializeField]
		private Shader characterImageShader;
		[SerializeField]
		private Texture2D characterEdgeMaskTexture;
		[SerializeField]
		private UISprite spotNameSprite;
		[SerializeField]
		private UIAttributeIcon attributeIcon;
		[SerializeField]
		private RmcOpponentPointController pointController;
		[SerializeField]
		private RmcCharacterRarityController rarityController;
		[SerializeField]
		private UILabel unitLifeLabel;

		private IResourceCache resourceCache;
		private RmcOpponentModel opponentModel;

		private uint spotID;
		private uint point;
		private uint pointCountedUp;
		
		private IRmcCharacterModel leaderCharacterModel;

		private Animation anim;

		#endregion Field

		#region Function

		public void Initialize(IResourceCache resourceCache)
		{
			this.resourceCache = resourceCache;
			this.anim = GetComponent<Animation>();
		}

		/// <summary>
		/// A pointCountedUp of uint.MaxValue means no count-up; CountUpPoint then leaves the shown
		/// point unchanged.
		/// </summary>
		public void Setup(RmcOpponentModel opponentModel, uint spotID, uint point, uint pointCountedUp)
		{
			this.opponentModel = opponentModel;
			this.spotID = spotID;
			this.point = point;
			this.pointCountedUp = pointCountedUp;
			
			// Slot 1 is read as the leader; if that key is missing, Setup throws with the
			// opponent's PlayerID and leaves the card half set up.
			if (!this.opponentModel.Characters.ContainsKey(1))
			{
				throw new Exception(string.Format("The opponent does not have the character in Slot {0}! OpponentPlayerID:{1}", (byte)1, this.opponentModel.PlayerID));
			}
			
			this.leaderCharacterModel = this.opponentModel.Characters[1];
			
			LoadBustUp(this.leaderCharacterModel.CharacterID);
			
			// The sprite name comes from the spot ID, for example spotID 2 gives "TxtEnemy2".
			this.spotNameSprite.spriteName = string.Format("TxtEnemy{0}", this.spotID);
			this.attributeIcon.Setup(this.leaderCharacterModel.AttributeID);
			this.rarityController.Setup(this.leaderCharacterModel.Rarity);
			// The total max life is passed through ConvertNarrowNumberToWideNumber before it is
			// shown.
			this.unitLifeLabel.text = this.opponentModel.TotalMaxLife.ToString().ConvertNarrowNumberToWideNumber();

			ResetAnimation();
		}

		public void Show(Action onFinish = null)
		{
			ResetAnimation();

			// The base point is always shown first; for a rival, CountUpPoint replaces it 0.2
			// seconds later.
			this.pointController.Show(this.point);
			
			if (this.opponentModel.IsRival)
			{
				// onFinish is tied only to the animation clip and may run before or after the
				// count-up.
				this.StartCoroutine(this.anim.PlayWithCallback("BackupEnemyRivalEff", onFinish));
				
				this.StartCoroutine(CountUpPoint());
			}
			else
			{
				this.StartCoroutine(this.anim.PlayWithCallback("BackupEnemyIn", onFinish));
			}
		}
		
		public void Hide(Action onFinish = null)
		{
			ResetAnimation();

			this.StartCoroutine(this.anim.PlayWithCallback("BackupEnemyOut", onFinish));
		}

		private void ResetAnimation()
		{
			// Samples Out and then In, so the pose ends at the start of In, then stops any clip
			// that is playing.
			anim.SampleBegin("BackupEnemyOut");
			anim.SampleBegin("BackupEnemyIn");
			anim.Stop();
		}
		
		IEnumerator CountUpPoint()
		{
			yield return new WaitForSeconds(0.2f);

			if (this.pointCountedUp != uint.MaxValue)
			{
				this.pointController.ChangePoint(this.pointCountedUp);
			}
		}

		#region Character load

		private void LoadBustUp(uint characterID)
		{
			// A new Material is created on every call, so each Setup gives the texture a fresh
			// material.
			Material m = new Material(this.characterImageShader);

			string texturePath = Path.Character.BustUpStill(characterID);
			Texture2D txt = this.resourceCache.GetResource<Texture2D>(texturePath);
			// A missing texture only logs a warning; null is still assigned to the texture and the
			// material.
			if (txt == null)
			{
				Debug.LogWarning("No texture loaded: " + texturePath);
			}
			this.characterImageTexture.mainTexture = txt;
			m.SetTexture("_MainTex", txt);

			string maskTexturePath = Path.Character.BustUpStillMask(characterID);
			Texture2D maskTxt = this.resourceCache.GetResource<Texture2D>(maskTexturePath);
			if (maskTxt == null)
			{
				Debug.LogWarning("No texture loaded: " + maskTexturePath);
			}
			m.SetTexture("_MaskTex", maskTxt);

			// ボーダー用のマスクテクスチャを設定します
			m.SetTexture("_SecondMaskTex", this.characterEdgeMaskTexture);

			this.characterImageTexture.material = m;
		}

		#endregion Character load

		private void OnLongTap()
		{
			// Does nothing until Setup has set an opponent that has a unit model.
			if (this.opponentModel == null || this.opponentModel.UnitModel == null)
				return;

			Singleton<DeALAudio>.Instance.Play("CommonUISE", "Okay");

			IJob job = new RmcShowUnitStatusJobCreator().Create(this.opponentModel.UnitModel, null);
			JobManager.Run(job);
		}
		#endregion Function
	}
}
