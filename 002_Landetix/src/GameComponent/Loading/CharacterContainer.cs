/*
 * Fills a character panel from the character model and its LoadingMaster entry, then animates the
 * panel in and out one frame at a time. The panel holds the name, nickname and kana labels with
 * shadow copies, the bust-up texture, clan mark, attribute icon and description. OpenEffect waits
 * on flags that OnSumiAnimFinished and OnCharaTextureAnimFinished set. CloseEffect fades
 * everything down and starts the tweens in reverse.
 */
using System.Collections;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Inventory;
using Landetix.Model.Character;
using UnityEngine;

namespace Landetix.GameComponent.Loading
{
	// 将解説キャラ表示.
	public class CharacterContainer : GameBehaviour
	{
		[SerializeField]
		private GameObject sumi = null;
		
		[SerializeField]
		private CharacterBustUp charaTexture = null;
		
		[SerializeField]
		private UIWidget containerWidget = null;
		
		[SerializeField]
		private UILabel nameText = null;
		[SerializeField]
		private UILabel nameShadowText = null;
		
		[SerializeField]
		private UILabel nickText = null;
		[SerializeField]
		private UILabel nickShadowText = null;
		
		[SerializeField]
		private UILabel kanaText = null;
		[SerializeField]
		private UILabel kanaShadowText = null;
		
		[SerializeField]
		private UISprite attrIcon = null;
		
		[SerializeField]
		private JapaneseHyphenationText descriptionText = null;
		
		[SerializeField]
		private ClanMark clanMark = null;
		
		// フェードまで
		[SerializeField]
		private int fadeFrameNum = 6;
		
		// 墨アニメーション完了フラグ.
		private bool sumiAnimFinished = true;
		
		// キャラテクスチャアニメーション終了フラグ.
		private bool charaTextureAnimFinished = true;
		
		// 開始時に取った時間.
		private float startTime = 0.0f;
		
		// 種を判別するアイコンの名前.
		private string[] kindIconName = {
			"icon_spear_l",
			"icon_horse_l",
			"icon_bow_l",
			"icon_gun_l",
			"icon_enhance_l",
			"icon_money_l",
		};
		
		public float StartTime
		{
			get
			{
				return this.startTime;
			}
		}
		
		// データ代入成功フラグ.
		public bool IsSuccess
		{
			private set;
			get;
		}
		
		// キャラクターID.
		public uint CharaID
		{
			private set;
			get;
		}

		// データ更新.
		public IEnumerator UpdateData(uint characterID)
		{
			// CharaID is recorded before any check, so it holds the requested ID even when
			// IsSuccess ends up false.
			this.CharaID = characterID;
			
			var cm = new CharacterBuilder().BuildByCharacterID(characterID);
			var loadingMaster = (LoadingMaster)TeldaRel.Transaction.HeapManager.Get(typeof(LoadingMaster).ToString());

			// Both failure paths return before any label or texture changes, so the panel keeps
			// its previous content.
			if (loadingMaster == null)
			{
				Debug.LogError("LoadMaster is null");
				this.IsSuccess = false;
				yield break;
			}

			// Entries are keyed by the ID in decimal, e.g. 1001 gives "1001".
			var entry = loadingMaster.GetEntry(characterID.ToString()) as LoadingMasterEntry;

			if (entry == null)
			{
				Debug.LogError("LoadMaster entry is null : " + characterID);
				this.IsSuccess = false;
				yield break;
			}
			
			// バストアップキャラ画像を取得し、反映.
			this.charaTexture.SetTexture(characterID);

			// 氏族マークを変更.
			this.clanMark.SetClanMarkByCharacterID(characterID);

			// 各テキストを変更.
			this.nameText.text = cm.Name;
			this.nameShadowText.text = cm.Name;
			
			this.nickText.text = cm.Nickname;
			this.nickShadowText.text = cm.Nickname;
			
			this.kanaText.text = cm.Kana;
			this.kanaShadowText.text = cm.Kana;
			
			// 種アイコンを変更.
			this.attrIcon.spriteName = this.kindIconName[cm.AttributeID - 2];

			// 説明文.
			this.descriptionText.text = entry.Description;

			// The icon above uses kindIconName[AttributeID - 2], so attribute 2 maps to
			// "icon_spear_l" and 7 to "icon_money_l"; the six names cover IDs 2 to 7.
			this.IsSuccess = true;
			
			yield return null;
		}
		
