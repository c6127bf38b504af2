/*
 * Drives one row of the limit-break result list. The row shows a character icon, the level, the
 * gained experience, an optional luck-bonus stamp, a level-up mark and an experience gauge.
 * Initialize picks one of three looks: greyed out for characters gaining no experience, the final
 * state when SetAnimationEnd(true) was called earlier, or a pre-animation state. A caller then
 * steps the row through its AnimeType stages with StartAnimation and polls IsAnimationPlaying.
 * ShowAll or StopAllAnimations jump straight to the end state.
 */
using TeldaRel;
using TeldaRel.DeAL;
using TeldaRel.Localize;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;
using Landetix.Model.WarFieldResult;
using System.Collections;
using UnityEngine;
using Landetix.GameComponent.WarFieldResult;

namespace Landetix.GameComponent.WarFieldResult
{
	public class LimitBreakListCell : GameBehaviour
	{
		/// <summary>
		/// Stages used by StartAnimation and IsAnimationPlaying. IsAnimationPlaying does not handle
		/// ExpCountUp and always returns true for it.
		/// </summary>
		public enum AnimeType
		{
			Slidein,
			LuckBonus,
			ExpCountUp,
			LevelUp
		}

		[SerializeField]
		private GameObject characterInfo;

		[SerializeField]
		private LimitBreakCharacterIcon limitBreakCharacterIcon;

		[SerializeField]
		private UISprite levelUp;

		[SerializeField]
		private UILabel addExpX;

		[SerializeField]
		private UILabel addExpY;

		[SerializeField]
		private UILabel addExpXY;

		[SerializeField]
		private UISprite luckBonusStamp;

		[SerializeField]
		private UISprite standardBaseImage;

		[SerializeField]
		private UISprite grayOutBaseImage;

		[SerializeField]
		private UILabel reason;

		[SerializeField]
		private UISpriteNumber currentLevel;

		[SerializeField]
		private LimitBreakExpGaugeController expGaugeController;

		/// <summary>
		/// Experience value currently shown by the count-up; it starts from viewModel.Exp.
		/// </summary>
		private uint displayExp;

		private bool isAnimationEnd;

		/// <summary>
		/// Set when the luck-bonus stage is over: after the count-up, by StopAllAnimations, or at
		/// once for rows without a luck bonus. Until then, LuckBonus reports as playing.
		/// </summary>
		private bool isLevelUpAnimationEnd;

		private LimitBreakResultUserCharacterViewModel viewModel;

		private float position_x;

		/// <summary>
		/// Cleared for rows without a luck bonus, and cleared after firing, so it plays at most
		/// once.
		/// </summary>
		public event System.Action PlaySound;

		public void Start()
		{
			// Records the resting x position so ShowAll can put the slid-in panel back there.
			position_x = characterInfo.transform.localPosition.x;
		}

