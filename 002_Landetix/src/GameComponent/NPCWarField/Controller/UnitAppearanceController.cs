/*
 * Runs the on-field status icon of one war-field unit: Initialize builds its frame, portrait,
 * attribute mark, halo and labels once, and the other members show, slide, fade, dim and tint it.
 * Each public Appear variant positions the icon in its own way, then starts the private
 * Appear(bool, Action) coroutine and polls a local isDone flag until that coroutine calls back.
 * Every tint passes through UpdateStatusIconColor, which multiplies the sprites and the base label
 * colors by one color. The isLeaved flag makes Appear(Action) skip showing, isInitAppearMoved
 * limits the entry slide to the first appearance, and isDimmed makes PlayUndim return early when
 * no dim is active. Initialize must run first, since every other member reads fields it sets.
 */
namespace Landetix.GameComponent.NPCWarField.Controller
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Landetix.GameComponent.NPCWarField.Helper;
	using Landetix.GameComponent.NPCWarField.Model;
	using UnityEngine;
	
	public class UnitAppearanceController : GameBehaviour
	{
		public float StatusIconFrameWidth { get; private set; }
		public bool HasAppeared { get; private set; }
		
		private UIWidget statusContentUIWidget;
		
		private UIPanel statusIconUIPanel;
		
		private Animation statusIconAnim;
		
		private Animation statusContentAnim;
		
		private UISprite frameSprite;
		
		private UISprite mainUnitIconSprite;
		
		private UI2DSprite characterSprite;
		
		private UISprite attributeSprite;
		
		private List<UISprite> haloSprites;
		
		private UILabel nameUILabel;
		
		private UILabel lifeUILabel;
		
		/// <summary>
		/// Base label colors: black outline and white text, blended by GetLabelTextOutlineColor and
		/// GetLabelTextColor.
		/// </summary>
		private Color labelTextOutlineColor = new Color(0f, 0f, 0f, 1f);
		
		private Color labelTextColor = new Color(1f, 1f, 1f, 1f);
		
		/// <summary>
		/// Shared tint for all halo sprites; only its alpha is changed, by Initialize and
		/// ChangeHaloAlpha.
		/// </summary>
		private Color haloColorTint = new Color(1f, 1f, 1f, 0f);
		
		private IUnit unit;
		
		private WarFieldController warFieldController;
		
		private UnitController unitController;
		
		private global::Landetix.GameComponent.NPCWarField.Controller.UnitSetController unitSetController;
		
		private global::Landetix.GameComponent.NPCWarField.Controller.UnitStatusIconAlignmentController unitStatusIconAlignmentController;
		
		private global::Landetix.GameComponent.NPCWarField.Controller.UnitStatusIconDepthController unitStatusIconDepthController;
		
		private UnitStatusIconContentController unitStatusIconContentController;
		
		private CharacterSpriteHelper characterSpriteHelper;
		
		// DimされているかどうかのFlag.
		private bool isDimmed;
		
		// Fieldに移動した時に一度出現モーションで移動しているかどうか
		private bool isInitAppearMoved;
		
		// Leaveモーションを実行したかどうか
		private bool isLeaved;
		
		/// <summary>
		/// Finds each child widget of the unit's status icon by path, fills it from the unit, and
		/// hides the halo and main-unit icon; a missing child makes GetComponent on null throw
		/// here.
		/// </summary>
		public void Initialize(UnitController unitController, WarFieldController warFieldController)
		{
			this.unit = unitController.Unit;
			this.unitController = unitController;
			this.warFieldController = warFieldController;
			this.unitSetController = warFieldController.UnitSetController;

			GameObject statusIcon = unitController.StatusIcon;
			this.unitStatusIconAlignmentController = statusIcon.GetComponent<UnitStatusIconAlignmentController>();
			this.unitStatusIconDepthController = statusIcon.GetComponent<UnitStatusIconDepthController>();
			this.statusIconUIPanel = statusIcon.GetComponent<UIPanel>();

			GameObject statusIconContent = statusIcon.transform.Find("Content").gameObject;
			this.unitStatusIconContentController = statusIconContent.GetComponent<global::Landetix.GameComponent.NPCWarField.Controller.UnitStatusIconContentController>();
			this.statusContentUIWidget = statusIconContent.GetComponent<UIWidget>();
			this.statusIconAnim = statusIcon.GetComponent<Animation>();
			this.statusContentAnim = statusIconContent.GetComponent<Animation>();

			this.frameSprite = statusIconContent.transform.FindChild("Frame").GetComponent<UISprite>();
			// The sprite name appends the side's enum name, so WarFieldSide.Enemy selects
			// "UnitFrameEnemy".
			this.frameSprite.spriteName = "UnitFrame" + unit.Side;
			UISprite frameSprite = this.frameSprite;
			// World-space frame width, e.g. lossyScale.x 0.5 times localSize.x 200 gives 100.
			this.StatusIconFrameWidth = (frameSprite.gameObject.transform.lossyScale.x * frameSprite.localSize.x);


			this.characterSprite = statusIconContent.transform.FindChild("Character").GetComponent<UI2DSprite>();
			this.characterSpriteHelper = new CharacterSpriteHelper(warFieldController.ResourceCache);
			this.characterSpriteHelper.LoadCircleThumbnail(this.characterSprite, unit.MainCharacter.CharacterID);

			UISprite attributeSprite = statusIconContent.transform.FindChild("Frame/AttributeMark").GetComponent<UISprite>();
			attributeSprite.spriteName = "AttributeMark" + this.unit.MainCharacter.AttributeID;
			this.attributeSprite = attributeSprite;

			this.haloSprites = new List<UISprite>();
			UISprite haloSprite = statusIconContent.transform.FindChild("CharacterHalo").GetComponent<UISprite>();
			this.haloSprites.Add(haloSprite);
			// Halos start fully transparent until ChangeHaloAlpha or UpdateHaloAlpha raises the
			// alpha.
			this.haloColorTint.a = 0f;
			this.haloSprites.ForEach((eachSprite) =>
			{
				eachSprite.color = this.haloColorTint;
			});
			
			this.nameUILabel = statusIconContent.transform.Find("NameLabel").GetComponent<UILabel>();
			this.nameUILabel.text = unit.Name;
			this.nameUILabel.color = this.GetLabelTextColor(0f);
			this.nameUILabel.effectColor = this.GetLabelTextOutlineColor(0f);
			
			this.lifeUILabel = statusIconContent.transform.Find("LifeLabel").GetComponent<UILabel>();
			this.lifeUILabel.text = unit.TotalRemainingLife().ToString();
			this.lifeUILabel.color = this.GetLabelTextColor(0f);
			this.lifeUILabel.effectColor = this.GetLabelTextOutlineColor(0f);

			UISprite mainUnitIconSprite = statusIconContent.transform.FindChild("MainUnitIcon").GetComponent<UISprite>();
			// The icon starts hidden for every unit, but only an enemy main unit keeps the
			// reference; the null field makes the later tint and fade calls skip it for all other
			// units.
			mainUnitIconSprite.alpha = 0f;
			if(this.unit.Side == WarFieldSide.Enemy && this.unit.IsMainUnit)
			{
				this.mainUnitIconSprite = mainUnitIconSprite;
			}
			else
			{
				this.mainUnitIconSprite = null;
			}
			
			this.isDimmed = false;
			this.HasAppeared = false;
		}
		
		/// <summary>
		/// Returns at once, calling back without showing anything, once LeaveUnit has run;
		/// otherwise resets colors to opaque white, lays the icon out from the body's regular
		/// position, and runs the shared appear sequence without forcing it in front.
		/// </summary>
		public IEnumerator Appear(Action callback)
		{
			if(this.isLeaved)
			{
				if(callback != null)
				{
					callback();
				}
				
				yield break;
			}
			
			GameObject statusIcon = this.unitController.StatusIcon;
			statusIcon.SetActive(true);
			
			// Clears any fade or dim left from DisappearStatusIcon or PlayDim so the icon
			// reappears fully opaque.
			this.statusContentUIWidget.color = Color.white;
			this.UpdateStatusIconColor(Color.white);

			// UnitはStatusIconの描画順の計算の都合上、初期値が変化する可能性がある。
			// そのため、一旦UnitControllerの位置を初期化してからStatusIconを表示する。
			this.unitController.InitializePosition();
			this.unitController.StartStatusIconFollowingBody();
			this.unitController.UpdatePosition();
			this.unitStatusIconAlignmentController.ClearSlideOffset();

			bool isDone = false;
			base.StartCoroutine(this.Appear(false, delegate()
			{
				isDone = true;
			}));
			
			while(isDone == false)
			{
				yield return null;
			}
			
			// Deactivating and reactivating the icon re-runs OnDisable and OnEnable on its
			// components once the appear sequence ends.
			statusIcon.SetActive(false);
			statusIcon.SetActive(true);
			if(callback != null)
			{
				callback();
			}
		}
		
		/// <summary>
		/// Shows the defender in place and forced in front; unlike Appear(Action) it neither checks
		/// isLeaved nor resets colors.
		/// </summary>
		public IEnumerator AppearDefendingUnit(Action callback)
		{
			GameObject statusIcon = this.unitController.StatusIcon;
			statusIcon.SetActive(true);
			
			// UnitはStatusIconの描画順の計算の都合上、初期値が変化する可能性がある。
			// そのため、一旦UnitControllerの位置を初期化してからStatusIconを表示する。
			this.unitController.InitializePosition();
			this.unitController.StartStatusIconFollowingBody();

			bool isDone = false;
			base.StartCoroutine(this.Appear(true, delegate()
			{
				isDone = true;
			}));
			while(isDone == false)
			{
				yield return null;
			}
			
			if(callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// Places the attacker's icon right beside the defender's pinned icon, on the side where
		/// the attacker's body is, then runs the appear sequence forced in front.
		/// </summary>
		public IEnumerator AppearAttackingUnit(Action callback)
		{
			GameObject statusIcon = this.unitController.StatusIcon;
			statusIcon.SetActive(true);

			// Unitを指定された位置に初期化
			if(this.unitController.StopPosition.HasValue == true)
			{
				base.transform.position = this.unitController.StopPosition.Value;
				this.unitController.StartStatusIconFollowingBody();
				this.unitController.UpdatePosition();
			}
			else
			{
				// UnitはStatusIconの描画順の計算の都合上、初期値が変化する可能性があり、最新の通常状態時の値を取るのが望ましい。
				// そのため、一旦UnitControllerの位置を初期化する。
				this.unitController.InitializePosition();
			}

			IUnit defendingUnit = this.warFieldController.WarField.CurrentBattle.DefendingUnit;
			UnitController defendingUnitController = this.warFieldController.GetUnitControllerByUnit(defendingUnit);

			// Pins the defender's icon to its regular position so the attacker's icon can be
			// placed against a fixed point.
			defendingUnitController.StopStatusIconFollowingBody(() =>
			{
				return defendingUnitController.GetRegularStatusLocalPosition();
			});
			defendingUnitController.UpdatePosition();

			Vector3 selfBodyScreenPos = this.unitController.ScreenPosition;
			Vector3 otherBodyScreenPos = defendingUnitController.ScreenPosition;
			// Half of both frame widths puts the two icons edge to edge, e.g. widths 100 and 80
			// give deltaX 90.
			float deltaX = (this.unitController.StatusIconFrameWidth + defendingUnitController.StatusIconFrameWidth) * 0.5f;
			
			int direction = 1;
			// Attacker body left of the defender gives -1, so with deltaX 90 the attacker's icon
			// sits 90 to the left of the defender's.
			if(selfBodyScreenPos.x < otherBodyScreenPos.x)
			{
				direction = -1;
			}

			this.unitController.StopStatusIconFollowingBody(() =>
			{
				Vector3 frontUnitStopPos = defendingUnitController.GetRegularStatusLocalPosition();
				frontUnitStopPos.x += direction * deltaX;
				return frontUnitStopPos;
			});
			this.unitController.UpdatePosition();

			bool isDone = false;
			base.StartCoroutine(this.Appear(true, delegate()
			{
				isDone = true;
			}));
			while(isDone == false)
			{
				yield return null;
			}

			if(callback != null)
			{
				callback();
			}
		}
		
		/// <summary>
		/// Shared appear sequence: hides the icon by zero scale, applies the entry offset, sets
		/// depth, plays "UnitIconAppear", waits for the animation and the text, then the skill
		/// effect and the entry slide, and finally enables long tap and sets HasAppeared.
		/// </summary>
		private IEnumerator Appear(bool forceInFront, Action callback)
		{
			// 一旦非表示にしておく
			GameObject statusIcon = this.unitController.StatusIcon;
			statusIcon.transform.localScale = new Vector3(0f, 0f, 0f);
			Vector3 statusIconPos = statusIcon.transform.localPosition;

			// フィールドに入った時は、出現モーションの終了後に移動する
			Vector3 initUnitPosOffset = Vector3.zero;

			// Only a user unit standing in the start area on its first appearance gets the entry
			// offset; statusIconPos keeps the original position as the slide target used further
			// down.
			if(this.unitController.Unit.Side == WarFieldSide.User && this.unitController.Unit.CurrentArea.ID == this.warFieldController.WarField.StartArea.ID && (this.isInitAppearMoved == false))
			{
				initUnitPosOffset = this.warFieldController.NPCWarField.GetInitUnitPosOffset();
				if(initUnitPosOffset != Vector3.zero)
				{
					statusIcon.transform.localPosition = statusIconPos + initUnitPosOffset;
				}
			}

			this.statusIconUIPanel.alpha = 1f;

			// A forced appearance skips the area depth pass and is brought in front instead.
			if(this.unit.IsAlive() && (forceInFront == false))
			{
				this.unitStatusIconDepthController.UpdateDepthOfUnitsOnCurrentArea();
			}

			if(forceInFront)
			{
				this.unitStatusIconDepthController.ShowStatusIconInFront();
			}

			this.statusIconAnim.Play("UnitIconAppear");

			bool isTextShown = true;
			List<IUnit> alignedUnits = this.unit.CurrentArea.GetAlignedUnitsAlive();
			// Only the first unit of the area's living aligned list, or a forced unit, shows its
			// text and is waited on; an empty list counts as not first, so the loop then waits on
			// the animation alone.
			if ((alignedUnits.Count > 0 && alignedUnits[0] == this.unit) || forceInFront)
			{
				// 自分が先頭の場合のみテキスト表示
				isTextShown = false;
				base.StartCoroutine(this.unitController.ShowTextLabel(()=>
				{
					isTextShown = true;
				}));
			}

			yield return null;

			// Colors are reapplied every frame while the clip plays, so the widgets keep opaque
			// white throughout.
			while(this.statusIconAnim.isPlaying || !isTextShown)
			{
				// HACK:UpdateTextLabel()でWidgetのupdateHasChangedが自動で呼ばれないのでMarkAsChanged()しておく
				this.statusContentUIWidget.MarkAsChanged();
				this.UpdateStatusIconColor(Color.white);
				yield return null;
			}
			
			// HACK:UpdateTextLabel()でWidgetのupdateHasChangedが自動で呼ばれないのでMarkAsChanged()しておく
			this.statusContentUIWidget.MarkAsChanged();
			this.UpdateStatusIconColor(Color.white);
		
			// バトル開始報告
			bool isSkillEffectShown = true;
			if ((alignedUnits.Count > 0 && alignedUnits[0] == this.unit) || forceInFront)
			{
				// 自分が先頭の場合のみテキスト表示
				isSkillEffectShown = false;
				// ShowSkillEffect's routine calls back before its first yield, and StartCoroutine
				// runs that part at once, so the flag is already true when the loop below is
				// reached.
				this.ShowSkillEffect(()=>
				{
					isSkillEffectShown = true;
				});
			}
			while(!isSkillEffectShown)
			{
				yield return null;
			}

			// Fieldに初めて召喚された時は、召喚エフェクトを再生してから移動する
			if(this.unitController.Unit.Side == WarFieldSide.User && this.unitController.Unit.CurrentArea.ID == this.warFieldController.WarField.StartArea.ID && (initUnitPosOffset != Vector3.zero) && (this.isInitAppearMoved == false))
			{
				bool isDone = false;
				Action onComplete = delegate()
				{
					isDone = true;
				};
				
				// Slides the icon linearly over one second from the offset position back to
				// statusIconPos in local space.
				iTween.MoveTo(statusIcon, iTween.Hash(
					"position", statusIconPos,
					"islocal", true,
					"easetype", iTween.EaseType.linear,
					"time", 1f,
					"oncomplete", onComplete));
				while(isDone == false)
				{
					yield return null;
				}
			}
			// Set on every run, even when no slide happened, so no later appearance of this
			// controller applies the entry offset.
			this.isInitAppearMoved = true;

			this.unitController.EnableLongTap();

			this.HasAppeared = true;

			if(callback != null)
			{
				callback();
			}
		}
		
		/// <summary>
		/// A user unit in the end area slides its icon by the leave offset over one second first;
		/// then the callback runs, the icon is deactivated and isLeaved blocks Appear(Action) from
		/// then on.
		/// </summary>
		public IEnumerator LeaveUnit(Action callback)
		{
			GameObject statusIcon = this.unitController.StatusIcon;
			Vector3 statusIconPos = statusIcon.transform.localPosition;

			// フィールドからリザルトに戻る時は、退場モーションの開始前に移動する
			Vector3 initUnitPosOffset = Vector3.zero;
			if(this.unitController.Unit.Side == WarFieldSide.User && this.unitController.Unit.CurrentArea.ID == this.warFieldController.WarField.EndArea.ID)
			{
				initUnitPosOffset = this.warFieldController.NPCWarField.GetLeaveUnitPosOffset();
			}
			
			if(this.unitController.Unit.Side == WarFieldSide.User && this.unitController.Unit.CurrentArea.ID == this.warFieldController.WarField.EndArea.ID && (initUnitPosOffset != Vector3.zero))
			{
				bool isDone = false;
				Action onComplete = delegate()
				{
					isDone = true;
				};
				
				iTween.MoveTo(statusIcon, iTween.Hash(
					"position", statusIconPos + initUnitPosOffset,
					"islocal", true,
					"easetype", iTween.EaseType.linear,
					"time", 1f,
					"oncomplete", onComplete));
				while(isDone == false)
				{
					yield return null;
				}
			}

			if(callback != null)
			{
				callback();
			}
			
			statusIcon.SetActive(false);
			this.isLeaved = true;
		}
		
		/// <summary>
		/// Fades the content alpha to zero, calls back, waits waitBeforeInactivate seconds, then
		/// restores white colors so the next appearance starts opaque before deactivating the icon.
		/// </summary>
		public IEnumerator DisappearStatusIcon(Action callback, float waitBeforeInactivate)
		{
			Color currentColor = this.statusContentUIWidget.color;
			// currentColor is captured once, so the fade keeps the current RGB and replaces only
			// alpha; val 0.25 gives alpha 0.75.
			Action<float> onUpdateHideStatus = (float val)=>
			{
				currentColor.a = 1f-val;
				this.statusContentUIWidget.color = currentColor;
			};
				
			bool isStatusHidden = false;
			Action onCompleteHideStatus = () => 
			{
				isStatusHidden = true;
			};
				
			iTween.ValueTo(base.gameObject, iTween.Hash("from", 0f, "to", 1f, "easetype", iTween.EaseType.easeInQuad, "time", 0.13333334f, "delay", 0.13333334f, "onupdate", onUpdateHideStatus, "oncomplete", onCompleteHideStatus));
			while(isStatusHidden == false)
			{
				yield return null;
			}

			if(callback != null)
			{
				callback();
			}

			yield return new WaitForSeconds(waitBeforeInactivate);
			this.UpdateStatusIconColor(Color.white);
			this.statusContentUIWidget.color = Color.white;

			this.HasAppeared = false;
			GameObject statusIcon = this.unitController.StatusIcon;
			statusIcon.SetActive(false);
		}
		
		public void ChangeStatusIconAlpha(float alpha)
		{
			// A zero-duration NGUI TweenAlpha applies the alpha at once instead of animating.
			global::TweenAlpha.Begin(statusContentUIWidget.gameObject, 0f, alpha);
		}
		
		/// <summary>
		/// The routine only calls back, and since it does so before yielding, the callback runs
		/// before this method returns.
		/// </summary>
		public void ShowSkillEffect(Action callback)
		{
			base.StartCoroutine(ShowSkillEffectRoutine(callback));
		}

		private IEnumerator ShowSkillEffectRoutine(Action callback)
		{
			if(callback != null)
			{
				callback();
			}
			yield break;
		}
		
		/// <summary>
		/// Same as ShowSkillEffect: the callback runs immediately inside StartCoroutine.
		/// </summary>
		public void HideSkillEffect(Action callback)
		{
			base.StartCoroutine(HideSkillEffectRoutine(callback));
		}

		private IEnumerator HideSkillEffectRoutine(Action callback)
		{
			if(callback != null)
			{
				callback();
			}
			yield break;
		}

		/// <summary>
		/// Plays the dim clip and, each frame until it stops, tints the icon from the content
		/// controller's DimRatio; the call after the loop applies the final ratio.
		/// </summary>
		public IEnumerator PlayDim()
		{
			this.isDimmed = true;
			this.statusContentAnim.Play("UnitIconDim");
			
			yield return null;
			
			while(this.statusContentAnim.IsPlaying("UnitIconDim"))
			{
				this.UpdateDimColor();
				
				yield return null;
			}
			
			this.UpdateDimColor();
		}
		
		public IEnumerator PlayUndim()
		{
			// NOTE:DimされていなかったらUndimを無視して終わる
			if(this.isDimmed == false)
			{
				yield break;
			}
			
			this.statusContentAnim.Play("UnitIconUndim");
			this.isDimmed = false;
			
			yield return null;
			
			while(this.statusContentAnim.IsPlaying("UnitIconUndim"))
			{
				this.UpdateDimColor();
				
				yield return null;
			}
			
			this.UpdateDimColor();
		}
		
		/// <summary>
		/// DimRatio 0.4 yields multiplier (0.6, 0.6, 0.6, 1), darkening colors while leaving alpha
		/// unchanged.
		/// </summary>
		private void UpdateDimColor()
		{
			float dimRatio = this.unitStatusIconContentController.DimRatio;
			Color colorMult = new Color(1f - dimRatio, 1f - dimRatio, 1f - dimRatio, 1f);
			
			this.UpdateStatusIconColor(colorMult);
		}

		/// <summary>
		/// Sprites take colorMult directly, including its alpha, while labels multiply their base
		/// colors; with (0.6, 0.6, 0.6, 1) the text becomes grey and the black outline stays black.
		/// Halo sprites are left alone.
		/// </summary>
		public void UpdateStatusIconColor(Color colorMult)
		{
			Color labelTextColorByOutlineColor = this.GetLabelTextColor(0f);
			Color labelTextOutlineColorByOutlineColor = this.GetLabelTextOutlineColor(0f);

			Color characterColor = colorMult;
			Color labelTextColor = labelTextColorByOutlineColor * colorMult;
			Color labelTextOutlineColor = labelTextOutlineColorByOutlineColor * colorMult;

			this.characterSprite.color = characterColor;
			this.frameSprite.color = characterColor;
			this.attributeSprite.color = characterColor;

			if(mainUnitIconSprite != null)
			{
				this.mainUnitIconSprite.color = characterColor;
				this.mainUnitIconSprite.MarkAsChanged();
			}

			this.nameUILabel.color = labelTextColor;
			this.nameUILabel.effectColor = labelTextOutlineColor;
			this.lifeUILabel.color = labelTextColor;
			this.lifeUILabel.effectColor = labelTextOutlineColor;

			this.characterSprite.MarkAsChanged();
			this.frameSprite.MarkAsChanged();
			this.nameUILabel.MarkAsChanged();
			this.lifeUILabel.MarkAsChanged();
		}
		
		/// <summary>
		/// ステータスアイコンの色を時間をかけて変化させる
		/// </summary>
		/// <param name='targetColorMult'>
		/// ターゲットの乗算色.
		/// </param>
		/// <param name='time'>
		/// 色変化にかかる時間
		/// </param>
		/// <param name='callback'>
		/// 終了時コールバック
		/// </param>
		public void ChangeStatusIconColor(Color targetColorMult, float time, Action callback)
		{
			// The blend always starts from white rather than the current tint, so a tween begun
			// while dimmed jumps to white first.
			Color beforeColorMult = Color.white;
			Action<float> onUpdate = (val) =>
			{
				// Linear blend per tween value, e.g. val 0.5 toward black gives (0.5, 0.5, 0.5,
				// 1).
				Color nextColor = (beforeColorMult * (1f - val)) + (targetColorMult * val);
				this.UpdateStatusIconColor(nextColor);
			};
			Action onComplete = () =>
			{
				if(callback != null)
				{
					callback();
				}
			};
			
			iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "easetype", iTween.EaseType.easeOutQuint, "time", time, "delay", 0f, "onupdate", onUpdate, "oncomplete", onComplete));
		}
		
		/// <summary>
		/// Hides every living unit's icon in this unit's area, this unit included unless listed in
		/// exceptedUnitSet, which must be non-null; the coroutines run on this component and stop
		/// if its GameObject is deactivated.
		/// </summary>
		public void FadeOutStatusIconOnCurrentArea(HashSet<IUnit> exceptedUnitSet)
		{
			// 現在のエリアに存在する自分のUnitを全て取得する
			List<IUnit> aliveUnits = this.unit.CurrentArea.GetUnitsAlive();
			foreach(IUnit eachUnit in aliveUnits)
			{
				if(exceptedUnitSet.Contains(eachUnit) == false)
				{
					UnitController eachUnitController = this.warFieldController.GetUnitControllerByUnit(eachUnit);
					base.StartCoroutine(eachUnitController.PlayStatusIconAlignmentHide( null ));
				}
			}
		}

		public void ChangeHaloAlpha(float alpha)
		{
			// HACK:PanelがHiddenになったら内容物がDisableになるのを回避するためにScaleで表示状態を操作しているので、Alphaを直接Colorを指定する
			this.haloColorTint.a = alpha;
			this.haloSprites.ForEach((eachSprite)=>
			{
				eachSprite.color = this.haloColorTint;
				// HACK: ColorをInspectorから直接設定すると何故かalpha値も変わるので、NGUIのUIRootから検索するのを回避する為にMarkAsChanged()しておく。
				eachSprite.MarkAsChanged();
			});
		}
		
		/// <summary>
		/// HACK: 召喚エフェクトの透過が一回実行されただけだと再描画しない様子なので、実行する時と同じ速度になるように召喚エフェクト実行時のタイマーから想定で値を設定する。一応監視せずAreaの遷移待ちなのでその前にイベントを受け取りたい場合は追加で実装が必要
		/// </summary>
		public void UpdateHaloAlpha()
		{
			// The halo alpha follows the unit set controller's current animation rate.
			float alpha = this.unitSetController.CurrentAnimationRate;
			this.ChangeHaloAlpha(alpha);
		}
		
		private void UpdateTextLabel()
		{
			this.UpdateNameText();
			this.UpdateLifeText();
		}
		
		/// <summary>
		/// Refreshes the name, life and portrait, shows the main-unit icon at once, then calls back
		/// before the first yield.
		/// </summary>
		public IEnumerator ShowTextLabel(Action callback)
		{
			this.UpdateNameText();
			this.UpdateLifeText();
			this.UpdateCharacterIcon();

			if(this.mainUnitIconSprite != null)
			{
				TweenAlpha.Begin(this.mainUnitIconSprite.gameObject, 0f, 1f);
			}

			if(callback != null)
			{
				callback();
			}
			yield break;
		}

		/// <summary>
		/// Counterpart of ShowTextLabel: empties both labels and hides the main-unit icon.
		/// </summary>
		public void ClearTextLabel()
		{
			this.nameUILabel.text = string.Empty;
			this.lifeUILabel.text = string.Empty;

			if(this.mainUnitIconSprite != null)
			{
				TweenAlpha.Begin(this.mainUnitIconSprite.gameObject, 0f, 0f);
			}
		}
		
		private void UpdateNameText()
		{
			this.nameUILabel.text = this.unit.Name;
		}
		
		public void UpdateLifeText()
		{
			this.lifeUILabel.text = this.unit.TotalRemainingLife().ToString();
		}

		public void UpdateCharacterIcon()
		{
			if(this.characterSpriteHelper != null)
			{
				this.characterSpriteHelper.LoadCircleThumbnail(this.characterSprite, this.unit.MainCharacter.CharacterID);
			}
		}
		
		/// <summary>
		/// Linear blend from text color to outline color: 0 gives white, 1 black, 0.25 gives (0.75,
		/// 0.75, 0.75, 1).
		/// </summary>
		private Color GetLabelTextColor(float inverseBlendRate)
		{
			return (this.labelTextColor * (1f - inverseBlendRate) + this.labelTextOutlineColor * inverseBlendRate);
		}
		
		/// <summary>
		/// Mirror of GetLabelTextColor, so rate 0 gives the black outline color.
		/// </summary>
		private Color GetLabelTextOutlineColor(float inverseBlendRate)
		{
			return (this.labelTextColor * inverseBlendRate + this.labelTextOutlineColor * (1f - inverseBlendRate));
		}
	}
}
