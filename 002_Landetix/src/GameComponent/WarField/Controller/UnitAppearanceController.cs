/*
 * Drives how one unit's status icon looks on the war field: its sprites, labels, halo, skill
 * effect visuals, and the appear, disappear, dim and press animations. Initialize must run first.
 * It caches the icon's child components found by path, fills in the frame, portrait, attribute,
 * name and life, and hides the halo and special icons. Most color changes funnel into
 * UpdateStatusIconColor, which multiplies one color into the sprites and both labels, so tweens
 * and animations only have to compute a multiplier. Coroutine methods signal completion through
 * callbacks, and outer routines poll a local flag each frame until the inner routine sets it.
 */
using System.Linq;
using UnityEngine;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Skill.Effect;
using Landetix.GameComponent.WarField.Controller.SkillEffect.Vfx;
using System.Collections;
using Landetix.GameComponent.NPCWarField.Helper;
using Landetix.GameComponent.WarField.Helper;

namespace Landetix.GameComponent.WarField.Controller
{
	/// <summary>
	/// ユニットの外観を操作するコントローラ。
	/// </summary>
	public class UnitAppearanceController : GameBehaviour
	{
		/// <summary>
		/// ステータスアイコン中身UIWidget。
		/// </summary>
		UIWidget statusContentUIWidget;

		/// <summary>
		/// ステータスアイコンUIPanel。
		/// </summary>
		UIPanel statusIconUIPanel;

		/// <summary>
		/// ステータスアイコンAnimation。
		/// </summary>
		Animation statusIconAnim;

		/// <summary>
		/// ステータスアイコン中身Animation。
		/// </summary>
		Animation statusContentAnim;

		/// <summary>
		/// 枠スプライト。
		/// </summary>
		UISprite frameSprite;

		/// <summary>
		/// 主将UIスプライト。
		/// </summary>
		UISprite mainUnitIconSprite;

		/// <summary>
		/// レアUIスプライト。
		/// </summary>
		UISprite rareIconSprite;

		/// <summary>
		/// キャラスプライト。
		/// </summary>
		UI2DSprite characterSprite;

		/// <summary>
		/// 属性UIスプライト。
		/// </summary>
		UISprite attributeSprite;

		/// <summary>
		/// ハローUIスプライトリスト。
		/// </summary>
		System.Collections.Generic.List<UISprite> haloSprites;

		/// <summary>
		/// 名前UILabel。
		/// </summary>
		UILabel nameUILabel;

		/// <summary>
		/// 残機UILabel。
		/// </summary>
		UILabel lifeUILabel;

		/// <summary>
		/// ユニット。
		/// </summary>
		IUnit unit;

		/// <summary>
		/// バトルフィールドコントローラ。
		/// </summary>
		WarFieldController warFieldController;

		/// <summary>
		/// ユニットコントローラ。
		/// </summary>
		UnitController unitController;

		/// <summary>
		/// ユニットセットコントローラ。
		/// </summary>
		UnitSetController unitSetController;

		/// <summary>
		/// ステータスアイコンアラインメントコントローラ。
		/// </summary>
		UnitStatusIconAlignmentController unitStatusIconAlignmentController;

		/// <summary>
		/// ステータスアイコン深度コントローラ。
		/// </summary>
		UnitStatusIconDepthController unitStatusIconDepthController;

		/// <summary>
		/// ステータスアイコン中身コントローラ。
		/// </summary>
		UnitStatusIconContentController unitStatusIconContentController;

		/// <summary>
		/// ステータスアイコン枠の幅。
		/// </summary>
		public float StatusIconFrameWidth { get; private set; }

		/// <summary>
		/// 暗くしているかどうか。
		/// </summary>
		private bool isDimmed = false;

		/// <summary>
		/// ラベルの文字の輪郭色。
		/// </summary>
		private Color labelTextOutlineColor = new Color(0f, 0f, 0f, 1f);
		
		/// <summary>
		/// ラベルの文字色。
		/// </summary>
		private Color labelTextColor = new Color(1f, 1f, 1f, 1f);

		/// <summary>
		/// ハローの画像の色乗数。
		/// </summary>
		private Color haloColorTint = new Color(1f, 1f, 1f, 0f);

		/// <summary>
		/// 出現済みかどうか。
		/// </summary>
		public bool HasAppeared { get; private set; }

