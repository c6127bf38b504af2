/*
 * Drives the HUD header strip. It keeps the rank, honor, stamina, money, material, gem, gold,
 * carpenter and war-field-ticket readouts in step with the user, city and inventory models, and it
 * opens the shop and recovery dialogs behind its plus buttons. Initialize must run first: it
 * subscribes to model change events, sets label maxima, installs the default plus-button actions
 * and calls SetMode and UpdateView, and only then does Update start refreshing stamina each frame.
 * SetMode chooses which header sections are visible for each HudMode, and it registers inventory
 * events only in modes that show those values. Dialogs opened here show the shared HudManager
 * filter; on close they hide it and call ResetObject, which undoes the HighlightObject state that
 * raised a section above the filter and hid its plus icon.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud.CityBanner;
using Landetix.Model;
using Landetix.Model.City;
using Landetix.Model.Inventory;
using Landetix.Dao;
using Landetix.Dao.MutableDao;
using Landetix.GameComponent.City;
using Landetix.GameComponent.Gacha;
using Landetix.GameComponent.Bbs;
using Landetix.Model.Bbs;

namespace Landetix.GameComponent.Hud
{
	public class Header : GameBehaviour
	{
		/// <summary>
		/// Per-section inspector entry. The headerObj array holds one of these per ObjectType
		/// value, in enum order, because every lookup indexes it with (int)objectType.
		/// </summary>
		[System.Serializable]
		private class HeaderObject
		{
			public GameObject selfObj = null;						// 表示するゲームオブジェクト
			/// <summary>
			/// Panel depth that ResetObjectDepth restores after a highlight has raised the section
			/// to the front.
			/// </summary>
			public int defaultDepth;								// デフォルトの深度

			/// <summary>
			/// Optional. When it is null the section has no plus icon, and SetObjectPlusIconVisible
			/// does nothing for it.
			/// </summary>
			public GameObject plusIconObj = null;					// プラスアイコンゲームオブジェクト
			public UIButton plusButton = null;						// プラスボタン

			/// <summary>
			/// Runtime-only flag, set by HighlightObject and cleared by ResetObject. Both methods
			/// return early when the flag already has the target state, so repeated calls do
			/// nothing.
			/// </summary>
			[HideInInspector]
			public bool isHighlight = false;						// ハイライト時かどうか
		}
		// ヘッダー対象オブジェクトの種類
		public	enum ObjectType
		{
			/// <summary>
			/// These values double as indices into headerObj, and ShowAllItem walks 0 to count-1.
			/// The members must therefore stay contiguous from zero, and the inspector array must
			/// list the sections in this order.
			/// </summary>
			Rank,											// 名誉ランク
			MoneyAndMeterial,								// マネーとマテリアル
			Banner,											// 城バナー
			Stamina,										// スタミナ
			Gem,											// ジェム
			Gold,											// ゴールド
			Carpenter,										// 大工
			MoneyAndMaterialContent,						// マネーとマテリアルのContent
			WarFieldTicket,									// 戦場チケット
			BbsNewIcon,										// 新着アイコン画像
		}

		/// <summary>
		/// Touch-guard key held while the honor bar animates a rank up. SetHonor and OnHonorRankUp
		/// take the guard, and the slider callback in SetHonor releases it.
		/// </summary>
		public const string HonorTouchGuardKey = "Header.Honor";						// 名誉のタッチガードに使用するキー

		[SerializeField]
		private UILabel rankLabel;
		[SerializeField]
		private UIProgressBarAnimator honorSlider;

		[SerializeField]
		private UIProgressBarAnimator staminaSlider;
		[SerializeField]
		private CountupUILabel staminaCurrentLabel;
		[SerializeField]
		private CountupUILabel staminaMaxLabel;
		[SerializeField]
		private UILabel staminaRecoverTime;

		[SerializeField]
		private CountupUILabel gemLabel;
		[SerializeField]
		private GlowUISprite gemSprite;
		[SerializeField]
		private ZoomObject gemIconAndValue;

		[SerializeField]
		private CountupUILabel goldLabel;

		[SerializeField]
		private CountupUILabel moneyLabel;
		[SerializeField]
		private GlowUISprite moneySprite;
		[SerializeField]
		private ZoomObject moneyParent; 

		[SerializeField]
		private CountupUILabel materialLabel;
		[SerializeField]
		private GlowUISprite materialSprite;
		[SerializeField]
		private ZoomObject materialParent; 

		[SerializeField]
		private UILabel carpenterLabel;

		[SerializeField]
		private CountupUILabel warFieldTicketLabel;
		[SerializeField]
		private GlowUISprite warFieldTicketSprite;
		[SerializeField]
		private ZoomObject warFieldTicketIconAndValue;

		[SerializeField]
		private Animation newIconAnimation;

		[SerializeField]
		private GameObject rankTextObj;
		[SerializeField]
		private UIButton rankButton;
		[SerializeField]
		private GameObject maxRankObj;

		[SerializeField]
		private CityBannerController	cityBanner;													// 都市バナー

		[SerializeField]
		private HeaderObject[] headerObj;															// ヘッダーのオブジェクト

		/// <summary>
		/// These model references stay null until Initialize runs. UpdateView and Update
		/// dereference them, which is why Update checks isInitialized and OnDestroy checks for
		/// null.
		/// </summary>
		private	CityModel			cityModel														= null;				// 都市モデル
		private UserModel			userModel														= null;				// ユーザーモデル
		private	InventoryItemGem	inventoryItemGem												= null;				// gemインベントリアイテム
		private	InventoryItemGold	inventoryItemGold												= null;				// goldインベントリアイテム
		private	InventoryItemWarFieldTicket inventoryItemWarFieldTicket								= null;				// インベントリアイテム戦場チケット

		/// <summary>
		/// Rank currently shown. Zero means nothing has been shown yet, which sends SetHonor down
		/// its non-animated path. During a rank-up animation it trails the real rank, and the
		/// slider callback steps it up.
		/// </summary>
		private int currentRank = 0;		// 現在表示しているランク

		private	bool		isInitialized = false;
		/// <summary>
		/// Time of the next stamina refresh, compared against DateUtil.UnixTime in Update. Zero
		/// forces a refresh on the next frame, and a negative value stops the periodic refresh.
		/// </summary>
		private long		nextStaminaUpdate = 0;			// 次にスタミナを更新する時間

		/// <summary>
		/// 名誉のランクが上がったときに実行する処理
		/// </summary>
		public	event Func<int, IEnumerator>	HonorRankUp;

		/// <summary>
		/// Highest rank for which a rank-up touch guard has been taken. Repeated SetHonor calls
		/// with the same new rank therefore do not take the guard again.
		/// </summary>
		private int lastRankUpRank = 0;

		private HudMode mode;								// 現在のモード

		/// <summary>
		/// 現在のモード
		/// </summary>
		public HudMode Mode
		{
			get { return this.mode; }
		}

		private bool honorAnimationBlocked = false;			// 名誉アニメーションを止めているか

		/// <summary>
		/// 名誉アニメーションを止めるかどうか（解除時にアニメーションを再開する）
		/// </summary>
		public bool HonorAnimationBlocked
		{
			get { return this.honorAnimationBlocked; }
			// Only the change from blocked to unblocked restarts the slider. SetHonor passes the
			// inverted flag as the animate argument when it sets a new value, so a blocked bar
			// waits for this setter.
			set
			{
				bool wasBlocked = this.honorAnimationBlocked;
				this.honorAnimationBlocked = value;
				if (wasBlocked && !value)
				{
					this.honorSlider.StartAnim();
				}
			}
		}

		/// <summary>
		/// Must run once before UpdateView or Update can do useful work. It subscribes to city and
		/// user model events, caches inventory items, sets label maxima without animation, applies
		/// the mode, installs the default plus-button actions and renders all values. Setting
		/// isInitialized last is what lets Update begin its stamina loop.
		/// </summary>
		public
		void Initialize(HudMode mode = HudMode.NonCity)
		{
			this.cityModel = ModelFacade.Get<CityModel>();
			// UpdateCarpenterNum runs on every city state change, so the carpenter fraction stays
			// current outside UpdateView.
			this.cityModel.ChangeCityState += this.UpdateCarpenterNum;
			this.userModel = ModelFacade.Get<UserModel>();
			this.userModel.ChangeUserData += OnUserDataChanged;
			// Inventory items are cached once here. UpdateGem, UpdateGold and UpdateWarFieldTicket
			// read Count from these cached items.
			this.inventoryItemGem	= InventoryModel.Gem();
			this.inventoryItemGold	= InventoryModel.Gold();
			this.inventoryItemWarFieldTicket			= InventoryModel.WarFieldTicket();

			this.moneyLabel.SetMaxValue(InventoryModel.Money().MaxCount, false);
			this.materialLabel.SetMaxValue(InventoryModel.Gem().MaxCount, false);
			this.goldLabel.SetMaxValue(this.inventoryItemGold.MaxCount, false);
			this.gemLabel.SetMaxValue(this.inventoryItemGem.MaxCount, false);
			this.warFieldTicketLabel.SetMaxValue(this.inventoryItemWarFieldTicket.MaxCount, false);

			// SetMode compares the request against this.mode, which still holds its field default
			// at this point. If the two are equal, SetMode returns before changing section
			// visibility or inventory event registration.
			SetMode(mode);
			ResetRecoverStaminaAction();
			ResetAddGemAction();
			ResetAddWarFieldTicketAction();
			UpdateView();

			isInitialized = true;
			return;
		}

		/// <summary>
		/// インベントリ更新イベントを登録
		/// </summary>
		private void AddInventoryModifiedEvent()
		{
			// Each handler re-reads its cached inventory item and sets the label with animation.
			InventoryModifiedEvent.AddHandler(InventoryModifiedEvent.EventType.GemUpdated, this.UpdateGem);
			InventoryModifiedEvent.AddHandler(InventoryModifiedEvent.EventType.GoldUpdated, this.UpdateGold);
			InventoryModifiedEvent.AddHandler(InventoryModifiedEvent.EventType.WarFieldTicketUpdated, this.UpdateWarFieldTicket);
		}

		/// <summary>
		/// インベントリ更新イベントの登録を解除
		/// </summary>
		private void RemoveInventoryModifiedEvent()
		{
			InventoryModifiedEvent.RemoveHandler(InventoryModifiedEvent.EventType.GemUpdated, this.UpdateGem);
			InventoryModifiedEvent.RemoveHandler(InventoryModifiedEvent.EventType.GoldUpdated, this.UpdateGold);
			InventoryModifiedEvent.RemoveHandler(InventoryModifiedEvent.EventType.WarFieldTicketUpdated, this.UpdateWarFieldTicket);
		}

		/// <summary>
		///  Gem更新関数
		/// </summary>
		private	void UpdateGem()
		{
			SetGem(this.inventoryItemGem.Count, true);
		}

		/// <summary>
		/// Gold更新関数
		/// </summary>
		private	void	UpdateGold()
		{
			SetGold(this.inventoryItemGold.Count, true);
		}

		/// <summary>
		/// 戦場チケット更新関数
		/// </summary>
		private	void	UpdateWarFieldTicket()
		{
			SetWarFieldTicket(this.inventoryItemWarFieldTicket.Count, true);
		}

		/// <summary>
		/// モードをセットし、表示形式の変更を行う
		/// </summary>
		/// <param name='mode'>
		/// モード
		/// </param>
		public	void	SetMode(HudMode mode)
		{
			// 全表示
			if (mode == HudMode.NonCity ||
				mode == HudMode.WorldScenario ||
				mode == HudMode.ReinforcementScenario ||
				mode == HudMode.EventScenario ||
				mode == HudMode.Profile
				)
			{
				// These modes refresh every value without animation on each SetMode call, even
				// when the mode does not change.
				UpdateView(false);
			}

			if (mode == HudMode.NonCity ||
				mode == HudMode.WorldScenario ||
				mode == HudMode.ReinforcementScenario ||
				mode == HudMode.EventScenario
				)
			{
				// In these modes the bulletin-board badge is re-evaluated on every SetMode call,
				// which may start server requests. Other modes only zero the badge's alpha.
				CheckBbsNewComment();
			}
			else if (mode != HudMode.NonCity)
			{
				this.newIconAnimation.gameObject.GetComponent<AnimatedAlpha>().alpha = 0.0f;
			}

			// 名誉ランクボタンを有効化（Profile モードのときに無効にする） 
			EnableRankButton(true);

			// 現在のモードと引数のモードの値が同じときはなにもしない
			if (this.mode == mode)
				return;

			// モードをセット
			this.mode = mode;

			// 各ヘッダー要素を管理
			if (this.mode == HudMode.NonCity)
			{
				// 常時全要素表示
				ShowAllItem(true);
				// 対象の戦場チケットだけ非表示
				ShowItem(ObjectType.WarFieldTicket, false);
			}
			else if (this.mode == HudMode.WorldScenario || this.mode == HudMode.ReinforcementScenario || this.mode == HudMode.EventScenario)
			{
				// Scenario modes keep rank, stamina, gem and war-field ticket visible. BbsNewIcon
				// is not touched here and keeps its previous state.
				ShowItem(ObjectType.Rank, true);
				ShowItem(ObjectType.MoneyAndMeterial, false);
				ShowItem(ObjectType.MoneyAndMaterialContent, false);
				ShowItem(ObjectType.Banner, false);
				ShowItem(ObjectType.Stamina, true);
				ShowItem(ObjectType.Gem, true);
				ShowItem(ObjectType.Gold, false);
				ShowItem(ObjectType.Carpenter, false);
				ShowItem(ObjectType.WarFieldTicket, true);
			}
			else if (this.mode == HudMode.Profile)
			{
				// 名誉ランク以外は非表示
				ShowItem(ObjectType.Rank, true);
				ShowItem(ObjectType.MoneyAndMeterial, false);
				ShowItem(ObjectType.MoneyAndMaterialContent, false);
				ShowItem(ObjectType.Banner, false);
				ShowItem(ObjectType.Stamina, false);
				ShowItem(ObjectType.Gem, false);
				ShowItem(ObjectType.Gold, false);
				ShowItem(ObjectType.Carpenter, false);
				ShowItem(ObjectType.WarFieldTicket, false);
				// プロフィール画面は遷移禁止
				EnableRankButton(false);
			}
			else if (this.mode == HudMode.ChallengeWarFieldTop)
			{
				// 名誉ランク以外は非表示
				ShowItem(ObjectType.Rank, true);
				ShowItem(ObjectType.MoneyAndMeterial, false);
				ShowItem(ObjectType.MoneyAndMaterialContent, false);
				ShowItem(ObjectType.Banner, false);
				ShowItem(ObjectType.Stamina, false);
				ShowItem(ObjectType.Gem, false);
				ShowItem(ObjectType.Gold, false);
				ShowItem(ObjectType.Carpenter, false);
				ShowItem(ObjectType.WarFieldTicket, false);
			}
			else if (this.mode == HudMode.ChallengeWarFieldConfirmation)
			{
				// 名誉ランク以外は非表示
				ShowItem(ObjectType.Rank, true);
				ShowItem(ObjectType.MoneyAndMeterial, false);
				ShowItem(ObjectType.MoneyAndMaterialContent, false);
				ShowItem(ObjectType.Banner, false);
				ShowItem(ObjectType.Stamina, false);
				ShowItem(ObjectType.Gem, false);
				ShowItem(ObjectType.Gold, false);
				ShowItem(ObjectType.Carpenter, false);
				ShowItem(ObjectType.WarFieldTicket, false);
			}
			else
			{
				// 常時全要素非表示
				ShowAllItem(false);
			}

			// Handlers are always removed first, so switching between two modes that both want
			// them never registers a second copy. Only the four value-showing modes add them back.
			RemoveInventoryModifiedEvent();
			if (this.mode == HudMode.NonCity ||
				this.mode == HudMode.WorldScenario ||
				this.mode == HudMode.ReinforcementScenario ||
				this.mode == HudMode.EventScenario
				)
			{
				AddInventoryModifiedEvent();
			}
		}

		/// <summary>
		/// アイテムの表示・非表示
		/// </summary>
		/// <param name="objectType">ヘッダーのオブジェクトの種類</param>
		/// <param name="show">表示するか</param>
		public	void	ShowItem(ObjectType objectType, bool show)
		{
			if (show)
			{
				// The object is activated before tweening so the alpha tween can run on it.
				headerObj[(int)objectType].selfObj.SetActive(true);
				TweenAlpha showTween = TweenAlpha.Begin(headerObj[(int)objectType].selfObj, 0.5f, 1f);
				showTween.from = 0f;
				// TweenAlpha.Begin reuses the tween component on the object. This empty callback
				// therefore overwrites any pending hide callback that would otherwise deactivate
				// the object after a quick hide-then-show.
				showTween.SetOnFinished(()=>{});
			}
			else
			{
				TweenAlpha hideTween = TweenAlpha.Begin(headerObj[(int)objectType].selfObj, 0.3f, 0f);
				hideTween.from = 1f;
				// The object is deactivated only after the 0.3 second fade finishes. A show call
				// during the fade replaces this callback.
				hideTween.SetOnFinished(()=>{
													headerObj[(int)objectType].selfObj.SetActive(false);
												});
			}
		}

		///	<summary>
		/// すべてのアイテムの表示・非表示
		///	</summary>
		/// <param name='show'>表示するか</param>
		private	void	ShowAllItem(bool show)
		{
			// Assumes the ObjectType values run 0 to N-1 and that headerObj has at least N
			// entries.
			for (int i=0;i<System.Enum.GetNames(typeof(ObjectType)).Length;i++)
				ShowItem((ObjectType)i, show);
		}

		/// <summary>
		/// ユーザーデータが変わった際に呼ばれる関数
		/// </summary>
		private	void	OnUserDataChanged()
		{
			// Any user data change re-renders every value with animation.
			UpdateView(true);
		}

		/// <summary>
		/// 表示
		/// </summary>
		/// <param name='mode'>
		/// モード
		/// </param>
		public void Show(HudMode mode = HudMode.NonCity)
		{
			// The object is activated before SetMode so that the UpdateView call inside SetMode
			// passes its activeInHierarchy check.
			gameObject.SetActive(true);
			SetMode(mode);

			TweenAlpha tweenAlpha = TweenAlpha.Begin(gameObject, 0.5f, 1f);
			tweenAlpha.method = UITweener.Method.EaseOut;
			tweenAlpha.SetOnFinished(()=>{});
		}
			

		/// <summary>
		///  非表示（ガードを利用するなら、isGuardOperation == true）
		/// </summary>
		public	void	Hide(Action callback = null, bool isGuardOperation = false)
		{
			// If the header is already inactive, the method returns at once and the callback is
			// never invoked.
			if (!gameObject.activeSelf)
				return;

			// The guard is taken only when the key is not already held. The finish callback
			// releases it only if isGuardOperation requested the guard.
			if (isGuardOperation && !TouchGuardManager.ContainsNGUIKey("Header.Hide"))
				TouchGuardManager.Guard("Header.Hide");

			// Fades to 0.01 rather than 0, then deactivates the object when the tween finishes.
			TweenAlpha tweenAlpha = TweenAlpha.Begin(gameObject, 0.5f, 0.01f);
			tweenAlpha.method = UITweener.Method.EaseOut;
			tweenAlpha.SetOnFinished(() =>
			{
				gameObject.SetActive(false);
				// コールバックがあれば実行する
				if (callback != null)
					callback();

				if (isGuardOperation && TouchGuardManager.ContainsNGUIKey("Header.Hide"))
					TouchGuardManager.UnguardAllIfNecessary("Header.Hide");

				// Clears the callback so that the reused tween component does not rerun this hide
				// logic on a later tween.
				tweenAlpha.SetOnFinished(()=>{});
			});
		}

		private void OnDestroy()
		{
			// The null checks cover the case where Initialize never ran.
			if (this.userModel != null)
			{
				this.userModel.ChangeUserData -= OnUserDataChanged;
			}
			if (this.cityModel != null)
			{
				this.cityModel.ChangeCityState -= this.UpdateCarpenterNum;
			}

			RemoveInventoryModifiedEvent();
		}
		
		private void Update()
		{
			if (isInitialized)
			{
				// スタミナ更新
				long now = DateUtil.UnixTime();		// 現在のUnix時刻
				// Refreshes when the scheduled time arrives. A negative schedule from the model
				// disables further refreshes until UpdateView resets it to zero.
				if (now >= this.nextStaminaUpdate && this.nextStaminaUpdate >= 0)
				{
					this.nextStaminaUpdate = userModel.GetStaminaRecoverTime();
					SetStamina(userModel.GetCurrentStamina(), userModel.StaminaMax);	// スタミナ
				}

				// The difference is treated as milliseconds, and adding 999 rounds it up to whole
				// seconds. For example, 61500 ms left becomes 62499 ms, shown as 01:02. Only
				// Minutes and Seconds are formatted, so hours never appear.
				TimeSpan interval = TimeSpan.FromMilliseconds(this.nextStaminaUpdate - now + 999);
				// スタミナが規定値(MAX)未満は回復時間 表示 かつ、回復時間は、マイナス表示にならないように
				if (userModel.GetCurrentStamina() < userModel.StaminaMax)
				{
					// The countdown label shows only while stamina is below max. The activeSelf
					// checks avoid redundant SetActive calls every frame.
					if (staminaRecoverTime.gameObject.activeSelf == false)
					{
						staminaRecoverTime.gameObject.SetActive(true);
					}
					staminaRecoverTime.text = TeldaRel.Localize.Text.Get("time_to_recover",
																			interval.Minutes.ToString("00") + ":" + 
																			interval.Seconds.ToString("00"));
				}
				else
				{
					if (staminaRecoverTime.gameObject.activeSelf == true)
					{
						staminaRecoverTime.gameObject.SetActive(false);
					}
				}
			}
		}

		/// <summary>
		/// 表示を更新する。
		/// </summary>
		/// <param name="isShowAnimation">アニメーションを表示するか</param>
		public void UpdateView(bool isShowAnimation = true)
		{
			// An inactive header skips rendering entirely. The values catch up on the next
			// UpdateView, for example through Show and SetMode.
			if (!gameObject.activeInHierarchy)
			{
				return;
			}

			SetMoney(userModel.Money, isShowAnimation);						// マネー
			SetMaterial(userModel.Material, isShowAnimation);				// マテリアル
			// Honor follows SetHonor's own animation rules and ignores isShowAnimation. Stamina,
			// on the next line, always animates.
			SetHonor(userModel.Rank, userModel.Honor, userModel.GetHonorRate());
			SetStamina(userModel.GetCurrentStamina(), userModel.StaminaMax);	// スタミナ
			SetGem(this.inventoryItemGem.Count, isShowAnimation);												// ジェム
			SetGold(this.inventoryItemGold.Count, isShowAnimation);													// ゴールド
			SetWarFieldTicket(this.inventoryItemWarFieldTicket.Count, isShowAnimation);								// 戦場チケット

			// Forces Update to fetch a fresh recovery time on the next frame.
			this.nextStaminaUpdate = 0;
			UpdateCarpenterNum();																			// 在籍作業員数
		}

		/// <summary>
		/// 名誉の進捗度を更新する。
		/// </summary>
		/// <param name="rank"></param>
		/// <param name="honor"></param>
		public void SetHonor(int rank, int honor, float honorRate)
		{
			// The animated path needs a rank already shown and both the header and the bar active.
			// Otherwise the rank and rate are applied directly.
			if (this.currentRank > 0 && this.gameObject.activeSelf && this.honorSlider.gameObject.activeSelf)
			{
				// Half a second per rank crossed. From rank 5 to 7 the duration is 0.5 × 3 = 1.5
				// seconds, and the target is honorRate + 2, for example 2.3 for a rate of 0.3.
				this.honorSlider.Duration = 0.5f * (1 + rank - this.currentRank);
				if (rank > this.currentRank && rank > lastRankUpRank)
				{
					lastRankUpRank = rank;
					TouchGuardManager.Guard(HonorTouchGuardKey);
				}
				// Each time the animator runs this callback, it steps currentRank up by one,
				// updates the max-rank display and releases the guard. Unless the cap is passed,
				// it then shows the new rank and starts OnHonorRankUp, which restarts the bar
				// after any HonorRankUp handler finishes.
				this.honorSlider.SetValue(honorRate + (rank - this.currentRank), !HonorAnimationBlocked,
				() =>
				{
					this.currentRank++;
					MaxRankSetting();
					TouchGuardManager.Unguard(HonorTouchGuardKey);
					// Past the cap the rank is pinned to RankMax and no rank-up coroutine runs.
					if (this.currentRank > this.userModel.RankMax)
					{
						this.currentRank = this.userModel.RankMax;
						return false;
					}
					this.rankLabel.text = this.currentRank.ToString();
					StartCoroutine(OnHonorRankUp(rank, HonorTouchGuardKey));
					return false;
				});
			}
			else
			{
				// Direct path. At max rank, MaxRankSetting empties the bar instead of showing the
				// rate.
				this.currentRank = rank;
				if (this.userModel.IsRankMax)
				{
					MaxRankSetting();
				}
				else
				{
					this.honorSlider.SetValueWithoutAnimation(honorRate);
				}
				this.rankLabel.text = rank.ToString();
			}
		}

		/// <summary>
		/// 現在ランクの最大ランクの場合、ランク最大時の表記にする
		/// </summary>
		private void MaxRankSetting()
		{
			// At or above RankMax, the max-rank object replaces the numeric rank, its child label
			// shows RankMax, and the bar is set to zero.
			if (this.currentRank >= this.userModel.RankMax)
			{
				this.maxRankObj.SetActive(true);
				this.rankTextObj.SetActive(false);
				this.rankLabel.gameObject.SetActive(false);

				this.honorSlider.SetValueWithoutAnimation(0);
				UILabel maxRankLabel = this.maxRankObj.GetComponentInChildren<UILabel>();
				maxRankLabel.text = this.userModel.RankMax.ToString();
			}
			else
			{
				this.maxRankObj.SetActive(false);
				this.rankTextObj.SetActive(true);
				this.rankLabel.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// 名誉の進捗度ランクアップ時に呼ばれるコルーチン。
		/// タイミングを受け取って動作する。
		/// </summary>
		/// <returns></returns>
		private IEnumerator OnHonorRankUp(int rank, string touchguardKey)
		{
			// 外部から呼ばれる関数があるため、終了を待つ
			if (HonorRankUp != null)
				yield return StartCoroutine(HonorRankUp(this.currentRank));

			// 次に上がるランクがある場合ガードする
			if (rank - this.currentRank > 0)
			{
				// More ranks remain to animate, so input is guarded again until the next slider
				// callback releases it.
				TouchGuardManager.Guard(touchguardKey);
			}
			// ランクアニメ再研修
			this.honorSlider.StartAnim();
		}

		/// <summary>
		/// 名誉ランクが押下された時に行う処理
		/// </summary>
		public void OnRankPressed()
		{
			// 戦場のオプションを開いている場合はクローズする
			HudManager.Footer.CloseWarFieldOptionsIfOpened();
			// プロフィールを開く
			HudManager.Footer.OnClickProfileButton();
		}

		/// <summary>
		/// 会戦ランクボタンを このスクリプトからは 押下できないように EnableRankButton(false) などに使用 
		/// </summary>
		/// <param name="isEnable"></param>
		private void EnableRankButton(bool isEnable)
		{
			// Every SetMode call enables the button first, and only the Profile branch then
			// disables it.
			this.rankButton.isEnabled = isEnable;
		}

		/// <summary>
		/// 国力ポップアップを開く。
		/// </summary>
		public void OpenNationalPowerPopup()
		{
			// The popup is parented under the filter, put on the header's layer and brought to the
			// front. Closing it hides the filter that is shown right after Open.
			GameObject prefab =
				Resources.Load("Prefabs/City/CityNationalPowerPopup", typeof(GameObject)) as GameObject;
			GameObject dialog =
				GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
			dialog.transform.parent = HudManager.Filter.gameObject.transform;
			dialog.transform.localPosition = Vector3.zero;
			dialog.transform.localScale = Vector3.one;
			NGUITools.SetLayer(dialog, this.gameObject.layer);
			UIMisc.ToForefront(dialog, false);
			CityDialogBase dialogComponent = dialog.GetComponent<CityDialogBase>();
			dialogComponent.SetAnchor(HudManager.Filter.FilterObj.gameObject.transform);
			dialogComponent.OnDialogClosed +=
				() =>
				{
					HudManager.Filter.Hide();
				};
			dialogComponent.Open();
			HudManager.Filter.Show();
		}

		/// <summary>
		/// マネーを設定
		/// </summary>
		public void SetMoney(int value, bool isShowAnimation)
		{
			// Without animation the label jumps straight to the value and no glow or zoom plays.
			if (!isShowAnimation)
			{
				this.moneyLabel.SetValueWithoutAnimation(value);
				return;
			}

			// 現在の表示値より設定したい値が大きい場合はエフェクトを表示する
			if (this.moneyLabel.Value < value)
			{
				// Glow and zoom play only when the value rises above the displayed one, and each
				// effect is skipped if unassigned.
				if (moneySprite != null)
				{
					moneySprite.Glow();
				}
				if (moneyParent != null)
				{
					moneyParent.Zoom();
				}
			}
			this.moneyLabel.SetValue(value, true);
		}

		/// <summary>
		/// マテリアルを設定
		/// </summary>
		public void SetMaterial(int value, bool isShowAnimation)
		{
			if (!isShowAnimation)
			{
				this.materialLabel.SetValueWithoutAnimation(value);
				return;
			}

			// 現在の表示値より設定したい値が大きい場合はエフェクトを表示する
			if (this.materialLabel.Value < value)
			{
				if (materialSprite != null)
				{
					materialSprite.Glow();
				}
				if (materialParent != null)
				{
					materialParent.Zoom();
				}
			}
			this.materialLabel.SetValue(value, true);
		}

		/// <summary>
		/// ゴールドを設定
		/// </summary>
		public void SetGold(uint value, bool isShowAnimation)
		{
			if (!isShowAnimation)
			{
				// Gold never glows or zooms. The label null check applies only to the animated
				// path.
				this.goldLabel.SetValueWithoutAnimation(value);
				return;
			}

			// ゴールドはエフェクトを何もしない
			if (this.goldLabel != null)
			{
				this.goldLabel.SetValue(value, true);
			}
		}

		/// <summary>
		/// スタミナを設定。
		/// </summary>
		/// <param name="currentValue"></param>
		/// <param name="maxValue"></param>
		public void SetStamina(int currentValue, int maxValue)
		{
			// The bar fill is the current/max ratio, so 30 of 120 gives 0.25. Both labels count up
			// with animation.
			this.staminaSlider.SetValue(((float)currentValue / (float)maxValue), true);
			this.staminaCurrentLabel.SetValue(currentValue, true);
			this.staminaMaxLabel.SetValue(maxValue, true);

			// While any RecoverStamina component exists in the scene, the plus icon is left alone.
			// Otherwise the icon shows only while stamina is below max.
			var recoverStamina = FindObjectOfType<RecoverStamina>();
			if (recoverStamina == null)
			{
				SetObjectPlusIconVisible(ObjectType.Stamina, !userModel.IsStaminaMax);
			}
		}

		/// <summary>
		/// スタミナ回復ボタンを押した際に行う処理
		/// </summary>
		public void OnClickStaminaPlusButton()
		{

			// オプションを開いている場合はクローズする
			HudManager.Footer.CloseOptions(null, true, false, true, false);
			HudManager.Footer.CloseWarFieldOptionsIfOpened();
			// This is the default from ResetRecoverStaminaAction unless another screen replaced it
			// through SetRecoverStaminaAction.
			if(this.recoverStamina != null)
			{
				this.recoverStamina();
			}
		}

		/// <summary>
		/// Handler for the stamina plus button. Initialize installs the default, which opens the
		/// recover dialog in Normal message mode.
		/// </summary>
		private Action recoverStamina = null;

		/// <summary>
		/// スタミナ回復アクションをセット
		/// </summary>
		/// <param name="recoverStamina"></param>
		public void SetRecoverStaminaAction(Action recoverStamina)
		{
			this.recoverStamina = recoverStamina;
		}

		/// <summary>
		/// スタミナ回復アクションを元に戻す
		/// </summary>
		public void ResetRecoverStaminaAction()
		{
			SetRecoverStaminaAction(
				() => 
				{
					RecoverStamina(RecoverStaminaMessageMode.Normal);
				}
			);
		}
		
		/// <summary>
		/// スタミナ回復
		/// </summary>
		public void RecoverStamina(RecoverStaminaMessageMode messageMode, Action onOveredAction = null, bool withHeader = false)
		{
			// スタミナサプリが足りない場合
			GameObject prefab =
				Resources.Load("Prefabs/Common/MultiFlowDialog/RecoverStamina/RecoverStamina")	as GameObject;
			GameObject dialog =
				GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity)				as GameObject;
			// The dialog lives under the filter on the header's layer, and the header's parent
			// transform is handed to it.
			dialog.transform.parent = HudManager.Filter.gameObject.transform;
			dialog.transform.localPosition = Vector3.zero;
			dialog.transform.localScale = Vector3.one;
			NGUITools.SetLayer(dialog, this.gameObject.layer);
			RecoverStamina recoverStamina = dialog.GetComponent<RecoverStamina>();
			recoverStamina.Initialize(
				messageMode,
				this.gameObject.transform.parent,
				() =>	// 後片面
				{
					// On close, the caller's action runs first. The filter then hides, and only
					// after that are the stamina and gem sections taken out of highlight.
					if (onOveredAction != null)
					{
						onOveredAction();
					}
					// フィルター非表示
					HudManager.Filter.Hide(
						() =>
						{
							ResetObject(ObjectType.Stamina);
							ResetObject(ObjectType.Gem);
						});
				}, withHeader);
			HudManager.Filter.Show();
		}

		/// <summary>
		/// 戦場チケットの回復を行う
		/// </summary>
		/// <param name="onOveredAction"></param>
		public void RecoverWarFieldTicket(Action onOveredAction = null, bool withHeader = false)
		{
			// 戦場チケットが足りない場合
			GameObject prefab =
				Resources.Load("Prefabs/Common/MultiFlowDialog/RecoverWarFieldTicket/RecoverWarFieldTicket")	as GameObject;
			// NGUITools.AddChild instantiates the prefab directly under the filter object.
			GameObject dialog = NGUITools.AddChild(HudManager.Filter.gameObject, prefab);
			NGUITools.SetLayer(dialog, this.gameObject.layer);
			RecoverWarFieldTicket recoverWarFieldTicket = dialog.GetComponent<RecoverWarFieldTicket>();
			recoverWarFieldTicket.Initialize(
				this.gameObject.transform.parent,
				() =>	// 後片面
				{
					if (onOveredAction != null)
					{
						onOveredAction();
					}
					// フィルター非表示
					HudManager.Filter.Hide(
						() =>
						{
							// Closing the ticket dialog resets the stamina and gem highlights, the
							// same two sections RecoverStamina resets.
							ResetObject(ObjectType.Stamina);
							ResetObject(ObjectType.Gem);
						});

				}, withHeader);
			HudManager.Filter.Show();
		}

		/// <summary>
		/// ジェムを設定
		/// </summary>
		public void SetGem(uint value, bool isShowAnimation)
		{
			if (!isShowAnimation)
			{
				this.gemLabel.SetValueWithoutAnimation(value);
				return;
			}

			// 現在の表示値より設定したい値が大きい場合はエフェクトを表示する
			if (this.gemLabel.Value < value)
			{
				// The gem effects have no null checks, so gemSprite and gemIconAndValue must be
				// assigned in the inspector.
				gemSprite.Glow();
				gemIconAndValue.Zoom();
			}
			this.gemLabel.SetValue(value, true);
		}

		/// <summary>
		/// 召喚石プラスボタンを押した際に行う処理
		/// </summary>
		public void OnClickGemPlusButton()
		{
			// オプションを開いている場合はクローズする
			HudManager.Footer.CloseOptions(null, true, false, true, false);
			HudManager.Footer.CloseWarFieldOptionsIfOpened();
			// The default action opens the gem shop; ResetAddGemAction sets it during Initialize.
			if(this.addGem != null)
			{
				this.addGem();
			}
		}

		// 召喚石を増やす処理
		private Action addGem = null;

		/// <summary>
		/// 召喚石を増やすアクションをセット
		/// </summary>
		/// <param name="addGem"></param>
		public void SetAddGemAction(Action addGem)
		{
			this.addGem = addGem;
		}

		/// <summary>
		/// 召喚石を増やすアクションを元に戻す
		/// </summary>
		public void ResetAddGemAction()
		{
			SetAddGemAction(
				() => 
				{
					OpenGemShop();
				}
			);
		}
		
		/// <summary>
		/// ジェムショップを開く
		/// </summary>
		/// <param name="parent">ジェムショップを開く親オブジェクト。（未指定は、Headerの親）</param>
		/// <returns>外部プレハブが必要なため返却する</returns>
		public GameObject OpenGemShop(Transform parent = null, bool isResetObject = true, Action callback = null)
		{
			GameObject prefab =
				Resources.Load("Prefabs/Shop/GemShopDialog") as GameObject;
			GameObject dialog =
				GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
			// The dialog goes under the given parent and takes its layer. When parent is null, it
			// goes under the header's parent on the header's layer.
			dialog.transform.parent = parent != null ? parent : this.gameObject.transform.parent;
			dialog.transform.localPosition = Vector3.zero;
			dialog.transform.localScale = Vector3.one;
			NGUITools.SetLayer(dialog, parent != null ? parent.gameObject.layer : this.gameObject.layer);
			Landetix.GameComponent.Shop.GemShopDialog gemShopDialogComponent = dialog.GetComponent<Landetix.GameComponent.Shop.GemShopDialog>();
			gemShopDialogComponent.EnableFullScreenCollider();
			gemShopDialogComponent.ShowCloseButton = true;
			gemShopDialogComponent.DestroyOnClose = true;
			gemShopDialogComponent.BlockInput = true;
			gemShopDialogComponent.CloseOnClickOutOfArea = false;
			gemShopDialogComponent.BgColorFilterActive = true;
			gemShopDialogComponent.BgColorFilterActive = false;
			// On close the filter hides, then the gem highlight is reset unless isResetObject is
			// false, and then callback runs.
			gemShopDialogComponent.SetOnCloseCallBack(() =>
			{
				// フィルター非表示
				HudManager.Filter.Hide(
					() => 
					{
						if (isResetObject)
							ResetObject(ObjectType.Gem);
						if (callback != null)
							callback();
					});
			});
			gemShopDialogComponent.Open();
			// While the shop is open, the gem section is raised above the filter and its plus icon
			// and button are disabled.
			HudManager.Header.HighlightObject(Header.ObjectType.Gem);
			HudManager.Filter.Show();
			return dialog;
		}
		
		/// <summary>
        /// 在籍作業員数：作業員の最大数を更新する。
		/// </summary>
		private void UpdateCarpenterNum()
		{
            // The label shows idle carpenters over the city's carpenter count, formatted through
            // the localized fraction text.
            int current    = this.cityModel.LeisureCarpenterNum();
			int max        = this.cityModel.GetUserCityData().CarpenterCount;
            this.carpenterLabel.text = TeldaRel.Localize.Text.Get("fraction", current, max);

			// While an EmployCarpenter component exists in the scene, the plus icon is left alone.
			// Otherwise it shows until the city reaches its carpenter cap.
			var employCarpenter = FindObjectOfType<EmployCarpenter>();
			if (employCarpenter == null)
			{
				SetObjectPlusIconVisible(ObjectType.Carpenter, !cityModel.IsMaxCarpenter());
			}
		}

		/// <summary>
		/// 作業員プラスボタンを押した際に行う処理
		/// </summary>
		public void OnClickCarpenterPlusButton()
		{
			// オプションを開いている場合はクローズする
			HudManager.Footer.CloseOptions(null, true, false, true, false);
			HudManager.Footer.CloseWarFieldOptionsIfOpened();
			// No default is installed for carpenters, so the button does nothing until
			// SetCarpenterAddAction is called.
			if(this.addCarpenter != null)
			{
				this.addCarpenter();
			}
		}

		// 作業員を増やすイベント
		private Action addCarpenter = null;

		/// <summary>
		/// 作業員を増やすアクションをセット
		/// </summary>
		/// <param name="addCarpenter"></param>
		public void SetCarpenterAddAction(Action addCarpenter)
		{
			this.addCarpenter = addCarpenter;
		}

		/// <summary>
		/// 戦場チケットを設定
		/// </summary>
		public void SetWarFieldTicket(uint value, bool isShowAnimation)
		{
			if (!isShowAnimation)
			{
				this.warFieldTicketLabel.SetValueWithoutAnimation(value);
				return;
			}

			// 現在の表示値より設定したい値が大きい場合はエフェクトを表示する
			if (this.warFieldTicketLabel.Value < value)
			{
				// As with gems, the ticket effects are not null-checked and must be assigned.
				warFieldTicketSprite.Glow();
				warFieldTicketIconAndValue.Zoom();
			}

			this.warFieldTicketLabel.SetValue(value, true);
		}

		/// <summary>
		/// 戦場チケットプラスボタンを押した際に行う処理
		/// </summary>
		public void OnClickWarFieldTicketPlusButton()
		{
			// オプションを開いている場合はクローズする
			HudManager.Footer.CloseOptions(null, true, false, true, false);
			HudManager.Footer.CloseWarFieldOptionsIfOpened();
			if(this.addWarFieldTicket != null)
			{
				this.addWarFieldTicket();
			}
		}

		// 戦場チケットを増やす処理
		private Action addWarFieldTicket = null;

		/// <summary>
		/// 戦場チケットを増やすアクションをセット
		/// </summary>
		/// <param name="addWarFieldTicket"></param>
		public void SetAddWarFieldTicketAction(Action addWarFieldTicket)
		{
			this.addWarFieldTicket = addWarFieldTicket;
		}

		/// <summary>
		/// 戦場チケットを増やすアクションを元に戻す
		/// </summary>
		public void ResetAddWarFieldTicketAction()
		{
			// The default ticket action opens the shop window with all optional arguments, so it
			// parents under the filter and resets the ticket highlight on back.
			SetAddWarFieldTicketAction(() => OpenWarFieldTicketShopWindow());
		}
				
		/// <summary>
		///  戦場チケットショップを開く
		/// </summary>
		/// <param name="parent">ウィンドウを開く親オブジェクト。（未指定は、Headerの親）</param>
		/// <returns>外部プレハブが必要なため返却する</returns>
		public GameObject OpenWarFieldTicketShopWindow(Transform parent = null, bool isResetObject = true, Action callback = null)
		{
			GameObject prefab = Resources.Load<GameObject>("Prefabs/Shop/ShopWindow");
			GameObject dialog
				= NGUITools.AddChild(HudManager.Filter.gameObject, prefab);
			NGUITools.SetLayer(dialog, this.gameObject.layer);

			Landetix.GameComponent.Shop.ShopWindow shopWindowComponent = dialog.GetComponent<Landetix.GameComponent.Shop.ShopWindow>();
			// The window opens straight on the item shop with the gem banner, hides the footer
			// switch button, and is destroyed on close.
			shopWindowComponent.ShouldShowGemInfoBanner = true;
			shopWindowComponent.InitialState = Landetix.GameComponent.Shop.ShopWindow.DisplayState.ItemShop;
			shopWindowComponent.DestroyOnClose = true;
			shopWindowComponent.ShouldShowFooterSwitchButton = false;
			// Back hides the filter, then resets the ticket highlight unless isResetObject is
			// false, and then runs callback.
			shopWindowComponent.BackAction += () =>
			{
				// フィルター非表示
				HudManager.Filter.Hide(
					()=> 
					{
						if (isResetObject)
							ResetObject(ObjectType.WarFieldTicket);
						if (callback != null)
							callback();
					});
			};
			shopWindowComponent.Open();

			HudManager.Filter.Show();
			return dialog;
		}

		/// <summary>
		/// オブジェクトをハイライトさせる
		/// </summary>
		/// <param name="objectType">ハイライトさせるオブジェクト</param>
		/// <returns>なし</returns>
		public void HighlightObject(ObjectType objectType)
		{
			// If the section is already highlighted, nothing happens. This early return also stops
			// the recursive MoneyAndMeterial case from repeating.
			if (headerObj[(int)objectType].isHighlight)
				return;

			SetObjectToForefront(objectType);
			SetObjectPlusIconVisible(objectType, false);
			EnableObjectPlusButton(objectType, false);

			if (objectType == ObjectType.MoneyAndMeterial)
			{
				// Highlighting money and material also raises its content section and the
				// bulletin-board icon section.
				HighlightObject(ObjectType.MoneyAndMaterialContent);
				HighlightObject(ObjectType.BbsNewIcon);
			}

			headerObj[(int)objectType].isHighlight = true;
		}

		/// <summary>
		/// ハイライトさせたオブジェクトを通常の状態にする
		/// </summary>
		/// <param name="objectType">ハイライトさせていたオブジェクト</param>
		public void ResetObject(ObjectType objectType)
		{
			if (!headerObj[(int)objectType].isHighlight)
				return;

			bool plusIconIsVisible = true;

			// The plus icon comes back in every case except stamina and carpenters, which reappear
			// only when not at their maximum.
			if (objectType == ObjectType.Stamina)
			{
				plusIconIsVisible = !userModel.IsStaminaMax;
			}
			else if (objectType == ObjectType.Carpenter)
			{
				plusIconIsVisible = !cityModel.IsMaxCarpenter();
			}

			ResetObjectDepth(objectType);
			SetObjectPlusIconVisible(objectType, plusIconIsVisible);
			EnableObjectPlusButton(objectType, true);

			// Mirrors HighlightObject by also resetting the linked content and Bbs icon sections.
			if (objectType == ObjectType.MoneyAndMeterial)
			{
				ResetObject(ObjectType.MoneyAndMaterialContent);
				ResetObject(ObjectType.BbsNewIcon);
			}

			headerObj[(int)objectType].isHighlight = false;
		}

		/// <summary>
		/// オブジェクトを最前面に表示させる
		/// </summary>
		/// <param name="objectType">対象のオブジェクト</param>
		public void SetObjectToForefront(ObjectType objectType)
		{
			UIMisc.ToForefront(headerObj[(int)objectType].selfObj, false);
		}

		/// <summary>
		/// オブジェクトの表示深度を指定する
		/// </summary>
		/// <param name="objectType">対象オブジェクト</param>
		/// <param name="depth">深度</param>
		public void SetObjectDepth(ObjectType objectType, int depth)
		{
			// Sections without a UIPanel ignore depth changes.
			UIPanel utilityUIPanelComponent = headerObj[(int)objectType].selfObj.GetComponent<UIPanel>();
			if (utilityUIPanelComponent != null)
			{
				utilityUIPanelComponent.depth = depth;
			}
		}

		/// <summary>
		/// オブジェクトの表示深度を元に戻す
		/// </summary>
		/// <param name="objectType">対象オブジェクト</param>
		public void ResetObjectDepth(ObjectType objectType)
		{
			UIPanel utilityUIPanelComponent = headerObj[(int)objectType].selfObj.GetComponent<UIPanel>();
			if (utilityUIPanelComponent != null)
			{
				utilityUIPanelComponent.depth = headerObj[(int)objectType].defaultDepth;
			}
		}

		/// <summary>
		///	オブジェクトのプラスボタン（アイコン）の表示を切り替える 
		/// </summary>
		/// <param name="objectType">対象オブジェクト</param>
		/// <param name="isVisible">trueなら表示、falseなら非表示</param>
		public void SetObjectPlusIconVisible(ObjectType objectType, bool isVisible)
		{
			// An icon that is not active in the hierarchy is left exactly as it is.
			if ((headerObj[(int)objectType].plusIconObj != null) && !headerObj[(int)objectType].plusIconObj.activeInHierarchy)
				return;

			GameObject plusIconObj = headerObj[(int)objectType].plusIconObj;
			if (plusIconObj != null)
			{
				// If the alpha is exactly 1 or 0 and already matches the request, no tween starts.
				// A partly faded icon instead restarts from the fully opposite alpha.
				if (((plusIconObj.GetComponent<UIWidget>().alpha == 1 && isVisible == true) ||		// ともに表示
				 	(plusIconObj.GetComponent<UIWidget>().alpha == 0 && isVisible == false)) == true)	// ともに非表示
				{	// 表示と非表示が同じならなにもしない
					return;
				}

				// A 0.1 second fade between alpha 0 and 1.
				GachaUITools.BeginTweenAlpha(plusIconObj, isVisible == true ? 0 : 1, isVisible == true ? 1 : 0, 0.1f, null);
			}
		}

		/// <summary>
		/// オブジェクトのプラスボタンの有効無効を切り替える 
		/// </summary>
		/// <param name="objectType">対象オブジェクト</param>
		/// <param name="isEnable">trueなら有効、falseなら無効</param>
		public void EnableObjectPlusButton(ObjectType objectType, bool isEnable)
		{
			if (headerObj[(int)objectType].plusButton != null)
			{
				headerObj[(int)objectType].plusButton.isEnabled = isEnable;
			}
		}

		/// <summary>
		/// 城バナーを表示する（非表示状態から表示）
		/// </summary>
		public void ShowCityBanner(CityController cityController = null)
		{
			cityBanner.Show(cityController);
		}

		/// <summary>
		/// 城バナーを非表示にする（遷移演出アニメーションは行わない）
		/// </summary>
		public void HideCityBanner()
		{
			cityBanner.Hide();
		}
		
		/// <summary>
		/// 城バナーをスライドインさせる
		/// </summary>
		/// <param name="callbackFinished">終了時のコールバック</param>
		public void SlideInCityBanner(Action callbackFinished = null)
		{
			cityBanner.SlideIn(callbackFinished);
		}

		/// <summary>
		/// 城バナーをスライドさせキャラからバナーがなくなるようにする（都市キャラ遷移時に利用）
		/// </summary>
		/// <param name="callbackFinished">終了時のコールバック</param>
		public void SlideOutCityBanner(Action callbackFinished = null)
		{
			cityBanner.SlideOut(callbackFinished);
		}

		/// <summary>
		/// 掲示板の新着アイコン画像表示の有無をチェックするメソッド
		/// </summary>
		private void CheckBbsNewComment()
		{
			// The badge starts hidden. A cached marked flag plays it at once; otherwise the code
			// fetches the threads and then the player's own thread comments.
			this.newIconAnimation.gameObject.GetComponent<AnimatedAlpha>().alpha = 0.0f;

			// 未読管理フラグがtrueならそのまま表示
			BbsModel bbsModel = ModelFacade.Get<BbsModel>();
			if (bbsModel.IsNewCommentMarked)
			{
				StartCoroutine(PlayNewIconAnimation());
			}
			else
			{
				GetThread();
			}
		}

		/// <summary>
		/// スレッド取得通信
		/// </summary>
		private void GetThread()
		{
			System.Action onSucceeded =
				() =>
				{
					GetComment();
				};

			// Fetches threads for the logged-in player without a loading indicator or touch guard.
			// GetComment runs only when that request succeeds.
			BbsComCaller.Instance.GetThreads(SakashoLoginSetting.PlayerId, 1,
											onSuccessCallback: onSucceeded,
											isOpenLoadingIndicator: false, isGuardTouch: false);

		}

		/// <summary>
		/// コメント取得通信
		/// </summary>
		private void GetComment()
		{
			BbsModel bbsModel = ModelFacade.Get<BbsModel>();
			System.Action onSucceeded =
				() =>
				{
					if (bbsModel.IsNewCommentAvailable())
					{
						// Setting the flag lets later checks play the badge without a network
						// round trip.
						bbsModel.IsNewCommentMarked = true;
						StartCoroutine(PlayNewIconAnimation());
					}
				};

			//スレッド情報を取得
			BbsThreadDataEntry thread = bbsModel.GetThreadByOwnerID(SakashoLoginSetting.PlayerId);
			// If the player owns no thread, no comment request is sent and the badge stays hidden.
			if (thread != null)
			{
				//スレッド作成者のスレッドコメントを取得
				BbsComCaller.Instance.GetThreadComments(thread.ThreadID,
														page: 1, num: 1,
														isCacheCommentData: true,
														onSuccessCallback: onSucceeded,
														isOpenLoadingIndicator: false,
														isGuardTouch: false);
			}
		}

		/// <summary>
		/// 新着アイコンを再生させるコルーチン
		/// </summary>
		private IEnumerator PlayNewIconAnimation()
		{
			//新着アイコン画像の初回表示アニメーションの再生
			if (newIconAnimation.gameObject.GetComponent<AnimatedAlpha>().alpha == 0.0f)
			{
				// The intro clip plays only when the badge is fully transparent. Otherwise the
				// coroutine goes straight to flashing once the current clip ends.
				newIconAnimation.Play("ShowHeaderNewIcon");
			}
			
			// Waits one frame at a time until the current clip stops playing.
			while (newIconAnimation.isPlaying)
			{
				yield return null;
			}

			//明滅アニメーションの再生
			newIconAnimation.Play("FlashingHeaderNewIcom");

			// The coroutine ends when the flashing clip stops playing.
			while (newIconAnimation.isPlaying)
			{
				yield return null;
			}
			yield break;
		}

		/// <summary>
		/// ゲート進軍時、会戦進軍時にジェムでの挑戦待ちチケット回復の共通処理
		/// </summary>
		/// <param name="onSuccess"></param>
		public void EnterChallengeWarFieldUsingGem(System.Action<int> onSuccess)
		{
			GameObject prefab =
				Resources.Load("Prefabs/Common/MultiFlowDialog/EnterChallengeWarFieldUsingGem/EnterChallengeWarFieldUsingGem") as GameObject;
			GameObject dialog =
				GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
			dialog.transform.parent = HudManager.Filter.gameObject.transform;
			dialog.transform.localPosition = Vector3.zero;
			dialog.transform.localScale = Vector3.one;
			NGUITools.SetLayer(dialog, this.gameObject.layer);
			EnterChallengeWarFieldUsingGem enterChallengeWarFieldUsingGem = dialog.GetComponent<EnterChallengeWarFieldUsingGem>();
			// This dialog is always told to show with the header. Closing it hides the filter and
			// resets only the gem highlight.
			bool withHeader = true;
			enterChallengeWarFieldUsingGem.Initialize(
				onSuccess,
				this.gameObject.transform.parent,
				() =>	// 後片面
				{
					// フィルター非表示
					HudManager.Filter.Hide(
						() =>
						{
							ResetObject(ObjectType.Gem);
						});
				}, withHeader);
			HudManager.Filter.Show();
		}
	}
}
