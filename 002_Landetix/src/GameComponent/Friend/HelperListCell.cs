/*
 * Fills one helper row from a FriendCharacterModel: clan name and mark, owner and character names,
 * stats with their rank icons, a luck-life bonus line, and a friend or non-friend background.
 * Initialize is the only method that writes these views, and it can run again on the same cell, so
 * the owner clears the old click handler with ClearCurrentButtonEvent before the next Initialize
 * adds a new one. The list view calls HideSelectIndicator and PlayAnimation, and it reads YPos to
 * order the show animation from the top row down.
 */
using UnityEngine;
using Landetix.Library;
using Landetix.Model.Friend;
using Landetix.Model.Character;
using Landetix.Model.Clan;
using Landetix.Library.Resource;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Character.Controller;

namespace Landetix.GameComponent.Friend
{
    public class HelperListCell : GameBehaviour
    {
        /// <summary>
        /// Alpha given to selectIndicatorSprite when a cell starts out selected; a cell that is not
        /// selected gets 0.01 from HideSelectIndicator.
        /// </summary>
        const float VisibleIndicatorAlpha = 0.6f;

        /// <summary>
        /// Friend mark widths: a hidden mark (alpha 0) keeps a width of 20, and a shown mark widens
        /// to 100.
        /// </summary>
        const int VisibleFriendMarkWidth = 100;
        const int InvisibleFriendMarkWidth = 20;

        const bool useSwitchingLabelIsFalse = false;

        [SerializeField]
        UISprite
            mainSprite;
        public UISprite MainSprite {
            get {
                return mainSprite;
            }
        }

        [SerializeField]
        UIButton
            mainButton;

        [SerializeField]
        UISprite
            playerNameBGSprite,
            clanMarkBGSprite;

        [SerializeField]
        UILabel
            clanNameLabel;

        [SerializeField]
        UISprite
            selectIndicatorSprite,
            friendMarkSprite;

        [SerializeField]
        FriendCharacterIcon
            friendCharacterIcon;

        [SerializeField]
        ClanMark
            clanMark;

        [SerializeField]
        UISprite
            selectorIndicatorSprite;

        [SerializeField]
        UILabel
            playerNameLabel,
            characterNameLabel,
            luckLabel,
            luckLifeBonusLabel,
            lifeLabel,
            atkLabel,
            defLabel,
            wisLabel;

        [SerializeField]
        UISprite
            atkRankSprite,
            defRankSprite,
            wisRankSprite;

        [SerializeField]
        CharacterTypeController
            characterTypeController;

        /// <summary>
        /// float.MaxValue means "not sampled yet"; YPos reads transform.position.y on its first
        /// access and keeps that value until Initialize resets the marker.
        /// </summary>
        float __yPos = float.MaxValue;
        public float YPos {
            get {
                if (__yPos == float.MaxValue) {
                    __yPos = transform.position.y;
                }
                return __yPos;
            }
        }