		/// <summary>
		/// 初期化処理。
		/// </summary>
		/// <param name="unitController">ユニットコントローラ。</param>
		/// <param name="warFieldController">バトルフィールドコントローラ。</param>
		public void Initialize(UnitController unitController, WarFieldController warFieldController)
		{
			// ユニットを取得する。
			unit = unitController.Unit;

			// ユニットコントローラを保持する。
			this.unitController = unitController;

			// バトルフィールドコントローラを保持する。
			this.warFieldController = warFieldController;

			// ユニットセットコントローラを保持する。
			unitSetController = warFieldController.UnitSetController;

			// ステータスアイコン背景およびそのコンポーネントを取得する。
			var statusIconBg = unitController.StatusIcon;
			// Components are looked up once here and cached. Other methods assume Initialize ran
			// first and that these fields are set, except the two special-icon sprites that may be
			// nulled below.
			unitStatusIconAlignmentController = statusIconBg.GetComponent<UnitStatusIconAlignmentController>();
			unitStatusIconDepthController = statusIconBg.GetComponent<UnitStatusIconDepthController>();
			statusIconUIPanel = statusIconBg.GetComponent<UIPanel>();

			// ステータスアイコン中身およびそのコンポーネントを取得する。
			var statusIconContent = statusIconBg.transform.Find("Content").gameObject;
			// The visible parts live under the "Content" child; its widget and animation drive
			// fading and dimming, separately from the background's appear animation.
			unitStatusIconContentController = statusIconContent.GetComponent<UnitStatusIconContentController>();
			statusContentUIWidget = statusIconContent.GetComponent<UIWidget>();

			// アニメーションコンポーネントを取得する。
			statusIconAnim = statusIconBg.GetComponent<Animation>();
			statusContentAnim = statusIconContent.GetComponent<Animation>();

			// 各種スプライトを取得する。
			frameSprite = statusIconContent.transform.FindChild("Frame").GetComponent<UISprite>();
			// The frame sprite name is built from the unit's side, so each side value needs a
			// sprite with the matching name.
			frameSprite.spriteName = "UnitFrame" + unit.Side;
			// Width in world units is the frame's local pixel width times its accumulated world
			// scale, e.g. localSize.x 120 with lossyScale.x 0.005 gives 0.6. It is captured once
			// here, so later scale changes are not reflected.
			StatusIconFrameWidth = frameSprite.gameObject.transform.lossyScale.x * frameSprite.localSize.x;
			characterSprite = statusIconContent.transform.FindChild("Character").GetComponent<UI2DSprite>();
			// Called only after warFieldController and characterSprite are assigned, because the
			// loader reads the war field's resource cache and writes into the character sprite.
			UpdateCharacterSprite();
			attributeSprite = statusIconContent.transform.FindChild("Frame/AttributeMark").GetComponent<UISprite>();
			UpdateAttributeSprite();

			// ハローを取得する。
			haloSprites = new System.Collections.Generic.List<UISprite>();
			// The halo list holds a single sprite; ChangeHaloAlpha recolors the whole list.
			haloSprites.Add(statusIconContent.transform.FindChild("CharacterHalo").GetComponent<UISprite>());
			// The halo keeps a white tint and starts fully transparent; afterwards only its alpha
			// is changed, by ChangeHaloAlpha.
			haloColorTint.a = 0;
			haloSprites.ForEach((UISprite eachSprite) => {
				eachSprite.color = haloColorTint;
			});

			// 各種テキストラベルを取得する。
			nameUILabel = statusIconContent.transform.Find("NameLabel").GetComponent<UILabel>();
			nameUILabel.text = unit.Name;
			// A blend rate of 0 yields the plain text color (white) and the plain outline color
			// (black).
			nameUILabel.color = GetLabelTextColor(0);
			nameUILabel.effectColor = GetLabelTextOutlineColor(0);
			lifeUILabel = statusIconContent.transform.Find("LifeLabel").GetComponent<UILabel>();
			lifeUILabel.text = unit.TotalRemainingLife().ToString();
			lifeUILabel.color = GetLabelTextColor(0);
			lifeUILabel.effectColor = GetLabelTextOutlineColor(0);

			// 特殊アイコンを取得する。
			mainUnitIconSprite = statusIconContent.transform.FindChild("MainUnitIcon").GetComponent<UISprite>();
			// Special icons start invisible and are revealed by ShowTextLabel. A nulled reference
			// means the icon stays at alpha 0 and is skipped by every later color and alpha
			// update.
			mainUnitIconSprite.alpha = 0;
			// The main-unit mark applies only to enemy-side main units.
			if (unit.Side == Side.Enemy && unit.IsMainUnit) {
				mainUnitIconSprite = mainUnitIconSprite;
			} else {
				mainUnitIconSprite = null;
			}
			rareIconSprite = statusIconContent.transform.FindChild("RareIcon").GetComponent<UISprite>();
			rareIconSprite.alpha = 0;
			if (unit.IsRare) {
				rareIconSprite = rareIconSprite;
			} else {
				rareIconSprite = null;
			}

			// 色々なフラグを初期化する。
			isDimmed = false;
			// HasAppeared stays false until the private Appear routine finishes;
			// DisappearStatusIcon resets it.
			HasAppeared = false;
		}

