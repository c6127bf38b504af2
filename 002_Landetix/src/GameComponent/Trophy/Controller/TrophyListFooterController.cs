/*
 * Drives the footer of the trophy list: a row of favorite-trophy slots, a close button and a
 * button that switches the list between month-grouped and categorized views. Initialize loads
 * saved favorites from the user favorite-trophy DAO into a dictionary keyed by slot ID and fills
 * each slot button. Clicking a slot runs EnterEdit, which raises EnteringEdit for the outside
 * list, swaps the footer into edit mode and registers with HistoryManager. The outside code then
 * calls SetSelectedInventoryItemTrophy, and OnClickEditOk, OnClickEditCancel or the back key
 * leaves edit mode, with the choice written back only on OK. Each transition waits on a shared
 * countdown of animation clips while touch is guarded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TeldaRel.Scene;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Events;
using Landetix.Model;
using Landetix.Model.Inventory;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Trophy.UI;

namespace Landetix.GameComponent.Trophy.Controller
{
  /// <summary>
  /// トロフィーリスト : フッター部分 : コントローラ
  /// </summary>
  public class TrophyListFooterController : GameBehaviour, IBackKeyAcceptable
  {
    #region Private Class Fields

#pragma warning disable 0169, 0414, 0649

    /// <summary>
    /// お気に入りトロフィーのルートWidget
    /// </summary>
    [SerializeField]
    private UIWidget favoriteTrophyRootWidget;

    /// <summary>
    /// お気に入りトロフィースロットのボタンコントローラ配列
    /// </summary>
    [SerializeField]
    private TrophyFavoriteTrophySlotButtonController[] favoriteTrophySlotButtonControllers;

    /// <summary>
    /// お気に入りトロフィー編集のルートWidget
    /// </summary>
    [SerializeField]
    private UIWidget editFavoriteTrophyRootWidget;

    /// <summary>
    /// 編集キャンセルボタンのトロフィーアイテムアイコン
    /// </summary>
    [SerializeField]
    private TrophyItemIcon editCancelButtonTrophyItemIcon;

    /// <summary>
    /// 編集OKボタンのトロフィーアイテムアイコン
    /// </summary>
    [SerializeField]
    private TrophyItemIcon editOkButtonTrophyItemIcon;

    /// <summary>
    /// 閉じるボタン
    /// </summary>
    [SerializeField]
    private UIButton closeButton;

    /// <summary>
    /// 表示切替ボタン
    /// </summary>
    [SerializeField]
    private UIButton changeModeButton;

    /// <summary>
    /// お気に入りトロフィーアニメーション
    /// </summary>
    [SerializeField]
    private Animation favoriteTrophyAnimation;

    /// <summary>
    /// お気に入りトロフィー編集アニメーション
    /// </summary>
    [SerializeField]
    private Animation editFavoriteTrophyAnimation;

    /// <summary>
    /// 戻るボタンアニメーション
    /// </summary>
    [SerializeField]
    private Animation closeButtonAnimation;

    /// <summary>
    /// 表示切替ボタンアニメーション
    /// </summary>
    [SerializeField]
    private Animation changeModeButtonAnimation;

    /// <summary>
    /// トロフィーリスト表示切替ボタンのラベル（月別表示）
    /// </summary>
    [SerializeField]
    private String groupedByMonthModeButtonText;

    /// <summary>
    /// トロフィーリスト表示切替ボタンのラベル（種別表示）
    /// </summary>
    [SerializeField]
    private String categorizedModeButtonText;

#pragma warning restore 0169, 0414, 0649

    /// <summary>
    /// トロフィーリストUIリスト
    /// </summary>
    private TrophyUIList trophyUIList;

    /// <summary>
    /// 編集中のトロフィーお気に入りボタンコントローラ
    /// </summary>
    private TrophyFavoriteTrophySlotButtonController editingFavoriteTrophySlotButtonController;

    /// <summary>
    /// 選択中のトロフィー一覧用インベントリ
    /// </summary>
    private IInventoryItemTrophy selectedInventoryItemTrophy;

    /// <summary>
    /// ユーザお気に入りトロフィースロットデータ
    /// </summary>
    private UserFavoriteTrophyData userFavoriteTrophyDataDao;

    /// <summary>
    /// ユーザお気に入りトロフィースロットデータエントリ
    /// </summary>
    private Dictionary<byte, UserFavoriteTrophyDataEntry> userFaroriteTrophyDataEntryBySlotID;

    /// <summary>
    /// 閉じるボタンをクリック時の処理
    /// </summary>
    private Action onClickClose;
    
    #endregion

    #region Public Events

    /// <summary>
    /// トロフィー編集に入る際のイベントリスナー（変更対象のトロフィーアイテムデータ、他のトロフィーアイテムデータリストを引数にする）
    /// </summary>
    public event Action<ITrophyItemData, List<ITrophyItemData>> EnteringEdit = (a, b) => { };

    /// <summary>
    /// トロフィー編集が完了した時のイベントリスナー
    /// </summary>
    public event Action EditCompleted = () => { };

    /// <summary>
    /// トロフィー編集がキャンセルされた時のイベントリスナー
    /// </summary>
    public event Action EditCanceled = () => { };

    #endregion

    #region Public Methods

    /// <summary>
    /// 初期化処理
    /// </summary>
    /// <param name="trophyUIList">トロフィーUIリスト</param>
    /// <param name="onClickClose">閉じるボタンをクリック時の処理</param>
    public void Initialize(TrophyUIList trophyUIList, Action onClickClose)
    {
      // Both references are kept for later calls: trophyUIList is read by the mode button and
      // OnClickChangeModeRoutine, and onClickClose is invoked by OnClickClose.
      this.trophyUIList = trophyUIList;
      this.onClickClose = onClickClose;

      // Clearing the edit state means a re-initialized footer starts outside edit mode, so Back
      // does nothing until a slot is clicked.
      editingFavoriteTrophySlotButtonController = null;
      selectedInventoryItemTrophy = null;

      // Must run before the loop below, which reads the slot dictionary this call builds.
      PrepareUserFaroriteTrophyData();

      // Slot IDs follow array position starting at 1, so the first serialized controller is slot 1
      // and the second is slot 2. The same ID is the lookup key here and the save key in
      // UpdateUserFavoriteTrophyData.
      byte slotID = 1;
      Array.ForEach(favoriteTrophySlotButtonControllers, buttonController =>
      {
        buttonController.Initialize(slotID, OnFavoriteSlotButtonClicked);

        // A slot is filled only when a saved entry exists for its ID and that entry carries a
        // trophy ID; a missing entry and a null TrophyID both leave the slot empty through
        // Setup(null).
        if (userFaroriteTrophyDataEntryBySlotID.ContainsKey(slotID) && userFaroriteTrophyDataEntryBySlotID[slotID].TrophyID.HasValue)
        {
          uint trophyID = userFaroriteTrophyDataEntryBySlotID[slotID].TrophyID.Value;
          // The saved ID is turned back into full item data through the inventory model so the
          // button can draw the trophy.
          var trophyItemData = InventoryDataModel.GetItemData<TrophyItemData>(InventoryItemType.Trophy, trophyID);
          buttonController.Setup(trophyItemData);
        }
        else
        {
          buttonController.Setup(null);
        }

        slotID++;
      });

      // Both footer groups start at zero alpha before any show clip is played.
      favoriteTrophyRootWidget.GetComponent<AnimatedAlpha>().alpha = 0;
      editFavoriteTrophyRootWidget.GetComponent<AnimatedAlpha>().alpha = 0;

      // The button names the view it will switch to, not the current one: with the list grouped by
      // month it shows the categorized text, and in any other mode it shows the month text.
      changeModeButton.GetComponentInChildren<UILabel>().text = (this.trophyUIList.CurrentMode == TrophyUIList.Mode.GroupedByMonth) ? categorizedModeButtonText : groupedByMonthModeButtonText;
    }

    /// <summary>
    /// 選択中のトロフィーアイテムデータインベントリのセット
    /// </summary>
    /// <param name="inventoryItemTrophy">トロフィーアイテムデータインベントリ</param>
    public void SetSelectedInventoryItemTrophy(IInventoryItemTrophy inventoryItemTrophy)
    {
      // Stored for CompleteEditRoutine, which writes it into the editing slot on OK. Until this is
      // called, the OK icon stays blank as EnterEditRoutine left it.
      this.selectedInventoryItemTrophy = inventoryItemTrophy;
      // inventoryItemTrophy must not be null, since its TrophyItemData is read right away.
      editOkButtonTrophyItemIcon.Initialize(inventoryItemTrophy.TrophyItemData);
    }

    /// <summary>
    /// ユーザのお気に入りトロフィーデータを準備する
    /// </summary>
    private void PrepareUserFaroriteTrophyData()
    {
      // The dictionary is filled locally and assigned at the end, so the field is replaced by a
      // complete map. It is empty when the DAO is not found in the heap.
      var userFaroriteTrophyDataEntryBySlotID = new Dictionary<byte, UserFavoriteTrophyDataEntry>();

      // The DAO is fetched by its type name and kept in a field for UpdateUserFavoriteTrophyData;
      // a null result makes that method skip saving.
      userFavoriteTrophyDataDao = HeapManager.Get(typeof(UserFavoriteTrophyData).ToString()) as UserFavoriteTrophyData;

      if (userFavoriteTrophyDataDao != null)
      {
        userFavoriteTrophyDataDao.Entries<UserFavoriteTrophyDataEntry>().ForEach(userFavoriteTrophyDataEntry =>
        {
          // When several entries share a slot ID, only the first one met is kept.
          if (!userFaroriteTrophyDataEntryBySlotID.ContainsKey(userFavoriteTrophyDataEntry.SlotID))
          {
            userFaroriteTrophyDataEntryBySlotID.Add(userFavoriteTrophyDataEntry.SlotID, userFavoriteTrophyDataEntry);
          }
        });
      }

      this.userFaroriteTrophyDataEntryBySlotID = userFaroriteTrophyDataEntryBySlotID;
    }

    /// <summary>
    /// ユーザのお気に入りトロフィーデータを更新する
    /// </summary>
    /// <param name="slotID">変更対象のスロットID</param>
    private void UpdateUserFavoriteTrophyData(byte slotID)
    {
      // Without the DAO nothing is saved, although CompleteEditRoutine has already shown the new
      // trophy on the slot button.
      if (userFavoriteTrophyDataDao == null)
      {
        return;
      }

      // A slot that was never saved gets a fresh entry with the DAO's next ID. The entry is added
      // both to the DAO and to the cached dictionary, so a second save to that slot updates the
      // same entry.
      if (!userFaroriteTrophyDataEntryBySlotID.ContainsKey(slotID))
      {
        UserFavoriteTrophyDataEntry newEntry = new UserFavoriteTrophyDataEntry();
        newEntry.SlotID = slotID;
        newEntry.ID = userFavoriteTrophyDataDao.NextID();
        userFavoriteTrophyDataDao.InsertEntry(newEntry);
        userFaroriteTrophyDataEntryBySlotID.Add(slotID, newEntry);
      }

      // Only the trophy's ElementID is saved, and Initialize turns it back into item data on the
      // next load. The caller only reaches this with selectedInventoryItemTrophy set.
      userFaroriteTrophyDataEntryBySlotID[slotID].TrophyID = selectedInventoryItemTrophy.TrophyItemData.ElementID;

      // Called on every saved slot change, so each OK press is written at once rather than
      // batched.
      HeapManager.UpdateDirtyDao();
    }

    /// <summary>
    /// 表示
    /// </summary>
    public void Show(Action callback = null)
    {
      // Returns at once; callback runs only after the favorites, close and change-mode in clips
      // have all finished.
      StartCoroutine(ShowRoutine(callback));
    }

    /// <summary>
    /// 非表示
    /// </summary>
    public void Hide(Action callback = null)
    {
      // Counterpart of Show that plays the out clips; callback may be null.
      StartCoroutine(HideRoutine(callback));
    }
    
    #endregion

    #region Private Methods

    /// <summary>
    /// 表示
    /// </summary>
    /// <returns>コルーチン用Enumerator</returns>
    private IEnumerator ShowRoutine(Action callback)
    {
      // waitCount counts clips still playing. Each PlayAnimation call adds one and its completion
      // callback removes one, so the loop below ends only when all three are done. StartCoroutine
      // runs PlayAnimationRoutine up to its first yield at once, so a clip that is not playing
      // decrements the count inside the PlayAnimation call itself.
      int waitCount = 0;

      waitCount++;
      PlayAnimation(favoriteTrophyAnimation, "DecoIn", () =>
      {
        waitCount--;
      });

      waitCount++;
      PlayAnimation(closeButtonAnimation, "BtnBackIn", () =>
      {
        waitCount--;
      });

      waitCount++;
      PlayAnimation(changeModeButtonAnimation, "BtnChangeIn", () =>
      {
        waitCount--;
      });

      // Polled once per frame: with three clips the count starts at 3, drops as each clip ends,
      // and the loop exits at 0.
      while (waitCount > 0)
      {
        yield return null;
      }

      if (callback != null)
      {
        callback();
      }

      yield break;
    }

    /// <summary>
    /// 非表示
    /// </summary>
    /// <returns>コルーチン用Enumerator</returns>
    private IEnumerator HideRoutine(Action callback)
    {
      // Same countdown as ShowRoutine, using the out clips of the same three animations.
      int waitCount = 0;

      waitCount++;
      PlayAnimation(favoriteTrophyAnimation, "DecoOut", () =>
      {
        waitCount--;
      });

      waitCount++;
      PlayAnimation(closeButtonAnimation, "BtnBackOut", () =>
      {
        waitCount--;
      });

      waitCount++;
      PlayAnimation(changeModeButtonAnimation, "BtnChangeOut", () =>
      {
        waitCount--;
      });

      while (waitCount > 0)
      {
        yield return null;
      }

      if (callback != null)
      {
        callback();
      }

      yield break;
    }

    /// <summary>
    /// アニメーション再生
    /// </summary>
    /// <param name="animation">アニメーション</param>
    /// <param name="clipName">再生させるクリップの名前</param>
    /// <param name="callback">再生完了時の処理</param>
    private void PlayAnimation(Animation animation, string clipName, Action callback)
    {
      // Runs as its own coroutine so callers can wait on several clips in parallel through their
      // shared counters.
      StartCoroutine(PlayAnimationRoutine(animation, clipName, callback));
    }
    
    /// <summary>
    /// アニメーション再生 : コルーチン本体
    /// </summary>
    /// <param name="animation">アニメーション</param>
    /// <param name="clipName">再生させるクリップの名前</param>
    /// <param name="callback">再生完了時の処理</param>
    /// <returns>コルーチン用Enumerator</returns>
    private IEnumerator PlayAnimationRoutine(Animation animation, string clipName, Action callback)
    {
      animation.Play(clipName);

      // The wait also ends when the Animation component is disabled. A disabled component
      // therefore still reports completion, and the callers' counters reach zero instead of
      // waiting forever.
      while (animation.enabled && animation.IsPlaying(clipName))
      {
        yield return null;
      }

      if (callback != null)
      {
        callback();
      }

      yield break;
    }

    /// <summary>
    /// トロフィー編集に入る
    /// </summary>
    /// <param name="favoriteTrophySlotButtonController">変更対象お気に入りスロットのボタンコントローラ</param>
    private void EnterEdit(TrophyFavoriteTrophySlotButtonController favoriteTrophySlotButtonController)
    {
      StartCoroutine(EnterEditRoutine(favoriteTrophySlotButtonController));
    }

    /// <summary>
    /// トロフィー編集に入る : コルーチン本体
    /// </summary>
    /// <param name="favoriteTrophySlotButtonController">変更対象お気に入りスロットのボタンコントローラ</param>
    /// <returns>コルーチン用Enumerator</returns>
    private IEnumerator EnterEditRoutine(TrophyFavoriteTrophySlotButtonController favoriteTrophySlotButtonController)
    {
      // The key is unique to this routine and passed to Unguard at the end, so guards from other
      // routines are released separately.
      var touchGuardKey = "TrophyListFooterController.EnterEditRoutine";
      TouchGuardManager.Guard(touchGuardKey);

      // Stays null when the clicked slot is empty; listeners then get null as the trophy being
      // replaced.
      ITrophyItemData editingTrophyItemData = null;
      List<ITrophyItemData> otherTrophyItemDataList = new List<ITrophyItemData>();

      // Slots are split by reference. The clicked controller supplies the trophy being edited, and
      // every other non-empty slot goes into the list. For three slots holding A, empty and C with
      // the first one clicked, the event gets A and [C].
      Array.ForEach(favoriteTrophySlotButtonControllers, eachFavoriteTrophySlotButtonController =>
      {
        if (eachFavoriteTrophySlotButtonController == favoriteTrophySlotButtonController)
        {
          editingTrophyItemData = eachFavoriteTrophySlotButtonController.TrophyItemData;
        }
        else
        {
          if (eachFavoriteTrophySlotButtonController.TrophyItemData != null)
          {
            otherTrophyItemDataList.Add(eachFavoriteTrophySlotButtonController.TrophyItemData);
          }
        }
      });

      // Raised before any state change or animation. The events start with empty handlers, so
      // raising them without subscribers is fine.
      EnteringEdit(editingTrophyItemData, otherTrophyItemDataList);

      Debug.Log("Enter edit favorite trophy slot:" + favoriteTrophySlotButtonController.SlotID);

      // From here on, Back treats the footer as editing and CompleteEditRoutine knows which slot
      // to fill.
      editingFavoriteTrophySlotButtonController = favoriteTrophySlotButtonController;
      // The cancel icon shows the slot's current trophy and the OK icon is cleared;
      // SetSelectedInventoryItemTrophy fills the OK icon later.
      editCancelButtonTrophyItemIcon.Initialize(favoriteTrophySlotButtonController.TrophyItemData);
      editOkButtonTrophyItemIcon.Initialize(null);

      // Four clips play this time: the edit panel comes in while the favorites, close and
      // change-mode groups go out.
      int waitCount = 0;

      waitCount++;
      PlayAnimation(editFavoriteTrophyAnimation, "NowChangeIn", () =>
      {
        waitCount--;
      });

      waitCount++;
      PlayAnimation(favoriteTrophyAnimation, "DecoOut", () =>
      {
        waitCount--;
      });

      waitCount++;
      PlayAnimation(closeButtonAnimation, "BtnBackOut", () =>
      {
        waitCount--;
      });

      waitCount++;
      PlayAnimation(changeModeButtonAnimation, "BtnChangeOut", () =>
      {
        waitCount--;
      });

      while (waitCount > 0)
      {
        yield return null;
      }

      // Registered only after the clips end, so the back key reaches Back once the edit panel is
      // fully in. CompleteEditRoutine and CancelEditRoutine remove the registration again.
      HistoryManager.PushBackableElem(this);

      TouchGuardManager.Unguard(touchGuardKey);

      yield break;
    }

    /// <summary>
    /// トロフィー編集を完了する
    /// </summary>
    private void CompleteEdit()
    {
      StartCoroutine(CompleteEditRoutine());
    }

    /// <summary>
    /// トロフィー編集を完了する : コルーチン本体
    /// </summary>
    /// <returns>コルーチン用Enumerator</returns>
    private IEnumerator CompleteEditRoutine()
    {
      var touchGuardKey = "TrophyListFooterController.CompleteEditRoutine";
      TouchGuardManager.Guard(touchGuardKey);

      // Nothing is written unless a slot is being edited and a trophy was chosen. Pressing OK
      // without a selection only leaves edit mode, though EditCompleted is still raised.
      if (editingFavoriteTrophySlotButtonController != null && selectedInventoryItemTrophy != null)
      {
        Debug.Log("Complete edit favorite trophy slot:" + editingFavoriteTrophySlotButtonController.SlotID);

        // The slot ID is read before the fields are cleared below, because
        // UpdateUserFavoriteTrophyData needs both the ID and the selected trophy.
        byte slotID = this.editingFavoriteTrophySlotButtonController.SlotID;

        // The button is updated before saving, so the new trophy shows even when the DAO is
        // missing and nothing is saved.
        editingFavoriteTrophySlotButtonController.Setup(selectedInventoryItemTrophy.TrophyItemData);

        UpdateUserFavoriteTrophyData(slotID);
      }

      // Cleared before the clips start, so a back key pressed during the animation finds no slot
      // being edited and Back does nothing.
      editingFavoriteTrophySlotButtonController = null;
      selectedInventoryItemTrophy = null;

      // Reverse of EnterEditRoutine: the edit panel goes out and the three normal groups come back
      // in.
      int waitCount = 0;

      waitCount++;
      PlayAnimation(editFavoriteTrophyAnimation, "NowChangeOut", () =>
      {
        waitCount--;
      });

      waitCount++;
      PlayAnimation(favoriteTrophyAnimation, "DecoIn", () =>
      {
        waitCount--;
      });

      waitCount++;
      PlayAnimation(closeButtonAnimation, "BtnBackIn", () =>
      {
        waitCount--;
      });

      waitCount++;
      PlayAnimation(changeModeButtonAnimation, "BtnChangeIn", () =>
      {
        waitCount--;
      });

      while (waitCount > 0)
      {
        yield return null;
      }

      // Raised only after all four clips finish; the footer then leaves the back-key history and
      // touch is released.
      EditCompleted();

      HistoryManager.RemoveBackableElem(this);

      TouchGuardManager.Unguard(touchGuardKey);

      yield break;
    }

    /// <summary>
    /// トロフィー編集をキャンセルする
    /// </summary>
    private void CancelEdit()
    {
      StartCoroutine(CancelEditRoutine());
    }

    /// <summary>
    /// トロフィー編集をキャンセルする : コルーチン本体
    /// </summary>
    /// <returns>コルーチン用Enumerator</returns>
    private IEnumerator CancelEditRoutine()
    {
      var touchGuardKey = "TrophyListFooterController.CancelEditRoutine";
      TouchGuardManager.Guard(touchGuardKey);

      // Cancel discards both the slot and any chosen trophy without touching the saved data or the
      // slot button.
      editingFavoriteTrophySlotButtonController = null;
      selectedInventoryItemTrophy = null;

      int waitCount = 0;

      waitCount++;
      PlayAnimation(editFavoriteTrophyAnimation, "NowChangeOut", () =>
      {
        waitCount--;
      });

      waitCount++;
      PlayAnimation(favoriteTrophyAnimation, "DecoIn", () =>
      {
        waitCount--;
      });

      waitCount++;
      PlayAnimation(closeButtonAnimation, "BtnBackIn", () =>
      {
        waitCount--;
      });

      waitCount++;
      PlayAnimation(changeModeButtonAnimation, "BtnChangeIn", () =>
      {
        waitCount--;
      });

      while (waitCount > 0)
      {
        yield return null;
      }

      // Same order as CompleteEditRoutine: the event fires after the clips and before the footer
      // leaves the history.
      EditCanceled();

      HistoryManager.RemoveBackableElem(this);

      TouchGuardManager.Unguard(touchGuardKey);

      yield break;
    }

    /// <summary>
    /// 戻る
    /// </summary>
    public void Back()
    {
      // The back key only cancels an edit in progress; outside edit mode it does nothing.
      if (editingFavoriteTrophySlotButtonController != null)
      {
        OnClickEditCancel();
      }
    }

    /// <summary>
    /// お気に入りスロットボタンをクリックした時
    /// </summary>
    /// <param name="favoriteTrophySlotButtonController">変更対象お気に入りスロットのボタンコントローラ</param>
    private void OnFavoriteSlotButtonClicked(TrophyFavoriteTrophySlotButtonController favoriteTrophySlotButtonController)
    {
      // Given to each slot button in Initialize, so a click on any slot starts editing that slot.
      EnterEdit(favoriteTrophySlotButtonController);
    }

    /// <summary>
    /// 編集⇒OK
    /// </summary>
    public void OnClickEditOk()
    {
      CompleteEdit();
    }

    /// <summary>
    /// 編集⇒キャンセル
    /// </summary>
    public void OnClickEditCancel()
    {
      CancelEdit();
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    public void OnClickClose()
    {
      // Runs whatever action Initialize received; with null, the button does nothing.
      if (onClickClose != null)
      {
        onClickClose();
      }
    }

    /// <summary>
    /// 表示切り替えボタン
    /// </summary>
    public void OnClickChangeMode()
    {
      StartCoroutine(OnClickChangeModeRoutine());
    }

    /// <summary>
    /// 表示切り替えボタン : コルーチン本体
    /// </summary>
    /// <returns>コルーチン用Enumerator</returns>
    public IEnumerator OnClickChangeModeRoutine()
    {
      // Touch stays guarded from the click until ChangeMode calls back, so the mode cannot be
      // toggled again while the list is switching.
      var touchGuardKey = "TrophyListFooterController.OnClickChangeModeRoutine";
      TouchGuardManager.Guard(touchGuardKey);

      bool waiting = true;

      // Month-grouped switches to categorized; any other mode switches to month-grouped.
      if (trophyUIList.CurrentMode == TrophyUIList.Mode.GroupedByMonth)
      {
        trophyUIList.ChangeMode(TrophyUIList.Mode.Categorized, () =>
        {
          // The completion callback sets the label to the view the next click would switch to,
          // then clears waiting so the loop below ends.
          changeModeButton.GetComponentInChildren<UILabel>().text = this.groupedByMonthModeButtonText;
          waiting = false;
        });
      }
      else
      {
        trophyUIList.ChangeMode(TrophyUIList.Mode.GroupedByMonth, () =>
        {
          changeModeButton.GetComponentInChildren<UILabel>().text = this.categorizedModeButtonText;
          waiting = false;
        });
      }

      // Unguard runs only after ChangeMode has invoked its callback.
      while (waiting)
      {
        yield return null;
      }

      TouchGuardManager.Unguard(touchGuardKey);
      yield break;
    }

    #endregion
  }
}
