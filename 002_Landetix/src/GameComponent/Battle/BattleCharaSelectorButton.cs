/*
 * Turns touch events on a battle character's grid button (press, tap, long press, swipe, drag over
 * and out, and a separate skill collision area) into OnSelect notifications carrying the character
 * id and whether a skill was chosen. It also drives the skill guide particle and the frame's
 * skill-available sprite. The linked BattleCharaSelector's HasSelectedCharaInThisTouch flag is
 * shared state: a press clears it and any selection sets it, so each touch selects at most once.
 * SetCharaSelector must be called before swipe, press, tap or collision input arrives, because
 * those handlers dereference charaSelector.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Landetix.Model.Battle;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// キャラ選択ボタン.
	/// </summary>
	public class BattleCharaSelectorButton : BattleCharaGridContent
	{
		/// <summary>
		/// スワイプ判定用の値.
		/// 値が小さすぎると通常の移動操作をスワイプと誤認するので適度な値を設定.
		/// </summary>
		const float dragThreshold = 0.02f;

		/// <summary>
		/// スワイプの検知角度.
		/// </summary>
		const float angle = 50f;
		
		/// <summary>
		/// 選択したキャラクターのポジション設定用
		/// </summary>
		[SerializeField]
		BattleStatusPartsDeployPos deployPos;
		
		/// <summary>
		/// Guide particle shown on press or drag-over when the character can use its skill and is
		/// not selected; hidden on release, drag-out, selection and at turn start.
		/// </summary>
		[SerializeField]
		BattleUIParticlePlayer skillGuideEffect;

		/// <summary>
		/// タップによる通常攻撃選択を無視するかどうか.
		/// </summary>
		bool enableOnlySkillInput = false;
		
		/// <summary>
		/// ドラッグオーバーのチェックがあったかどうか.
		/// </summary>
		bool hasDraggedOver = false;
		
		/// <summary>
		/// ドラッグアウトした最新のフレーム.
		/// </summary>
		int lastDraggedOutFrame = 0;
		
		/// <summary>
		/// クリック通知用.
		/// </summary>
		public event Action<int, bool> OnSelect = (a, b) => { };

		/// <summary>
		/// Setting this calls the base UpdateSkillAvailableEffect, so the frame sprite and guide
		/// match the new mode right away. When true, a tap on an unselected, skill-ready character
		/// selects nothing, and hiding the guide on release or drag-out is left to other handlers.
		/// </summary>
		public bool EnableOnlySkillInput 
		{ 
			get
			{  
				return enableOnlySkillInput; 
			}
			set
			{
				enableOnlySkillInput = value;

				UpdateSkillAvailableEffect();
			}
		}
		
		/// <summary>
		/// Null until SetCharaSelector is called.
		/// </summary>
		BattleCharaSelector charaSelector;

		public override void Initialize (IBattleChara chara)
		{
			base.Initialize (chara);

			// Clears any grid position left from an earlier character so a reused button starts
			// unplaced.
			deployPos.ClearPos();
		}
		
		public void SetCharaSelector(BattleCharaSelector charaSelector)
		{
			this.charaSelector = charaSelector;
		}

		public override void PreProcessOneTurn ()
		{
			if (EnableOnlySkillInput)
			{
				skillGuideEffect.Hide();
			}

			HideSkillAvailableFrameEffect();

			base.PreProcessOneTurn ();
		}

		public override void PostProcessOneTurn ()
		{
			base.PostProcessOneTurn ();
		}
		
		protected override void OnUpdateSkillAvailableEffect (bool isAvaiable)
		{
			if (isAvaiable)
			{
				ShowSkillAvailableFrameEffect();

				if (EnableOnlySkillInput)
				{
					skillGuideEffect.Show(false);
				}
			}
			else
			{
				HideSkillAvailableFrameEffect();

				if (EnableOnlySkillInput)
				{
					skillGuideEffect.Hide();
				}
			}

			base.OnUpdateSkillAvailableEffect (isAvaiable);
		}
		
		void ShowSkillAvailableFrameEffect()
		{
			// Searches the other selector buttons and passes the first skill-available tweener
			// found to this frame; it stays null if no other button has one.
			UITweener tween = null;
			if (FuncGetButtonList != null)
			{
				List<BattleCharaGridContent> contents = FuncGetButtonList();
				if (contents != null)
				{
					foreach (BattleCharaGridContent content in contents)
					{
						var button = content as BattleCharaSelectorButton;
						if (button == null) 
						{
							continue;
						}

						if (button == this)
						{
							continue;
						}
						
						var tmpTween = button.Frame.GetSkillAvailableTweener();
						if (tmpTween != null)
						{
							tween = tmpTween;
							break;
						}
					}
				}
			}
			
			Frame.ShowSkillAvailableSprite(tween);
		}

		void HideSkillAvailableFrameEffect()
		{
			Frame.HideSkillAvaialbeSprite();
		}
		
		/// <summary>
		/// If skill is ready, show skill guide once.
		/// </summary>
		public void ShowSkillGuideOnce()
		{
			if (!IBattleChara.IsAbleSkill())
			{
				return;
			}
			
			if (EnableOnlySkillInput)
			{
				return;
			}

			// Stopping by name before starting keeps at most one run of the coroutine alive, and
			// StopCoroutine(string) only stops coroutines that were started by name, as here.
			StopCoroutine("ShowSkillGuideOneInternal");
			StartCoroutine("ShowSkillGuideOneInternal");
		}
		
		IEnumerator ShowSkillGuideOneInternal()
		{
			skillGuideEffect.Show(true);
			// Waits one frame before reading the duration.
			yield return null;
			
			float duration = skillGuideEffect.GetDuration();
			// Holds the guide for twice the effect length, stopping once the time left is at most
			// one frame. For a 1 s effect at 60 fps, the guide hides when about 0.017 s of the 2 s
			// remains.
			duration *= 2;
			while (true)
			{
				duration -= Time.deltaTime;
				if (duration <= Time.deltaTime)
				{
					break;
				}
				yield return null;
			}
			
			skillGuideEffect.Hide();
		}

		public override void OnSelected (int pos, bool isSkill)
		{
			// グリッドポジション設定
			deployPos.SetPos(pos);
			
			skillGuideEffect.Hide();

			HideSkillAvailableFrameEffect();

			base.OnSelected (pos, isSkill);
		}
		
		public override void OnUnselected ()
		{
			// グリッドポジション解除
			deployPos.ClearPos();
			
			base.OnUnselected ();
		}
		
		public override void OnSwipeByHandler (UITouchEventHandler.EventParameter param)
		{
			if (!IsEnableInput)
			{
				return;
			}

			// A selection has already been made during this touch, so further swipes do nothing.
			if (charaSelector.HasSelectedCharaInThisTouch)
			{
				return;
			}

			CheckSwipeInput (param.Drag);
		}

		void CheckSwipeInput (Vector2 dragValue)
		{
			// A swipe up picks the skill, falling back to a normal attack when the skill is not
			// usable. A swipe down counts only when the character is already selected, and it
			// switches to a normal attack.
			if (IsSwipeUp(dragValue)) 
			{
				TrySelectWithSkillEnabled();
			} 
			else if (IsSelected && IsSwipeDown(dragValue))
			{
				SelectWithNormalAttack();
			}
		}

		void TrySelectWithSkillEnabled()
		{
			if (IBattleChara.IsAbleSkill()) 
			{
				SelectWithSkillEnabled();
			}
			// 祈りが出来ない状態は、通常攻撃を選択する
			else 
			{
				SelectWithNormalAttack();
			}
		}

		void SelectWithSkillEnabled()
		{
			OnSelect (IBattleChara.GetId (), true);
			charaSelector.HasSelectedCharaInThisTouch = true;
		}

		void SelectWithNormalAttack()
		{
			OnSelect (IBattleChara.GetId (), false);
			charaSelector.HasSelectedCharaInThisTouch = true;
		}

		Vector2 NormalizeDragDeltaByScreenCoord (Vector2 delta)
		{
			// Converts pixels into fractions of the screen size. A 40 px drag on a 2000 px tall
			// screen gives 0.02, which is exactly dragThreshold.
			return Vector2.Scale (delta, new Vector2 (1.0f / Screen.width, 1.0f / Screen.height));
		}
		
		bool IsSwipeUp (Vector2 delta)
		{
			return IsSwipeCorrectDirection(delta, Vector2.up);
		}
		
		bool IsSwipeDown (Vector2 delta)
		{
			return IsSwipeCorrectDirection(delta, Vector2.up * -1f);
		}
		
		/// <summary>
		/// Two tests must pass. First, the drag along the direction must be at least 0.02 of the
		/// screen size. Second, the raw pixel drag must lie within 50° of the direction (cos 50° ≈
		/// 0.643). For example, a (30, 50) px drag on a 1080×1920 screen gives 0.026 up, which
		/// passes, and a cosine of 50/58.3 ≈ 0.857, which also passes.
		/// </summary>
		bool IsSwipeCorrectDirection (Vector2 delta, Vector2 direction)
		{
			Vector2 normalizedDelta = NormalizeDragDeltaByScreenCoord (delta);
			float vecLen = Vector2.Dot (direction, normalizedDelta);
			if (vecLen < dragThreshold)
			{
				return false;
			}

			Vector2 normalizedScreenCoord = delta.normalized;
			float len = Vector2.Dot (direction, normalizedScreenCoord);
			
			if (len < Mathf.Cos (Mathf.PI / 180.0f * angle))
			{
				return false;
			}
			
			return true;
		}
		
		public override void OnPressBeginByHandler ()
		{
			// The press is reported to tap detection before the input check, so it is recorded
			// even while input is disabled.
			BattleSceneSingletonBase<BattleHUD>.Instance.ScreenTapDetection.OnPress(true);
			
			if (!IsEnableInput)
			{
				return;
			}

			// Each new press starts a new touch, so the one-selection flag and the drag-over flag
			// are reset here.
			charaSelector.HasSelectedCharaInThisTouch = false;
			hasDraggedOver = false;
			
			if (!IsSelected && IBattleChara.IsAbleSkill ()) 
			{
				skillGuideEffect.Show (false);
			}
		}
		
		public override void OnPressEndByHandler ()
		{
			BattleSceneSingletonBase<BattleHUD>.Instance.ScreenTapDetection.OnPress(false);

			// スキルの選択限定の場合は、イベント処理側でガイドを消す為、ここでは消さない
			if (!EnableOnlySkillInput)
			{
				skillGuideEffect.Hide();
			}
			
			hasDraggedOver = false;
		}
		
		public override void OnTapByHandler ()
		{
			// 入力不可の場合
			if (!IsEnableInput)
			{
				return;
			}
			
			// ステータスウィンドウが開いている状態で他キャラがタップされたら、ステータスウィンドウを更新する.
			if (BattleSceneSingletonBase<BattleHUD>.Instance.IsSimpleCharaDetailWindowOpen &&
			    IBattleChara.GetId() != BattleSceneSingletonBase<BattleHUD>.Instance.CurrentSimpleCharaDetailBattleCharaId) 
			{
				BattleSceneSingletonBase<BattleHUD>.Instance.OpenSimpleCharaDetailWindow(IBattleChara);
				return;
			}

			if (charaSelector.HasSelectedCharaInThisTouch)
			{
				return;	
			}

			// A tap on a selected character reselects it with a normal attack. A tap on an
			// unselected character is ignored only when skill-only mode is on and the skill is
			// usable.
			if (IsSelected) 
			{
				SelectWithNormalAttack ();
			} 
			else if (!EnableOnlySkillInput || !IBattleChara.IsAbleSkill ()) 
			{
				SelectWithNormalAttack ();
			}
		}
		
		public override void OnLongPressByHandler ()
		{
			if (!IsEnableInput)
			{
				return;
			}

			BattleSceneSingletonBase<BattleHUD>.Instance.OpenSimpleCharaDetailWindow(IBattleChara);
		}
		
		public override void OnDragOverByHandler (UITouchEventHandler.EventParameter param)
		{
			if (!IsEnableInput)
			{
				return;
			}

			// Recorded for OnSkillInputCollisionDragOver and cleared again on press begin or end.
			hasDraggedOver = true;

			if (BattleSceneSingletonBase<BattleHUD>.Instance.IsSimpleCharaDetailWindowOpen) 
			{
				BattleSceneSingletonBase<BattleHUD>.Instance.OpenSimpleCharaDetailWindow(IBattleChara);
			}

			if(!IsSelected && IBattleChara.IsAbleSkill() )
			{
				skillGuideEffect.Show(false);
			}
		}
		
		public override void OnDragOutByHandler (UITouchEventHandler.EventParameter param)
		{
			if (!IsEnableInput)
			{
				return;
			}

			// スキルの選択限定の場合は、イベント処理側でガイドを消す為、ここでは消さない
			if (!EnableOnlySkillInput)
			{
				skillGuideEffect.Hide();
			}

			// The frame number lets the collision check tell whether the finger has just left this
			// button.
			lastDraggedOutFrame = Time.frameCount;
		}
		
		public void OnSkillInputCollisionDragOver (UITouchEventHandler.EventParameter param)
		{
			if (!IsEnableInput)
			{
				return;
			}
			
			if (charaSelector.HasSelectedCharaInThisTouch)
			{
				return;	
			}
			
			// The skill is selected only if a drag-over happened during this touch and the
			// drag-out happened in this frame or one frame away. A drag-out at frame 100 followed
			// by a collision at 101 selects; a collision at 103 is ignored.
			if (hasDraggedOver && Mathf.Abs (Time.frameCount - lastDraggedOutFrame) <= 1) 
			{
				// 同一の場合はスキル選択してもしょうがない 
				if (IsSelected) 
				{
					return;	
				}
				 
				TrySelectWithSkillEnabled ();
			}
		}
		
		public void OnSkillInputCollisionTouch (UITouchEventHandler.EventParameter param)
		{
			// Touching and releasing the collision area reports to tap detection like a press on
			// the button itself.
			BattleSceneSingletonBase<BattleHUD>.Instance.ScreenTapDetection.OnPress(true);
		}
		
		public void OnSkillInputCollisionRelease (UITouchEventHandler.EventParameter param)
		{
			BattleSceneSingletonBase<BattleHUD>.Instance.ScreenTapDetection.OnPress(false);
		}
		
		/// <summary>
		/// SEIレンの召喚アニメーション開始.
		/// </summary>
		public void StartHelperJoinAnimation (Action onFinish = null)
		{
			BattleSoundUtil.PlayHelperCardSet (0.0f);
			
			// Plays the sound and sets the blink first, then the coroutine runs the Animation
			// component on this object and waits for it to finish.
			SetHelperJoinBlink ();
			
			StartCoroutine (StartHelperJoinAnimationInternal (onFinish));
		}
		
		/// <summary>
		/// SEIレンの召喚アニメーション開始.
		/// </summary>
		IEnumerator StartHelperJoinAnimationInternal (Action onFinish)
		{
			Animation cachedAnimation = GetComponent<Animation>();
			cachedAnimation.Play();
			
			// onFinish runs only after isPlaying turns false, at least one frame after Play.
			while (cachedAnimation.isPlaying) 
			{
				yield return null;
			}
			
			if (onFinish != null) 
			{
				onFinish();	
			}
		}
		
		public void InitializeFrame (IBattleChara chara, bool forceLeaderFrame)
		{
			// Forwards to the frame; forceLeaderFrame is passed through unchanged.
			Frame.Initialize(chara, forceLeaderFrame);
		}
	}
}