		/// <summary>
		/// キャラスプライトを更新する。
		/// </summary>
		public void UpdateCharacterSprite() {
			// A new loader is created on each call. It loads the main character's thumbnail by ID
			// into the cached sprite, so call this again after the main character changes.
			var spriteLoader = new CharacterSpriteHelper(warFieldController.ResourceCache);
			spriteLoader.LoadCircleThumbnail(characterSprite, unit.MainCharacter.CharacterID);
		}

		/// <summary>
		/// 属性スプライトを更新する。
		/// </summary>
		public void UpdateAttributeSprite() {
			attributeSprite.spriteName = "AttributeMark" + unit.MainCharacter.AttributeID;
		}

		/// <summary>
		/// ユニットの登場演出を再生する。
		/// </summary>
		/// <param name="callback">完了時のコールバック。</param>
		public IEnumerator Appear(System.Action callback)
		{
			// 活性化して色を初期化しておく。
			var statusIconBg = unitController.StatusIcon;
			// The icon is activated and its colors are reset to white before positioning, so a
			// previous dim, press or fade does not carry into the new appearance.
			statusIconBg.SetActive(true);
			statusContentUIWidget.color = Color.white;
			UpdateStatusIconColor(Color.white);

			// 座標を調節しておく。
			unitController.InitializePosition();
			// Following is started before UpdatePosition so the icon is placed against the body;
			// any leftover slide offset is then cleared.
			unitController.StartStatusIconFollowingBody();
			unitController.UpdatePosition();
			unitStatusIconAlignmentController.ClearSlideOffset(); // スライドオフセットをクリアする。

			// 登場演出を再生する。
			bool isDone = false;
			// The private overload runs as a separate coroutine, and this routine calls back only
			// after its flag is set. forceInFront is true, so the icon is raised to the front and
			// its labels and skill effects are shown regardless of queue order.
			StartCoroutine(Appear(true, () => { isDone = true; }));
			while (!isDone) yield return null;

			// コールバック（完了処理）を呼ぶ。
			if (callback != null) callback();
		}

		/// <summary>
		/// ユニットの防衛側ユニット登場演出を再生する。
		/// </summary>
		/// <param name="callback">完了時のコールバック。</param>
		public IEnumerator AppearDefendingUnit(System.Action callback)
		{
			// 座標を調節しておく。
			var statusIconBg = unitController.StatusIcon;
			// Unlike Appear, the colors and slide offset are left as they are, and UpdatePosition
			// is not called here.
			statusIconBg.SetActive(true);
			unitController.InitializePosition();
			unitController.StartStatusIconFollowingBody();

			// 登場演出を再生する。
			bool isDone = false;
			StartCoroutine(Appear(true, () => { isDone = true; }));
			while (!isDone) yield return null;

			// コールバック（完了処理）を呼ぶ。
			if (callback != null) callback();
		}

		/// <summary>
		/// ユニットの攻撃側ユニット登場演出を再生する。
		/// </summary>
		/// <param name="callback">完了時のコールバック。</param>
		public IEnumerator AppearAttackingUnit(System.Action callback)
		{
			// 座標を調節しておく。
			var statusIconBg = unitController.StatusIcon;
			statusIconBg.SetActive(true);
			// When a stop position was recorded, the body jumps there and the icon re-follows it.
			// Otherwise the default initial placement is used.
			if (unitController.StopPosition != null) {
				// 停止位置が記録されているときは、その位置に移動する。
				transform.position = unitController.StopPosition.Value;
				
				// 座標を再調整しておく。
				unitController.StartStatusIconFollowingBody();
				unitController.UpdatePosition();
			}
			else {
				// 通常時の場合は初期調整しておく。
				unitController.InitializePosition();
			}
			
			// 防衛側ユニットのステータスアイコンの追従を停止する。
			var defendingUnit = warFieldController.WarField.CurrentBattle.DefendingUnit;
			var defendingUnitController = warFieldController.GetUnitControllerByUnit(defendingUnit);

			// The defending unit's icon stops following its body and is pinned at the regular
			// status position supplied by the lambda, then repositioned right away.
			defendingUnitController.StopStatusIconFollowingBody(() => {
				// 定位置のローカル座標を返す。
				return defendingUnitController.GetRegularStatusLocalPosition();
			});

			defendingUnitController.UpdatePosition();

			// 自ステータスアイコンの追従を停止し、防衛側の隣に並べる。
			var selfBodyScreenPos = unitController.ScreenPosition;
			var otherBodyScreenPos = defendingUnitController.ScreenPosition;
			// Half the sum of both frame widths is the center-to-center distance for two icons
			// touching edge to edge, e.g. widths 0.6 and 0.4 give 0.5.
			var deltaX = (unitController.StatusIconFrameWidth + defendingUnitController.StatusIconFrameWidth) * 0.5f;
			var direction = 1;
			// If the attacker is left of the defender on screen, its icon goes on the defender's
			// left (direction -1). Otherwise, including equal x, it goes on the right.
			if (selfBodyScreenPos.x < otherBodyScreenPos.x) direction = -1;

			// The attacker's icon is pinned beside the defender's regular position, offset by
			// direction * deltaX, e.g. -1 * 0.5 shifts it 0.5 to the left.
			unitController.StopStatusIconFollowingBody(() => {
				var localPos = defendingUnitController.GetRegularStatusLocalPosition();
				localPos.x += direction * deltaX;
				return localPos;
			});

			unitController.UpdatePosition();

			// 登場演出を再生する。
			bool isDone = false;
			StartCoroutine(Appear(true, () => { isDone = true; }));
			while (!isDone) yield return null;

			// コールバック（完了処理）を呼ぶ。
			if (callback != null) callback();
		}

