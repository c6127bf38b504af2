/*
 * Runs a profile screen that shows either the player's own profile or another player's profile,
 * built from a ProfileUserModel that is passed to a set of sub-controllers for name, state, grade,
 * character, message board, selection, dictionary and rank. The caller must call Initialize before
 * Open: Initialize stores the model and the popup parent, and leaves the screen at alpha 0, and
 * Open fades it in. Every screen change follows the same pattern: check the current state on
 * stateController, start a coroutine that blocks touches under touchGuardKey, play the clips, wait
 * for them, set the new state and release the guard. popupObject holds whichever city popup is
 * currently shown, and each transition closes it first and waits for its OnDialogClosed callback
 * to clear the field. On another player's profile, the add/remove blacklist buttons appear only
 * after the message board reports that its communication has finished.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Trophy.Controller;
using Landetix.GameComponent.Profile.Controller;
using Landetix.Model.Profile;
using Landetix.GameComponent.City;
using Landetix.Model.Friend;
using Landetix.GameComponent.Bbs;
using Landetix.GameComponent.Common.Sound;
using Landetix.Library.Resource;
using TeldaRel.Scene;

namespace Landetix.GameComponent.Profile
{
    /// <summary>
    /// Registered with HistoryManager as a back-key target after opening; the back key (Back) and
    /// the on-screen back button both go through Close.
    /// </summary>
    public class ProfileController : GameBehaviour, IBackKeyAcceptable
    {
        [SerializeField] private ProfileNameController nameController = null;
        [SerializeField] private ProfileParametersController parametersController = null;
        [SerializeField] private ProfileAnimationController animController = null;
        [SerializeField] private ProfileStateController stateController = null;
        [SerializeField] private ProfileGradeController gradeController = null;
        [SerializeField] private ProfileCharacterController characterController = null;
        [SerializeField] private ProfileMessageBoardController messageBoardController = null;
        [SerializeField] private ProfileCharacterSelectionController selectionController = null;
        [SerializeField] private ProfileCharacterDictionaryController dictionaryController = null;
        [SerializeField] private ProfileUIFavoriteTrophy profileUIFavoriteTrophy = null;
        [SerializeField] private TrophyListController trophyListController = null;
        /// <summary>
        /// Disabled on another player's profile so the trophy list cannot be opened there.
        /// </summary>
        [SerializeField] private Collider trophyListButtonCollier = null;
        /// <summary>
        /// Shown on the own profile only when there are no favorite trophies; always disabled for
        /// other players.
        /// </summary>
        [SerializeField] private UILabel noFavoriteTrophyLabel = null;
        [SerializeField] private ProfileRankController rankController = null;
        
        [SerializeField] private GameObject headerObject = null;
        [SerializeField] private GameObject characterObject = null;
        [SerializeField] private GameObject characterParameterObject = null;
        [SerializeField] private GameObject characterNameObject = null;
        [SerializeField] private GameObject clanObject = null;
        [SerializeField] private GameObject boardObject = null;
        [SerializeField] private GameObject messageBoardObject = null;

        [SerializeField] private GameObject backButtonObject = null;
        [SerializeField] private GameObject bottomButtonsObject = null;
        [SerializeField] private GameObject leftButtonObject = null;
        [SerializeField] private GameObject rightButtonObject = null;
        [SerializeField] private GameObject trophyButtonObject = null;
        [SerializeField] private GameObject footerBaseObject = null;
        [SerializeField] private GameObject topPanelObject = null;
        [SerializeField] private GameObject bottomPanelObject = null;
        [SerializeField] private GameObject addToBlacklistButtonObject = null;
        [SerializeField] private GameObject deleteFromBlacklistButtonObject = null;
        /// <summary>
        /// Plays the clips named by showBlacklistBtnAnmName and hideBlacklistBtnAnmName to slide
        /// the add/remove blacklist buttons in and out.
        /// </summary>
        [SerializeField] private Animation blacklistButtonAniamtion = null;
        /// <summary>
        /// Its material is replaced by a copy in SetBackgroundFilterTexture, and
        /// backgroundFilterAnimation fades it in Open and out in Close.
        /// </summary>
        [SerializeField] private UITexture backgroundFilterTexture = null;
        [SerializeField] private Animation backgroundFilterAnimation = null;

        /// <summary>
        /// Spawned fresh under this transform on each blacklist button click.
        /// </summary>
        [SerializeField] private GameObject prefabBlacklistDialog = null;
        /// <summary>
        /// Spawned once for the yes/no question and again for the completion message in both the
        /// add and remove flows.
        /// </summary>
        [SerializeField] private GameObject prefabBlacklistConfirmDialog = null;

        /// <summary>
        /// Guard key shared by every transition coroutine; each one guards at its start and
        /// unguards at its end, or in a popup's opened callback.
        /// </summary>
        private readonly string touchGuardKey = "ProfileController.Guard";
        /// <summary>
        /// Separate key for the loading guard in Initialize, which is released only in the server
        /// initializer's callback.
        /// </summary>
        private readonly string touchGuardKeyLoading = "ProfileController.GuardLoading";
        private readonly string showBlacklistBtnAnmName = "ShowBlacklistBtn";
        private readonly string hideBlacklistBtnAnmName = "HideBlacklistBtn";
        /// <summary>
        /// Parent object for the city popups: the object holding the nearest UIPanel above this
        /// controller, set in Initialize.
        /// </summary>
        private GameObject popupOffset = null;
        /// <summary>
        /// The popup currently on screen, or null when the main profile view is shown; set in a
        /// popup's OnDialogOpened and cleared in its OnDialogClosed.
        /// </summary>
        private GameObject popupObject = null;
        /// <summary>
        /// Created in InitializePopups only for the own profile; stays null otherwise.
        /// </summary>
        private GameObject popupNationalPower = null;
        private GameObject popupFacilityUnlock = null;
        /// <summary>
        /// Both callbacks start as empty lambdas so they can be invoked without a null check even
        /// when nobody has subscribed.
        /// </summary>
        public Action OnClosed = () => { };
        public Action OnJumpToCharacterDictionary = () => { };
        private ProfileUserModel profileUserModel = null;
        /// <summary>
        /// Player IDs returned by the profile initializer; reset to null while a fetch is pending
        /// and replaced by an empty set when the callback passes null.
        /// </summary>
        public HashSet<uint> FriendPlayerIDSet { get; private set; }

        /// <summary>
        /// Opens the profile for the local player by building the model from the player's own info,
        /// with no ShowType flags.
        /// </summary>
        public void Initialize()
        {
            ProfileUserModelBuilder bulider = new ProfileUserModelBuilder();
            ProfileUserModel profileUserModel = bulider.BuildByOwnInfo();
            Initialize(profileUserModel, 0u);
        }

        /// <summary>
        /// Builds the model from another player's character model and forwards the ShowType flags
        /// unchanged.
        /// </summary>
        public void Initialize(FriendCharacterModel characterModel, uint nFlag = 0)
        {
            ProfileUserModelBuilder bulider = new ProfileUserModelBuilder();
            ProfileUserModel userModel = bulider.BuildByFrindCharacterModel(characterModel);
            Initialize(userModel, nFlag);
        }
        
        /// <summary>
        /// Stores the model, starts the screen invisible, initializes each sub-controller with the
        /// same model, and creates the popups. For another player it also starts a server fetch,
        /// which later re-initializes the grade, dictionary, favorite trophy and rank views with
        /// the returned model.
        /// </summary>
        public void Initialize(ProfileUserModel profileUserModel, uint nFlag = 0)
        {
            // Alpha 0 keeps the screen hidden until OpenAnimation sets it back to 1.
            AnimatedAlpha animAlpha = GetComponent<AnimatedAlpha>();
            animAlpha.alpha = 0;

            // Must be set before InitializePopups, which adds the popup instances as children of
            // this object.
            popupOffset = transform.GetComponentInParent<UIPanel>().gameObject;
            this.profileUserModel = profileUserModel;
            stateController.Initialize(this.profileUserModel);
            nameController.Initialize(this.profileUserModel, nFlag);
            characterController.Initialize(this.profileUserModel);
            gradeController.Initialize(this.profileUserModel);
            messageBoardController.Initialize(this, this.profileUserModel);
            selectionController.Initialize(this.profileUserModel);
            dictionaryController.Initialize(this.profileUserModel);
            rankController.Initialize(this.profileUserModel);
           
            // Runs after profileUserModel is assigned because InitializePopups reads IsOwn from
            // the field.
            InitializePopups();

            if (profileUserModel.IsOwn)
            {
                // The own profile already holds its favorite trophies, so no server request is
                // made for them.
                profileUIFavoriteTrophy.Initialize(this.profileUserModel.UserFavoriteTrophyDataEntries);
                noFavoriteTrophyLabel.enabled = this.profileUserModel.UserFavoriteTrophyDataEntries.Count == 0;
            }
            else
            {
                //フレンド申請ボタンの表示／非表示をサーバから取得
                TouchGuardManager.Guard(touchGuardKeyLoading);
                // The loading indicator and the loading guard stay up until the initializer
                // callback below closes and releases them.
                LoadingIndicator loading = LoadingIndicator.Open(null, false, LoadingIndicatorTextType.Communicating);
                // Set only when the caller asked for the friend request button to be decided on
                // load; it tells the initializer whether to return the friend ID set.
                bool shouldGetFriends = false;

                // [A・BBS]相手フレンド欄で「フレンド登録」→「キャンセル」→「フレンド申請」→「申請を取り消す」すると、
                // 相手のフレンド欄に数秒間自分が入る。
                if ((nFlag & (uint)ShowType.ShowOrHideFriendRequestButtonOnInitialize) != 0)
                {
                    // Cleared so that readers see null, not stale IDs, while the new set is
                    // loading.
                    FriendPlayerIDSet = null;
                    shouldGetFriends = true;
                }

                // The callback receives the refreshed user model and, if requested, the friend ID
                // set. It must close the loading indicator and unguard, because nothing else does.
                StartCoroutine(
                    this.profileUserModel.GetInitializer(
                    (userModel, friendPlayerIDSet) =>
                    {
                        gradeController.Initialize(userModel);
                        dictionaryController.Initialize(userModel);
                        profileUIFavoriteTrophy.Initialize(userModel.UserFavoriteTrophyDataEntries);
                        rankController.Initialize(userModel);
                        if (shouldGetFriends && (friendPlayerIDSet != null))
                        {
                            // Drops the "decide on load" bit and keeps the rest, for example nFlag
                            // = 3 gives 3 & ~2 = 1, and nFlag = 2 gives 0.
                            uint flagBit = nFlag & (~(uint)ShowType.ShowOrHideFriendRequestButtonOnInitialize);
                            // If this profile's player ID is in the returned set, bit 0 is added
                            // so the name view hides the friend request button: from nFlag = 2
                            // this yields 1, and without a match it stays 0.
                            if (friendPlayerIDSet.Contains(userModel.PlayerID))
                                flagBit |= (uint)ShowType.HideFriendRequestButton;

                            nameController.Initialize(this.profileUserModel, flagBit);
                        }

                        // Always leaves a non-null set after loading, even when no set was
                        // requested or returned.
                        FriendPlayerIDSet = friendPlayerIDSet ?? new HashSet<uint>();

                        loading.Close();
                        TouchGuardManager.Unguard(touchGuardKeyLoading);
                    }
                    , shouldGetFriends)
                    );

                // Another player's favorites cannot be edited here, so the empty label and the
                // trophy list button are turned off.
                noFavoriteTrophyLabel.enabled = false;
                trophyListButtonCollier.enabled = false;
            }

            SetBackgroundFilterTexture();

            // Brings this object forward first, then its top and bottom panels, so they end up in
            // front of other UI.
            Landetix.GameComponent.Common.UI.UIMisc.ToForefront(gameObject, false);
            Landetix.GameComponent.Common.UI.UIMisc.ToForefront(topPanelObject, false);
            Landetix.GameComponent.Common.UI.UIMisc.ToForefront(bottomPanelObject, false);
        }

        /// <summary>
        /// For the own profile only, loads the national power and facility unlock popup prefabs,
        /// adds one instance of each under popupOffset, and hides each one at alpha 0. Each call
        /// adds new instances, and the facility unlock list is built once here, before it is ever
        /// opened.
        /// </summary>
        public void InitializePopups()
        {
            if (profileUserModel.IsOwn)
            {
                GameObject objPopup = Resources.Load("Prefabs/Profile/CityNationalPowerPopup", typeof(GameObject)) as GameObject;
                GameObject objChild = NGUITools.AddChild(popupOffset, objPopup);
                AnimatedAlpha animAlpha = objChild.GetComponent<AnimatedAlpha>();
                animAlpha.alpha = 0;
                popupNationalPower = objChild;

                GameObject objPopup2 = Resources.Load("Prefabs/Profile/CityFacilityUnlockPopup", typeof(GameObject)) as GameObject;
                GameObject objChild2 = NGUITools.AddChild(popupOffset, objPopup2);
                AnimatedAlpha animAlpha2 = objChild2.GetComponent<AnimatedAlpha>();
                animAlpha2.alpha = 0;
                CityFacilityUnlockPopup unlock = objChild2.GetComponent<CityFacilityUnlockPopup>();
                unlock.BuildUnlockList();
                popupFacilityUnlock = objChild2;
            }
        }

        /// <summary>
        /// Gives the background filter a private copy of its material, with the city UI background
        /// as its main texture and the background mask as "_MaskTex". Because it uses a copy, the
        /// original material is left untouched. Nothing happens when the texture or its material is
        /// null.
        /// </summary>
        private void SetBackgroundFilterTexture()
        {
            if (backgroundFilterTexture != null && backgroundFilterTexture.material != null)
            {
                Material copy = new Material(backgroundFilterTexture.material);
                copy.mainTexture = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>(Path.City.UIBackground());
                copy.SetTexture("_MaskTex", TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>(Path.City.UIBackgroundMask()));
                backgroundFilterTexture.material = copy;
            }
        }

        /// <summary>
        /// Back-key entry point; behaves exactly like the back button.
        /// </summary>
        public void Back()
        {
            Close();
        }

        /// <summary>
        /// Name editing is allowed only from the Character state on the player's own profile; other
        /// states ignore the click.
        /// </summary>
        public void OnChangeName()
        {
            if (stateController.GetState() == ProfileState.Character && stateController.GetUserState() == ProfileUserState.Own)
            {
                StartCoroutine(OpenChangeNameAnimation());
            }
        }

        /// <summary>
        /// Sets closeChangename before opening the editor so that closing the editor runs
        /// CloseChangeNameAnimation. The state becomes ChangeName only after the board expansion
        /// has finished.
        /// </summary>
        private IEnumerator OpenChangeNameAnimation()
        {
            // タッチガードON
            TouchGuardManager.Guard(touchGuardKey);

            nameController.closeChangename = () =>
                StartCoroutine(CloseChangeNameAnimation());

            nameController.OnChangeName();

            yield return StartCoroutine(OpenBoardAnimation());
            stateController.SetState(ProfileState.ChangeName);

            // タッチガードOFF
            TouchGuardManager.Unguard(touchGuardKey);
        }

        /// <summary>
        /// Reverses OpenChangeNameAnimation: shrinks the board back, then returns to the Character
        /// state.
        /// </summary>
        private IEnumerator CloseChangeNameAnimation()
        {
            // タッチガードON
            TouchGuardManager.Guard(touchGuardKey);

            yield return StartCoroutine(CloseBoardAnimation());
            stateController.SetState(ProfileState.Character);

            // タッチガードOFF
            TouchGuardManager.Unguard(touchGuardKey);
        }

        /// <summary>
        /// Only another player's profile in the Character state can start a friend request.
        /// </summary>
        public void OnRequestFriend()
        {
            if (stateController.GetState() == ProfileState.Character && stateController.GetUserState() == ProfileUserState.Other)
            {
                StartCoroutine(OpenRequestFriendAnimation());
            }
        }

        /// <summary>
        /// Hides the blacklist buttons, switches the button layout, and fades out the back button
        /// and main content before the name controller shows the request UI. The close hook is set
        /// after the fade, so it runs CloseRequestFriendAnimation when the request UI closes.
        /// </summary>
        private IEnumerator OpenRequestFriendAnimation()
        {
            // タッチガードON
            TouchGuardManager.Guard(touchGuardKey);

            HideBlacklistButton();
            stateController.UpdateButton(ProfileState.ChangeCharacter);
            Animation animBackButton = backButtonObject.GetComponent<Animation>();
            animBackButton.Play("Fadeout");
            yield return StartCoroutine(animController.StartAnimation("Fadeout"));

            nameController.closeChangename = () =>
                StartCoroutine(CloseRequestFriendAnimation());

            nameController.OnRequestFriend();

            // タッチガードOFF
            TouchGuardManager.Unguard(touchGuardKey);
        }

        /// <summary>
        /// Fades the back button and content back in and restores the Character button layout.
        /// ShowBlacklistButton is started without waiting, so the guard is released at once even
        /// while the message board is still communicating.
        /// </summary>
        private IEnumerator CloseRequestFriendAnimation()
        {
            // タッチガードON
            TouchGuardManager.Guard(touchGuardKey);

            Animation animBackButton = backButtonObject.GetComponent<Animation>();
            animBackButton.Play("Fadein");
            yield return StartCoroutine(animController.StartAnimation("Fadein"));
            stateController.UpdateButton(ProfileState.Character);
            StartCoroutine(ShowBlacklistButton());

            // タッチガードOFF
            TouchGuardManager.Unguard(touchGuardKey);
        }

        /// <summary>
        /// Returns to the main character view and does nothing when the view is already in
        /// Character state.
        /// </summary>
        public void OnClickOwnerInfoButton()
        {
            if (stateController.GetState() != ProfileState.Character)
            {
                StartCoroutine(OwnerInfoAnimation());
            }
        }

        /// <summary>
        /// If a popup is open, it is reactivated, given "OpenFromR", and closed, and the coroutine
        /// polls every frame until OnDialogClosed clears popupObject. Only then does the main
        /// content fade back in and the state return to Character.
        /// </summary>
        private IEnumerator OwnerInfoAnimation()
        {
            // タッチガードON
            TouchGuardManager.Guard(touchGuardKey);

            stateController.UpdateButton(ProfileState.Character);

            if (popupObject != null)
            {
                popupObject.SetActive(true);
                CityDialogBase popup = popupObject.GetComponent<CityDialogBase>();
                popup.OpenAnimationName = "OpenFromR";
                popup.OnDialogClosed = () =>
                {
                    popupObject = null;
                };
                popup.Close();
                while (popupObject != null)
                {
                    yield return 0;
                }
            }
            yield return StartCoroutine(animController.StartAnimation("Fadein"));
            stateController.SetState(ProfileState.Character);

            // タッチガードOFF
            TouchGuardManager.Unguard(touchGuardKey);
        }

        /// <summary>
        /// Ignored while the national power popup is already the current state.
        /// </summary>
        public void OnClickNationalPowerButton()
        {
            if (stateController.GetState() != ProfileState.NationalPower)
            {
                StartCoroutine(NationalPowerAnimation());
            }
        }

        /// <summary>
        /// When coming from another popup, that popup is closed and awaited; when coming from the
        /// main view, the main content fades out instead. The guard is released in OnDialogOpened,
        /// not at the end of the coroutine, so touches stay blocked until the new popup has
        /// finished opening.
        /// </summary>
        private IEnumerator NationalPowerAnimation()
        {
            // タッチガードON
            TouchGuardManager.Guard(touchGuardKey);

            stateController.UpdateButton(ProfileState.NationalPower);

            if (popupObject != null)
            {
                popupObject.SetActive(true);
                CityDialogBase popup = popupObject.GetComponent<CityDialogBase>();
                popup.OnDialogClosed = () =>
                {
                    popupObject = null;
                };
                popup.Close();
                while (popupObject != null)
                {
                    yield return 0;
                }
            }
            else
            {
                yield return StartCoroutine(animController.StartAnimation("Fadeout"));
            }

            GameObject go = popupNationalPower;
            go.SetActive(true);
            {
                CityDialogBase popup = go.GetComponent<CityDialogBase>();
                // The state is still the previous one at this point, so coming from Character
                // opens from the right and coming from another popup opens from the left.
                if (stateController.GetState() == ProfileState.Character)
                {
                    popup.OpenAnimationName = "OpenFromR";
                }
                else
                {
                    popup.OpenAnimationName = "OpenFromL";
                }
                popup.OnDialogOpened = () =>
                {
                    // popupObject is set only once the dialog is fully open, so later transitions
                    // see it only after that.
                    popupObject = go;
                    stateController.SetState(ProfileState.NationalPower);

                    // タッチガードOFF
                    TouchGuardManager.Unguard(touchGuardKey);
                };
                popup.Open();
            }
        }

        /// <summary>
        /// Ignored while the facility unlock list is already the current state.
        /// </summary>
        public void OnClickFacilityUnlock()
        {
            if (stateController.GetState() != ProfileState.UnlockList)
            {
                StartCoroutine(FacilityUnlockAnimation());
            }
        }

        /// <summary>
        /// Same flow as NationalPowerAnimation, except that the new popup keeps its own open
        /// animation name and the popup being closed is given "OpenFromL".
        /// </summary>
        private IEnumerator FacilityUnlockAnimation()
        {
            // タッチガードON
            TouchGuardManager.Guard(touchGuardKey);

            stateController.UpdateButton(ProfileState.UnlockList);

            if (popupObject != null)
            {
                popupObject.SetActive(true);
                CityDialogBase popup = popupObject.GetComponent<CityDialogBase>();
                popup.OpenAnimationName = "OpenFromL";
                popup.OnDialogClosed = () =>
                {
                    popupObject = null;
                };
                popup.Close();
                while (popupObject != null)
                {
                    yield return 0;
                }
            }
            else
            {
                yield return StartCoroutine(animController.StartAnimation("Fadeout"));
            }

            GameObject go = popupFacilityUnlock;
            go.SetActive(true);
            {
                CityDialogBase popup = go.GetComponent<CityDialogBase>();
                popup.OnDialogOpened = () =>
                {
                    popupObject = go;
                    stateController.SetState(ProfileState.UnlockList);

                    // タッチガードOFF
                    TouchGuardManager.Unguard(touchGuardKey);
                };
                popup.Open();
            }
        }

        /// <summary>
        /// The trophy editor can be opened only from the Character state.
        /// </summary>
        public void OnClickChangeTrophy()
        {
            if (stateController.GetState() == ProfileState.Character)
            {
                StartCoroutine(OpenChangeTrophyAnimation());
            }
        }

        /// <summary>
        /// Fades out the bottom buttons, back button and main content, then opens the trophy list
        /// with two callbacks. The first sets the Trophy state and releases the guard once the list
        /// is open. The second reloads the favorite trophies from the model, redraws them and the
        /// empty label, and then plays the close animation.
        /// </summary>
        private IEnumerator OpenChangeTrophyAnimation()
        {
            // タッチガードON
            TouchGuardManager.Guard(touchGuardKey);

            stateController.UpdateButton(ProfileState.Trophy);

            Animation animBottomButtons = bottomButtonsObject.GetComponent<Animation>();
            Animation animBackButton = backButtonObject.GetComponent<Animation>();

            animBottomButtons.Play("Fadeout");
            animBackButton.Play("Fadeout");

            yield return StartCoroutine(animController.StartAnimation("Fadeout"));

            trophyListController.OpenList(() =>
                {
                    stateController.SetState(ProfileState.Trophy);

                    // タッチガードOFF
                    TouchGuardManager.Unguard(touchGuardKey);
                },
                () =>
                {
                    profileUserModel.RefreshUserFavoriteTrophyDataEntries();
                    profileUIFavoriteTrophy.Initialize(profileUserModel.UserFavoriteTrophyDataEntries);
                    noFavoriteTrophyLabel.enabled = profileUserModel.UserFavoriteTrophyDataEntries.Count == 0;

                    StartCoroutine(CloseChangeTrophyAnimation());
                });
        }

        /// <summary>
        /// Fades the buttons and main content back in, then returns to the Character state.
        /// </summary>
        private IEnumerator CloseChangeTrophyAnimation()
        {
            // タッチガードON
            TouchGuardManager.Guard(touchGuardKey);

            Animation animBottomButtons = bottomButtonsObject.GetComponent<Animation>();
            Animation animBackButton = backButtonObject.GetComponent<Animation>();

            animBottomButtons.Play("Fadein");
            animBackButton.Play("Fadein");

            yield return StartCoroutine(animController.StartAnimation("Fadein"));
            stateController.SetState(ProfileState.Character);

            // タッチガードOFF
            TouchGuardManager.Unguard(touchGuardKey);
        }

        /// <summary>
        /// Changing the character is allowed only from the Character state.
        /// </summary>
        public void OnClickChangeCharacter()
        {
            if (stateController.GetState() == ProfileState.Character)
            {
                StartCoroutine(OpenChangeCharacterAnimation());
            }
        }

        /// <summary>
        /// Sets OnCloseStart before starting the change so that closing the character picker runs
        /// CloseChangeCharacterAnimation. It uses the same board expansion as name editing.
        /// </summary>
        private IEnumerator OpenChangeCharacterAnimation()
        {
            // タッチガードON
            TouchGuardManager.Guard(touchGuardKey);

            characterController.OnCloseStart = () =>
                StartCoroutine(CloseChangeCharacterAnimation());

            characterController.OnChangeCharacter();

            yield return StartCoroutine(OpenBoardAnimation());
            stateController.SetState(ProfileState.ChangeCharacter);

            // タッチガードOFF
            TouchGuardManager.Unguard(touchGuardKey);
        }

        /// <summary>
        /// Mirrors CloseChangeNameAnimation, but for the character picker.
        /// </summary>
        private IEnumerator CloseChangeCharacterAnimation()
        {
            // タッチガードON
            TouchGuardManager.Guard(touchGuardKey);

            yield return StartCoroutine(CloseBoardAnimation());
            stateController.SetState(ProfileState.Character);

            // タッチガードOFF
            TouchGuardManager.Unguard(touchGuardKey);
        }

        /// <summary>
        /// Shared by name editing and character changing. It expands the character, parameters,
        /// name, clan and board, and fades out the header, message board and every button. It waits
        /// only on the header, board and message board clips, so the other clips may still be
        /// playing when it returns.
        /// </summary>
        private IEnumerator OpenBoardAnimation()
        {
            Animation animHeader = headerObject.GetComponent<Animation>();
            Animation animCharacter = characterObject.GetComponent<Animation>();
            Animation animCharaParameter = characterParameterObject.GetComponent<Animation>();
            Animation animCharaName = characterNameObject.GetComponent<Animation>();
            Animation animBoard = boardObject.GetComponent<Animation>();
            Animation animMessegeBoard = messageBoardObject.GetComponent<Animation>();
            Animation animBottomButtons = bottomButtonsObject.GetComponent<Animation>();
            Animation animBackButton = backButtonObject.GetComponent<Animation>();
            Animation animLeftButton = leftButtonObject.GetComponent<Animation>();
            Animation animRightButton = rightButtonObject.GetComponent<Animation>();
            Animation animTrophyButton = trophyButtonObject.GetComponent<Animation>();
            Animation animClan = clanObject.GetComponent<Animation>();

            animHeader.Play("Fadeout");
            animCharacter.Play("ExpandChangeName");
            animCharaParameter.Play("ExpandChangeName");
            animCharaName.Play("ExpandChangeName");
            animClan.Play("ExpandChangeName");
            animBoard.Play("ExpandChangeName");
            animMessegeBoard.Play("Fadeout");
            animLeftButton.Play("Fadeout");
            animRightButton.Play("Fadeout");
            animTrophyButton.Play("Fadeout");
            animBottomButtons.Play("Fadeout");
            animBackButton.Play("Fadeout");

            while (animHeader.isPlaying || animBoard.isPlaying || animMessegeBoard.isPlaying)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Exact inverse of OpenBoardAnimation, with the same three clips awaited.
        /// </summary>
        private IEnumerator CloseBoardAnimation()
        {
            Animation animHeader = headerObject.GetComponent<Animation>();
            Animation animCharacter = characterObject.GetComponent<Animation>();
            Animation animCharaParameter = characterParameterObject.GetComponent<Animation>();
            Animation animCharaName = characterNameObject.GetComponent<Animation>();
            Animation animBoard = boardObject.GetComponent<Animation>();
            Animation animMessegeBoard = messageBoardObject.GetComponent<Animation>();
            Animation animBottomButtons = bottomButtonsObject.GetComponent<Animation>();
            Animation animBackButton = backButtonObject.GetComponent<Animation>();
            Animation animLeftButton = leftButtonObject.GetComponent<Animation>();
            Animation animRightButton = rightButtonObject.GetComponent<Animation>();
            Animation animTrophyButton = trophyButtonObject.GetComponent<Animation>();
            Animation animClan = clanObject.GetComponent<Animation>();

            animHeader.Play("Fadein");
            animCharacter.Play("ShrinkChangeName");
            animCharaParameter.Play("ShrinkChangeName");
            animCharaName.Play("ShrinkChangeName");
            animClan.Play("ShrinkChangeName");
            animBoard.Play("ShrinkChangeName");
            animMessegeBoard.Play("Fadein");
            animLeftButton.Play("Fadein");
            animRightButton.Play("Fadein");
            animTrophyButton.Play("Fadein");
            animBottomButtons.Play("Fadein");
            animBackButton.Play("Fadein");

            while (animHeader.isPlaying || animBoard.isPlaying || animMessegeBoard.isPlaying)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Does nothing on the own profile or without a message board controller. Otherwise it
        /// waits frame by frame until the board's communication is over, activates exactly one of
        /// the add/remove buttons according to IsBlacklisted, and plays the show clip.
        /// </summary>
        private IEnumerator ShowBlacklistButton()
        {
            if (profileUserModel.IsOwn) { yield break; }
            if (messageBoardController == null) { yield break; }
            while (!messageBoardController.IsCommunicationOver) { yield return null; }

            if (messageBoardController.IsBlacklisted)
            {
                addToBlacklistButtonObject.SetActive(false);
                deleteFromBlacklistButtonObject.SetActive(true);
            }
            else
            {
                addToBlacklistButtonObject.SetActive(true);
                deleteFromBlacklistButtonObject.SetActive(false);
            }

            blacklistButtonAniamtion.Play(showBlacklistBtnAnmName);
        }

        /// <summary>
        /// Only plays the hide clip; the buttons' active flags are left as they are.
        /// </summary>
        private void HideBlacklistButton()
        {
            blacklistButtonAniamtion.Play(hideBlacklistBtnAnmName);
        }

        /// <summary>
        /// Opens the blacklist dialog without a close-button callback.
        /// </summary>
        public void OnBlacklistButtonClick()
        {
            OpenBlacklistDialog();
        }

        /// <summary>
        /// Spawns a new dialog under this transform and brings it forward, then initializes it,
        /// sets the optional close callback, and opens it.
        /// </summary>
        private void OpenBlacklistDialog(Action onCloseButtonClickAction = null)
        {
            GameObject objBlacklistDialog = BbsUtil.SpawnPrefab(prefabBlacklistDialog, this.transform);
            UIMisc.ToForefront(objBlacklistDialog, false);
            BlacklistDialog blacklistDialog = objBlacklistDialog.GetComponent<BlacklistDialog>();

            blacklistDialog.Initialize();
            blacklistDialog.OnCloseButtonClickAcion = onCloseButtonClickAction;
            blacklistDialog.Open();
        }

        /// <summary>
        /// Asks for confirmation before blacklisting this profile's player. On yes it hides the
        /// buttons and calls AddToBlacklist with two callbacks. onComplete shows an "Added" dialog
        /// whose confirm refreshes the message board and shows the buttons again; the other
        /// callback only shows the buttons again.
        /// </summary>
        public void OnAddToBlacklistButtonClick()
        {
            GameObject objBlacklistConfirmDialog = BbsUtil.SpawnPrefab(prefabBlacklistConfirmDialog, this.transform);
            UIMisc.ToForefront(objBlacklistConfirmDialog, false);
            BlacklistConfirmDialog blacklistConfirmDialog = 
                objBlacklistConfirmDialog.GetComponent<BlacklistConfirmDialog>();
            blacklistConfirmDialog.Initialize(
                BlacklistConfirmDialog.Type.Add,
                (int)profileUserModel.PlayerID,
                profileUserModel.FriendCharacterModel.OwnerName);

            blacklistConfirmDialog.OnYesAction = () =>
                {
                    HideBlacklistButton();

                    Action onComplete = () =>
                    {
                        GameObject objCompleteDialog = BbsUtil.SpawnPrefab(prefabBlacklistConfirmDialog, this.transform);
                        UIMisc.ToForefront(objCompleteDialog, false);
                        BlacklistConfirmDialog blacklistCompleteDialog = objCompleteDialog.GetComponent<BlacklistConfirmDialog>();
                        blacklistCompleteDialog.Initialize(
                            BlacklistConfirmDialog.Type.Added,
                            (int)profileUserModel.PlayerID,
                            profileUserModel.FriendCharacterModel.OwnerName);

                        blacklistCompleteDialog.OnConfirmAction = () =>
                        {
                            messageBoardController.Refresh();
                            // Started after the refresh, so the buttons wait until the message
                            // board has finished communicating and then reflect the new blacklist
                            // state.
                            StartCoroutine(ShowBlacklistButton());
                        };
                        blacklistCompleteDialog.Open();
                    };

                    BbsComCaller bbsComCaller = TeldaRel.Singleton<BbsComCaller>.Instance;
                    bbsComCaller.AddToBlacklist((int)profileUserModel.PlayerID, profileUserModel.FriendCharacterModel.OwnerName, onComplete, () => StartCoroutine(ShowBlacklistButton()), this.transform);
                };

            blacklistConfirmDialog.Open();
        }

        /// <summary>
        /// Same flow as adding, with the Remove/Removed dialog types. RemoveFromBlacklist takes
        /// only onComplete, so the buttons reappear only through the completion dialog's confirm.
        /// </summary>
        public void OnDeleteFromBlacklistButtonClick()
        {
            GameObject objBlacklistConfirmDialog = BbsUtil.SpawnPrefab(prefabBlacklistConfirmDialog, this.transform);
            UIMisc.ToForefront(objBlacklistConfirmDialog, false);
            BlacklistConfirmDialog blacklistConfirmDialog = objBlacklistConfirmDialog.GetComponent<BlacklistConfirmDialog>();
            blacklistConfirmDialog.Initialize(
                BlacklistConfirmDialog.Type.Remove,
                (int)profileUserModel.PlayerID,
                profileUserModel.FriendCharacterModel.OwnerName);

            blacklistConfirmDialog.OnYesAction = () =>
                {
                    HideBlacklistButton();

                    Action onComplete = () =>
                    {
                        GameObject objCompleteDialog = BbsUtil.SpawnPrefab(prefabBlacklistConfirmDialog, this.transform);
                        UIMisc.ToForefront(objCompleteDialog, false);
                        BlacklistConfirmDialog blacklistCompleteDialog = objCompleteDialog.GetComponent<BlacklistConfirmDialog>();
                        blacklistCompleteDialog.Initialize(
                            BlacklistConfirmDialog.Type.Removed,
                            (int)profileUserModel.PlayerID,
                            profileUserModel.FriendCharacterModel.OwnerName);

                        blacklistCompleteDialog.OnConfirmAction = () =>
                        {
                            messageBoardController.Refresh();
                            StartCoroutine(ShowBlacklistButton());
                        };
                        blacklistCompleteDialog.Open();
                    };

                    BbsComCaller bbsComCaller = TeldaRel.Singleton<BbsComCaller>.Instance;
                    bbsComCaller.RemoveFromBlacklist((int)profileUserModel.PlayerID, onComplete);
                };

            blacklistConfirmDialog.Open();
        }

        /// <summary>
        /// Acts as a toggle: from Character it plays the select sound and expands the board, from
        /// MessageBoard it shrinks it, and any other state ignores the click.
        /// </summary>
        public void OnClickMessageBoard()
        {
            if (stateController.GetState() == ProfileState.Character)
            {
                TeldaRel.Singleton<DeALAudio>.Instance.Play("CommonUISE", "Select_Normal", null);
                StartCoroutine(OpenMessageBoardAnimation());
            }
            else if (stateController.GetState() == ProfileState.MessageBoard)
            {
                StartCoroutine(CloseMessageBoardAnimation());
            }
        }

        /// <summary>
        /// Waits for the message board's BeforeExpand first, then plays the expand and fade clips.
        /// It calls Expand while the clips run and Expanded after the board clip stops, and sets
        /// the MessageBoard state last.
        /// </summary>
        private IEnumerator OpenMessageBoardAnimation()
        {
            // タッチガードON
            TouchGuardManager.Guard(touchGuardKey);

            yield return StartCoroutine(messageBoardController.BeforeExpand());

            Animation animHeader = headerObject.GetComponent<Animation>();
            Animation animCharacter = characterObject.GetComponent<Animation>();
            Animation animCharaParameter = characterParameterObject.GetComponent<Animation>();
            Animation animCharaName = characterNameObject.GetComponent<Animation>();
            Animation animClan = clanObject.GetComponent<Animation>();
            Animation animBoard = boardObject.GetComponent<Animation>();
            Animation animBottomButtons = bottomButtonsObject.GetComponent<Animation>();
            Animation animBackButton = backButtonObject.GetComponent<Animation>();
            Animation animLeftButton = leftButtonObject.GetComponent<Animation>();
            Animation animRightButton = rightButtonObject.GetComponent<Animation>();
            Animation animTrophyButton = trophyButtonObject.GetComponent<Animation>();

            animHeader.Play("ExpandMessageBoard");
            animCharacter.Play("Fadeout");
            animCharaParameter.Play("Fadeout");
            animCharaName.Play("Fadeout");
            animClan.Play("Fadeout");
            animBoard.Play("ExpandMessageBoard");
            animLeftButton.Play("Fadeout");
            animRightButton.Play("Fadeout");
            animTrophyButton.Play("Fadeout");
            animBottomButtons.Play("Fadeout");
            animBackButton.Play("Fadeout");

            messageBoardController.Expand();

            while (animBoard.isPlaying)
            {
                yield return null;
            }

            messageBoardController.Expanded();

            stateController.SetState(ProfileState.MessageBoard);

            // タッチガードOFF
            TouchGuardManager.Unguard(touchGuardKey);
        }

        /// <summary>
        /// Public inverse of OpenMessageBoardAnimation: calls Shrink while the clips run and
        /// Shrinked after the board clip ends, then restarts the blacklist buttons before returning
        /// to Character.
        /// </summary>
        public IEnumerator CloseMessageBoardAnimation()
        {
            // タッチガードON
            TouchGuardManager.Guard(touchGuardKey);

            Animation animHeader = headerObject.GetComponent<Animation>();
            Animation animCharacter = characterObject.GetComponent<Animation>();
            Animation animCharaParameter = characterParameterObject.GetComponent<Animation>();
            Animation animCharaName = characterNameObject.GetComponent<Animation>();
            Animation animClan = clanObject.GetComponent<Animation>();
            Animation animBoard = boardObject.GetComponent<Animation>();
            Animation animBottomButtons = bottomButtonsObject.GetComponent<Animation>();
            Animation animBackButton = backButtonObject.GetComponent<Animation>();
            Animation animLeftButton = leftButtonObject.GetComponent<Animation>();
            Animation animRightButton = rightButtonObject.GetComponent<Animation>();
            Animation animTrophyButton = trophyButtonObject.GetComponent<Animation>();

            animHeader.Play("ShrinkMessageBoard");
            animCharacter.Play("Fadein");
            animCharaParameter.Play("Fadein");
            animCharaName.Play("Fadein");
            animClan.Play("Fadein");
            animBoard.Play("ShrinkMessageBoard");
            animLeftButton.Play("Fadein");
            animRightButton.Play("Fadein");
            animTrophyButton.Play("Fadein");
            animBottomButtons.Play("Fadein");
            animBackButton.Play("Fadein");

            messageBoardController.Shrink();

            while (animBoard.isPlaying)
            {
                yield return null;
            }

            messageBoardController.Shrinked();

            StartCoroutine(ShowBlacklistButton());
            stateController.SetState(ProfileState.Character);

            // タッチガードOFF
            TouchGuardManager.Unguard(touchGuardKey);
        }

        /// <summary>
        /// The character dictionary can be opened only from the own profile in the Character state.
        /// </summary>
        public void OnClickCharacterDictionary()
        {
            if (stateController.GetState() == ProfileState.Character && stateController.GetUserState() == ProfileUserState.Own)
            {
                StartCoroutine(JumpToCharacterDictionaryAnimation());
            }
        }

        /// <summary>
        /// Fades out the footer and buttons, and closes an open popup or fades out the main
        /// content. It then leaves the back-key history and raises OnJumpToCharacterDictionary;
        /// OnClosed is not raised on this path.
        /// </summary>
        private IEnumerator JumpToCharacterDictionaryAnimation()
        {
            // タッチガードON
            TouchGuardManager.Guard(touchGuardKey);
            Animation animFooterBase = footerBaseObject.GetComponent<Animation>();
            Animation animBackButton = backButtonObject.GetComponent<Animation>();
            Animation animBottomButtons = bottomButtonsObject.GetComponent<Animation>();

            animFooterBase.Play("Fadeout");
            animBackButton.Play("Fadeout");
            animBottomButtons.Play("Fadeout");

            if (popupObject != null)
            {
                popupObject.SetActive(true);
                CityDialogBase popup = popupObject.GetComponent<CityDialogBase>();
                popup.OpenAnimationName = "OpenFromC";
                popup.OnDialogClosed = () =>
                {
                    popupObject = null;
                };
                popup.Close();
                while (popupObject != null)
                {
                    yield return 0;
                }
            }
            else
            {
                yield return StartCoroutine(animController.StartAnimation("Fadeout"));
            }

            HistoryManager.RemoveBackableElem(this);
            OnJumpToCharacterDictionary();

            // タッチガードOFF
            TouchGuardManager.Unguard(touchGuardKey);
        }

        /// <summary>
        /// Same as the back key: closes the whole profile screen.
        /// </summary>
        public void OnClickBackButton()
        {
            Close();
        }

        /// <summary>
        /// Starts the fade-in; onOpened runs after the screen is registered for the back key.
        /// </summary>
        public void Open(Action onOpened = null)
        {
            StartCoroutine(OpenAnimation(onOpened));
        }

        /// <summary>
        /// Restores alpha 1 after Initialize's 0 and fades in the buttons, background filter and
        /// main content. Only after the fade is it pushed onto the back-key history and onOpened
        /// called, and then the blacklist button check starts.
        /// </summary>
        private IEnumerator OpenAnimation(Action onOpened = null)
        {
            // タッチガードON
            TouchGuardManager.Guard(touchGuardKey);

            AnimatedAlpha animAlpha = GetComponent<AnimatedAlpha>();
            animAlpha.alpha = 1;
            Animation animBackButton = backButtonObject.GetComponent<Animation>();
            Animation animBottomButtons = bottomButtonsObject.GetComponent<Animation>();

            animBackButton.Play("Fadein");
            animBottomButtons.Play("Fadein");
            backgroundFilterAnimation.Play("Fadein");

            yield return StartCoroutine(animController.StartAnimation("Fadein"));
            
            HistoryManager.PushBackableElem(this);

            // コールバック呼び出し
            if (onOpened != null)
            {
                onOpened();
            }

            StartCoroutine(ShowBlacklistButton());

            // タッチガードOFF
            TouchGuardManager.Unguard(touchGuardKey);
        }

        /// <summary>
        /// Starts the fade-out; OnClosed fires when it finishes.
        /// </summary>
        public void Close()
        {
            StartCoroutine(CloseAnimation());
        }

        /// <summary>
        /// Mirrors OpenAnimation. If a popup is open it is closed and awaited; otherwise the main
        /// content fades out. The screen is then removed from the back-key history before OnClosed
        /// is raised.
        /// </summary>
        private IEnumerator CloseAnimation()
        {
            // タッチガードON
            TouchGuardManager.Guard(touchGuardKey);

            Animation animFooterBase = footerBaseObject.GetComponent<Animation>();
            Animation animBackButton = backButtonObject.GetComponent<Animation>();
            Animation animBottomButtons = bottomButtonsObject.GetComponent<Animation>();

            animFooterBase.Play("Fadeout");
            animBackButton.Play("Fadeout");
            animBottomButtons.Play("Fadeout");
            backgroundFilterAnimation.Play("Fadeout");

            if (popupObject != null)
            {
                popupObject.SetActive(true);
                CityDialogBase popup = popupObject.GetComponent<CityDialogBase>();
                popup.OpenAnimationName = "OpenFromC";
                popup.OnDialogClosed = () =>
                {
                    popupObject = null;
                };
                popup.Close();
                while (popupObject != null)
                {
                    yield return 0;
                }
            }
            else
            {
                yield return StartCoroutine(animController.StartAnimation("Fadeout"));
            }

            HistoryManager.RemoveBackableElem(this);
            OnClosed();

            // タッチガードOFF
            TouchGuardManager.Unguard(touchGuardKey);
        }

        /// <summary>
        /// Bit flags passed as nFlag to Initialize and combined with OR: bit 0 (1) hides the friend
        /// request button, and bit 1 (2) asks Initialize to decide that from the server's friend ID
        /// set.
        /// </summary>
        public enum ShowType : uint
        {
            HideFriendRequestButton = 1 << 0,
            ShowOrHideFriendRequestButtonOnInitialize = 1 << 1
        }

        /// <summary>
        /// Requires a UIPanel on this same object. It sets that panel's depth and refreshes it so
        /// the new order takes effect.
        /// </summary>
        public void SetPanelDepth(int depth)
        {
            var panel = GetComponent<UIPanel>();
            panel.depth = depth;
            panel.Refresh();
        }
    }
}
