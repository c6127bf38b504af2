/*
 * Drives one comment row of a bulletin board through a small state machine. In plays the entry
 * animation, Wait idles, ToggleName plays a name/ID toggle clip and flips nameStatus,
 * ShowHideDeleteButton slides the delete button in or out, and Out plays the entry animation
 * backwards and destroys the row. The three-argument Initialize fills the labels from a
 * BbsCommentDataEntry and the viewed profile, then enters In. Taps, the icon button and the delete
 * button call into the row from outside. Only Wait accepts the delete-button toggle, and the icon
 * opens a profile popup for the writer built from the comment data.
 */
using System;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.DeAL;
using TeldaRel.Localize;
using Landetix.Dao.MutableDao;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Profile;
using Landetix.Library.Resource;
using Landetix.Model.Bbs;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;
using Landetix.Model.Friend;
using Landetix.Model.Profile;
using UnityEngine;

namespace Landetix.GameComponent.Bbs
{
    public class BbsComment : BbsStatefulObject<BbsComment, BbsComment.State>
    {

        /// <summary>
        /// Picks which entry animation In and Out play, Self or Others.
        /// </summary>
        [SerializeField]
		private Type commentType = Type.Self;

        [SerializeField]
        private UILabel playerID;

        [SerializeField]
        private UILabel playerName;

        [SerializeField]
        private UITexture characterIcon;

        [SerializeField]
        private UILabel comment;

        [SerializeField]
        private UILabel time;

        [SerializeField]
        private UIButton characterIconButton;

        [SerializeField]
        private GameObject deleteButton;

        [SerializeField]
        private GameObject newIcon;

		[SerializeField]
		private Animation commentAnimation;

        [SerializeField]
        private GameObject prefabProfile;
		
        /// <summary>
        /// Indexed by (int)AnimationType, so the order here must match that enum: 0 and 1 are the
        /// Self and Others entry clips, 2 is the name toggle, 3 shows and 4 hides the delete
        /// button.
        /// </summary>
        private string[] animationName = new string[] { "BbsCommentSelf", "BbsCommentOthers",
                                                        "BbsCommentToggleName",
                                                        "BbsCommentDeleteButtonShow", "BbsCommentDeleteButtonHide"};
		
        /// <summary>
        /// Starts Hidden; the transitional Showing and Hiding values only exist while
        /// StateShowHideDeleteButton runs.
        /// </summary>
        private DeleteButtonStatus deleteButtonStatus = DeleteButtonStatus.Hidden;

        private ProfileUserModel profileUserModel;

        private BbsCommentDataEntry bbsCommentData;

        private BbsCommentScrollView bbsCommentScrollView = null;

        /// <summary>
        /// Defaults to Name, the enum's first member.
        /// </summary>
        private NameStatus nameStatus;

        /// <summary>
        /// Starts as an empty delegate, so OnClick can invoke it even with no handler attached.
        /// </summary>
        public System.Action OnClickAction = delegate(){};

        /// <summary>
        /// States are added once, in the State enum's order, and the machine is built once, so
        /// calling Initialize again only restarts the row at In.
        /// </summary>
        public override void Initialize()
        {
            if (this.stateList.Count == 0)
            {
                this.stateList.Add (new StateIn());
                this.stateList.Add (new StateWait());
                this.stateList.Add (new StateToggleName());
                this.stateList.Add (new StateShowHideDeleteButton());
                this.stateList.Add (new StateOut());
            }
            if (this.stateMachine == null)
            {
                this.stateMachine = new Common.StateMachine<BbsComment> (this);
            }
            this.ChangeState (State.In);
        }

        /// <summary>
        /// The three references are stored first because SetContents reads them; Initialize() then
        /// starts the entry animation.
        /// </summary>
        public void Initialize( ProfileUserModel profileUserModel, BbsCommentDataEntry bbsCommentData, BbsCommentScrollView bbsCommentScrollView )
        {
            this.profileUserModel = profileUserModel;
            this.bbsCommentData = bbsCommentData;
            this.bbsCommentScrollView = bbsCommentScrollView;
            //ここでコメントの内容を当てはめる
            SetContents ();
            //初期化の終わったstateになる
            Initialize ();
        }