		/// <summary>
		/// ユニットの登場演出を再生する。
		/// </summary>
		/// <param name="forceInFront">最前面に表示するかどうか。</param>
		/// <param name="callback">完了時のコールバック。</param>
		private IEnumerator Appear(bool forceInFront, System.Action callback)
		{
			// 登場する前にタッチを無効にする。
			unitController.DisableTouchingStatusIcon();

			// アイコンのスケールと不透明度を初期化する。
			var statusIconBg = unitController.StatusIcon;
			// Scale starts at zero so the icon stays invisible until UnitIconAppear animates it;
			// the panel alpha is forced back to 1.
			statusIconBg.transform.localScale = new Vector3(0f, 0f, 0f);
			statusIconUIPanel.alpha = 1;

			// 同じエリアにいるユニットのステータスアイコンの深度を調節する。
			if (unit.IsAlive() && !forceInFront) {
				// Only when not forced, and only for a living unit, the depths of icons on the
				// current area are re-sorted; the forced branch raises this icon to the top
				// instead.
				unitStatusIconDepthController.UpdateDepthOfUnitsOnCurrentArea(); 
			}

			// 強制表示が指定されているときはこのユニットのアイコンを最前面に表示する。
			if (forceInFront) {
				unitStatusIconDepthController.ShowStatusIconInFront();
			}

			statusIconAnim.Play("UnitIconAppear");

			// テキストラベルの表示完了フラグ。
			var isTextShown = true;

			// 整列している生存ユニットを取得する。
			var alignedUnits = unit.CurrentArea.GetAlignedUnitsAlive();

			// 先頭にいるとき、または強制表示が指定されているときはテキストラベルを表示する。
			if ((alignedUnits.Count > 0 && alignedUnits[0] == unit) || forceInFront) {
				// Labels are shown only for the first living aligned unit of the area, or when
				// forced. Otherwise isTextShown stays true and the wait below ends with the
				// animation; an empty list shows no label unless forced.
				isTextShown = false;
				StartCoroutine(unitController.ShowTextLabel(() => { isTextShown = true; }));
			}

			// ステータスアイコンの出現処理を行う。
			yield return null;
			// One frame is yielded first so the animation's playing state is in effect before
			// polling. Each frame the content is marked changed and recolored white, and the loop
			// ends when both the animation and the label display are done.
			while (statusIconAnim.isPlaying || !isTextShown) {
				statusContentUIWidget.MarkAsChanged();
				UpdateStatusIconColor(Color.white);
				yield return null;	
			}

			// A final refresh covers the last animation frame.
			statusContentUIWidget.MarkAsChanged();
			UpdateStatusIconColor(Color.white);

			// スキル発動特殊効果の状態フラグ。
			var isSkillEffectShown = true;

			// 先頭にいるとき、または強制表示が指定されているときは表示する。
			if ((alignedUnits.Count > 0 && alignedUnits[0] == unit) || forceInFront) {
				// Uses the same front-or-forced test as the labels. alignedUnits was read before
				// the waits, so queue changes during the animation are not seen.
				isSkillEffectShown = false;
				ShowSkillEffect(() => { isSkillEffectShown = true; });
			}

			// スキル発動特殊効果の表示処理完了を待つ。
			while (!isSkillEffectShown) yield return null;

			// タッチ判定を再開する。
			unitController.EnableLongTap();

			// フラグを設定する。
			HasAppeared = true;

			// コールバック（完了処理）を呼ぶ。
			if (callback != null) callback();
		}

		/// <summary>
		/// ユニットの撤退演出を再生する。
		/// </summary>
		/// <param name="callback">完了時のコールバック。</param>
		public void DisappearUnit(System.Action callback){
			// Fire-and-forget wrapper; the coroutine runs on this behaviour.
			StartCoroutine(DisappearUnitRoutine (callback));
		}

