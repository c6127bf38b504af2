/*
 * Shows a ranking list in a scrollable grid, either as friends or as top ranks, and can animate
 * the player's own row moving to a new rank. ShowFriends and ShowTopRanks build item data lists
 * from friend models or ranking results, store the list and the current mode, then start
 * UpdateContentRoutine. That routine fades the view out, rebuilds the grid contents for the mode,
 * and fades back in. When an earlier self entry was supplied, it then drives the grid's move
 * animation through the routine hooks defined below. Initialize must run before either Show
 * method, because both read the ranking mapper it stores. The isHidden flag gates the show and
 * hide routines, so a redundant call just runs its callback.
 */
using TeldaRel;
using TeldaRel.DeAL;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Ranking;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.ChallengeWarField.Model;
using Landetix.GameComponent.ChallengeWarField.Model.Ranking;
using Landetix.Model;
using Landetix.Model.Ranking;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Ranking {
  public class ChallengeWarFieldRankingView : GameBehaviour {


    [SerializeField]
    private UIPanel panel;

    [SerializeField]
    private UIScrollableGrid scrollableGrid;

    [SerializeField]
    private UIPanel scrollViewPanel;

    [SerializeField]
	private GameObject background;

    /// <summary>
    /// Timing, scale and easing values for the self rank move animation. WaitBeforeStart and the
    /// scroll, move and slide settings are read in UpdateContentRoutine. The scale-on-scroll and
    /// slide-before-scroll values feed MoveContentOnClippedOutRoutine. MoveTweenTime and
    /// MoveTweenDelay are reused for the shrink in MoveContentOnScrollCompletedRoutine.
    /// WaitAfterMove delays the sound in MoveContentOnInsertRoutine.
    /// </summary>
    [Serializable]
    private class MoveSelfRankOption {
      [Tooltip("ランキング表示されてから、演出開始されるまでの時間")]
      [SerializeField]
      private float waitBeforeStart = 0.5f;

      public float WaitBeforeStart {
        get { return this.waitBeforeStart; }
      }

      [Tooltip("ランキングをスライドさせる時間")]
      [SerializeField]
      private float slideContentTime = 0.266f;

      public float SlideContentTime {
        get { return this.slideContentTime; }
      }

      [Tooltip("自分のランキングを一覧から抜き出したときのスケール")]
      [SerializeField]
      private Vector3 scaleOnScroll = new Vector3(1.1f, 1.1f, 1.0f);

      public Vector3 ScaleOnScroll {
        get { return this.scaleOnScroll; }
      }

      [Tooltip("自分のランキングを一覧から抜き出したときのスケールアニメーションの時間")]
      [SerializeField]
      private float scaleTimeOnScroll = 0.13f;

      public float ScaleTimeOnScroll {
        get { return this.scaleTimeOnScroll; }
      }

      [Tooltip("自分のランキングを一覧から抜き出したときのスケールアニメーションの後の溜め")]
      [SerializeField]
      private float waitAfterScaleOnScroll = 0.13f;

      public float WaitAfterScaleOnScroll {
        get { return this.waitAfterScaleOnScroll; }
      }

      [Tooltip("自分のランキングを一覧から抜き出したときのスケール後のスライドアニメーションの移動量")]
      [SerializeField]
      private Vector3 slideAmountBeforeScroll = new Vector3(30f, 0f, 0f);

      public Vector3 SlideAmountBeforeScroll {
        get { return this.slideAmountBeforeScroll; }
      }

      [Tooltip("自分のランキングを一覧から抜き出したときのスケール後のスライドアニメーションの時間")]
      [SerializeField]
      private float slideTimeBeforeScroll = 0.13f;

      public float SlideTimeBeforeScroll {
        get { return this.slideTimeBeforeScroll; }
      }

      [Tooltip("自分のランキングを抜き出してから、挿入位置にスクロール開始するまでの時間")]
      [SerializeField]
      private float waitBeforeScroll = 0.5f;

      public float WaitBeforeScroll {
        get { return this.waitBeforeScroll; }
      }

      [Tooltip("自分のランキングを挿入先ランク表示までスクロールするアニメーションのイージング")]
      [SerializeField]
      private iTween.EaseType scrollTweenEaseType = iTween.EaseType.easeOutSine;

      public iTween.EaseType ScrollTweenEaseType {
        get { return this.scrollTweenEaseType; }
      }

      [Tooltip("自分のランキングを挿入先ランク表示までスクロールするアニメーションの時間")]
      [SerializeField]
      private float scrollTweenTime = 1.0f;

      public float ScrollTweenTime {
        get { return this.scrollTweenTime; }
      }
      
      [Tooltip("スクロール後に挿入位置に移動させるアニメーションのイージング")]
      [SerializeField]
      private iTween.EaseType moveTweenEaseType = iTween.EaseType.linear;

      public iTween.EaseType MoveTweenEaseType {
        get { return this.moveTweenEaseType; }
      }

      [Tooltip("スクロール後に挿入位置に移動させるアニメーションの時間")]
      [SerializeField]
      private float moveTweenTime = 0.13f;

      public float MoveTweenTime {
        get { return this.moveTweenTime; }
      }

      [Tooltip("スクロール後に挿入位置に移動させるアニメーション前の待ち時間")]
      [SerializeField]
      private float moveTweenDelay = 0.5f;

      public float MoveTweenDelay {
        get { return this.moveTweenDelay; }
      }


      [Tooltip("挿入位置に移動させてから、挿入されるまでの待ち時間")]
      [SerializeField]
      private float waitAfterMove = 0.13f;

      public float WaitAfterMove {
        get { return this.waitAfterMove; }
      }
    }

    [Tooltip("自分のランク変動時演出の設定")]
    [SerializeField]
    private MoveSelfRankOption moveSelfRankOption;

    /// <summary>
    /// Tracks the fade state used by ShowRoutine and HideRoutine, separately from visible, which
    /// only mirrors the panel alpha.
    /// </summary>
    private bool isHidden = false;

    /// <summary>
    /// Starts invisible and marked hidden, so the first Show runs the full reveal rather than
    /// returning at once.
    /// </summary>
    public void Awake() {
      this.Visible = false;
      this.isHidden = true;
    }

    private bool visible = false;

    public bool Visible {
      get {
        return this.visible;
      }

      // Visibility is applied only through the panel alpha of 1 or 0; the GameObject stays active.
      set {
        this.visible = value;
        this.panel.alpha = (value ? 1f : 0f);
      }
    }

    /// <summary>
    /// Each event starts with an empty handler, so raising it with no subscribers does not throw a
    /// null reference.
    /// </summary>
    public event Action<ChallengeWarFieldRankingItemContent> ItemClicked = (a) => {};

    public event Action<UIScrollableGrid> ContentUpdating = (a) => {};
    public event Action<UIScrollableGrid> ContentUpdated = (a) => {};

    private ISakashoRankingMapper sakashoRankingMapper = null;

    /// <summary>
    /// The player's entry at its newly computed rank. It is set even when the list instead holds
    /// the previous self entry for the move animation.
    /// </summary>
    public IChallengeWarFieldRankingItemData SelfFriendItemData { get; private set; }

    private List<IChallengeWarFieldRankingItemData> friendItemDataList = null;

    private List<IChallengeWarFieldRankingItemData> topRankItemDataList = null;

    private List<ChallengeWarFieldRankingItemContent> rankingItemContents = null;

    /// <summary>
    /// Index in the friend list of the previous self entry that the move animation starts from.
    /// Null means no animation; UpdateContentRoutine clears it once the move has started.
    /// </summary>
    private int? lastSelfFriendItemDataIndex = null;

    /// <summary>
    /// Null until a Show method runs. UpdateContentRoutine reads its Value, so it must be set
    /// before any content update.
    /// </summary>
    public ChallengeWarFieldRankingUIMode? CurrentMode { get; private set; }


    public void Initialize(ISakashoRankingMapper sakashoRankingMapper, bool fitAnchorToParent = false) {
      this.sakashoRankingMapper = sakashoRankingMapper;

      // Anchors this view's rect to its parent transform before the optional copy of the parent's
      // top and bottom anchors onto the scroll view panel.
      base.GetComponent<UIRect>().SetAnchor(this.transform.parent);

      if (fitAnchorToParent) {
        UIRect uiRect = this.scrollViewPanel.GetComponent<UIRect>();
        UIWidget uiWidget = this.transform.parent.GetComponent<UIWidget>();
        if (uiWidget != null) {
          uiRect.topAnchor.Set(uiWidget.topAnchor.relative, uiWidget.topAnchor.absolute);
          uiRect.bottomAnchor.Set(uiWidget.bottomAnchor.relative, uiWidget.bottomAnchor.absolute);
        }
      }

      // Dirty!: ScrollViewに付いてるUIPanelのclipOffsetとbaseClipRegionを初期化する。
      this.scrollViewPanel.clipOffset = new Vector2(0f, 0f);
      // Zeroing the clip region origin, clip offset and local position puts the scroll view back
      // at its top before new anchors are applied to the parent.
      Vector4 basePos = this.scrollViewPanel.baseClipRegion;
      basePos.x = 0f;
      basePos.y = 0f;
      this.scrollViewPanel.baseClipRegion = basePos;
      this.scrollViewPanel.transform.localPosition = new Vector3(0f, 0f, 0f);
      this.transform.parent.GetComponent<UIRect>().ResetAnchors();

      // Clears the mode and both data lists so a re-initialised view keeps no entries from an
      // earlier ranking.
      this.CurrentMode = null;
      this.friendItemDataList = new List<IChallengeWarFieldRankingItemData>();
      this.topRankItemDataList = new List<IChallengeWarFieldRankingItemData>();
    }

    public void ShowFriends(List<ChallengeWarFieldFriendModel> friendModels, Action callback = null)
    {
      this.ShowFriends(friendModels, null, callback);
    }

    /// <summary>
    /// Ranks are assigned in the order of friendModels, and the player is inserted before the first
    /// friend whose score is not higher than the user's, so the player wins ties. If
    /// lastSelfFriendItemData has a different rank from the new one, the new self entry is left out
    /// and the old entry is inserted near its old rank for the move animation.
    /// </summary>
    public void ShowFriends(List<ChallengeWarFieldFriendModel> friendModels, IChallengeWarFieldRankingItemData lastSelfFriendItemData, Action callback = null) {
      UserModel userModel = null;
      userModel = ModelFacade.Get<UserModel>();

      UserChallengeWarFieldRankingScore userRankingScore = new UserChallengeWarFieldRankingScore(
        sakashoRankingMapper.RankingKey,
        sakashoRankingMapper.Mode,
        sakashoRankingMapper.OpenedAt
      );

      // The score is truncated to an int for comparison with friend scores.
      int userScore = (int)userRankingScore.GetDouble();
      int rank = 1;

      var itemDataList = new List<IChallengeWarFieldRankingItemData>();

      var userIDSet = new HashSet<uint>();
      uint playerID = (uint)SakashoLoginSetting.PlayerId;

      this.SelfFriendItemData = null;
      this.lastSelfFriendItemDataIndex = null;

      friendModels.ForEach(friendModel => {
        // userIDSet holding playerID means the player is already placed, so only the first
        // qualifying friend triggers the insertion. A null UserModel means the player never
        // appears.
        if (!userIDSet.Contains(playerID) && userModel != null && userScore >= friendModel.Score) {
          ChallengeWarFieldRankingItemData selfFriendItemData = this.MakeSelfFriendItemData(playerID, userModel, rank, userScore);
          this.SelfFriendItemData = selfFriendItemData;
          // With the same rank as before there is nothing to animate, so the earlier entry is
          // dropped and the fresh entry goes in place. Clearing the parameter also skips the
          // insertion block after the loop.
          if (lastSelfFriendItemData == null || lastSelfFriendItemData.Rank == rank) {
            lastSelfFriendItemData = null;
            itemDataList.Add(selfFriendItemData);
          }
          userIDSet.Add(playerID);
          rank++;
        }

        if (!userIDSet.Contains(friendModel.ID)) {
          var itemData = new ChallengeWarFieldRankingItemData();
          var profileData = new ChallengeWarFieldRankingProfileData();
          profileData.UserID = friendModel.ID;
          // Returning from the lambda skips only this friend. No entry is added and rank is not
          // advanced, so the following friends close the gap.
          if (friendModel.User == null) return;
          profileData.Name = friendModel.User.Name;
          profileData.Rank = friendModel.User.Rank;
          profileData.Grade = friendModel.User.Grade;
          profileData.CharacterID = friendModel.User.CharacterID;
          profileData.CharacterExp = friendModel.User.CharacterExp;
          profileData.CharacterLuck = (friendModel.User.CharacterLuck == 0 ? 1 : friendModel.User.CharacterLuck);
          profileData.CharacterLimitBreakLevel = friendModel.User.CharacterLimitBreakLevel;
          profileData.CharacterCurrentCharacterTypeID = friendModel.User.CharacterCurrentCharacterTypeID;
          profileData.CharacterMaturedCharacterTypeIDs = friendModel.User.CharacterMaturedCharacterTypeIDs;
          profileData.LastPlayData = friendModel.LastPlayDate;
          itemData.Profile = profileData;
          itemData.Rank = rank;
          itemData.Score = friendModel.Score;

          itemDataList.Add(itemData);
          userIDSet.Add(profileData.UserID);
          rank++;
        }
      });

      // The player scored lower than every friend, or the list was empty, so the self entry goes
      // last at the next rank.
      if (!userIDSet.Contains(playerID) && userModel != null) {
        ChallengeWarFieldRankingItemData selfFriendItemData = this.MakeSelfFriendItemData(playerID, userModel, rank, userScore);
        this.SelfFriendItemData = selfFriendItemData;
        if (lastSelfFriendItemData == null || lastSelfFriendItemData.Rank == rank) {
          lastSelfFriendItemData = null;
          itemDataList.Add(selfFriendItemData);
        }
        userIDSet.Add(playerID);
      }

      if (lastSelfFriendItemData != null && this.SelfFriendItemData != null) {
        // Example: friend scores 900, 700 and 500, user score 800, previous self rank 3. The loop
        // gives the friends ranks 1, 3 and 4 and a new self rank of 2. The first rank at or above
        // 3 is at index 1, so the old entry is inserted at index 2, and the list is renumbered 1
        // to 4.
        int selfFriendItemDataIndex = itemDataList.FindIndex(itemData => lastSelfFriendItemData.Rank <= itemData.Rank);
        if (selfFriendItemDataIndex < 0) {
          itemDataList.Add(lastSelfFriendItemData);
          selfFriendItemDataIndex = itemDataList.Count - 1;
        }
        else {
          // The old entry goes one slot after the match. In the example that is index 2, below the
          // friend who now holds its old rank, so the move to index 1 visibly passes that friend.
          selfFriendItemDataIndex = selfFriendItemDataIndex + 1;
          itemDataList.Insert(selfFriendItemDataIndex, lastSelfFriendItemData);
        }
        // Renumbering makes every shown rank match list position, including the inserted old
        // entry, before the animation rewrites it.
        int newRank = 1;
        itemDataList.ForEach(itemData => {
          itemData.Rank = newRank;
          newRank++;
        });

        this.lastSelfFriendItemDataIndex = selfFriendItemDataIndex;
      }

      this.friendItemDataList = itemDataList;
      this.CurrentMode = ChallengeWarFieldRankingUIMode.Friends;
      this.UpdateContent(true, callback);
    }

    /// <summary>
    /// Builds the player's row from UserModel. A luck of 0 is shown as 1, and LastPlayData is 0
    /// because there is no last play date for the player.
    /// </summary>
    private ChallengeWarFieldRankingItemData MakeSelfFriendItemData(uint playerID, UserModel userModel, int rank, int score) {
      var itemData = new ChallengeWarFieldRankingItemData();
      var profileData = new ChallengeWarFieldRankingProfileData();
      profileData.UserID = playerID;
      profileData.Name = userModel.Name;
      profileData.Rank = userModel.Rank;
      profileData.Grade = userModel.Grade;
      profileData.CharacterID = userModel.CharacterID;
      profileData.CharacterExp = userModel.CharacterExp;
      profileData.CharacterLuck = (userModel.CharacterLuck == 0 ? 1 : userModel.CharacterLuck);
      profileData.CharacterLimitBreakLevel = userModel.CharacterLimitBreakLevel;
      profileData.CharacterCurrentCharacterTypeID = userModel.CharacterCurrentCharacterTypeID;
      profileData.CharacterMaturedCharacterTypeIDs = userModel.CharacterMaturedCharacterTypeIDs;
      profileData.LastPlayData = 0;
      itemData.Profile = profileData;
      itemData.Rank = rank;
      itemData.Score = score;

      return itemData;
    }

    public void ShowTopRanks(RankingRankRetriever.SakashoRankResult topRanksResult, RankingRankRetriever.SakashoRankResult ranksAroundSelfResult, Action callback = null) {
      UserChallengeWarFieldRankingScore userRankingScore = new UserChallengeWarFieldRankingScore(
        sakashoRankingMapper.RankingKey,
        sakashoRankingMapper.Mode,
        sakashoRankingMapper.OpenedAt
      );

      // The top ranks list comes first. From the around-self result, only the player's own entry
      // is appended, and only when the player is not already among the top ranks. This puts the
      // player at the end even when their rank is far below the last top rank.
      List<IChallengeWarFieldRankingItemData> itemDataList = this.MakeItemDataList(topRanksResult, userRankingScore);
      var userIDSet = new HashSet<uint>();
      uint playerID = (uint)SakashoLoginSetting.PlayerId;

      itemDataList.ForEach(itemData => {
        userIDSet.Add(itemData.Profile.UserID);
      });

      if (ranksAroundSelfResult != null) {
        var ranksAroundSelfPlayerItemDataList = this.MakeItemDataList(ranksAroundSelfResult, userRankingScore);
        ranksAroundSelfPlayerItemDataList.ForEach(itemData => {
          if (!userIDSet.Contains(itemData.Profile.UserID) && itemData.Profile.UserID == playerID) {
            itemDataList.Add(itemData);
          }
        });
      }

      this.topRankItemDataList = itemDataList;
      this.CurrentMode = ChallengeWarFieldRankingUIMode.TopRanks;
      this.UpdateContent(true, callback);
    }

    /// <summary>
    /// Converts ranking results into item data, using the ranking's own rank and the score adjusted
    /// by AdjustRawScore then truncated to int. A null RankingPlayers gives an empty list.
    /// </summary>
    private List<IChallengeWarFieldRankingItemData> MakeItemDataList(RankingRankRetriever.SakashoRankResult rankResult, UserChallengeWarFieldRankingScore rankingScore) {
      var userModel = ModelFacade.Get<UserModel>();
      uint playerID = (uint)SakashoLoginSetting.PlayerId;

      var itemDataList = new List<IChallengeWarFieldRankingItemData>();
      if (rankResult.RankingPlayers != null) {
        rankResult.RankingPlayers.ForEach(rankingPlayer => {
          var rankingUserData = rankingPlayer.UserData;
          var rankingRank = rankingPlayer.RankingRank;

          var itemData = new ChallengeWarFieldRankingItemData();
          var profileData = new ChallengeWarFieldRankingProfileData();
          profileData.UserID = rankingRank.PlayerID;

          // With no user data, the player's own row is filled from UserModel. Any other player
          // gets placeholder values: an empty name, rank 1, luck 1 and zeros elsewhere.
          if (rankingUserData == null) {
            if (rankingRank.PlayerID == playerID) {
              profileData.Name = userModel.Name;
              profileData.Rank = userModel.Rank;
              profileData.Grade = userModel.Grade;
              profileData.CharacterID = userModel.CharacterID;
              profileData.CharacterExp = userModel.CharacterExp;
              profileData.CharacterLuck = (userModel.CharacterLuck == 0 ? 1 : userModel.CharacterLuck);
              profileData.CharacterLimitBreakLevel = userModel.CharacterLimitBreakLevel;
              profileData.CharacterCurrentCharacterTypeID = userModel.CharacterCurrentCharacterTypeID;
              profileData.CharacterMaturedCharacterTypeIDs = userModel.CharacterMaturedCharacterTypeIDs;
              profileData.LastPlayData = 0;
            }
            else {
              profileData.Name = string.Empty;
              profileData.Rank = 1;
              profileData.Grade = 0;
              profileData.CharacterID = 0;
              profileData.CharacterExp = 0;
              profileData.CharacterLuck = 1;
              profileData.CharacterLimitBreakLevel = 0;
              profileData.CharacterCurrentCharacterTypeID = 0;
              profileData.CharacterMaturedCharacterTypeIDs = new List<uint>();
              profileData.LastPlayData = 0;
            }
          }
          else {
            profileData.Name = rankingUserData.Name;
            profileData.Rank = rankingUserData.Rank;
            profileData.Grade = rankingUserData.Grade;
            profileData.CharacterID = rankingUserData.CharacterID;
            profileData.CharacterExp = rankingUserData.CharacterExp;
            profileData.CharacterLuck = (rankingUserData.CharacterLuck == 0 ? 1 : rankingUserData.CharacterLuck);
            profileData.CharacterLimitBreakLevel = rankingUserData.CharacterLimitBreakLevel;
            profileData.CharacterCurrentCharacterTypeID = rankingUserData.CharacterCurrentCharacterTypeID;
            profileData.CharacterMaturedCharacterTypeIDs = rankingUserData.CharacterMaturedCharacterTypeIDs;
            profileData.LastPlayData = 0;
          }

          itemData.Profile = profileData;
          itemData.Rank = rankingRank.Rank;
          itemData.Score = (int)rankingScore.AdjustRawScore(rankingRank.Score);
          itemDataList.Add(itemData);
        });
      }
      return itemDataList;
    }

    private void UpdateContent(bool hideBeforeUpdate = false, Action callback = null) {
      base.StartCoroutine(this.UpdateContentRoutine(hideBeforeUpdate, callback));
    }

    /// <summary>
    /// The order is fixed: raise ContentUpdating, fade out, swap the grid contents, fade in, run
    /// the optional move animation, raise ContentUpdated, then call the callback. Swapping contents
    /// while hidden keeps the rebuild off screen.
    /// </summary>
    private IEnumerator UpdateContentRoutine(bool hideBeforeUpdate = false, Action callback = null) {

      this.ContentUpdating(this.scrollableGrid);

      if (hideBeforeUpdate) {
        bool hiding = true;
        this.Hide(() => hiding = false);
        while (hiding) {
          yield return null;
        }
      }

      // Any mode other than TopRanks, which means Friends here, rebuilds from the friend list.
      switch (this.CurrentMode.Value) {
        case ChallengeWarFieldRankingUIMode.TopRanks:
          this.UpdateTopRankContent();
          break;
        default:
          this.UpdateFriendContent();
          break;
      }

      if (hideBeforeUpdate) {
        bool showing = true;
        this.Show(() => showing = false);
        while (showing) {
          yield return null;
        }
      }

      // Runs only after ShowFriends has inserted the previous self entry and recorded its index.
      // ShowTopRanks never sets the index, so top ranks get no move animation.
      if (this.lastSelfFriendItemDataIndex.HasValue && this.SelfFriendItemData != null) {
        yield return new WaitForSeconds(this.moveSelfRankOption.WaitBeforeStart);

        bool moving = true;
        var option = new UIScrollableGrid.MoveContentOption();
        option.ScrollTweenOption = iTween.Hash(
          "easetype", this.moveSelfRankOption.ScrollTweenEaseType,
          "time", this.moveSelfRankOption.ScrollTweenTime
        );
        option.MoveTweenOption = iTween.Hash(
          "easetype", this.moveSelfRankOption.MoveTweenEaseType,
          "time", this.moveSelfRankOption.MoveTweenTime,
          "delay", this.moveSelfRankOption.MoveTweenDelay
        );
        option.SlideDuration = this.moveSelfRankOption.SlideContentTime;
        // These creators are handed to the grid as hooks for stages of the move. Each returns a
        // coroutine for the grid to run on the moving row.
        option.OnClippedOutRoutineCreator = this.MoveContentOnClippedOutRoutine;
        option.OnScrollCompletedRoutineCreator = this.MoveContentOnScrollCompletedRoutine;
        option.OnInsertRoutineCreator = this.MoveContentOnInsertRoutine;

        // OnCompleted ends the wait loop below and then rewrites the moved row and all ranks in
        // MoveContentOnCompleted.
        option.OnCompleted = (go, content) => {
          moving = false;
          this.MoveContentOnCompleted(go, content);
        };
        // The destination index is the new rank minus one, which is 1 in the ShowFriends example
        // (self rank 2).
        int dstIndex = SelfFriendItemData.Rank  - 1;
        this.scrollableGrid.MoveContentOfIndex(this.lastSelfFriendItemDataIndex.Value, dstIndex, option);

        // Cleared before waiting, so a later content update does not replay the move with a stale
        // index.
        this.lastSelfFriendItemDataIndex = null;

        while (moving) {
          yield return null;
        }
      }

      this.ContentUpdated(this.scrollableGrid);

      if (callback != null) {
        callback();
      }
    }

    /// <summary>
    /// Lifts the player's row: its button components are destroyed so the moving row cannot be
    /// clicked. The remaining rows are renumbered 1..n over 8/60 of a second (about 0.133 s). The
    /// row is brought to the front, scaled up, held, slid sideways by the configured offset, then
    /// held again before the grid scrolls.
    /// </summary>
    private IEnumerator MoveContentOnClippedOutRoutine(GameObject go, IScrollableGridContent content) {
      Destroy(go.GetComponentInChildren<GameButton>());
      Destroy(go.GetComponentInChildren<UIButton>());

      var rankingItemContent = content as ChallengeWarFieldRankingItemContent;
      rankingItemContent.ShowImmediately();

      int rank = 1;
      // At this point Contents is expected to be the list the grid keeps after taking the row out,
      // so renumbering closes the gap the row left. Each content is assumed to be a
      // ChallengeWarFieldRankingItemContent.
      this.scrollableGrid.Contents.ForEach(c => {
        (c as ChallengeWarFieldRankingItemContent).ChangeRank(rank, (1f / 60f) * 8);
        rank++;
      });

      UIMisc.ToForefront(go);

      bool isScaling = true;
      Action onScaleCompleted = () => isScaling = false;
      var scaleTweenOption = iTween.Hash(
        "scale", this.moveSelfRankOption.ScaleOnScroll,
        "easetype", iTween.EaseType.linear,
        "time", this.moveSelfRankOption.ScaleTimeOnScroll,
        "oncomplete", onScaleCompleted
      );
      iTween.ScaleTo(go, scaleTweenOption);

      while (isScaling) {
        yield return null;
      }

      yield return new WaitForSeconds(this.moveSelfRankOption.WaitAfterScaleOnScroll);

      bool isSliding = true;
      Action onSlideCompleted = () => isSliding = false;
      var slideTweenOption = iTween.Hash(
        "position", go.transform.localPosition + this.moveSelfRankOption.SlideAmountBeforeScroll,
        "islocal", true,
        "easetype", iTween.EaseType.linear,
        "time", this.moveSelfRankOption.SlideTimeBeforeScroll,
        "oncomplete", onSlideCompleted
      );
      iTween.MoveTo(go, slideTweenOption);
      while (isSliding) {
        yield return null;
      }

      yield return new WaitForSeconds(this.moveSelfRankOption.WaitBeforeScroll);
    }

    /// <summary>
    /// Starts scaling the row back to normal with the move tween's time and delay, so the shrink
    /// runs alongside the move into place. It does not wait for the tween to finish.
    /// </summary>
    private IEnumerator MoveContentOnScrollCompletedRoutine(GameObject go, IScrollableGridContent content) {
      var scaleTweenOption = iTween.Hash(
        "scale", new Vector3(1f, 1f, 1f),
        "easetype", iTween.EaseType.linear,
        "time", this.moveSelfRankOption.MoveTweenTime,
        "delay", this.moveSelfRankOption.MoveTweenDelay
      );
      iTween.ScaleTo(go, scaleTweenOption);

      yield break;
    }

    /// <summary>
    /// Waits WaitAfterMove seconds, then plays a sound effect when the row is inserted.
    /// </summary>
    private IEnumerator MoveContentOnInsertRoutine(GameObject go, IScrollableGridContent content) {
      yield return new WaitForSeconds(this.moveSelfRankOption.WaitAfterMove);

      var deAL = Singleton<DeALAudio>.Instance;
      deAL.Play(
        "CommonEffortSE",
        "Levelup",
        null
      );

      yield break;
    }

    /// <summary>
    /// Gives the moved row the player's new data, with its new rank and score. Then
    /// rankingItemContents is rebuilt in grid order and every rank renumbered, so the cached list
    /// matches the final order that ShowRoutine later uses to find the player.
    /// </summary>
    private void MoveContentOnCompleted(GameObject go, IScrollableGridContent content) {
      var rankingItemContent = content as ChallengeWarFieldRankingItemContent;
      float duration = (1f / 60f) * 8;
      rankingItemContent.ChangeItemData(this.SelfFriendItemData, duration);

      this.rankingItemContents = new List<ChallengeWarFieldRankingItemContent>();
      int rank = 1;
      this.scrollableGrid.Contents.ForEach(c => {
        var rankedContent = c as ChallengeWarFieldRankingItemContent;
        this.rankingItemContents.Add(rankedContent);
        rankedContent.ChangeRank(rank, duration);
        rank++;
      });
    }

    /// <summary>
    /// A null Contents, before any content has been set, is skipped. Every content is cast to
    /// ChallengeWarFieldRankingItemContent.
    /// </summary>
    public void EnableButton(bool enabled) {
      if (this.scrollableGrid.Contents != null) {
        foreach (var c in this.scrollableGrid.Contents) {
          var rankingItemContent = c as ChallengeWarFieldRankingItemContent;
          rankingItemContent.EnableButton(enabled);
		}
      }	
    }

    private void Show(Action callback = null) {
      base.StartCoroutine(ShowRoutine(callback));
    }

    public void Hide(Action callback = null) {
      base.StartCoroutine(HideRoutine(callback));
    }

    /// <summary>
    /// The alpha is set to 0 before the scroll position is adjusted, so no jump is seen. After one
    /// frame the grid items are hidden at once, the alpha is restored, and the items reveal one per
    /// frame. The callback fires once ShowGridContents reports that all items are shown.
    /// </summary>
    private IEnumerator ShowRoutine(Action callback) {
      if (!this.isHidden) {
        if (callback != null) {
          callback();
        }
        yield break;
      }

      this.isHidden = false;
      this.Visible = true;

      var animatedAlpha = this.gameObject.GetComponent<AnimatedAlpha>();
      animatedAlpha.alpha = 0f;

      var scrollView = this.scrollViewPanel.GetComponent<UIScrollView>();
      scrollView.SetDragAmount(0f, 0f, false);

      // 一画面に収まってない時に表示タイミングでランキングがスクロールされてしまう現象を修正する
      if (rankingItemContents.Count * scrollableGrid.CellHeight > scrollViewPanel.baseClipRegion.w) {
        var selfIndex = rankingItemContents.FindIndex(c => c.ItemData.Profile.UserID == (uint)SakashoLoginSetting.PlayerId);
        if (selfIndex >= 0) {
          var dragAmount = scrollableGrid.GetDragAmountOfIndex(selfIndex);
          scrollView.SetDragAmount(dragAmount.x, dragAmount.y, false);
        }
      }

      // One frame passes so the grid can apply the new contents and scroll before its items are
      // hidden.
      yield return null;

      // アニメーションが始まるまで念のため隠す
      this.HideGridContents();

      animatedAlpha.alpha = 1f;

      // A counter rather than a bool. It is raised once here and lowered by the ShowGridContents
      // callback.
      int waitCount = 0;
      waitCount++;
      this.ShowGridContents(() => waitCount--);

      while (waitCount > 0) {
        yield return null;
      }
      if (callback != null) {
        callback();
      }
    }

    /// <summary>
    /// Fades the AnimatedAlpha from 1 to 0 over 0.2 s with a linear tween, then hides the panel and
    /// calls the callback. isHidden is set before the fade starts, so a second Hide during the fade
    /// returns at once.
    /// </summary>
    private IEnumerator HideRoutine(Action callback) {
      if (this.isHidden) {
        if (callback != null) {
          callback();
        }
        yield break;
      }

      this.isHidden = true;

      bool waiting = true;

      var animatedAlpha = this.gameObject.GetComponent<AnimatedAlpha>();

      Action<float> onUpdate = (val) => animatedAlpha.alpha = val;
      Action onComplete = () => waiting = false;
      var tweenOption = iTween.Hash(
        "from", 1f,
        "to", 0f,
        "time", 0.2f,
        "easetype", iTween.EaseType.linear,
        "onupdate", onUpdate,
        "oncomplete", onComplete
      );
      iTween.ValueTo(this.gameObject, tweenOption);

      while (waiting) {
        yield return null;
      }

      this.Visible = false;

      if (callback != null) {
        callback();
      }
    }
    /// <summary>
    /// Plays the named clip forward from time 0 at normal speed.
    /// </summary>
    private void PlayStraight(GameObject go, string clipName) {
      go.GetComponent<Animation>()[clipName].speed = 1f;
      go.GetComponent<Animation>()[clipName].time = 0f;
      go.GetComponent<Animation>().Play(clipName);
    }

    /// <summary>
    /// Plays the named clip backwards at speed -1, starting from time 1 second.
    /// </summary>
    private void PlayReversed(GameObject go, string clipName) {
      go.GetComponent<Animation>()[clipName].speed = -1f;
      go.GetComponent<Animation>()[clipName].time = 1f;
      go.GetComponent<Animation>().Play(clipName);
    }

    private void ShowGridContents(Action callback) {
      base.StartCoroutine(ShowGridContentsRoutine(callback));
    }

    /// <summary>
    /// Reveals one grid item per frame for a staggered effect. Contents with no GameObject are
    /// skipped without a frame wait, and the callback runs after the last item.
    /// </summary>
    private IEnumerator ShowGridContentsRoutine(Action callback) {
      foreach (var content in this.scrollableGrid.Contents) {
        GameObject go = this.scrollableGrid.GetGameObjectOfContent(content);
        if (go != null) {
          var gridItem = go.GetComponent<ChallengeWarFieldRankingGridItem>();
          gridItem.Show();
          yield return null;
        }
      }
      callback();
    }

    /// <summary>
    /// Hides every item with a GameObject at once, so ShowGridContentsRoutine can reveal them from
    /// a hidden state.
    /// </summary>
    private void HideGridContents() {
      foreach (var content in this.scrollableGrid.Contents) {
        GameObject go = this.scrollableGrid.GetGameObjectOfContent(content);
        if (go != null) {
          var gridItem = go.GetComponent<ChallengeWarFieldRankingGridItem>();
          gridItem.HideImmediately();
        }
      }
    }

    /// <summary>
    /// Creates one content per friend item in list order and assigns them to the grid. The same
    /// contents are cached in rankingItemContents for ShowRoutine and EnableButton-style lookups.
    /// </summary>
    private void UpdateFriendContent() {
      var contents = new List<IScrollableGridContent>();
      var rankingItemContents = new List<ChallengeWarFieldRankingItemContent>();
      foreach (IChallengeWarFieldRankingItemData itemData in this.friendItemDataList) {
        var content = new ChallengeWarFieldRankingItemContent(
          itemData, 
          ChallengeWarFieldRankingUIMode.Friends,
          this.OnItemClicked
        );
        contents.Add(content);
        rankingItemContents.Add(content);
      }
      this.scrollableGrid.Contents = contents;

      this.rankingItemContents = rankingItemContents;
    }

    /// <summary>
    /// Same as UpdateFriendContent but built from the top ranks list, in TopRanks mode.
    /// </summary>
    private void UpdateTopRankContent() {
      var contents = new List<IScrollableGridContent>();
      var rankingItemContents = new List<ChallengeWarFieldRankingItemContent>();
      foreach (IChallengeWarFieldRankingItemData itemData in this.topRankItemDataList) {
        var content = new ChallengeWarFieldRankingItemContent(
          itemData,
          ChallengeWarFieldRankingUIMode.TopRanks,
          this.OnItemClicked
        );
        contents.Add(content);
        rankingItemContents.Add(content);
      }
      this.scrollableGrid.Contents = contents;

      this.rankingItemContents = rankingItemContents;
    }

    /// <summary>
    /// Forwards a row click to subscribers of ItemClicked.
    /// </summary>
    private void OnItemClicked(ChallengeWarFieldRankingItemContent itemContent) {
      this.ItemClicked(itemContent);
    }
  }
}