		// 開演アニメーション.
		public IEnumerator OpenEffect()
		{
			// 墨アニメーションの処理まちのフラグ.
			this.sumiAnimFinished = false;
			
			// 墨.
			var sumiWidget = this.sumi.GetComponent<UIWidget>();
			// Runs its stages in order, each waiting for the one before: sumi at full alpha with
			// its position tween, then the texture fading in from 0 alongside its tweens, then the
			// container and clan mark fading in.
			var charaTextureWidget = this.charaTexture.GetComponent<UIWidget>();
			var clanMarkWidget = this.clanMark.GetComponent<UIWidget>();
			
			sumiWidget.alpha = 1.0f;
			yield return null;
			
			// 墨の座標componentが初期化されるまで1フレーム置く.
			var sumiTweenPosition = this.sumi.GetComponent<TweenPosition>();
			sumiTweenPosition.PlayForward();
			// sumiAnimFinished was cleared at the start of this coroutine, so a call left over
			// from an earlier run does not end this wait.
			while (!this.sumiAnimFinished)
			{
				yield return null;
			}
			
			yield return null;
					
			// いったんテクスチャのアルファをゼロにする.
			charaTextureWidget.alpha = 0;
			
			// キャラテクスチャのアニメーション.
			var charaTextureTweenPosition = this.charaTexture.GetComponentInChildren<TweenPosition>();
			charaTextureTweenPosition.PlayForward();
			
			var charaTextureTweenScale = this.charaTexture.GetComponentInChildren<TweenScale>();
			charaTextureTweenScale.PlayForward();
			
			// 奥にあるキャラテクスチャをフェードイン.
			var deltaAlpha = 1.0f / this.fadeFrameNum;
			// With fadeFrameNum 6, deltaAlpha is about 0.1667, so the alpha reaches roughly 1
			// after six frames and is then set to exactly 1. With 0 the loop never runs and the
			// alpha jumps straight to 1.
			for (var i = 0; i < this.fadeFrameNum; i++)
			{
				charaTextureWidget.alpha += deltaAlpha;
				yield return null;
			}
			
			charaTextureWidget.alpha = 1.0f;
			
			// charaTextureのアニメが終わるまで待機.
			yield return null;
			while (!this.charaTextureAnimFinished)
			{
				yield return null;
			}
			
			// 表示パネルをフェードイン.
			for (var i = 0; i < this.fadeFrameNum; i++)
			{
				this.containerWidget.alpha += deltaAlpha;
				clanMarkWidget.alpha += deltaAlpha;
				yield return null;
			}
			this.containerWidget.alpha = 1.0f;
			
			yield return null;
		}
		
		// 閉幕アニメーション.
		public IEnumerator CloseEffect()
		{
			// 4枚のwidget.
			var sumiWidget = this.sumi.GetComponent<UIWidget>();
			// Each frame for fadeFrameNum frames, every widget loses deltaAlpha. The container,
			// sumi, texture and clan mark are then set to 0. The reversed tweens are only started,
			// not waited for.
			var sumiTopWidget = this.sumi.GetComponentInChildren<UIWidget>();
			var charaTextureWidget = this.charaTexture.GetComponent<UIWidget>();
			var clanMarkWidget = this.clanMark.GetComponent<UIWidget>();
			
			// 上からフェードアウト.
			var deltaAlpha = 1.0f / this.fadeFrameNum;
			for (var i = 0; i < this.fadeFrameNum; i++)
			{
				this.containerWidget.alpha -= deltaAlpha;
				
				sumiWidget.alpha -= deltaAlpha;
				
				sumiTopWidget.alpha -= deltaAlpha;
				
				charaTextureWidget.alpha -= deltaAlpha;
				
				clanMarkWidget.alpha -= deltaAlpha;
				
				yield return null;
			}
			
			this.containerWidget.alpha = 0f;
			
			sumiWidget.alpha = 0f;
			
			charaTextureWidget.alpha = 0f;
			
			clanMarkWidget.alpha = 0f;
			
			// だんだんくんAnimation.
			var tp = this.sumi.GetComponent<TweenPosition>();
			tp.PlayReverse();

			var charaTextureTweenPosition = this.charaTexture.GetComponentInChildren<TweenPosition>();
			charaTextureTweenPosition.PlayReverse();
			
			var charaTextureTweenScale = this.charaTexture.GetComponentInChildren<TweenScale>();
			charaTextureTweenScale.PlayReverse();

			yield return null;
		}

		// 墨のアニメが終わった時に呼ばれる.
		public void OnSumiAnimFinished()
		{
			// Releases OpenEffect's wait after the sumi tween.
			this.sumiAnimFinished = true;
		}
		
		// CharaTextureのアニメが終わった時に呼ばれる.
		public void OnCharaTextureAnimFinished()
		{
			// Sets the flag that OpenEffect checks before it fades in the container and clan mark.
			this.charaTextureAnimFinished = true;
		}
	}
}
