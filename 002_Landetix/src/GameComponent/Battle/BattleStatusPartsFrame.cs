/*
 * Dresses a character's battle status frame. The frame sprite depends on whether the character has
 * a valid special feature. The four corner decorations depend on leader grade, and the top corners
 * are blanked for some characters. Initialize runs these in order, then resets the tint and hides
 * the skill-available overlay. Tinting multiplies each widget's RGB by the current colour. The
 * overlay's tweener can copy direction and progress from another frame's tweener so that their
 * pulses stay in step.
 */
using System;
using System.Collections.Generic;
using Landetix.Model.Battle;
using Landetix.GameComponent.Common;
using Landetix.Model;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	public class BattleStatusPartsFrame : BattleStatusFramePartsBase
	{
		public enum FrameType
		{
			Normal,
			SpecialFeature
		}

		/// <summary>
		/// These entries come from the inspector and are searched by type; the first matching entry
		/// wins.
		/// </summary>
		[Serializable]
		class FrameParam
		{
			public FrameType                   type       = FrameType.Normal;
			public string                      spriteName = string.Empty;
		}

		enum CornerDecoGrade
		{
			Normal,
			Leader
		}
		enum CornerDecoPos
		{
			LeftBottom,
			RightBottom,
			LeftTop,
			RightTop
		}
		[Serializable]
		class CornerDecoSrcName
		{
			public CornerDecoGrade           grade = CornerDecoGrade.Normal;
			public string                    nameBase = string.Empty;

			/// <summary>
			/// The array is indexed by (int)CornerDecoPos, so its order must follow the enum:
			/// LeftBottom "1", RightBottom "2", LeftTop "3", RightTop "4".
			/// </summary>
			public static readonly string[] CornerDecoPos_postfix =
				new string[]{
				"1",
				"2",
				"3",
				"4"
				};

			/// <summary>
			/// Example: nameBase "x" at RightTop gives "btl_selector_x_4".
			/// </summary>
			public string GetSpriteName(CornerDecoPos pos)
			{
				return "btl_selector_" + nameBase + "_" + CornerDecoPos_postfix[(int)pos];
			}
		}
		[Serializable]
		class CornerDecoSprite
		{
			public CornerDecoPos                               pos;
			public UISprite                                    sprite = null;
		}

		[SerializeField] private UISprite                      frameSprite          = null;
		[SerializeField] private UISprite                      frameBGSprite        = null;
		[SerializeField] private UISprite                      frameSkillAvailableSprite = null;
		[SerializeField] private List<FrameParam>              frameParam           = new List<FrameParam>();
		/// <summary>
		/// This base colour is halved, and the final colour is multiplied by 2. With the default
		/// 0.5 grey, the overlay therefore takes on exactly the frame's tint.
		/// </summary>
		[SerializeField] private UnityEngine.Color             frameSkillAvailableBaseColor = new UnityEngine.Color(1f/2f, 1f/2f, 1f/2f);
		[SerializeField] private List<CornerDecoSrcName>       cornerDecoSrcNames   = new List<CornerDecoSrcName>();
		[SerializeField] private List<CornerDecoSprite>        cornerDecoSprite     = new List<CornerDecoSprite>();
		private UITweener                                      skillAvailableTweenerCache = null;

		/// <summary>
		/// The tweener is looked up lazily and cached once it is found. While the overlay sprite is
		/// missing, this returns null and the lookup is retried on the next access.
		/// </summary>
		private UITweener                                      skillAvailableTweener{
			get{
				if(skillAvailableTweenerCache == null && frameSkillAvailableSprite != null){
					skillAvailableTweenerCache = frameSkillAvailableSprite.gameObject.GetComponent<UITweener>();
				}
				return skillAvailableTweenerCache;
			}
		}

		protected override void ColorSetToWidgetsRGB(UnityEngine.Color setColorRGB)
		{
			SetWidgetColorRGB(frameSprite, setColorRGB);
			SetWidgetColorRGB(frameBGSprite, setColorRGB);

			foreach(var cornerDeco in cornerDecoSprite){
				if(cornerDeco.sprite != null){
					SetWidgetColorRGB(cornerDeco.sprite, setColorRGB);
				}
			}
			if(frameSkillAvailableSprite != null){
				// Example: base (0.5, 0.5, 0.5) times tint (0.8, 0.8, 0.8) times 2 gives (0.8,
				// 0.8, 0.8).
				UnityEngine.Color finalColor = frameSkillAvailableBaseColor * setColorRGB * 2f;
				SetWidgetColorRGB(frameSkillAvailableSprite, finalColor);
			}
		}

		/// <summary>
		/// forceLeaderFrame gives leader corner decorations to a non-leader character.
		/// </summary>
		public void Initialize(IBattleChara chara, bool forceLeaderFrame = false)
		{
			SetFrameSprite(chara);
			SetCornerDeco(chara, forceLeaderFrame);
			ResetColorRGB(0f);
			HideSkillAvaialbeSprite();
		}
		public static FrameType GetFrameType(IBattleChara chara)
		{
			if(chara != null && chara.IsValidSpecialFeature()){
				return FrameType.SpecialFeature;
			}
			return FrameType.Normal;
		}
		private void SetFrameSprite(IBattleChara chara)
		{
			// An empty parameter list or a null character leaves the current frame sprite
			// unchanged.
			if(frameParam.Count == 0 || chara == null){
				return;
			}

			FrameType currentType = GetFrameType(chara);
			var param = frameParam.Find(x => x.type == currentType);
			if(param == null){
				Debug.LogError(string.Format("failed to find FrameParam of type [{0}]", currentType));
				return;
			}

			frameSprite.spriteName = param.spriteName;
		}
		public UITweener GetSkillAvailableTweener()
		{
			// Returns null when the overlay is absent or inactive in the hierarchy, so only a
			// tweener that is actually running is handed out as a sync source.
			if(frameSkillAvailableSprite == null || !frameSkillAvailableSprite.gameObject.activeInHierarchy){
				return null;
			}
			return skillAvailableTweener;
		}
		public void ShowSkillAvailableSprite(UITweener tweenerSrc)
		{
			if(frameSkillAvailableSprite != null){
				frameSkillAvailableSprite.gameObject.SetActive(true);
				if(skillAvailableTweener != null){
					skillAvailableTweener.enabled = true;
					// Given a source, the overlay plays in the source's direction and copies its
					// tweenFactor so both pulses line up. Without one, it plays forward from 0.
					if(tweenerSrc != null){
						skillAvailableTweener.Play(tweenerSrc.direction == AnimationOrTween.Direction.Forward ? true : false);
						skillAvailableTweener.tweenFactor = tweenerSrc.tweenFactor;
					}else{
						skillAvailableTweener.Play(true);
						skillAvailableTweener.tweenFactor = 0f;
					}
				}
			}
		}
		public void HideSkillAvaialbeSprite()
		{
			if(frameSkillAvailableSprite != null){
				frameSkillAvailableSprite.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// A null character is always Normal. Otherwise the grade is Leader when the character is a
		/// leader or the force flag is set.
		/// </summary>
		private CornerDecoGrade GetCornerDeco(IBattleChara chara, bool forceLeaderFrame)
		{
			if(chara != null){
				if(chara.IsLeader() || forceLeaderFrame){
					return CornerDecoGrade.Leader;	
				}
			}
			return CornerDecoGrade.Normal;
		}
		private void SetCornerDeco(IBattleChara chara, bool forceLeaderFrame)
		{
			// If either list is empty or the character is null, the corner decorations are left as
			// they were.
			if(cornerDecoSrcNames.Count == 0 || cornerDecoSprite.Count == 0 || chara == null){
				return;
			}

			CornerDecoGrade grade = GetCornerDeco(chara, forceLeaderFrame);
			var nameBase = cornerDecoSrcNames.Find(x => x.grade == grade);
			if(nameBase == null){
				Debug.LogError(string.Format("failed to find CornerDecoSrcName of [{0}], List.Count [{1}]", grade, cornerDecoSrcNames.Count));
				return;
			}

			foreach(var cornerDeco in cornerDecoSprite){
				if(cornerDeco.sprite == null){
					Debug.LogError(string.Format("CornerDecoSprite pos[{0}] : sprite is null", cornerDeco.pos));
					continue;
				}

				// RightTop is blanked for special-feature characters and LeftTop for characters
				// whose CharacterType is set. The other corners take the grade's sprite name.
				if(cornerDeco.pos == CornerDecoPos.RightTop && chara.IsValidSpecialFeature()){
					cornerDeco.sprite.spriteName = null;
				}
				else if(cornerDeco.pos == CornerDecoPos.LeftTop && chara.CharacterType != null){
					cornerDeco.sprite.spriteName = null;
				}else{
					cornerDeco.sprite.spriteName = nameBase.GetSpriteName(cornerDeco.pos);
				}
			}
		}
	}
}
