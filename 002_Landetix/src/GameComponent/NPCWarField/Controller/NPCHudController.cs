/*
 * Runs the war-field header: stage title and number, the battle power gauge, the skip and
 * rank-change buttons, the tutorial and help buttons, and a reward icon with a count of areas left
 * until the range reward. Initalize must be called once before anything else. It builds the range
 * model, sizes the header to the screen, parks it hidden and transparent, and wires the child
 * controllers. UpdateView recomputes the remaining areas from user data each time the HUD is
 * shown. ShowHud and HideHud slide and fade the header together and call back when both animations
 * finish, with IsHudVisible guarding against repeat calls.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Model;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Friend;
using Landetix.Model.NPCWarField;

using Landetix.Model.Item;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MasterData;
using Landetix.Model.Inventory;
namespace Landetix.GameComponent.NPCWarField.Controller
{
    /// <summary>
    /// NPC戦場Hudを管理するコントローラ
    /// </summary>
    public class NPCHudController : GameBehaviour
    {
        #region フィールド変数
        /// <summary>
        /// 戦場コントローラ
        /// </summary>
        private WarFieldController warFieldController;

        /// <summary>
        /// 表示中のランク表示オブジェクト
        /// </summary>
        private GameObject currentRankObject = null;

		/// <summary>
		/// レンジモデル
		/// </summary>
        private NPCWarFieldRangeModel rangeModel = null;

        /// <summary>
        /// バトルパワー
        /// </summary>
        [SerializeField]
        private UIBattlePower uiBattlePower = null;
        
        /// <summary>
        /// 何区目か表示するラベル、多分使わないけど理屈上は使えるからラベルはそのままで
        /// </summary>
        [SerializeField]
        private UILabel uiLabelStageNumber = null;

        /// <summary>
        /// ステージのタイトルを表示するラベル、こっちを使う、
        /// </summary>
        [SerializeField]
        private UILabel uiLabelStageTitle = null;

        /// <summary>
        /// ヘッダヘッドオブジェクト。ここにUIRootの黒背景とかをアタッチしちゃって
        /// </summary>
        [SerializeField]
        private GameObject headerObject = null;

		/// <summary>
		/// 達成報酬のアイテムアイコン
		/// </summary>
		[SerializeField]
		private ItemIcon itemIcon;

		/// <summary>
		/// 達成報酬数静止用オブジェクト
		/// </summary>
		[SerializeField]
		private GameObject rangeObject;
		
		/// <summary>
		/// 達成報酬までの残り戦場区の表示ラベル
		/// </summary>
		[SerializeField]
		private UILabel remainAreaCountLabel;

        [SerializeField]
        private NPCBattleSkipButtonController skipButtonController = null;

        [SerializeField]
        private NPCRankChangeButtonController rankChangeButtonController = null;     

		[SerializeField]
		private UIAtlas mainAtlas;
        #endregion

        #region フィールドプロパティ
        /// <summary>
        /// HUDを現在表示しているかどうか
        /// </summary>
        public bool IsHudVisible { get; private set; }

        /// <summary>
        /// 戦闘スキップボタンコントローラ
        /// </summary>
        public NPCBattleSkipButtonController SkipButtonController
        {
            get
            {
                return this.skipButtonController;
            }
            private set
            {
                this.skipButtonController = value;
            }
        }

		public UIAtlas MainAtlas{
			get{
				return this.mainAtlas;
			}
			private set{
				this.mainAtlas = value;
			}
		}
        #endregion



        #region メソッド


        /// <summary>
        /// ここ、Startだとファイルのロード待ちが上手く走らないからここで初期化してスタートを有効化とする
        /// </summary>
        public void Initalize(WarFieldController warFieldController)
        {
            this.warFieldController = warFieldController;
            // The range model is built once here from the scenario and current range, and
            // UpdateView reuses it.
            this.rangeModel = new NPCWarFieldRangeModelBuilder().BuildByRange(
                this.warFieldController.NPCWarField.ScenarioID,
                (Landetix.Model.NPCWarField.Range)this.warFieldController.NPCWarField.Range);

            // HUD表示状態はこれが実行された時点で未表示にしておく
            this.IsHudVisible = false;
            
            // UIRootからCameraを取得し、Headerくんの大きさを設定する //
            UIRoot uiRoot = this.warFieldController.UIRootController.gameObject.GetComponent<UIRoot>();
            Camera uiCamera = uiRoot.GetComponentInChildren<Camera>();
            
            // Header size follows the UI camera: for manualHeight 640, orthographicSize 1 and
            // aspect 1.5, the rect is 960 wide and 640 high.
            float uiHeight = uiRoot.manualHeight * uiCamera.orthographicSize;
            float uiWidth = uiHeight * uiCamera.aspect;
            
            // この描き方なら仕様が変わっても対応しやすいなー
            UIWidget uiWidgetHeaderBG = this.headerObject.transform.GetComponent<UIWidget>();
            uiWidgetHeaderBG.SetRect(0f, 0f, uiWidth, uiHeight);
            uiWidgetHeaderBG.transform.localPosition = Vector3.zero;
            
            // The header starts at hidePosition (0, 50, 0), the same point HideHudRoutine moves it
            // to, so the first ShowHud slides it in from there.
            this.headerObject.transform.localPosition = this.hidePosition;

            // ユーザーデータから現在のスキップ設定を取得する
            UserNPCWarFieldData userNpcWarFieldData = TeldaRel.Transaction.HeapManager.Get(typeof(UserNPCWarFieldData).ToString()) as UserNPCWarFieldData;
            // The entry is used below without a null check, so an entry for the scenario must
            // exist before Initalize runs.
            UserNPCWarFieldDataEntry userNPCWarFieldDataEntry = userNpcWarFieldData.FindByScenarioID(this.warFieldController.NPCWarField.ScenarioID);

            // The tutorial button shows until the tutorial is finished; after that, the help and
            // rank-change buttons show instead. UpdateView repeats this.
            this.headerObject.transform.FindChild("TutorialButton").gameObject.SetActive(!userNPCWarFieldDataEntry.TutorialFinished);
            this.headerObject.transform.FindChild("HelpButton").gameObject.SetActive(userNPCWarFieldDataEntry.TutorialFinished == true);
            this.headerObject.transform.FindChild("RankChangeButton").gameObject.SetActive(userNPCWarFieldDataEntry.TutorialFinished == true);
            
			this.IsHudVisible = false;
			
			// A zero-duration tween makes the header fully transparent at once, matching the state
			// that ShowHudRoutine fades in from.
			TweenAlpha.Begin(headerObject, 0, 0);
			
            SetStageNumber(0);
            SetStageTitle(this.warFieldController.WarField.Title);
            UpdateView();
            // The gauge is activated and the button controllers are set up only after the header
            // has been laid out.
            this.uiBattlePower.Activate();
            this.skipButtonController.Initialize(userNPCWarFieldDataEntry);
            this.rankChangeButtonController.Initialize(this.warFieldController);

			//現在担当してるレンジの中でFirstTimeOnlyのやつにアイテム情報があったら、
			//アイテムメニューを表示して表示だけして、位置を固定しておく。
			List<NPCWarFieldRewardMasterEntry> rewards = rangeModel.NPCWarFieldRewardMasters;
            GiftBundleListModel bundle = null;
			// Only FirstTimeOnly rewards feed the icon. If there are none, no bundle is built and
			// the icon is not initialized.
			if(null != rewards && rewards.Count > 0) {
				List<uint> firstTimeOnlyRewardGiftIDs = new List<uint>();
				
				foreach(NPCWarFieldRewardMasterEntry reward in rewards) {
					if(reward.FirstTimeOnly) {
						firstTimeOnlyRewardGiftIDs.Add(reward.GiftID);
					}
				}
				
				var bundleBuilder = new GiftBundleListModelBuilder();  
				if(firstTimeOnlyRewardGiftIDs.Count > 0) {
					bundle = bundleBuilder.BuildByGiftIDs(firstTimeOnlyRewardGiftIDs);	
				}
				if(bundle != null) {
                    List<AbstractGiftModel> giftList = bundle.GetGiftList();
                    // Trophy items are skipped, and the item of the first remaining gift is shown.
                    List<AbstractGiftModel> giftListItemData = giftList.FindAll(gift => !(gift.ItemModel is TrophyItemData));
					if(giftListItemData.Count > 0) {
                        itemIcon.Initialize(giftListItemData[0].ItemModel, ItemIcon.ShowType.Opend);
					}
				}
				
			}
			
			//現在担当しているレンジのオブジェクトを表示する
			rangeObject.transform.FindChild(((int)this.warFieldController.NPCWarField.Range).ToString()).gameObject.SetActive(true);
        }

        /// <summary>
        /// 表示を更新する
        /// </summary>
        public void UpdateView()
        {
            UserNPCWarFieldData userNpcWarFieldData = TeldaRel.Transaction.HeapManager.Get(typeof(UserNPCWarFieldData).ToString()) as UserNPCWarFieldData;
            UserNPCWarFieldDataEntry userNPCWarFieldDataEntry = userNpcWarFieldData.FindByScenarioID(this.warFieldController.NPCWarField.ScenarioID);
            
            uint nextAreaNum = 0;
            
            // With no entry, the stage number falls back to 0 and button visibility is left
            // unchanged.
            if (userNPCWarFieldDataEntry != null)
            {
                nextAreaNum = userNPCWarFieldDataEntry.NextAreaNum;
                this.headerObject.transform.FindChild("TutorialButton").gameObject.SetActive(!userNPCWarFieldDataEntry.TutorialFinished);
                this.headerObject.transform.FindChild("HelpButton").gameObject.SetActive(userNPCWarFieldDataEntry.TutorialFinished == true);
                this.headerObject.transform.FindChild("RankChangeButton").gameObject.SetActive(userNPCWarFieldDataEntry.TutorialFinished == true);
            }
			
			// Areas needed for the current reward are every enemy area of each lower range plus
			// the current range's areas up to its reward. Example: range 3, with lower ranges of
			// 10 and 12 areas and 5 up to the reward, gives 27; with 20 cleared, 7 remain.
			int totalArea = 0;
			
			//取得可能エリア値をここで計算する、totalAreaが取得可能エリア数
			for(int r = 1; r < (int)this.rangeModel.Range; r++){
				totalArea += (int)(new NPCWarFieldRangeModelBuilder().BuildByRange(
                					this.warFieldController.NPCWarField.ScenarioID,					
									(Landetix.Model.NPCWarField.Range)r).GetTotalEnemyAreaCount());
			}
			
			totalArea += (int)(rangeModel.GetEnemyAreaCountUntilRangeReward());
			
			int remainArea = totalArea - (int)userNPCWarFieldDataEntry.TotalClearArea;
			
			// While areas remain, the icon is drawn in white and the count is shown in full-width
			// digits. At zero or below, it is tinted grey at half intensity and the already-given
			// text is shown. Only active child textures and sprites are recolored.
			if(remainArea > 0){
				List<UITexture> texList = new List<UITexture>(itemIcon.GetComponentsInChildren<UITexture>(false));
				texList.ForEach((texture) => {
					texture.color = Color.white;        // ブレンドを白にする
				});
				
                List<UISprite> spriteList = new List<UISprite>(itemIcon.GetComponentsInChildren<UISprite>(false));
                spriteList.ForEach((sprite) => {
                    sprite.color = Color.white;        // ブレンドを白にする
                });
				
				remainAreaCountLabel.text = TeldaRel.Localize.Text.Get("npc_war_field.remain_area_count", FriendUtil.GetWideCharNumberString(remainArea.ToString()));
			}
			else {
				List<UITexture> texList = new List<UITexture>(itemIcon.GetComponentsInChildren<UITexture>(false));
				texList.ForEach((texture) => {
					texture.color = new Color(0.5f,0.5f,0.5f);        // ブレンドを灰色にする
				});
				
                List<UISprite> spriteList = new List<UISprite>(itemIcon.GetComponentsInChildren<UISprite>(false));
                spriteList.ForEach((sprite) => {
                    sprite.color = new Color(0.5f, 0.5f, 0.5f);        // ブレンドを灰色にする
                });
				
				remainAreaCountLabel.text = TeldaRel.Localize.Text.Get("npc_war_field.already_given");
			}
			
            
            SetStageNumber(nextAreaNum);
            SetStageTitle(this.warFieldController.WarField.Title);
        }

        /// <summary>
        /// ステージ番号を設定する
        /// </summary>
        /// <param name="number">ステージ番号</param>
        public void SetStageNumber(uint number)
        {
            // A missing stage-number label is logged and skipped instead of throwing.
            if (this.uiLabelStageNumber == null)
            {
                Debug.Log("NPCHudController : uiLabelStageNumber is null.");
                return;
            }
			
            string formatedNumber = number.ToString();
            // Numbers above 9999 are capped, so 12000 shows as "9999+".
            if (number > 9999u)
            {
                formatedNumber = 9999.ToString() + "+";
            }
            uiLabelStageNumber.text = TeldaRel.Localize.Text.Get("npc_war_field.area_count", formatedNumber);
        }

        /// <summary>
        /// ステージタイトルを設定する
        /// </summary>
        /// <param name="title">設定する文字列</param>
        public void SetStageTitle(string title)
        {
            if (this.uiLabelStageTitle == null)
            {
                Debug.Log("NPCHudController : uiLabelStageTitle is null.");
                return;
            }
			this.uiLabelStageTitle.text = title;
        }

        #region HUDの表示・非表示
        /// <summary>
        /// HUDの表示をスライドインにて実行する
        /// </summary>
        /// <param name="callback">コールバック処理</param>
        public void ShowHud(Action callback)
        {
            // An already visible HUD just runs the callback, with no refresh or animation.
            if (this.IsHudVisible)
            {
                if (callback != null)
                {
                    callback();
                }
                return;
            }

            // Data is refreshed before the slide-in, so the header appears with current values.
            this.UpdateView();

            StartCoroutine(ShowHudRoutine(callback));
        }

        private IEnumerator ShowHudRoutine(Action callback)
        {
            // The flag flips before animating, so calls made during the slide see the new state
            // and do not start a second animation.
            this.IsHudVisible = true;

            float duration = 0.2f;
            // waitCount counts running animations: the fade and the move each add one and subtract
            // one in their completion handler, and the callback runs once both are done.
            int waitCount = 0;

            waitCount++;
            var tweenAlpha = TweenAlpha.Begin(headerObject, duration, 1f);
            tweenAlpha.method = UITweener.Method.EaseOut;
            tweenAlpha.SetOnFinished(() => { --waitCount; });

            waitCount++;
            Action onCompleteMove = () => { --waitCount; };
			// Moves the header to local origin over the same 0.2 seconds as the fade.
			iTween.MoveTo(this.headerObject, iTween.Hash("position", Vector3.zero, "islocal", true, "easetype", iTween.EaseType.easeOutSine, "time", duration, "oncomplete", onCompleteMove));

            while (0 < waitCount)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// HUDの非表示をスライドアウトにて実行する
        /// </summary>
        /// <param name="callback">コールバック処理</param>
        public void HideHud(Action callback = null)
        {
            // A hidden HUD runs the callback at once.
            if (this.IsHudVisible == false)
            {
                if (callback != null)
                {
                    callback();
                }
                return;
            }

            StartCoroutine(this.HideHudRoutine(callback));
        }

        /// <summary>
        /// Local position of the hidden header, 50 units up; Initalize also places the header here.
        /// </summary>
        Vector3 hidePosition = new Vector3(0, 50, 0);

        private IEnumerator HideHudRoutine(Action callback)
        {
            this.IsHudVisible = false;

            float duration = 0.2f;
            int waitCount = 0;

            waitCount++;
            var tweenAlpha = TweenAlpha.Begin(headerObject, duration, 0f);
			tweenAlpha.method = UITweener.Method.EaseOut;
            tweenAlpha.SetOnFinished(() => { --waitCount; });

            waitCount++;
            Action onCompleteMove = () => 
            {
                --waitCount;
            };
			// Slides back to hidePosition while fading to 0, mirroring ShowHudRoutine.
			iTween.MoveTo(this.headerObject, iTween.Hash("position", this.hidePosition, "islocal", true, "easetype", iTween.EaseType.easeOutSine, "time", duration, "oncomplete", onCompleteMove));

            while (0 < waitCount)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }
        #endregion
        #endregion
    }
}