		/// <summary>
		/// ユニットの撤退演出を再生するコルーチン。
		/// </summary>
		/// <param name="callback">完了時のコールバック。</param>
		private IEnumerator DisappearUnitRoutine(System.Action callback)
		{
			// ステータスアイコンの撤退演出を再生する。
			var done = false;
			// A zero wait means the icon is switched off right after the callback.
			StartCoroutine(DisappearStatusIcon(() => { done = true; }, 0f));
			while (!done) yield return null;

			// コールバック（完了処理）を呼ぶ。
			if (callback != null) callback();
		}

		/// <summary>
		/// ステータスアイコンの撤退演出を再生する。
		/// </summary>
		/// <param name="callback">完了時のコールバック。</param>
		/// <param name="waitBeforeInactivate">非活性化前の待ち時間。</param>
		public IEnumerator DisappearStatusIcon(System.Action callback, float waitBeforeInactivate)
		{
			// ステータスアイコン中身を不透明度0にして見えなくしてから非活性化する。
			var currentColor = statusContentUIWidget.color;
			// Alpha-only fade: currentColor is captured at the start, keeping its RGB, and tween
			// value v sets alpha to 1 - v, e.g. v 0.25 gives alpha 0.75.
			System.Action<float> onUpdateHideStatus = (float val) =>
			{
				currentColor.a = 1f - val;
				statusContentUIWidget.color = currentColor;
			};

			// 透明度を更新してステータスアイコンの中身を消す。
			var isStatusHidden = false;
			System.Action onCompleteHideStatus = () => { isStatusHidden = true; };
			// A linear fade of about 0.133 s after an equal delay, so the content is fully
			// transparent roughly 0.267 s after the call.
			iTween.ValueTo(gameObject, iTween.Hash(
				"from", 0f,
				"to", 1f,
				"easetype", iTween.EaseType.linear,
				"time", 0.13333334f,
				"delay", 0.13333334f,
				"onupdate", onUpdateHideStatus,
				"oncomplete", onCompleteHideStatus
			));

			// 完了まで待つ。
			while(!isStatusHidden) yield return null;

			// コールバック（完了処理）を呼ぶ。
			if (callback != null) callback();

			// 指定秒数待つ。
			yield return new WaitForSeconds(waitBeforeInactivate);

			// 色を元に戻す。
			UpdateStatusIconColor(Color.white);
			// Colors are reset to white only after the callback and the wait, while the icon is
			// still active, so the next appearance starts from these defaults.
			statusContentUIWidget.color = Color.white;

			// 非表示化する。
			HasAppeared = false;
			var statusIcon = unitController.StatusIcon;
			statusIcon.SetActive(false);
		}

		/// <summary>
		/// ユニットのステータスアイコンの不透明度を指定した値に変える。
		/// </summary>
		/// <param name="alpha">設定する不透明度。0.0以上、1.0以下。</param>
		public void ChangeStatusIconAlpha(float alpha)
		{
			// A zero-duration TweenAlpha applies the alpha to the content widget at once.
			TweenAlpha.Begin(statusContentUIWidget.gameObject, 0f, alpha);
		}

		/// <summary>
		/// スキル発動特殊効果を表示させる。
		/// </summary>
		public void ShowSkillEffect(System.Action callback)
		{
			StartCoroutine (ShowSkillEffectRoutine (callback));
		}

		/// <summary>
		/// スキル発動特殊効果を表示させるコルーチン。
		/// </summary>
		private IEnumerator ShowSkillEffectRoutine(System.Action callback)
		{
			// 設定されているスキル発動効果のアニメーションを再生する。
			var skillEffects = unit.SkillEffects;
			if (skillEffects.Count > 0)
			{
				// アニメーションコントローラを作成する。
				var vfxControllerFactory = new SkillVfxControllerFactory();
				// For each effect, the icon is activated and a VFX controller is fetched or
				// created on it, then its loop part is started.
				foreach (var skillEffect in skillEffects)
				{
					// 活性化してアニメーション再生する。
					unitController.StatusIcon.SetActive(true);
					var vfxController = vfxControllerFactory.GetOrCreateVfx(skillEffect, unitController.StatusIcon);
					vfxController.PlayLoopPart(0f);
				}
			}

			// コールバック（完了処理）を呼ぶ。
			if (callback != null) callback ();

			// The callback ran in the same frame, so callers do not wait for the effects to play.
			yield break;
		}

		/// <summary>
		/// スキル発動特殊効果を消させる。
		/// </summary>
		public void HideSkillEffect(System.Action callback)
		{
			StartCoroutine (HideSkillEffectRoutine (callback));
		}