        // GameObjectの内容を書き換え
        private void SetContents()
        {
            // D9 pads the writer ID to nine digits, so 12345 becomes ID:000012345.
            playerID.text = "ID:" + bbsCommentData.WriterID.ToString("D9");
            playerName.text = bbsCommentData.WriterName;
            string iconUrl = Path.Character.Thumbnail(bbsCommentData.WriterCharacterID);
            characterIcon.mainTexture = Singleton<GameComponent.Common.CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>(iconUrl);
            comment.text = bbsCommentData.Content;
            // WrittenAt is divided by oneSencond before the Unix-time conversion. The label reads
            // month, localized month text, day, localized day text, then HH:mm, all zero-padded.
            DateTime commentTime = DateUtil.UnixTimeToLocalDateTime(bbsCommentData.WrittenAt / BbsCommentDataEntry.oneSencond);
            time.text = commentTime.Month.ToString("D2") + Text.Get("months") + commentTime.Day.ToString("D2") + Text.Get("days") + " " +
                commentTime.Hour.ToString("D2") + ":" + commentTime.Minute.ToString("D2");
            
            // The icon opens a profile only for another player's comment, and not when the writer
            // is the player whose profile this board belongs to.
            bool canProfileButtonByGlobalButtonConditions = (bbsCommentData.IsSelf == false && bbsCommentData.WriterID != (long)profileUserModel.PlayerID) ? true : false;
            characterIconButton.isEnabled = canProfileButtonByGlobalButtonConditions;
            
            // The delete button is hidden only when the board is someone else's and the comment is
            // not the viewer's own; either one's own board or one's own comment allows deleting.
            bool canDeleteButtonByGlobalButtonConditions = (profileUserModel.IsOwn == false && bbsCommentData.IsSelf == false) ? false : true;
            deleteButton.SetActive(canDeleteButtonByGlobalButtonConditions);

            // The new mark appears only for others' comments on one's own board, written after
            // LastOpenedBbsTime.
            if(profileUserModel.IsOwn && !bbsCommentData.IsSelf)
            {
                var bbsModel = Landetix.Model.ModelFacade.Get<BbsModel>();
            
                newIcon.SetActive((bbsCommentData.WrittenAt > bbsModel.LastOpenedBbsTime));
            }
            else
            {
                newIcon.SetActive (false);
            }
        }

        public void SetDeleteButtonVisible(bool isVisible)
        {
            this.deleteButton.SetActive(isVisible);
        }

        public void EnableCharacterIconButton(bool isEnable)
        {
            this.characterIconButton.isEnabled = isEnable;
        }

        public void OnCharacterIconClicked()
        {
            this.SpawnProfile ();
        }

        public void OnClick()
        {
            if (this.OnClickAction != null)
            {
                this.OnClickAction ();
            }
        }

        /// <summary>
        /// Does nothing when this row has no delete button. Otherwise the scroll view is asked to
        /// hide delete buttons first, passing this row, and the row's own toggle is ignored unless
        /// it is idle in Wait.
        /// </summary>
        public void OnTap()
        {
            if (!deleteButton.activeSelf) 
            {
                return;
            }
            if (bbsCommentScrollView != null)
            {
                bbsCommentScrollView.HideDeleteButton (this);
            }
            if (IsCurrentState (State.Wait)) 
            {
                ChangeState (State.ShowHideDeleteButton);
            }
        }

        /// <summary>
        /// Only hides a button that is fully shown while the row is idle; a row that is animating
        /// or already hidden is left alone.
        /// </summary>
        public void HideDeleteButton()
        {
            if (!deleteButton.activeSelf)
            {
                return;
            }
            if (IsCurrentState (State.Wait) && deleteButtonStatus == DeleteButtonStatus.Showed) 
            {
                ChangeState (State.ShowHideDeleteButton);
            }
        }