		public void Initialize(IResourceCache resourceCache, LimitBreakResultUserCharacterViewModel viewModel)
		{
			this.viewModel = viewModel;
			limitBreakCharacterIcon.Initialize(resourceCache, viewModel);
			displayExp = 0u;
			isLevelUpAnimationEnd = false;
			currentLevel.Number = viewModel.Level;
			UpdateReasonLabel(viewModel);
			// Rows whose character gets no experience stay greyed out, with no gain label and no
			// gauge.
			if (!viewModel.IsAddExpCharacter)
			{
				SetDuplicateLabelText(string.Empty);
				SetAlpha(standardBaseImage, 0f);
				SetAlpha(grayOutBaseImage, 1f);
				SetAlpha(luckBonusStamp, 0f);
				SetAlpha(levelUp, 0f);
				expGaugeController.HideGauge();
			}
			else if (isAnimationEnd)
			{
				// Final state: shows the effective experience and draws the gauge with luck-bonus
				// colouring if it applies.
				SetDuplicateLabelText("+" + viewModel.GetEffectiveExp());
				SetAlpha(standardBaseImage, 1f);
				SetAlpha(grayOutBaseImage, 0f);
				if (viewModel.IsLuckBonus)
				{
					SetAlpha(luckBonusStamp, 1f);
					SetDuplicateLabelApplyGradient(true);
				}
				else
				{
					SetAlpha(luckBonusStamp, 0f);
					SetDuplicateLabelApplyGradient(false);
				}
				SetAlpha(levelUp, (!viewModel.IsLevelUp) ? 0 : 1);
				// Fill fraction within the current level; for example, 30 of 120 gives 0.25.
				float expPercentage = (float)viewModel.CurrentLvExp / (float)viewModel.RequiredNextLvExp;
				expGaugeController.SetExpPercentage(expPercentage, viewModel.IsLuckBonus, true);
			}
			else
			{
				// Pre-animation state: shows the base experience, and the count-up later climbs
				// from it to the effective value.
				SetDuplicateLabelText("+" + viewModel.Exp);
				displayExp = viewModel.Exp;
				SetAlpha(standardBaseImage, 1f);
				SetAlpha(grayOutBaseImage, 0f);
				SetAlpha(luckBonusStamp, 0f);
				SetAlpha(levelUp, 0f);
				SetDuplicateLabelApplyGradient(false);
				float expPercentage = (float)viewModel.CurrentLvExp / (float)viewModel.RequiredNextLvExp;
				expGaugeController.SetExpPercentage(expPercentage, false, true);
				if (viewModel.IsLuckBonus)
				{
					// For luck-bonus rows the gauge is drawn a second time with the bonus flag
					// set.
					expGaugeController.SetExpPercentage(expPercentage, true, false);
				}
			}
		}

		public void ShowAll()
		{
			SetCellAlpha(1f);
			// Resets y to 0 and uses the x captured in Start.
			characterInfo.transform.localPosition = new Vector3(position_x, 0f);
			if (viewModel == null)
			{
				return;
			}
			if (!viewModel.IsAddExpCharacter)
			{
				SetDuplicateLabelText(string.Empty);
				SetAlpha(standardBaseImage, 0f);
				SetAlpha(grayOutBaseImage, 1f);
				SetAlpha(luckBonusStamp, 0f);
				expGaugeController.HideGauge();
				return;
			}
			SetDuplicateLabelText("+" + viewModel.GetEffectiveExp());
			SetAlpha(standardBaseImage, 1f);
			SetAlpha(grayOutBaseImage, 0f);
			if (viewModel.IsLuckBonus)
			{
				luckBonusStamp.transform.localScale = new Vector3(1f, 1f);
				SetAlpha(luckBonusStamp, 1f);
				SetDuplicateLabelApplyGradient(true);
			}
			else
			{
				SetAlpha(luckBonusStamp, 0f);
				SetDuplicateLabelApplyGradient(false);
			}
			SetAlpha(levelUp, (!viewModel.IsLevelUp) ? 0 : 1);
			float expPercentage = (float)viewModel.CurrentLvExp / (float)viewModel.RequiredNextLvExp;
			expGaugeController.SetExpPercentage(expPercentage, viewModel.IsLuckBonus, true);
		}

		private void UpdateReasonLabel(LimitBreakResultUserCharacterViewModel viewModel)
		{
			string reasonText = string.Empty;
			switch (viewModel.ViewType)
			{
			case LimitBreakResultViewType.Deadman:
				reasonText = Text.Get("warfieldresult.limit_break.reason.deadman");
				break;
			case LimitBreakResultViewType.NoExp:
				reasonText = Text.Get("warfieldresult.limit_break.reason.no_exp");
				break;
			case LimitBreakResultViewType.NotEnhancementLevelMax:
				reasonText = Text.Get("warfieldresult.limit_break.reason.not_enhancement_level_max");
				break;
			}
			reason.text = reasonText;
		}

