/*
 * Fills the skill panel of the character detail view with either the active skill or the super
 * skill, and lets the player switch between them. Initialize caches both skills' names and
 * descriptions from the character model and writes the skill gauge maximum into the potential
 * label. It then draws the active skill, and offers the switch button only when the super skill is
 * flagged as one. OnSwitch flips between the two sets of text. In the gacha variant, expanding and
 * shrinking the layout is handed to a PanelExpandController; otherwise the layout calls finish
 * without changing anything.
 */
using System.Collections;
using UnityEngine;
using Landetix.Model;
using Landetix.Model.Battle;
using Landetix.Model.Character;

namespace Landetix.GameComponent.CharacterDetail
{
	public class CharacterSkillController : GameBehaviour
	{
		[SerializeField]
		private bool isGacha;
		
		[SerializeField]
		private UILabel nameLabel;
	
		[SerializeField]
		private UILabel descriptionLabel;

		[SerializeField]
		private GameObject switchButton;

		[SerializeField]
		private GameObject potentialObject;
		
		[SerializeField]
		private GameObject potentialTarget0;

		[SerializeField]
		private GameObject potentialTarget1;

		[SerializeField]
		private PanelExpandController panelExpandController;

		private string activeSkillName;
		private string activeSkillDescription;
		private string superSkillName;
		private string superSkillDescription;
		/// <summary>
		/// True only when BattleSuperSkill exists and its IsSuperSkill is non-zero. This decides
		/// whether the switch button is shown.
		/// </summary>
		private bool hasSuperSkill;
		private Vector3 positionSuperSkill;
		
		private bool isShrinked = true;
		/// <summary>
		/// Setting this forwards the same value to panelExpandController only when isGacha is set;
		/// otherwise only the field changes.
		/// </summary>
		public bool IsShrinked
		{
			get
			{
				return isShrinked;
			}
			set
			{
				isShrinked = value;
				if(isGacha)
				{
					if( isShrinked )
					{
						panelExpandController.IsShrinked = true;
					}
					else
					{
						panelExpandController.IsShrinked = false;
					}
				}
			}
		}

		/// <summary>
		/// True shows the active skill texts; false shows the super skill texts.
		/// </summary>
		private bool isSkill = true;
		
		public void Initialize(CharacterModel characterModel)
		{
			// Reset on every call, so a reused panel hides the switch button for a character
			// without a super skill. When a skill model is null, its cached name and description
			// keep their earlier values.
			hasSuperSkill = false;

			// スキルモデルを取得.
			if (characterModel.BattleActiveSkill != null)
			{
				activeSkillName = characterModel.BattleActiveSkill.NameWithoutAbnormalState;
				activeSkillDescription = characterModel.BattleActiveSkill.Description;
			}

			if (characterModel.BattleSuperSkill != null)
			{
				// 必殺技が奥義かどうかをチェック.
				if ( characterModel.BattleSuperSkill.IsSuperSkill != 0)
				{
					hasSuperSkill = true;
				}
				superSkillName = characterModel.BattleSuperSkill.Name;
				superSkillDescription = characterModel.BattleSuperSkill.Description;
			}

			// 気力数値.
			Transform child = this.potentialObject.transform.Find("Text");
			if (child.gameObject != null)
			{
				child.gameObject.GetComponent<UILabel>().text = characterModel.BattleSkillGaugeMax.ToString();
			}
			
			isSkill = true; // 通常は必殺技固定にする.
			SetStrings();
			SetSwitchButton();
		}
		
		private void SetStrings()
		{
			// Each text set has its own switch button sprite: details_btn_skill02 with the active
			// skill, details_btn_skill01 with the super skill.
			if( isSkill )
			{
				UIButton uiButton = switchButton.GetComponent<UIButton>();
				if (uiButton != null)
				{
					uiButton.normalSprite = "details_btn_skill02";
				}
			
				if( nameLabel != null )
				{
					nameLabel.text = activeSkillName;
				}
				if( descriptionLabel != null )
				{
					descriptionLabel.text = activeSkillDescription;
				}
			}
			else
			{
				UIButton uiButton = switchButton.GetComponent<UIButton>();
				if (uiButton != null)
				{
					uiButton.normalSprite = "details_btn_skill01";
				}
			
				if( nameLabel != null )
				{
					nameLabel.text = superSkillName;
				}
				if( descriptionLabel != null )
				{
					descriptionLabel.text = superSkillDescription;
				}
			}
		}
		
		private void SetSwitchButton()
		{
			// Without the switch button, the potential display moves to potentialTarget0's local
			// position; with the button, it moves to potentialTarget1's.
			if( !hasSuperSkill )
			{
				switchButton.SetActive(false);
				
				potentialObject.transform.localPosition = potentialTarget0.transform.localPosition;
			}
			else
			{
				switchButton.SetActive(true);
				
				potentialObject.transform.localPosition = potentialTarget1.transform.localPosition;
			}
		}
		
		public void OnSwitch()
		{
			// Flips only the text. Switch button visibility stays as Initialize set it.
			isSkill = !isSkill;
			SetStrings();
		}
		
		#region アニメーション

		// 表示状態変更.
		public IEnumerator SwitchLayoutAnimation()
		{
			// The direction comes from the current isShrinked: a shrunk panel expands and an
			// expanded one shrinks. The returned enumerator does nothing until a caller runs it as
			// a coroutine.
			if (isShrinked)
			{
				return ExpandAnimation ();
			}
			else
			{
				return ShrinkAnimation ();
			}
		}

		// animation.
		private IEnumerator ExpandAnimation()
		{
			if( isGacha )
			{
				yield return StartCoroutine(panelExpandController.ExpandAnimation());
				// isShrinked changes only after the expand animation completes, so a
				// SwitchLayoutAnimation started during it still sees the old layout.
				isShrinked = false;
				yield return null;
			}
			else
			{
				// Outside the gacha variant this waits one frame and isShrinked is left unchanged.
				yield return null;
			}
		}
		
		// animation.
		private IEnumerator ShrinkAnimation()
		{
			if( isGacha )
			{
				yield return StartCoroutine(panelExpandController.ShrinkAnimation());
				isShrinked = true;
				yield return null;
			}
			else
			{
				yield return null;
			}
		}
		
		#endregion

	}
}