        private class StateIn : Common.State<BbsComment>
        {
            public override void Enter (BbsComment owner)
            {
                owner.commentAnimation.Play (owner.commentType == Type.Self ? owner.animationName [(int)AnimationType.InOutSelf] : owner.animationName [(int)AnimationType.InOutOthers]);
            }

            public override void Execute (BbsComment owner)
            {
                // Moves to Wait only once the entry clip has finished, so input that needs Wait is
                // refused until then.
                if (!owner.commentAnimation.isPlaying) 
                {
                    owner.ChangeState (State.Wait);
                }
            }

            public override void Exit (BbsComment owner)
            {

            }
        }

        private class StateWait : Common.State<BbsComment>
        {
            public override void Enter (BbsComment owner)
            {
                //何もしない
            }

            public override void Execute (BbsComment owner)
            {
                //何もしない
            }

            public override void Exit (BbsComment owner)
            {
                //今は何もしない
            }
        }

        private class StateToggleName : Common.State<BbsComment>
        {
            public override void Enter (BbsComment owner)
            {
                // Name plays the toggle clip forward from its start; ID plays it backward from its
                // end, with speed -1 and time at the clip length. Every state on the component is
                // reset, not only the toggle clip.
                if (owner.nameStatus == NameStatus.Name) 
                {
                    foreach (AnimationState animationState in owner.commentAnimation) {
                        animationState.speed = 1.0f;
                        animationState.time = 0.0f;
                    }
                    owner.commentAnimation.Play (owner.animationName [(int)AnimationType.ToggleName]);
                } 
                else 
                {
                    foreach (AnimationState animationState in owner.commentAnimation) {
                        animationState.speed = -1.0f;
                        animationState.time = animationState.length;
                    }
                    owner.commentAnimation.Play (owner.animationName [(int)AnimationType.ToggleName]);
                }
            }

            public override void Execute (BbsComment owner)
            {
                if (!owner.commentAnimation.isPlaying) 
                {
                    // nameStatus flips only after the clip finishes, so the next ToggleName plays
                    // in the opposite direction.
                    owner.nameStatus = (owner.nameStatus == NameStatus.Name) ? NameStatus.ID : NameStatus.Name;
                    owner.ChangeState (State.Wait);
                }
            }

            public override void Exit (BbsComment owner)
            {

            }
        }

        private class StateShowHideDeleteButton : Common.State<BbsComment>
        {
            string touchGuardKey;

            public override void Enter(BbsComment owner)
            {
                // The key includes the instance ID, so each row guards and unguards touch with its
                // own key; Exit releases it when the state is left.
                touchGuardKey = "[" + owner.GetInstanceID() + "]BbsComment.StateShowHideDeleteButton";
                Common.TouchGuardManager.Guard(touchGuardKey);
                // Every clip is rewound to its start at normal speed before the show or hide clip
                // plays.
                foreach (AnimationState animationState in owner.commentAnimation) 
                {
                    animationState.speed = 1.0f;
                    animationState.time = 0.0f;
                }
                // Showed plays the hide clip with the cancel sound, and Hidden plays the show clip
                // with the okay sound. The status then holds its transitional value until Execute
                // sees the clip end.
                if (owner.deleteButtonStatus == DeleteButtonStatus.Showed) 
                {
                    owner.commentAnimation.Play (owner.animationName [(int)AnimationType.HideDeleteButton]);
                    owner.deleteButtonStatus = DeleteButtonStatus.Hiding;
                    //SE
                    Singleton<DeALAudio>.Instance.Play("CommonUISE","Cancel");
                } 
                else if (owner.deleteButtonStatus == DeleteButtonStatus.Hidden) 
                {
                    owner.commentAnimation.Play (owner.animationName [(int)AnimationType.ShowDeleteButton]);
                    owner.deleteButtonStatus = DeleteButtonStatus.Showing;
                    //SE
                    Singleton<DeALAudio>.Instance.Play("CommonUISE","Okay");

                }
            }