		public void SetCellAlpha(float value)
		{
			characterInfo.GetComponent<AnimatedAlpha>().alpha = value;
		}

		public bool IsAnimationPlaying(AnimeType type)
		{
			if (type == AnimeType.Slidein)
			{
				return GetComponent<Animation>().IsPlaying("LimitBreakListCellBannerIn");
			}
			if (type == AnimeType.LuckBonus)
			{
				// Stays true until the count-up finishes or is stopped, even after the clip itself
				// has ended.
				return GetComponent<Animation>().IsPlaying("LuckBonusProcess") || !isLevelUpAnimationEnd;
			}
			if (type == AnimeType.LevelUp)
			{
				return levelUp.GetComponent<Animation>().IsPlaying("Fadein");
			}
			return true;
		}

		public void StartAnimation(AnimeType type)
		{
			if (type == AnimeType.Slidein)
			{
				GetComponent<Animation>().Play("LimitBreakListCellBannerIn");
			}
			else if (type == AnimeType.LuckBonus)
			{
				if (viewModel != null && viewModel.IsAddExpCharacter && viewModel.IsLuckBonus)
				{
					GetComponent<Animation>().Play("LuckBonusProcess");
				}
				else
				{
					// Rows without a luck bonus finish this stage at once and drop any pending
					// sound.
					isLevelUpAnimationEnd = true;
					this.PlaySound = null;
				}
			}
			else if (type == AnimeType.ExpCountUp)
			{
				if (viewModel != null && viewModel.IsAddExpCharacter && viewModel.IsLuckBonus)
				{
					// The count-up runs only for luck-bonus rows; other rows never change their
					// shown number.
					StartCoroutine(StartExpCountUp(viewModel.GetEffectiveExp()));
				}
			}
			else if (type == AnimeType.LevelUp && viewModel != null && viewModel.IsLevelUp)
			{
				levelUp.GetComponent<Animation>().Play("Fadein");
			}
		}

		public void StopAllAnimations()
		{
			GetComponent<Animation>().Stop();
			levelUp.GetComponent<Animation>().Stop();
			isLevelUpAnimationEnd = true;
		}

		private IEnumerator StartExpCountUp(uint effectiveExp)
		{
			SetDuplicateLabelApplyGradient(true);
			// Adds 1 per frame. For example, going from 100 to 150 takes 50 frames, unless
			// StopAllAnimations sets the end flag sooner.
			while (displayExp < effectiveExp && !isLevelUpAnimationEnd)
			{
				displayExp++;
				SetDuplicateLabelText("+" + displayExp);
				yield return null;
			}
			isLevelUpAnimationEnd = true;
		}

		private void SetAlpha(Component comp, float alpha)
		{
			// Prefers AnimatedAlpha and falls back to UIWidget; with neither component present,
			// nothing changes.
			AnimatedAlpha animatedAlpha = comp.GetComponent<AnimatedAlpha>();
			if (animatedAlpha != null)
			{
				animatedAlpha.alpha = alpha;
				return;
			}
			UIWidget widget = comp.GetComponent<UIWidget>();
			if (widget != null)
			{
				widget.alpha = alpha;
			}
		}

		private void SetDuplicateLabelText(string text)
		{
			// The three labels always show the same text, so they are always updated together.
			addExpX.text = text;
			addExpY.text = text;
			addExpXY.text = text;
		}

		private void SetDuplicateLabelApplyGradient(bool grant)
		{
			addExpX.applyGradient = grant;
			addExpY.applyGradient = grant;
			addExpXY.applyGradient = grant;
		}

		public void SetAnimationEnd(bool flag)
		{
			isAnimationEnd = flag;
		}

		public void PlayLuckBonusSound()
		{
			if (this.PlaySound != null)
			{
				this.PlaySound();
			}
			// Cleared even when no handler was attached, so later calls do nothing.
			this.PlaySound = null;
		}
	}
}