		/// <summary>
		/// スキル発動特殊効果を消させるコルーチン。
		/// </summary>
		private IEnumerator HideSkillEffectRoutine(System.Action callback)
		{
			// 残っているコントローラの数で見えているかを判定して待つ。
			var waitCount = 0;

			// 設定されているスキル発動効果のコントローラを取得する。
			var skillVfxControllers = unitController.StatusIcon.GetComponents (typeof(ISkillVfxController));
			// All effects fade over the same duration. The wait stops when every Stop callback has
			// decremented the counter or when the duration has elapsed, whichever comes first, so
			// it never waits much beyond about 0.133 s.
			const float duration = 0.13333334f;

			// 非表示化する。
			foreach (var skillVfxController in skillVfxControllers)
			{
				// The counter is raised before Stop is called, so a callback that fires inside
				// Stop still balances it.
				waitCount++;
				var controller = skillVfxController as ISkillVfxController;
				controller.Stop (duration, () => waitCount--);
			}

			// 全部見えなくなるまで待つ。
			float elapsed = 0f;
			while (waitCount > 0 && elapsed < duration) {
				yield return null;
				elapsed += Time.deltaTime;
			}

			// コールバック（完了処理）を呼ぶ。
			if (callback != null) callback ();
		}

		/// <summary>
		/// 指定したスキル発動特殊効果を消す。
		/// </summary>
		/// <param name="skillEffect">除去するスキル発動特殊効果。</param>
		/// <param name="callback">完了時のコールバック。</param>
		public void RemoveSkillEffect(ISkillEffect skillEffect, System.Action callback)
		{
			StartCoroutine (RemoveSkillEffectRoutine (skillEffect, callback));
		}


		/// <summary>
		/// 指定したスキル発動効果を消すコルーチン。
		/// </summary>
		/// <param name="skillEffect">除外対象の発動スキル</param>
		/// <param name="callback">終了時に呼んで欲しい処理</param>
		private IEnumerator RemoveSkillEffectRoutine(ISkillEffect skillEffect, System.Action callback)
		{
			// アニメーションコントローラを取得する。
			var controllerType = SkillVfxControllerType.GetTypeBySkillEffect(skillEffect);
			// The component type is derived from the effect; if no such component is on the icon,
			// the routine just calls back.
			var skillVfxControllerComponent = unitController.StatusIcon.GetComponent(controllerType);
			if (skillVfxControllerComponent != null)
			{
				// ステータスアイコンが有効である時はスキルエフェクトを消す。
				if (unitController.StatusIcon.gameObject.activeInHierarchy)
				{
					var skillVfxController = skillVfxControllerComponent as ISkillVfxController;
					// Single-controller form of the bounded wait in HideSkillEffectRoutine.
					int waitCount = 1;
					const float duration = 0.13333334f;

					// 非表示化する。
					skillVfxController.Stop (duration, () => waitCount--);

					// 見えなくなるまで待つ。
					float elapsed = 0f;
					while (waitCount > 0 && elapsed < duration) {
						yield return null;
						elapsed += Time.deltaTime;
					}
				}

				// The component is destroyed whether or not the fade ran; an inactive icon skips
				// the fade and loses it at once.
				Destroy (skillVfxControllerComponent);
			}

			// コールバック（完了処理）を呼ぶ。
			if (callback != null) callback ();
		}

		/// <summary>
		/// ユニットの暗くなる演出を再生する。
		/// </summary>
		public IEnumerator PlayDim()
		{
			// The flag is set before playing so PlayUndim knows a dim happened.
			isDimmed = true;
			statusContentAnim.Play("UnitIconDim");
			// One frame is yielded so IsPlaying reflects the new clip. The dim color is applied
			// each frame, and once more after the clip ends to catch the final ratio.
			yield return null;
			while (statusContentAnim.IsPlaying("UnitIconDim"))
			{
				UpdateDimColor();
				yield return null;
			}
			UpdateDimColor();
		}

		/// <summary>
		/// ユニットの通常に戻る演出を再生する。
		/// </summary>
		public IEnumerator PlayUndim()
		{
			// Without a prior dim this does nothing, so repeated undims are harmless.
			if (!isDimmed) yield break;

			statusContentAnim.Play("UnitIconUndim");
			isDimmed = false;
			yield return null;
			while (statusContentAnim.IsPlaying("UnitIconUndim"))
			{
				UpdateDimColor();
				yield return null;
			}
			UpdateDimColor();
		}

		/// <summary>
		/// 暗くなっている割合を更新する。
		/// </summary>
		private void UpdateDimColor()
		{
			// The ratio becomes a grey multiplier with full alpha, e.g. 0.3 yields (0.7, 0.7, 0.7,
			// 1), and 0 restores white.
			float CHARA_DIM_RATIO = unitStatusIconContentController.DimRatio;
			Color wholeUIDimmingColor = new Color(1f - CHARA_DIM_RATIO, 1f - CHARA_DIM_RATIO, 1f - CHARA_DIM_RATIO, 1f);
			UpdateStatusIconColor(wholeUIDimmingColor);
		}

