/*
 * Adds unit selection to the display component on the same GameObject. Awake caches that component
 * and creates the sprite map. Start then creates one hidden frame sprite per character and one
 * selection guide. UiAtlas, SelectedSpriteName, SelectedFrameSizeForCharacter and
 * SelectGuideSpritePrefab must therefore be set before Start. Setting Selected shows or hides the
 * frames, plays a sound and raises ValueChanged; SelectGuideEnabled plays the guide's "Drawing" or
 * "Hiding" animation.
 */
using TeldaRel.Localize;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Deck.Controller;
using Landetix.Library.Resource;
using Landetix.Model.Character;
using Landetix.Model.DeckUnit;
using MateAnimatorExt;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.DeckOrganize.Controller {
	/// <summary>
	/// Makes Unity keep the display component on this object, so the lookup in Awake finds it.
	/// </summary>
	[RequireComponent(typeof(TmpSpecialFeatureUserDeckUnitController))]
	public class AutoOrganizeUnitController : GameBehaviour {

		//ユニット表示コンポーネント
		private TmpSpecialFeatureUserDeckUnitController unitController;

		//選択フラグ
		private bool isSelected = false;

		//選択状態ガイド表示フラグ
		private bool isSelectGuideEnabled;

		//選択ユニットキャラ選択時表示スプライトマッピングラベル
		private IDictionary<SpecialFeatureUserDeckCharacterController, UISprite> selectedSpriteMap;

		//選択状態ガイド
		private GameObject selectGuide;

		/// <summary>
		/// 選択変更イベント
		/// </summary>
		public event Action<AutoOrganizeUnitController> ValueChanged = (a) => { };

		public UIAtlas UiAtlas {
			get;
			set;
		}

		public string SelectedSpriteName {
			get;
			set;
		}

		/// <summary>
		/// 選択Prefab
		/// </summary>
		public GameObject SelectGuideSpritePrefab {
			get;
			set;
		}

		/// <summary>
		/// 選択枠サイズ
		/// </summary>
		public Vector2 SelectedFrameSizeForCharacter {
			get;
			set;
		}

		/// <summary>
		/// Every assignment runs SetSelected, even with an unchanged value, so the sound and
		/// ValueChanged fire each time.
		/// </summary>
		public bool Selected {
			get {
				return this.isSelected;
			}

			set {
				this.SetSelected(value);
			}
		}

		/// <summary>
		/// Unlike Selected, an unchanged value is ignored; the guide must exist, so set this only
		/// after Start.
		/// </summary>
		public bool SelectGuideEnabled {
			get {
				return this.isSelectGuideEnabled;
			}

			set {
				this.SetSelectGuideEnabled(value);
			}
		}

		public IDeckUnit<IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> DeckUnitModel {
			get {
				return this.unitController.DeckUnitViewModel.DeckUnitModel;
			}
		}

		private void Awake() {
			this.unitController = this.gameObject.GetComponent<TmpSpecialFeatureUserDeckUnitController>();
			this.selectedSpriteMap = new Dictionary<SpecialFeatureUserDeckCharacterController, UISprite>();
		}

		private void Start() {
			this.InitializeSelectedSprite();
			this.InitializeSelectGuide();
		}

		/// <summary>
		/// 選択ガイドの表示/非表示を切り替える
		/// </summary>
		/// <param name="isEnabled">表示する場合true</param>
		private void SetSelectGuideEnabled(bool isEnabled) {
			// The flag starts false, so setting false first plays nothing.
			if(this.isSelectGuideEnabled == isEnabled) {
				return;
			}
			this.isSelectGuideEnabled = isEnabled;
			if(this.isSelectGuideEnabled) {
				// Stopping first lets the animation restart from time 0 even if the other one is
				// still playing.
				AnimatorData data = this.selectGuide.GetComponent<AnimatorData>();
				data.Stop();
				data.PlayAtTime("Drawing", 0);
			} else {
				AnimatorData data = this.selectGuide.GetComponent<AnimatorData>();
				data.Stop();
				data.PlayAtTime("Hiding", 0);
			}
		}

		/// <summary>
		/// 選択状態を設定
		/// </summary>
		/// <param name="isSelected">選択する場合true</param>
		private void SetSelected(bool isSelected) {
			this.isSelected = isSelected;
			if(this.isSelected) {
				// Frames are moved to each character's current world center on every selection, so
				// they follow characters that have moved.
				this.unitController.ForEachCharacter(this.SetCharacterSelected);
				DeALAudio.Instance.Play("CommonUISE", "Select_Normal", null);
			} else {
				this.unitController.ForEachCharacter(this.SetCharacterUnselected);
				DeALAudio.Instance.Play("CommonUISE", "Cancel", null);
			}
			this.ValueChanged(this);
		}

		/// <summary>
		/// 選択時表示スプライトを生成
		/// </summary>
		private void InitializeSelectedSprite() {
			// Resolves to the two-argument overload below, which matches the callback
			// ForEachCharacter expects.
			this.unitController.ForEachCharacter(this.InitializeSelectedSprite);
		}

		/// <summary>
		/// 選択時表示スプライトを生成(キャラごと)
		/// </summary>
		/// <param name="slotID">スロットID</param>
		/// <param name="characterController">キャラのコントローラー</param>
		private void InitializeSelectedSprite(byte slotID, SpecialFeatureUserDeckCharacterController characterController) {
			// Frames are children of this object, not of the characters, so each one is positioned
			// in world space when it is selected.
			UISprite selectedSprite = NGUITools.AddChild<UISprite>(this.gameObject);
			selectedSprite.atlas = this.UiAtlas;
			selectedSprite.spriteName = this.SelectedSpriteName ;
			selectedSprite.width = (int)this.SelectedFrameSizeForCharacter.x;
			selectedSprite.height = (int)this.SelectedFrameSizeForCharacter.y;
			selectedSprite.pivot = UIWidget.Pivot.Center;
			selectedSprite.enabled = false;
			// Hidden until selected; a depth of 20 draws it above sibling widgets with lower
			// depth.
			selectedSprite.depth = 20;
			this.selectedSpriteMap[characterController] = selectedSprite;
		}

		/// <summary>
		/// キャラの選択を解除
		/// </summary>
		/// <param name="slotID">スロットID</param>
		/// <param name="characterController">キャラのコントローラー</param>
		private void SetCharacterUnselected(byte slotID, SpecialFeatureUserDeckCharacterController characterController) {
			// A character without a frame from Start throws KeyNotFoundException.
			this.selectedSpriteMap[characterController].enabled = false;
		}

		/// <summary>
		/// キャラの選択
		/// </summary>
		/// <param name="slotID">スロットID</param>
		/// <param name="characterController">キャラのコントローラー</param>
		private void SetCharacterSelected(byte slotID, SpecialFeatureUserDeckCharacterController characterController) {
			this.selectedSpriteMap[characterController].gameObject.transform.position = characterController.WorldCharacterCenter;
			this.selectedSpriteMap[characterController].enabled = true;
		}

		/// <summary>
		/// ユニット選択中マーク生成
		/// </summary>
		private void InitializeSelectGuide() {
			this.selectGuide = NGUITools.AddChild(this.gameObject, this.SelectGuideSpritePrefab);
			// Placed once at the unit widget's world center; the unit's object needs a UIWidget.
			this.selectGuide.transform.position = this.unitController.gameObject.GetComponent<UIWidget>().worldCenter;
		}
	}
}
