/*
 * Shows the killer cut-in when an attacking character has a valid killer trait against its target.
 * Play reads the damage info and builds a PlayParam from the attacker's id, the attacker's side
 * and the killer's name. It then fills the letter, the bust-up and the side-colored band, and runs
 * the Animation to its end before calling back. Initialize loads the band and mask textures into
 * copies of the band materials. When no killer is found or there is no Animation, the callback
 * runs at once instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.Model.Battle;
using Landetix.Model.Character.Trait;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// バトルの途中にキラー演出
	/// </summary>
	public class BattleKillerCutin : GameBehaviour
	{
		/// <summary>
		/// Inspector entry that pairs a side with the band color used for it.
		/// </summary>
		[Serializable]
		class SideParam
		{
			public Side side;
			public Color sideColor;
		}

		/// <summary>
		/// Read-only data for one showing; a charaId of zero or less leaves the bust-up image
		/// unchanged.
		/// </summary>
		public class PlayParam
		{
			public PlayParam(int charaId, Side side, string killerName)
			{
				this.charaId = charaId;
				this.side = side;
				this.killerName = killerName;
			}

			public int charaId { get; private set; }

			public Side side { get; private set; }

			public string killerName { get; private set; }
		}

		[SerializeField] BattleCutinLetter killerLetter = null;
		[SerializeField] BattleCharaBustup bustUp = null;
		[SerializeField] UITexture bgBand = null;
		[SerializeField] UITexture bgBandDepthMask = null;
		
		[SerializeField] string bgBandTexturePath = null;
		[SerializeField] string bgBandMaskTexturePath = null;

		[SerializeField]
		private Animation __cachedAnimation;
		[SerializeField]
		private List<SideParam> sideParams = new List<SideParam>();


		Animation cachedAnimation {
			get {
				if (this.__cachedAnimation == null) {
					this.__cachedAnimation = gameObject.GetComponent<Animation>();
				}
				return this.__cachedAnimation;
			}
		}

		private TraitKiller GetValidKillerInfoFromDamageInfo(BattleDamageInfo damageInfo)
		{
			// Any missing link yields null, which Play treats as nothing to show.
			if (damageInfo == null || damageInfo.FromSquad == null || damageInfo.TargetSquad == null)
			{
				return null;
			}
			// The killer is looked up from the attacking chara against the target chara, and an
			// invalid result is treated the same as none.
			var killerTask = damageInfo.FromSquad.GetThisBattleChara().GetTargetKiller(damageInfo.TargetSquad.GetThisBattleChara());
			if (killerTask == null || !killerTask.IsValid)
			{
				return null;
			}
			return killerTask;
		}

		public void Initialize() {
			this.LoadBgBandTexture();
		}

		void LoadBgBandTexture()
		{
			var loadMode = UIAtlasMaterialManager.LoadMode.NORMAL;
			var bgBandTexture = UIAtlasMaterialManager.LoadObject(loadMode, this.bgBandTexturePath, ".png", BattleCutScene.TextureAssetBundleName) as Texture2D;
			var bgBandMaskTexture = UIAtlasMaterialManager.LoadObject(loadMode, this.bgBandMaskTexturePath, ".png", BattleCutScene.TextureAssetBundleName) as Texture2D;

			// Each material is copied before its textures are set, so other widgets that share the
			// original material keep their own textures.
			this.bgBand.material = new Material(this.bgBand.material);
			this.bgBand.mainTexture = bgBandTexture;
			this.bgBand.material.SetTexture("_MainTex", bgBandTexture);
			this.bgBand.material.SetTexture("_MaskTex", bgBandMaskTexture);

			// The depth mask takes the mask texture as its main texture.
			this.bgBandDepthMask.material = new Material(this.bgBandDepthMask.material);
			this.bgBandDepthMask.mainTexture = bgBandMaskTexture;
			this.bgBandDepthMask.material.SetTexture("_MainTex", bgBandMaskTexture);
		}

		/// <summary>
		/// Takes the same path as Play for a caller that already has a PlayParam, but skips the
		/// Animation and killer checks and starts straight away.
		/// </summary>
		void PlayMain(PlayParam playParam, Action onFinish=null)
		{
			this.SetParam(playParam);

			gameObject.SetActive(true);
			StartCoroutine(this.PlaySub(onFinish));
		}

		public void Play(BattleDamageInfo damageInfo, Action onFinish=null) {
			var killer = this.GetValidKillerInfoFromDamageInfo(damageInfo);
			if (this.cachedAnimation == null || killer == null)
			{
				if (onFinish != null)
				{
					onFinish();
				}
				gameObject.SetActive(false);
			}
			else
			{
				var fromChara = damageInfo.FromSquad.GetThisBattleChara();
				var param = new PlayParam(fromChara.GetCharaId(), fromChara.GetSide(), killer.Name);

				this.SetParam(param);

				gameObject.SetActive(true);
				StartCoroutine(this.PlaySub(onFinish));
			}
		}

		void SetParam(PlayParam playParam)
		{
			this.killerLetter.Text = playParam.killerName;
			if (playParam.charaId > 0)
			{
				this.bustUp.SetCharaImage(playParam.charaId);
			}
			this.SetSideParam(playParam.side);
		}

		void SetSideParam(Side side)
		{
			// Uses the first entry whose side matches; with no match, an error is logged and the
			// band keeps its current color.
			var param = this.sideParams.Find(x => x.side == side);
			if(param == null)
			{
				Debug.LogError(string.Format("failed to Find SideParam of Side[{0}]", side));
				return;
			}
			UtilFunc.SetWidgetColorRGBInBattleUIShaderOnWhite(this.bgBand, param.sideColor);
		}

		IEnumerator PlaySub(Action onFinish=null)
		{
			// カットイン中にTapSpeedupボタンを押した場合を考慮してアニメーション再生中に
			// onTapSpeedupフラグを確認
			var isTapSpeedUpped = BattleTapSpeedupUtil.CheckAndSetTapSpeedUp(this.cachedAnimation);
			this.cachedAnimation.Play();
			while (this.cachedAnimation.isPlaying)
			{
				if (!isTapSpeedUpped)
				{
					isTapSpeedUpped = BattleTapSpeedupUtil.CheckAndSetTapSpeedUp(this.cachedAnimation);
				}
				yield return null;
			}
			// The object is hidden before onFinish runs.
			gameObject.SetActive(false);
			if (onFinish != null)
			{
				onFinish();
			}
		}

		void PlayKillerCutinSE()
		{
			// Plays the killer sound effect, which PlaySub itself does not play.
			BattleSoundUtil.PlaySE("BattleUISE", "KillerCutin");
		}
	}
}