		/// <summary>
		/// アイコン押しくぼみ演出を再生する。
		/// </summary>
		public void PlayStatusIconPressed()
		{
			// Tweens toward half brightness over 0.2 s; the release tweens back to white.
			ChangeStatusIconColor(new Color(0.5f, 0.5f, 0.5f, 1f), 0.2f, null);
		}

		/// <summary>
		/// アイコンが離され始める演出を再生する。
		/// </summary>
		public void PlayStatusIconReleased()
		{
			StartCoroutine(PlayStatusIconReleasedRoutine());
		}
		
		/// <summary>
		/// Waits one frame, then tweens back to white over 0.2 s.
		/// </summary>
		public IEnumerator PlayStatusIconReleasedRoutine()
		{
			// 1フレーム待つ。
			yield return null;

			// もとの色に戻す。
			ChangeStatusIconColor(Color.white, 0.2f, null);
		}

		/// <summary>
		/// ステータスアイコンの色を更新する。
		/// </summary>
		/// <param name="colorMult">乗算する色（1.0fを通常とする）</param>
		public void UpdateStatusIconColor(Color colorMult)
		{
			// ラベルの文字色を計算する。
			var textColor = GetLabelTextColor(0);
			// With blend rate 0 the text is white and the outline black. Multiplying by colorMult
			// darkens the text (a 0.5 grey gives 0.5 grey text), the black outline stays black,
			// and alpha is multiplied too.
			var textOutlineColor = GetLabelTextOutlineColor(0);

			// ラベルの文字色を乗算する。
			var color = colorMult;
			var textColorFilled = textColor * colorMult;
			var textOutlineColorFilled = textOutlineColor * colorMult;

			// 色を上書きする。
			characterSprite.color = color;
			frameSprite.color = color;
			attributeSprite.color = color;
			// Special icons are skipped when Initialize nulled them.
			if (mainUnitIconSprite != null) {
				mainUnitIconSprite.color = color;
				mainUnitIconSprite.MarkAsChanged ();
			}
			if (rareIconSprite != null) {
				rareIconSprite.color = color;
				rareIconSprite.MarkAsChanged ();
			}

			// テキストは乗算済みの文字色を使う。
			nameUILabel.color = textColorFilled;
			nameUILabel.effectColor = textOutlineColorFilled;
			lifeUILabel.color = textColorFilled;
			lifeUILabel.effectColor = textOutlineColorFilled;

			// 設定内容を反映させる。
			characterSprite.MarkAsChanged();
			frameSprite.MarkAsChanged();
			attributeSprite.MarkAsChanged();
			nameUILabel.MarkAsChanged();
			lifeUILabel.MarkAsChanged();
		}

		/// <summary>
		/// ユニットのステータスアイコンの色を指定した時間をかけて指定した色に変える。
		/// </summary>
		/// <param name="targetColorMult">変える色（1.0fを通常とする）</param>
		/// <param name="time">変える時間</param>
		/// <param name="callback">完了時に呼ぶ関数（終了処理）</param>
		public void ChangeStatusIconColor(Color targetColorMult, float time, System.Action callback)
		{
			// 開始色を取得する。
			Color sourceColorMult = frameSprite.color;

			// 現在色と指定色が同じときは処理を省く。
			if (sourceColorMult == targetColorMult) {
				// The start color is read from the frame sprite because UpdateStatusIconColor
				// writes the multiplier there. An equal target calls back immediately without a
				// tween.
				if (callback != null) callback ();
				return;
			}

			// コールバック。
			System.Action<float> onUpdate = (float val) =>  {
				// Linear blend by tween value: val 0.5 between white and (0.5, 0.5, 0.5, 1) gives
				// (0.75, 0.75, 0.75, 1). The ease-out quad curve shapes val over time.
				var color = sourceColorMult * (1f - val) + targetColorMult * val;
				UpdateStatusIconColor(color);
			};		
			System.Action onComplete = () => {
				if (callback != null) callback ();
			};

			// 開始・終了色に基づいて滑らかに色変えアニメーションする。
			iTween.ValueTo(gameObject, iTween.Hash(
				"from", 0f, 
				"to", 1f, 
				"easetype", iTween.EaseType.easeOutQuad, 
				"time", time,
				"delay", 0f,
				"onupdate", onUpdate,
				"oncomplete", onComplete
			));
		}

