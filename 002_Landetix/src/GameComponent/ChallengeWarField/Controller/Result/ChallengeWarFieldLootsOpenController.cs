/*
 * Plays the loot-reveal animation on a challenge war field result screen. Initialize reads the
 * chain loot entries from player data, passes them through the loot model and view-model builders
 * into a list of LootResultItemModel, then hides the object. StartAnimation must come after
 * Initialize, because it uses that list and the SkipController found there. The coroutine lays the
 * item boxes out in a grid, resizes and recenters their container, then reveals each item in turn
 * with sound, effects and a paced wait, pausing on a character detail window for new characters.
 * Taps and the back key advance or skip, and the confirm button ends the sequence through
 * EndAnimation.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using TeldaRel;
using TeldaRel.Scene;

using Landetix.Dao;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model;
using Landetix.Model.Character;
using Landetix.Model.Inventory;
using Landetix.Model.WarField.Loot;
using Landetix.Model.WarFieldResult;
using Landetix.GameComponent.CharacterDetail;
using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.WarFieldResult;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Result {

	/// <summary>
	/// Implements IBackKeyAcceptable, so Back receives the back key while this is pushed onto
	/// HistoryManager, from the start of the coroutine until OnConfirmButtonTapped pops it.
	/// </summary>
	public class ChallengeWarFieldLootsOpenController : GameBehaviour, IBackKeyAcceptable {

		// セルの最大列数
		[SerializeField]
		int maxColumn = 5;

		// 最大行数
		[SerializeField]
		int maxLine = 5;

		// セルの間隔(横)
		[SerializeField]
		float cellWidth = 110f;

		// セルの間隔(縦)
		[SerializeField]
		float cellHeight = 150f;

		// 開始地点のずらし値(横)
		[SerializeField]
		float widthOffSet = -220f;

		// 開始地点のずらし値(縦)
		[SerializeField]
		float heightOffSet = 55f;

		// 確定ボタンオブジェクト
		[SerializeField]
		GameObject confirmButton;

		// 戦闘ドロップアイテム格納先オブジェクト
		[SerializeField]
		GameObject battleLootsObj;

		// 装飾用アイテムボックスアイコンPrefab
		[SerializeField]
		GameObject itemBoxIconPrefab;

		// 戦闘ドロップアイテムアイコンPrefab
		[SerializeField]
		GameObject itemIconPrefab;

		// 戦闘ドロップアイテム名Prefab
		[SerializeField]
		GameObject itemNamePrefab;

		// ボーナスアイコンPrefab
		[SerializeField]
		GameObject bonusIconPrefab;

		// エフェクト用プレハブ名リスト
		[SerializeField]
		List<string> particlePrefabNames;

		// アイテム獲得「次」への移行間隔時間
		[SerializeField]
		float deltaTime = 0.2f;

		// 獲得アイテムの行数が最大行数以上の場合
		// 演出が終わったときに次の演出開始を受け取るためのコリジョン
		[SerializeField]
		BoxCollider collider;

		// キャラクター詳細Prefab
		[SerializeField]
		GameObject characterDetailPrefab;

		// ドロップアイテムのスクロールviewのpanel
		[SerializeField]
		UIPanel scrollViewPanel;

		// NEW! キャラクターアイコンを表示させる親
		[SerializeField]
		GameObject newCharacterPanelGO;

		// キャラクター詳細演出後出現させるボタンの親
		[SerializeField]
		GameObject confirmButtonGO;

		// 演出終了(最終演出終了後に選ばれる)
		public Action EndAnimation = () => { };

		// 報酬緒表示用ビューモデルリスト
		List<LootResultItemModel> totalLootsViewModel;

		// スキップコントローラー
		SkipController skipController;

		// Use this for initialization
		public void Initialize() {
			// Stays hidden until StartAnimationRoutine shows it.
			confirmButton.gameObject.SetActive( false );

			// チャレンジ戦場で獲得したアイテム一覧
			UserWarFieldChainLootData lootDao = TeldaRel.Transaction.Dao.GetInstance<UserWarFieldChainLootData>();

			// チャレンジ戦場連戦報酬データから報酬用リストを作成
			List<UserLootDataEntry> droppedUserLootDataList = new List<UserLootDataEntry>();
			// Each chain loot entry is wrapped as a UserLootDataEntry so the common loot builders
			// can take it.
			lootDao.Entries<UserWarFieldChainLootDataEntry>().ForEach(
				( UserWarFieldChainLootDataEntry chainLootData ) => {
					droppedUserLootDataList.Add( new UserLootDataEntry( chainLootData ) );
				}
			);

			totalLootsViewModel = new List<LootResultItemModel>();
			// With no entries the builders are skipped and the list stays empty, so the coroutine
			// places no icons.
			if ( droppedUserLootDataList.Count > 0 ) {

				// ドロップした戦利品のモデルリストを生成。
				LootModelListBuilder lootModelListBuilder = new LootModelListBuilder();
				LootModelList lootModelList = lootModelListBuilder.BuildByUserLootDataEntries( droppedUserLootDataList );

				// 戦利品結果モデルを生成:表示用の詳細情報
				LootsResultViewModelBuilder lootsResultViewModelBuilder = new LootsResultViewModelBuilder();
				LootsResultViewModel lootsResultViewModel = lootsResultViewModelBuilder.BuildByLootModelList( lootModelList );

				// 戦利品結果モデルから生成。
				foreach ( ILootResultViewModel viewModel in lootsResultViewModel.DropLootsViewModel ) {
					totalLootsViewModel.Add( new LootResultItemModel( viewModel ) );
				}
			}

			// Read later by GetDeltaTime, OnNextPhase and Back, so a SkipController has to sit on
			// this same GameObject.
			skipController = GetComponent<SkipController>();

			// The object has to be activated again before StartAnimation, since Unity cannot start
			// a coroutine on an inactive GameObject.
			gameObject.SetActive( false );
			collider.gameObject.SetActive( false );
		}

		public void StartAnimation() {
			StartCoroutine( StartAnimationRoutine() );
		}

		/// <summary>
		/// 戦利品演出コルーチン開始
		/// </summary>
		/// <returns>The animation routine.</returns>
		IEnumerator StartAnimationRoutine() {
			// 戦利品獲得演出中の戻るボタンをこの画面で受け取る
			HistoryManager.PushBackableElem( this );

			confirmButton.gameObject.SetActive( true );

			// アイテムボックスアイコンのリスト
			List<GameObject> iconList = new List<GameObject>();

			int count = 0;
			int y = 0;
			// Index of the last row, e.g. 12 items with maxColumn 5 gives 11 / 5 = 2, three rows;
			// an empty list gives -1 / 5 = 0.
			int maxY = ( totalLootsViewModel.Count - 1 ) / maxColumn;
			foreach ( LootResultItemModel item in totalLootsViewModel ) {
				// Item index 7 lands at column 2, row 1.
				int x = count % maxColumn;
				y = count / maxColumn;

				GameObject go = NGUITools.AddChild( battleLootsObj, itemBoxIconPrefab );
				// The cellHeight / 2 * maxY term centers the rows on heightOffSet: with maxY 2 and
				// cellHeight 150, the rows sit at 205, 55 and -95.
				go.transform.localPosition =
					new Vector3(
						x * cellWidth + widthOffSet,
						-y * cellHeight + heightOffSet + ( cellHeight / 2.0f * maxY ),
						0.0f
					);

				// ランクごとの枠
				ItemBoxIconController itemBoxIconController = go.GetComponent<ItemBoxIconController>();
				itemBoxIconController.SetGrade( item.Grade );

				LootResultViewModel model = item.LootResultViewModel as LootResultViewModel;
				bool isBonus = model.LootModel.IsBonus;
				if ( isBonus ) {
					NGUITools.AddChild( go, bonusIconPrefab );
				}

				iconList.Add( go );

				count++;
			}

			// アイテムの表示欄の高さ
			float lootsAreaHeight = ( y + 1 ) * cellHeight;

			// スクロールビュー枠の高さを所得
			float scrollViewHeight = scrollViewPanel.GetViewSize().y;

			// 戦利品の高さ、位置を調整
			Vector3 battleLootsLocalPos = battleLootsObj.transform.localPosition;
			// Moves the container by half the gap between view and content, e.g. view 600 and
			// content 450 raise it by 75.
			battleLootsObj.transform.localPosition = new Vector3(
				battleLootsLocalPos.x,
				battleLootsLocalPos.y + ( scrollViewHeight - lootsAreaHeight ) / 2,
				0.0f
			);
			// The widget's height is set to match the loot area computed above.
			UIWidget uiWidget = battleLootsObj.GetComponent<UIWidget>();
			uiWidget.height = (int)lootsAreaHeight;

			int i = 0;
			// Holds character IDs whose detail window has already been shown, so a repeated
			// character opens it only once.
			HashSet<uint> characterIdHashSet = new HashSet<uint>();
			foreach ( GameObject go in iconList ) {

				// 撃破したアイテムのアイコンを表示
				GameObject itemGO = NGUITools.AddChild( go, itemIconPrefab );
				ItemIcon itemIcon = itemGO.GetComponent<ItemIcon>();

				// i walks totalLootsViewModel in step with iconList, since both were filled in the
				// same order.
				LootResultItemModel item = totalLootsViewModel[ i ];
				itemIcon.Initialize( item, ItemIcon.ShowType.Hided );
				itemIcon.SetAmount( item.Amount );
				itemIcon.SetScale( ItemIcon.ScaleType.Size100 );

				// 撃破したアイテムの名前を表示
				GameObject itemNameGO = NGUITools.AddChild( go, itemNamePrefab );
				ItemNameController itemName = itemNameGO.GetComponent<ItemNameController>();
				itemName.SetName( item.ItemName );

				// 設置できる最大行を超えた場合、先頭から順に表示していく。
				// 故に、超えていた場合、ここで処理を打ち切る。
				if ( IsOverMaxLine( i ) == false ) {
					OpenSE( item );
					ShowEffect( go, item.LootResultViewModel );
				}

				// アニメーション開始
				itemIcon.Open();
				itemName.Show();

				// NEW画面に置き換え
				// エフェクトを挟むためにも表示するのを少し待たせます　ここから //

				// 設置できる最大行を超えた場合、演出を打ち切る
				// 非常に気が引ける演出打ち切り方となっている
				// 初期化時に、ドロップアイテムの設置できる最大行かどうかを求めた方がいい箇所
				// ただ、内部でextendsしているのでパラメーターをいじれない。
				if ( IsOverMaxLine( i ) == false ) {

					// スキップしてるかどうかまで判定
					yield return new WaitForSeconds( GetDeltaTime() );
				}

				// キャラクター詳細ウィンドウの起動
				uint charID = item.CharacterID;

				// Only a new character item whose ID has not been shown yet opens the detail
				// window.
				if ( item.LootResultViewModel.IsNew() &&
					itemIcon.ItemModel.ItemType == InventoryItemType.Character &&
					characterIdHashSet.Contains( charID ) == false ) {

					// 詳細ウィンドウを起動
					GameObject cd = NGUITools.AddChild( newCharacterPanelGO, characterDetailPrefab );
					CharacterDetailController charDetailController = cd.GetComponent<CharacterDetailController>();
					CharacterModel cm = new CharacterBuilder().BuildByCharacterID( charID );
					uint nFlag = 0;
					charDetailController.Initialize( cm, nFlag );

					// 詳細ウィンドウが閉じられるまで待つ
					while ( cd != null ) {
						yield return null;
					}
					characterIdHashSet.Add( charID );
				}

				// ここまで　//
				i++;
			}

			// 最後の演出が終わるまで待つ
			yield return null;
			// When the rows reach or pass maxLine, e.g. 5 rows with maxLine 5, the collider is
			// enabled to take the next tap.
			if ( maxLine <= ( maxY + 1 ) ) {

				// 最大行数に達している場合、次の演出開始を受け取るコリジョンを有効にする
				collider.gameObject.SetActive( true );
			}

			yield break;
		}

		void OpenSE( IItem item ) {
			// Money and material get the normal pickup sound; every other type gets the important
			// one.
			if ( item.ItemType == InventoryItemType.Money ||
				item.ItemType == InventoryItemType.Material ) {
				Singleton<DeALAudio>.Instance.Play( "CommonEffortSE", "GetItem_Normal" );

			} else {
				Singleton<DeALAudio>.Instance.Play( "CommonEffortSE", "GetItem_Important" );
			}
		}

		// エフェクト付きでアイテムを表示
		void ShowEffect( GameObject offset, ILootResultViewModel viewModel ) {

			// キャラクター以外にだけエフェクトを表示する
			if ( viewModel.ItemType != InventoryItemType.Character ) {
				LootMasterEntry.LootGrade grade = viewModel.Grade;
				// particlePrefabNames[2] is added for every non-character item, with a grade
				// effect on top for B, A, S and Special, so the list needs at least three names.
				ParticlePrefabManager.AddChild( offset, "Prefabs/Battle/Effects/UIEffect/" + particlePrefabNames[ 2 ] );

				if ( grade == LootMasterEntry.LootGrade.GradeB ) {
					ParticlePrefabManager.AddChild( offset, "Prefabs/Battle/Effects/UIEffect/" + particlePrefabNames[ 0 ] );

				} else if ( grade == LootMasterEntry.LootGrade.GradeA ) {
					ParticlePrefabManager.AddChild( offset, "Prefabs/Battle/Effects/UIEffect/" + particlePrefabNames[ 0 ] );

				} else if ( grade == LootMasterEntry.LootGrade.GradeS ) {
					ParticlePrefabManager.AddChild( offset, "Prefabs/Battle/Effects/UIEffect/" + particlePrefabNames[ 1 ] );

				} else if ( grade == LootMasterEntry.LootGrade.GradeSpecial ) {
					ParticlePrefabManager.AddChild( offset, "Prefabs/Battle/Effects/UIEffect/" + particlePrefabNames[ 2 ] );
				}
			}
		}

		/// <summary>
		/// 設置された処理間の間隔を返す。
		/// スキップされた場合、早送りで演出を進行。
		/// </summary>
		/// <returns>The delta time.</returns>
		float GetDeltaTime() {
			if ( skipController.IsSkipping() ) {
				// While skipping, the wait shrinks twentyfold, e.g. 0.2 becomes 0.01 seconds.
				return deltaTime / 20f;

			} else {
				return deltaTime;
			}
		}

		/// <summary>
		/// 次処理に渡る処理かどうかを判定する
		/// 最大行数を超えているか
		/// </summary>
		/// <returns><c>true</c>, if over max line was ised, <c>false</c> otherwise.</returns>
		/// <param name="itemCount">Item count.</param>
		bool IsOverMaxLine( int itemCount ) {
			// The item's row counted from 1 is compared with maxLine: with 5 columns and 5 lines,
			// index 24 is row 5 and not over, index 25 is row 6 and over.
			return itemCount / maxColumn + 1 > maxLine;
		}

		/// <summary>画面タップ時に飛ぶ処理を設置</summary>
		public void OnNextPhase() {
			// Screen taps forward to the SkipController.
			skipController.GoToNext();
		}

		/// <summary>
		/// ボタンを押した際に処理を終了してボタンを押せなくします
		/// </summary>
		public void OnConfirmButtonTapped() {
			// Disabling the button keeps a second tap from popping the history again and rerunning
			// EndAnimation.
			this.confirmButton.GetComponent<UIButton>().isEnabled = false;

			// 戦利品獲得演出終了
			HistoryManager.PopBackableElem();

			EndAnimation();

		}

		/// <summary>
		/// 戻るボタン押下時、スキップ中でなければ次の演出へ進め、スキップ中であれば確定する
		/// </summary>
		public void Back() {

			// The first back key press advances the animation; once it is skipping, a further
			// press confirms and ends it.
			if( skipController.IsSkipping() == false ) {

				OnNextPhase();

			} else {

				OnConfirmButtonTapped();
			}
		}
	}
}