            public override void Execute(BbsComment owner)
            {
                if (!owner.commentAnimation.isPlaying) 
                {
                    // Once the clip stops, the transitional status settles: Showing becomes Showed
                    // and Hiding becomes Hidden.
                    if (owner.deleteButtonStatus == DeleteButtonStatus.Showing) 
                    {
                        owner.deleteButtonStatus = DeleteButtonStatus.Showed;
                    }
                    if (owner.deleteButtonStatus == DeleteButtonStatus.Hiding) 
                    {
                        owner.deleteButtonStatus = DeleteButtonStatus.Hidden;
                    }
                    owner.ChangeState (State.Wait);
                }
            }

            public override void Exit(BbsComment owner)
            {
                Common.TouchGuardManager.Unguard(touchGuardKey);
            }
        }

        private class StateOut : Common.State<BbsComment>
        {
            public override void Enter (BbsComment owner)
            {
                // Rewinding every state to its end with speed -1 plays the entry clip backwards,
                // so the row leaves the way it came in.
                foreach (AnimationState animationState in owner.commentAnimation) 
                {
                    animationState.speed = -1.0f;
                    animationState.time = animationState.length;
                }
                owner.commentAnimation.Play (owner.commentType == Type.Self ? owner.animationName [(int)AnimationType.InOutSelf] : owner.animationName [(int)AnimationType.InOutOthers]);
            }

            public override void Execute(BbsComment owner)
            {
                //animationが終わったら削除する
                if (!owner.commentAnimation.isPlaying) 
                {
                    UnityEngine.Object.Destroy(owner.gameObject);
                }
            }

            public override void Exit(BbsComment owner)
            {

            }
        }

        /// <summary>
        /// True only while idle in Wait, so a row that is mid-animation or closing reports not
        /// opened.
        /// </summary>
        public bool IsOpened
        {
            get
            {
                return IsCurrentState (State.Wait);
            }
        }

        /// <summary>
        /// Closing always goes through Out, which destroys the row when its animation ends.
        /// </summary>
        public override void Close()
        {
            ChangeState (State.Out);
        }

        public void ToggleName()
        {
            ChangeState (State.ToggleName);
        }