		/// <summary>
		/// 除外対象以外のステータスアイコンを、現在いるエリア上のもので一斉に隠す。
		/// </summary>
		/// <param name="exceptedUnitSet">対象から除外するユニット</param>
		public void FadeOutStatusIconOnCurrentArea (System.Collections.Generic.HashSet<IUnit> exceptedUnitSet)
		{
			// 現在いるエリアにいるユニット一覧を取得する。
			var currentAreaUnits = unit.CurrentArea.GetUnitsAlive();

			// 現在いるエリアにいるユニットを走査する。
			foreach (var eachUnit in currentAreaUnits) {
				// Units in the excepted set are skipped. Every other living unit on this unit's
				// area, this one included unless excluded, gets its hide coroutine started on this
				// behaviour.
				if (!exceptedUnitSet.Contains (eachUnit)) {
					// 対象から除外したユニットでないとき、ステータスアイコンを隠す。
					var eachUnitController = warFieldController.GetUnitControllerByUnit (eachUnit);
	                StartCoroutine(eachUnitController.PlayStatusIconAlignmentHide(null));
				}
			}
		}

		/// <summary>
		/// ハローの不透明度を指定した値に変える。
		/// </summary>
		/// <param name="alpha">設定する不透明度。0.0以上、1.0以下。</param>
		public void ChangeHaloAlpha(float alpha)
		{
			// The alpha is stored in the shared tint so every halo sprite gets the same value.
			haloColorTint.a = alpha;
			haloSprites.ForEach((UISprite eachSprite) =>
			{
				eachSprite.color = haloColorTint;
				eachSprite.MarkAsChanged();
			});
		}

		/// <summary>
		/// ユニットセットのアニメーション割合に合わせてハローの不透明度を更新する。
		/// </summary>
		public void UpdateHaloAlpha()
		{
			// The rate is used directly as alpha, e.g. 0.4 gives 40% opaque halos.
			ChangeHaloAlpha(unitSetController.CurrentAnimationRate);
		}

		/// <summary>
		/// テキストラベルを更新する。
		/// </summary>
		private void UpdateTextLabel()
		{
			UpdateNameText();
			UpdateLifeText();
		}

		/// <summary>
		/// 名前と残機のテキストラベルを表示させる。
		/// </summary>
		public IEnumerator ShowTextLabel(System.Action callback)
		{
			// Texts are refreshed and the remaining special icons become opaque at once. The
			// callback runs in the same frame, so Appear's wait ends immediately.
			UpdateNameText();
			UpdateLifeText();
			if (mainUnitIconSprite != null) {
				TweenAlpha.Begin(mainUnitIconSprite.gameObject, 0f, 1f);
			}
			if (rareIconSprite != null) {
				TweenAlpha.Begin(rareIconSprite.gameObject, 0f, 1f);
			}

			// コールバック（完了処理）を呼ぶ。
			if (callback != null) callback ();

			yield break;
		}

		/// <summary>
		/// テキストラベルを消す。
		/// </summary>
		public void ClearTextLabel()
		{
			// Empties both labels and hides the special icons immediately; ShowTextLabel reverses
			// this.
			nameUILabel.text = string.Empty;
			lifeUILabel.text = string.Empty;

			if (mainUnitIconSprite != null) {
				TweenAlpha.Begin(mainUnitIconSprite.gameObject, 0f, 0f);
			}
			if (rareIconSprite != null) {
				TweenAlpha.Begin(rareIconSprite.gameObject, 0f, 0f);
			}
		}

		/// <summary>
		/// 名前テキストを更新する。
		/// </summary>
		public void UpdateNameText()
		{
			nameUILabel.text = unit.Name;
		}

		/// <summary>
		/// 残機テキストを更新する。
		/// </summary>
		public void UpdateLifeText()
		{		
			// Shows the text form of the unit's total remaining life.
			lifeUILabel.text = unit.TotalRemainingLife().ToString();
		}

		/// <summary>
		/// 文字色を取得する。不透明度は常に最大である。
		/// </summary>
		/// <param name="inverseBlendRate">文字の輪郭色を織り交ぜる比率。通常は0.0f、反転する場合1.0fを指定。</param>
		private Color GetLabelTextColor(float inverseBlendRate)
		{
				// Linear blend toward the outline color: rate 0 returns white, 1 returns black,
				// and 0.5 a mid grey. Callers here pass 0.
				return labelTextColor * (1f - inverseBlendRate) + labelTextOutlineColor * inverseBlendRate;
		}
		
		
		
		/// <summary>
		/// 文字の輪郭色を取得する。不透明度は常に最大である。
		/// </summary>
		/// <param name="inverseBlendRate">文字色を織り交ぜる比率。通常は0.0f、反転する場合1.0fを指定。</param>
		private Color GetLabelTextOutlineColor(float inverseBlendRate)
		{
				// Mirror of GetLabelTextColor: rate 0 returns the black outline and 1 returns
				// white.
				return labelTextColor * inverseBlendRate + labelTextOutlineColor * (1f - inverseBlendRate);
		}
	}
}
