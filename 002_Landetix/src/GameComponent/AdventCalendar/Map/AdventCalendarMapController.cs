/*
 * Builds the scrollable calendar map and handles input on it. Initialze stores the campaign model,
 * sets the background texture, spawns item-box and character markers under areasOffset, subscribes
 * the drag handlers and loads the effects. It must run before the touch, focus and guide methods,
 * because they read campaignModel and the marker collections. Dragging pans translateTransform,
 * with every target clamped for the current zoom, and the zoom is held in mapScale within [1,
 * maxScale]. Tapping a box runs a coroutine that locks touch, plays sound and effects, then raises
 * OnShowAreaPopupCallback. The guide methods act on the in-period character with the latest
 * OpenedAt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Touch;
using Landetix.GameComponent.AdventCalendar.Popup;
using Landetix.GameComponent.AdventCalendar.State;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.AdventCalendar;
using UnityEngine;
using Landetix.Library.Resource;
using Landetix.GameComponent.Common.Particle;

namespace Landetix.GameComponent.AdventCalendar.Map
{

    /// <summary>
    /// アドベントカレンダーマップのコントローラ
    /// </summary>
    public class AdventCalendarMapController : GameBehaviour
    {
        #region Constants
        /// <summary>操作ロック登録に使用するキー</summary>
        private const string TouchGuardKey = "AdventCalendarMapController.Guard";
        #endregion

        [SerializeField]
        AdventCalendarStateController stateController;

        #region Fields
        /// <summary>アドベントカレンダーポップアップコントローラ</summary>
        [SerializeField]
        AdventCalendarPopupController popupController;

        /// <summary>スクリーンサイズ</summary>
        [SerializeField]
        Vector2 screenWidth;

        /// <summary>イメージサイズ</summary>
        [SerializeField]
        Vector2 imageWidth;

        /// <summary>移動用オフセット</summary>
        [SerializeField]
        Transform translateTransform;

        /// <summary>拡大縮小用オフセット</summary>
        [SerializeField]
        Transform scaleTransform;

        /// <summary>マップ背景</summary>
        [SerializeField]
        GameObject mapObject;

        /// <summary>エリア配置用オフセット</summary>
        [SerializeField]
        GameObject areasOffset;

        /// <summary>Itemボックス初期化用</summary>
        [SerializeField]
        GameObject AdventCalendarAreaItemBoxPrefab;

        /// <summary>キャラクター初期化用</summary>
        [SerializeField]
        GameObject AdventCalendarAreaCharacterPrefab;

        /// <summary>タップセンサー</summary>
        [SerializeField]
        TapSensor tapSensor;

        /// <summary>エフェクト配置用オフセット</summary>
        [SerializeField]
        GameObject effectOffset;

        /// <summary>操作無効用バリア</summary>
        [SerializeField]
        BoxCollider barricadeCollider;

        /// <summary>移動タイプ</summary>
        [SerializeField]
        UITweener.Method tweenMethod = UITweener.Method.Linear;

        /// <summary>移動速度</summary>
        [Range(0.1f, 10.0f)]
        [SerializeField]
        float tweenSpeed = 1.0f;

        /// <summary>開始時倍率</summary>
        [Range(1.0f, 2.0f)]
        [SerializeField]
        float initScale = 1.5f;

        /// <summary>最大倍率</summary>
        [Range(1.0f, 2.0f)]
        [SerializeField]
        float maxScale = 1.5f;

        /// <summary>イベント開始時倍率</summary>
        [Range(1.0f, 5f)]
        [SerializeField]
        float mapScale = 1.5f;

        /// <summary>宝箱オープン待機時間</summary>
        [SerializeField]
        float waitOpeningItemBox = 1.0f;

        /// <summary>宝箱オープンエフェクト</summary>
        private GameObject itemBoxOpenEffectPrefab;

        /// <summary>桜発生エフェクト</summary>
        private GameObject petalEffectPrefab;

        /// <summary>常時表示の桜エフェクト</summary>
        private GameObject petalEffectAlwaysPrefab;

        /// <summary>宝箱タイトルの拡大比率に対応してアルファ値を返すカーブ</summary>
        [SerializeField]
        AnimationCurve itemBoxTitleAlpha;

        /// <summary>
        /// タップ中フラグ
        /// </summary>
        bool isTapping = false;

        /// <summary>
        /// ピンチ中フラグ
        /// </summary>
        bool isPinching = false;

        /// <summary>
        /// 指間の距離
        /// </summary>
        float pinchLength;
        #endregion

        #region Answer
        /// <summary>エリアポップアップ表示イベント</summary>
        public Action<AdventAreaModel> OnShowAreaPopupCallback = (a) => { };

        /// <summary>アドベントカレンダー全体のモデル</summary>
        private AdventCampaignModel campaignModel;

        /// <summary>エリア識別ボックスMAP</summary>
        private Dictionary<AdventAreaModel, AdventCalendarAreaItemBoxController> itemBoxControllerMap
            = new Dictionary<AdventAreaModel, AdventCalendarAreaItemBoxController>();

        /// <summary>キャラクター一覧</summary>
        private List<AdventCalendarAreaCharacterController> characterControllerList
            = new List<AdventCalendarAreaCharacterController>();

        /// <summary>マップ移動始点</summary>
        private Vector2 startOriginPosition = Vector2.zero;

        /// <summary>移動開始位置</summary>
        private Vector2 startMovingPosition = Vector2.zero;
        #endregion

        #region public method
        /// <summary>
        /// 引数の群を参照して初期化処理を行う
        /// </summary>
        /// <param name="campaignModel">アドベントカレンダー全体のモデル</param>
        public void Initialze(AdventCampaignModel campaignModel)
        {
            // Stored before the setup calls because InitializeMap, InitializeAreas and the later
            // focus methods all read it.
            this.campaignModel = campaignModel;

            // マップ背景の生成
            InitializeMap();

            // エリアの初期化
            InitializeAreas();

            // タップセンサーの生成
            InitializeTapSensors();
            
            // Besides loading prefabs, this puts the looping petal effect under effectOffset, so
            // SetTapEnable shows and hides it.
            LoadEffectPrefabs();
        }

        /// <summary>
        /// マップの背景画像の初期化
        /// </summary>
        private void InitializeMap()
        {
            UITexture texture = mapObject.GetComponent<UITexture>();

            //背景テクスチャIDを取得
            uint bgTextureID = campaignModel.ID;
            // Among background-image areas whose period is current, the one with the latest
            // OpenedAt wins; on equal OpenedAt the earlier entry stays because the comparison is
            // strict. If none qualifies, the campaign ID itself is the texture ID.
            AdventAreaModel bgAreaModel = null;
            foreach(AdventAreaModel areaModel in campaignModel.AreaModelList)
            {
				if(areaModel.ModelType == AdventAreaModel.AdventAreaModelType.BackgroundImage 
                   && areaModel.IsPeriodInside)
				{
					if(bgAreaModel == null || areaModel.OpenedAt > bgAreaModel.OpenedAt)
					{
						bgAreaModel = areaModel;
					}
                }
            }

            if(bgAreaModel != null)
            {
                bgTextureID = bgAreaModel.BackgrounImageID;
            }

            //背景テクスチャパスの取得
            string texturePath = Landetix.Library.Resource.Path.AdventCalendar.MapTexturePath(bgTextureID);

            //背景テクスチャをsetする
            texture.mainTexture = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(texturePath);
        }

        /// <summary>
        /// マップとエリアの初期化
        /// </summary>
        private void InitializeAreas()
        {
            // Markers are counter-scaled by the starting zoom, e.g. initScale 1.5 gives 0.667, so
            // they appear at their authored size when the map opens at that zoom.
            float itemBoxScale = 1.0f / initScale;
            // Moves the marker origin to the image's top-left corner, so area positions measured
            // from that corner land on the image; e.g. a 2000x1500 image puts the origin at
            // (-1000, 750).
            areasOffset.transform.localPosition = new Vector2(-imageWidth.x * 0.5f, imageWidth.y * 0.5f);
            // InitializeItemBoxList
            itemBoxControllerMap = new Dictionary<AdventAreaModel, AdventCalendarAreaItemBoxController>();
            // Both collections are replaced here, so lookups only cover markers made by this call.
            characterControllerList = new List<AdventCalendarAreaCharacterController>();

            List<AdventAreaModel> areaModelList = campaignModel.AreaModelList;
            foreach (AdventAreaModel areaModel in areaModelList)
            {
                // Item boxes are created whatever their period, while characters are created only
                // when IsPeriodInside; Dictionary.Add throws if the same area model appears twice.
                if(areaModel.ModelType == AdventAreaModel.AdventAreaModelType.Item)
                {
                    // Each box reports taps through OnTapCallback to OnTapAreaItemBox, which opens
                    // it and may raise the popup callback.
                    GameObject go = NGUITools.AddChild(areasOffset, this.AdventCalendarAreaItemBoxPrefab);
                    go.transform.localPosition = CorrectPosition(areaModel.Position);
                    AdventCalendarAreaItemBoxController areaController = go.GetComponent<AdventCalendarAreaItemBoxController>();
                    // エリアを初期化
                    areaController.Initialize(areaModel);
                    // スケールを調整
                    areaController.SetScale(itemBoxScale);
                    // コールバックを登録する
                    areaController.OnTapCallback = OnTapAreaItemBox;
                    // 管理に追加
                    itemBoxControllerMap.Add(areaModel, areaController);
                }
                else if(areaModel.ModelType == AdventAreaModel.AdventAreaModelType.Character && areaModel.IsPeriodInside)
                {
                    GameObject go = NGUITools.AddChild(areasOffset, this.AdventCalendarAreaCharacterPrefab);
                    go.transform.localPosition = CorrectPosition(areaModel.Position);
                    AdventCalendarAreaCharacterController areaController = go.GetComponent<AdventCalendarAreaCharacterController>();
                    // エリアを初期化
                    areaController.Initialize(areaModel);
                    // スケールを調整
                    areaController.SetScale(itemBoxScale);
                    // 管理に追加
                    characterControllerList.Add(areaController);
                }
            }

            // マップを初期化
            SetMapScale(this.initScale);

            AdventAreaModel focusArea = campaignModel.CurrentArea;
            if (focusArea != null)
            {
                //フォーカスを合わせるキャラクターのフラグ処理
				if (focusArea.HasCutScene && !focusArea.IsPlayedCutScene && characterControllerList.Count > 0)
				{
					// If the current area still has an unplayed cut scene, focus moves to the
					// first created character instead, so the view opens on the character rather
					// than the area.
					focusArea = characterControllerList[0].AreaModel;
				}
				// p1 is the flipped image center and p2 the flipped area position, so p1 - p2 is
				// the area's offset from the center, negated. Example: image 2000x1500, area at
				// (1200, 300): p1 = (1000, -750), p2 = (1200, -300), p1 - p2 = (-200, -450), while
				// the marker sits at (200, 450) from the center.
				Vector3 p1 = CorrectPosition(new Vector3(imageWidth.x * 0.5f, imageWidth.y * 0.5f, 0f));

                //フォーカスを合わせるキャラクターの位置を取る
                Vector3 p2 = CorrectPosition(focusArea.Position);

                // mapScale was just set by SetMapScale to the clamped initScale, so the Inspector
                // value of mapScale is replaced before this move; MoveMap clamps the target, so
                // near an image edge the area may not end up exactly centered.
                MoveMap(p1 - p2, this.mapScale);

            }
            else if (this.characterControllerList.Count > 0)
            {
                //現在のエリア情報がない場合、燈の人形をマップの中央に移動する。

                //ひとり目の燈の人形のエリア情報を対象に使用する。
                focusArea = this.characterControllerList[0].AreaModel;

                // Same centering computation as above, aimed at the first character when the
                // campaign has no current area.
                Vector3 p1 = CorrectPosition(new Vector3(imageWidth.x * 0.5f, imageWidth.y * 0.5f, 0f));
                Vector3 p2 = CorrectPosition(focusArea.Position);

                this.MoveMap(p1 - p2, this.mapScale);
            }
        }

        /// <summary>
        /// 現在の座標に対して必要な補正を行う
        /// </summary>
        /// <returns>補正済みの座標</returns>
        private Vector3 CorrectPosition(Vector3 p)
        {
            // Flips y so model positions, which grow downward, match the upward y of the scene; x
            // and z pass through unchanged.
            return new Vector3(p.x, -p.y, p.z);
        }

        /// <summary>
        /// タップセンサーの初期化
        /// </summary>
        private void InitializeTapSensors()
        {
            // Wires the sensor's drag start, move and end to the pan handlers in the TouchHandler
            // region.
            this.tapSensor.PointerMoveStarted += PointerMoveStarted;
            this.tapSensor.PointerMoving += this.PointerMoving;
            this.tapSensor.PointerMoveEnded += this.PointerMoveEnded;
        }

        /// <summary>
        /// Loads the box-open and one-shot petal prefabs used by SpawnOpenItemBoxEffect, then
        /// instantiates the looping petal prefab under effectOffset at once.
        /// </summary>
        private void LoadEffectPrefabs()
        {
            itemBoxOpenEffectPrefab =
                ParticlePrefabManager.LoadPrefab("Prefabs/Battle/Effects/UIEffect/fx_ui_gold_app_box01");
            petalEffectPrefab = ParticlePrefabManager.LoadPrefab("Prefabs/Common/RankUp/PetalEffect");
            petalEffectAlwaysPrefab =
                ParticlePrefabManager.LoadPrefab("Prefabs/Common/RankUp/PetalEffectAdventCalendar");
            NGUITools.AddChild(effectOffset, petalEffectAlwaysPrefab);
        }

        /// <summary>
        /// エリアのタップに対する有効状態を設定する
        /// </summary>
        /// <param name="isEnable">状態</param>
        public void SetTapEnable(bool isEnable)
        {
            // The sensor collider and the barricade collider are toggled opposite each other, so
            // disabling taps enables the barricade; effectOffset, holding the looping petal
            // effect, follows the enabled state.
            this.tapSensor.GetComponent<Collider>().enabled = isEnable;
            this.barricadeCollider.enabled = !isEnable;
            this.effectOffset.SetActive(isEnable);
        }

        /// <summary>
        /// ボックスが押されたときの処理
        /// </summary>
        public void OnTapAreaItemBox(AdventCalendarAreaItemBoxController itemBoxController)
        {
            // The opening sequence has to wait between the effect and the popup, so it runs as a
            // coroutine rather than inline.
            this.StartCoroutine(this.OpenAreaItemBoxAnimation(itemBoxController));
        }

        /// <summary>
        /// 拡大率に応じて宝箱のタイトルのアルファ値を返す
        /// </summary>
        /// <param name="scale">拡大率</param>
        /// <returns>アルファ値</returns>
        float GetItemBoxTitleAlpha(float scale)
        {
            // Maps the zoom onto 0..1 across [1, maxScale] before sampling the curve, e.g. scale
            // 1.25 with maxScale 1.5 gives 0.5; the curve result is clamped again because a curve
            // can leave 0..1.
            float x = Mathf.Clamp01((scale-1.0f) / (maxScale-1.0f));
            float scaleAlpha = itemBoxTitleAlpha.Evaluate(x);
            return Mathf.Clamp01(scaleAlpha);
        }

        /// <summary>
        /// 宝箱が開かれたときの演出
        /// </summary>
        IEnumerator OpenAreaItemBoxAnimation( AdventCalendarAreaItemBoxController itemBoxController )
        {
            // タッチ操作をロック
            TouchGuardManager.Guard(TouchGuardKey);

            // Touch stays locked under TouchGuardKey until the coroutine ends on both branches; a
            // box that cannot be opened only plays the unselectable sound and label and raises no
            // popup.
            if (!itemBoxController.IsEnableOpen)
            {
                // 開封不可能な状態
                DeALAudio.Instance.Play( "CommonEffortSE", "Unselectable" );
                itemBoxController.ShowUnselectableLabel();
            }
            else
            {
                // IsOpened is read before OpenItemBox so the choice reflects the state before this
                // tap: a first opening gets the get-item sound, the effect and the wait, while
                // reopening plays only the select sound.
                bool isOpened = itemBoxController.IsOpened; // すでに開封されているか
                itemBoxController.OpenItemBox();

                if( isOpened )
                {
                    DeALAudio.Instance.Play( "CommonUISE", "Select_Normal" );
                }
                else
                {
                    DeALAudio.Instance.Play( "CommonEffortSE", "GetItem_Normal" );
                }

                // Only a first opening waits waitOpeningItemBox seconds, so the effect plays
                // before the popup callback fires.
                if ( !isOpened )
                {
                    // 開封エフェクトを生成
                    SpawnOpenItemBoxEffect( itemBoxController.gameObject );
    
                    // そこそこ待つ
                    yield return new WaitForSeconds(waitOpeningItemBox);                    
                }

                // 通知
                OnShowAreaPopupCallback.Invoke(itemBoxController.AreaModel);
			}

            // タッチ操作のロック解除
            TouchGuardManager.Unguard(TouchGuardKey);
        }

        /// <summary>
        /// アイテムボックス開封エフェクトの生成
        /// </summary>
        void SpawnOpenItemBoxEffect(GameObject go)
        {
            //エフェクトを生成
            GameObject itemBoxOpenEffect = this.itemBoxOpenEffectPrefab;
            // The box-open effect is parented to the tapped box so it appears at its position; the
            // petal effect is created with no parent and its camera depth set to 3000 so it
            // renders over cameras of lower depth.
            NGUITools.AddChild(go, itemBoxOpenEffect);
            GameObject effectGO = NGUITools.AddChild(null, this.petalEffectPrefab);
            Camera cam = effectGO.GetComponentInChildren<Camera>();
            cam.depth = 3000;
        }

        /// <summary>
        /// エリアの処理が完了したことを通知する
        /// </summary>
        public void ShowDone(AdventAreaModel areaModel)
        {
            // Areas without an item box, such as characters or backgrounds, are ignored.
            if (itemBoxControllerMap.ContainsKey(areaModel))
            {
                itemBoxControllerMap[areaModel].ShowDone();
            }
        }
        #endregion

        #region TouchHandler
        /// <summary>
        /// タップ開始イベント
        /// </summary>
        private void PointerMoveStarted(object sender, NotifyEventArgs<TouchInformation> args)
        {
            // Records the pan origin (the current map offset) and the screen point where the drag
            // began; later moves are measured from these two values, and the MoveMap call
            // re-applies the current offset through the clamp.
            if (!isPinching)
            {
                isTapping = true;
                // マップを移動
                float scale = this.GetMapScale();
                startOriginPosition = this.translateTransform.localPosition;
                startMovingPosition = args.Notice.ScreenPoint;
                this.MoveMap(this.startOriginPosition, scale);
            }
            Debug.Log("<color=red>Tap Start:" + args.Notice.ScreenPoint + "</color>");
        }

        /// <summary>
        /// タップ中イベント
        /// </summary>
        private void PointerMoving(object sender, NotifyEventArgs<TouchInformation> args)
        {
            // If the start event was missed, the first move captures the origin instead, so that
            // frame moves the map by zero.
            if (!isTapping)
            {
                isTapping = true;
                float scale = this.GetMapScale();
                startOriginPosition = this.translateTransform.localPosition;
                startMovingPosition = args.Notice.ScreenPoint;
            }
            if (!isPinching)
            {
                // マップを移動
                float scale = this.GetMapScale();
                // Screen movement is divided by the zoom so the map tracks the finger; e.g. a
                // 300-pixel drag at scale 1.5 moves the offset by 200 units.
                Vector2 distance = (1.0f / scale) * (args.Notice.ScreenPoint - startMovingPosition);
                this.MoveMap(this.startOriginPosition + distance, scale);
            }
        }

        /// <summary>
        /// タップ終了イベント
        /// </summary>
        private void PointerMoveEnded(object sender, NotifyEventArgs<TouchInformation> args)
        {
            // Applies the final position from the end point and clears isTapping, so the next drag
            // takes a fresh origin.
            if (!isPinching)
            {
                float scale = this.GetMapScale();
                Vector2 distance = (1.0f / scale) * (args.Notice.ScreenPoint - startMovingPosition);
                this.MoveMap(this.startOriginPosition + distance, scale);
                isTapping = false;
            }
            Debug.Log("<color=blue>Tap End:" + args.Notice.ScreenPoint + "</color>");
        }
        #endregion

        #region MapControl
        /// <summary>
        /// Every position goes through the clamp in CorrectPosition(pos, scale) and every scale
        /// through CorrectScale, so the offset stays within the limits for that zoom.
        /// </summary>
        private void MoveMap(Vector2 pos, float scale)
        {
            // マップを移動
            this.translateTransform.localPosition = CorrectPosition(pos, scale);
            // マップを拡大縮小
            this.scaleTransform.localScale = CorrectScale(scale);
        }

        /// <summary>
        /// 画面内になるように座標補正を行い、返します
        /// </summary>
        /// <param name="pos">移動成分を含む移動先</param>
        /// <param name="scale">倍率成分を含む移動先</param>
        /// <returns>画面内に収まった状況での移動結果</returns>
        private Vector3 CorrectPosition(Vector2 pos, float scale)
        {
            // The allowed offset on each axis is half the amount by which the scaled image exceeds
            // the screen, divided by the scale into map units. Example: image 2000x1500, screen
            // 1136x640, scale 1.5: (3000-1136)*0.5/1.5 = 621.3 and (2250-640)*0.5/1.5 = 536.7.
            Vector2 limit = ((imageWidth * scale - screenWidth) * 0.5f) / scale;
            // When the scaled image is smaller than the screen the limit would be negative; it
            // becomes zero, pinning the map at the center on that axis.
            limit = new Vector2(Mathf.Max(0.0f, limit.x), Mathf.Max(0.0f, limit.y));
            float x = Mathf.Clamp(pos.x, -1.0f * limit.x, 1.0f * limit.x);
            float y = Mathf.Clamp(pos.y, -1.0f * limit.y, 1.0f * limit.y);
            // z is set to 1 on every move rather than taken from the input.
            return new Vector3(x, y, 1.0f);
        }

        /// <summary>
        /// 倍率を補正し、返します
        /// </summary>
        /// <param name="scale">補正したい倍率</param>
        /// <returns>補正後の倍率</returns>
        private Vector3 CorrectScale(float scale)
        {
            // Keeps the zoom within [1, maxScale] and applies it uniformly to x and y, leaving z
            // at 1.
            scale = Mathf.Clamp(scale, 1.0f, this.maxScale);
            return new Vector3(scale, scale, 1.0f);
        }

        /// <summary>
        /// マップ全体の倍率を設定する
        /// </summary>
        /// <param name="scale">設定する倍率</param>
        private void SetMapScale(float scale)
        {
            // Stores the clamped value that GetMapScale and the focus methods read later; the pan
            // handlers never change it, so the zoom stays at the value set here.
            this.mapScale = Mathf.Clamp(scale, 1.0f, this.maxScale);
            this.scaleTransform.localScale = CorrectScale(scale);
        }

        /// <summary>
        /// マップの倍率を取得する
        /// </summary>
        /// <returns>マップの倍率</returns>
        private float GetMapScale()
        {
            // Clamped again on read because mapScale is also editable in the Inspector with a
            // wider range, up to 5.
            return Mathf.Clamp(this.mapScale, 1.0f, this.maxScale);
        }
        #endregion

        #region Guide
        /// <summary>
        /// ガイド用エージェントにフォーカスを合わせる
        /// </summary>
        public void FocusGuideChara()
        {
            // Centers on the guide character with the same p1 - p2 computation as InitializeAreas,
            // applied at once with no tween; does nothing when no in-period character exists.
            AdventCalendarAreaCharacterController guideChara = this.GetGuideCharacter();
            if (guideChara == null)
            {
                return;
            }
            AdventAreaModel focusArea = guideChara.AreaModel;
            
            //フォーカスを合わせるキャラクターの位置情報を取得
            Vector3 p1 = CorrectPosition(new Vector3(imageWidth.x * 0.5f, imageWidth.y * 0.5f, 0f));

            //フォーカスを合わせるキャラクターの現在地の取得
            Vector3 p2 = CorrectPosition(focusArea.Position);

            MoveMap(p1 - p2, this.mapScale);
        }

        /// <summary>
        /// ジャンプアニメーションを実行する
        /// </summary>
        /// <returns>コルーチン</returns>
        public IEnumerator JumpGuideCharaAnimation()
        {
            // Yields until the character's jump coroutine finishes, or ends at once when there is
            // no guide character.
            AdventCalendarAreaCharacterController guideChara = this.GetGuideCharacter();
            if (guideChara == null)
            {
                yield break;
            }
            yield return this.StartCoroutine(guideChara.JumpAnimation());
        }

        /// <summary>
        /// ガイド用エージェントの吹き出しを表示する
        /// </summary>
        public void ShowGuideCharaBaloon()
        {
            // The balloon methods silently do nothing when no guide character is found.
            AdventCalendarAreaCharacterController guideChara = this.GetGuideCharacter();
            if (guideChara == null)
            {
                return;
            }
            guideChara.ShowBaloon();
        }

        /// <summary>
        /// ガイド用エージェントの吹き出しを非表示にする
        /// </summary>
        public void HideGuideCharaBaloon()
        {
            AdventCalendarAreaCharacterController guideChara = this.GetGuideCharacter();
            if (guideChara == null)
            {
                return;
            }
            guideChara.HideBaloon();
        }
        #endregion

        /// <summary>
        /// 現在の開封エリアにフォーカスを合わせる
        /// </summary>
		public void FocusToCurrentArea(Action onFinish)
		{
			// Unlike FocusGuideChara, this pans with a tween and reports completion through
			// onFinish; with no current area nothing moves and onFinish is not called.
			AdventAreaModel focusArea = campaignModel.CurrentArea;
            if (focusArea != null)
            {
                Vector3 p1 = CorrectPosition(new Vector3(imageWidth.x * 0.5f, imageWidth.y * 0.5f, 0f));
                Vector3 p2 = CorrectPosition(focusArea.Position);

                // The target is clamped here, before the tween, because TweenPosition writes
                // localPosition directly and does not pass through MoveMap.
                Vector3 newPosition = CorrectPosition(p1 - p2, this.GetMapScale());

                Vector3 distance = this.translateTransform.localPosition - newPosition;
                // Duration is the travel distance in screen widths divided by tweenSpeed, e.g. 568
                // units on a 1136-wide screen at speed 1 takes 0.5 s.
                float tweenTime = Mathf.Sqrt(Mathf.Pow(distance.x, 2) + Mathf.Pow(distance.y, 2)) / screenWidth.x / this.tweenSpeed;
                TweenPosition tween = TweenPosition.Begin(this.translateTransform.gameObject, tweenTime, newPosition);
                tween.method = tweenMethod;
                tween.SetOnFinished(() =>
                    {
                        if (onFinish != null)
                        {
                            onFinish.Invoke();
                        }
                    }
                );
            }
		}

        /// <summary>
        /// 燈の人形（ガイドキャラクター）を返却する。
        /// 現在アクティブなガイドキャラクターのうち、最後に開封されたガイドキャラクターを返却する。
        /// </summary>
        /// <returns>燈の人形（ガイドキャラクター）</returns>
        public AdventCalendarAreaCharacterController GetGuideCharacter()
        {
            // Scans the characters created at initialization, skips those whose period has since
            // ended and keeps the latest OpenedAt; on equal OpenedAt the earlier one stays.
            // Returns null when none qualifies.
            AdventCalendarAreaCharacterController guideChara = null;
            if (this.characterControllerList != null && this.characterControllerList.Count > 0)
            {
                foreach (AdventCalendarAreaCharacterController tempChara in this.characterControllerList)
                {
                    // 期間外の場合は対象外
                    if (!tempChara.AreaModel.IsPeriodInside)
                    {
                        continue;
                    }

                    // ガイド状態が未設定 or 開封日が新しければ、ガイドキャラを更新
                    if (guideChara == null || guideChara.AreaModel.OpenedAt < tempChara.AreaModel.OpenedAt)
                    {
                        guideChara = tempChara;
                    }
                }
            }

            return guideChara;
        }
    }
}