        private void SpawnProfile()
        {
            // With more than one ProfileController in the scene, the top profile is disabled now
            // and destroyed when the new one closes, through the onClosed callback passed to Open.
            bool isDestroySelfProfile = false;
            var profileControllers = UnityEngine.Object.FindObjectsOfType<ProfileController>();
            //profileControllerが複数ある場合1つ前に出しておく
            if(profileControllers.Length > 1)
            {
                bbsCtrl.DisableProfileTop();
                isDestroySelfProfile = true;
            }
            
            // The new profile goes under the same parent as bbsCtrl.ProfileCtrl, and its OnClosed
            // destroys the spawned object.
            var profileObj = BbsUtil.SpawnPrefab(prefabProfile, bbsCtrl.ProfileCtrl.transform.parent);
            UIMisc.ToForefront (profileObj, false);
            var profileController = profileObj.GetComponent<ProfileController>();

            profileController.OnClosed = delegate()
                {
                    UnityEngine.Object.Destroy(profileObj);
                };

            // プロフィールに渡す情報を入手
            var inheritanceBuilder = new InheritedTraitSlotStrategyBuilder();
            var strategy = inheritanceBuilder.Build ();
            var builder = new CharacterTypeBuilder();
            uint characterTypeID = bbsCommentData.WriterCharacterCurrentCharacterTypeID;
            // When the stored current character type ID is not valid, the type is rebuilt from the
            // writer's character ID instead.
            if (CharacterTypeModel.IsCharacterTypeIDValid (characterTypeID) == false) 
            {
                characterTypeID = new CharacterBuilder().BuildByCharacterID (bbsCommentData.WriterCharacterID).CharacterTypeID;
            }
            FriendCharacterModel friendCharacterModel = new FriendCharacterModel((uint)bbsCommentData.WriterID,
                                                                                 bbsCommentData.WriterName,
                                                                                 bbsCommentData.WriterIsFriend,
                                                                                 bbsCommentData.WriterRank,
                                                                                 bbsCommentData.WriterLastPlayDate,
                                                                                 bbsCommentData.WriterCharacterID,
                                                                                 bbsCommentData.WriterCharacterExp,
                                                                                 bbsCommentData.WriterCharacterLuck,
                                                                                 bbsCommentData.WriterCharacterLimitBreakLevel,
                                                                                 characterTypeID,
                                                                                 bbsCommentData.WriterCharacterMaturedCharacterTypeIDs,
                                                                                 new Dictionary<uint,uint>(),
                                                                                 strategy,
                                                                                 TraitModelBuilder.BuildByTraitIDs,
                                                                                 builder.BuildMaturedEffectByCharacterTypeIDs (bbsCommentData.WriterCharacterMaturedCharacterTypeIDs),
                                                                                 builder.BuildByID (characterTypeID));
            // Bit 1 is set for a friend and bit 2 for a non-friend, so a friend gives 1 and anyone
            // else gives 2.
            uint popupID = bbsCommentData.WriterIsFriend ? 1u : 0u;
            //フレンド状態がfalseのときプロフィールでフレンド追加ボタンを押せる
            if(bbsCommentData.WriterIsFriend == false)
            {
                popupID |= 2u;
            }
            profileController.Initialize(friendCharacterModel,popupID);
            Action onClosed = delegate()
            {
                if(isDestroySelfProfile == true)
                {
                    bbsCtrl.DestroyProfileTop();
                }
            };
            profileController.Open(onClosed);
        }

        /// <summary>
        /// Asks for confirmation first, and only Yes sends the delete request. Of the four
        /// callbacks given, the first and third call bbsCtrl.DeleteComment, and the second and
        /// fourth call bbsCtrl.OnCloseButtonClick.
        /// </summary>
        public void OnDeleteButtonClicked()
        {
            var dialog = AlertDialog.OpenYesNo
            (parent:bbsCtrl.gameObject.transform,
             title: Text.Get("bbs.title"),
             description: Text.Get("bbs.warning_dialog_delete_comment"),
             onClickYes: delegate
             {
                Singleton<BbsComCaller>.Instance.DeleteThreadComment(bbsCommentData.ThreadID,
                                        bbsCommentData.Index,
                                        delegate
                                        {
                                            bbsCtrl.DeleteComment();
                                        },delegate
                                        {
                                            bbsCtrl.OnCloseButtonClick();
                                        },delegate
                                        {
                                            bbsCtrl.DeleteComment();
                                        },delegate
                                        {
                                            bbsCtrl.OnCloseButtonClick();

                                        },bbsCtrl.gameObject.transform);
             });
            UIMisc.ToForefront (dialog.gameObject, false);
        }

		public enum Type
		{
			Self,
			Others,
		}

        private enum AnimationType
        {
            InOutSelf,
            InOutOthers,
            ToggleName,
            ShowDeleteButton,
            HideDeleteButton,
        }

        public enum State
        {
            In,
            Wait,
            ToggleName,
            ShowHideDeleteButton,
            Out,
        }

        /// <summary>
        /// Showing and Hiding mark a clip in progress; Showed and Hidden are the settled ends.
        /// </summary>
        private enum DeleteButtonStatus
        {
            Showing,
            Showed,
            Hiding,
            Hidden,
        }

        private enum NameStatus
        {
            Name,
            ID,
        }

        /// <summary>
        /// Starts the row at zero alpha through its AnimatedAlpha, which must be on the same
        /// object, before any state runs.
        /// </summary>
        private void Awake()
        {
            GetComponent<AnimatedAlpha>().alpha = 0;
        }
    }
}