        /// <summary>
        /// onClick may be null, which disables mainButton; otherwise a handler is appended to the
        /// button's onClick list, so a reused cell gains one more handler for each call unless
        /// ClearCurrentButtonEvent runs between calls.
        /// </summary>
        public void Initialize(
            IResourceCache resourceCache,
            FriendCharacterModel friendCharacterModel,
            bool isSelected,
            System.Action<FriendCharacterModel> onClick,
            bool showSendFriendRequestButtonOnProfile = true
        )
        {
            if (mainButton != null) {
                if (onClick == null) {
                    mainButton.isEnabled = false;
                } else {
                    mainButton.isEnabled = true;
                    // On a press the callback runs first and only then does this cell's indicator
                    // animation play, so a callback that hides every indicator, as the list view's
                    // does, still leaves the pressed cell animated.
                    mainButton.onClick.Add(new EventDelegate(() =>
                    {
                        onClick(friendCharacterModel);
                        selectIndicatorSprite.GetComponent<Animation>().Play();
                        DeALAudio.Instance.Play("CommonUISE", "Select_Normal");
                    }));
                }
            }

            friendCharacterIcon.Initialize(resourceCache, friendCharacterModel, showSendFriendRequestButtonOnProfile);

            // The clan shown comes from the character master looked up by CharacterID, not from
            // the friend model itself.
            var characterModel = new CharacterBuilder().BuildByCharacterID(friendCharacterModel.CharacterID);
            var clanId = characterModel.ClanModel.ID;
            var clanModel = new ClanBuilder().BuildByClanID(clanId);
            clanNameLabel.text = clanModel.Name;
            clanMark.SetClanMarkByClanID(clanId);
            playerNameLabel.text = friendCharacterModel.OwnerName;
            characterNameLabel.text = friendCharacterModel.Name;
            luckLabel.text = friendCharacterModel.Luck.ToString();
            lifeLabel.text = friendCharacterModel.Life.ToString();
            atkLabel.text = friendCharacterModel.Attack.ToString();
            defLabel.text = friendCharacterModel.Defense.ToString();
            wisLabel.text = friendCharacterModel.Wisdom.ToString();

            if (friendCharacterModel != null && friendCharacterModel.CurrentCharacterTypeModel != null) {
                this.characterTypeController.ViewModel = new global::Landetix.Model.Character.CharacterType.CharacterTypeViewModel(friendCharacterModel.CurrentCharacterTypeModel);
            } else {
                this.characterTypeController.ViewModel = null;
            }

            // The bonus label is shown only for a positive bonus; a bonus of zero or less hides
            // it.
            if (0 < friendCharacterModel.LuckLifeBonus) {
                luckLifeBonusLabel.enabled = true;
                luckLifeBonusLabel.text = TeldaRel.Localize.Text.Get("friend.helper_list_cell.luck_life_bonus", friendCharacterModel.LuckLifeBonus);
            } else {
                luckLifeBonusLabel.enabled = false;
            }

            // The sprite name is built from the rank name, so a rank named A gives
            // ParameterRankIconA; MakePixelPerfect then resizes the sprite to fit that image.
            atkRankSprite.spriteName = string.Format("ParameterRankIcon{0}", friendCharacterModel.AttackRank.Name);
            atkRankSprite.MakePixelPerfect();
            defRankSprite.spriteName = string.Format("ParameterRankIcon{0}", friendCharacterModel.DefenceRank.Name);
            defRankSprite.MakePixelPerfect();
            wisRankSprite.spriteName = string.Format("ParameterRankIcon{0}", friendCharacterModel.WisdomRank.Name);
            wisRankSprite.MakePixelPerfect();
            
            // Forces YPos to read the position again, since a reused cell may now sit elsewhere in
            // the grid.
            __yPos = float.MaxValue;
            // Without a button the background goes straight to mainSprite. With a button, both its
            // normal and hover sprites are set, so a change in the button's state keeps the chosen
            // background.
            if (friendCharacterModel.IsOwnerFriend) {
                if (mainButton != null) {
                    mainButton.normalSprite = "CellBGFriend";
                    mainButton.hoverSprite = "CellBGFriend";
                } else {
                    mainSprite.spriteName = "CellBGFriend";
                }
                playerNameBGSprite.spriteName = "FrameBarFriend";
                clanMarkBGSprite.spriteName = "ClanBGFriend";
                friendMarkSprite.alpha = 1f;
                friendMarkSprite.width = VisibleFriendMarkWidth;
            } else {
                if (mainButton != null) {
                    mainButton.normalSprite = "CellBGNonFriend";
                    mainButton.hoverSprite = "CellBGNonFriend";
                } else {
                    mainSprite.spriteName = "CellBGNonFriend";
                }
                playerNameBGSprite.spriteName = "FrameBarNonFriend";
                clanMarkBGSprite.spriteName = "ClanBGNonFriend";
                friendMarkSprite.alpha = 0;
                friendMarkSprite.width = InvisibleFriendMarkWidth;
            }

            if (isSelected) {
                selectIndicatorSprite.alpha = VisibleIndicatorAlpha;
            } else {
                HideSelectIndicator();
            }
        }

        public void ClearCurrentButtonEvent()
        {
            if (mainButton != null) {
                mainButton.onClick.Clear();
            }
        }

        /// <summary>
        /// Stops the indicator's animation first, then leaves the sprite at alpha 0.01 rather than
        /// 0.
        /// </summary>
        public void HideSelectIndicator()
        {
            selectIndicatorSprite.GetComponent<Animation>().Stop();
            selectIndicatorSprite.alpha = 0.01f;
        }

        /// <summary>
        /// Plays the named clip on this cell's Animation through FriendUtil's coroutine. Unity
        /// cannot start a coroutine on an inactive object, so in that case the clip is skipped and
        /// onFinish is called at once.
        /// </summary>
        public void PlayAnimation(string animationName, System.Action onFinish = null)
        {
            if (this.gameObject.activeInHierarchy) {
                StartCoroutine(FriendUtil.PlayAnimWithCallback(this.GetComponent<Animation>(), animationName, onFinish));
            } else if (onFinish != null) {
                onFinish();
            }
        }
    }
}
