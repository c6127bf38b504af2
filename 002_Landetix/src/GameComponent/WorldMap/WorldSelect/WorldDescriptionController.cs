/*
 * Shows the description panel of one world in the world-select screen: title image, character
 * bust-ups, clan mark, description text, first-clear reward icon, and an unlock-condition message
 * when the world is locked. Every public method is an iterator. GetInitializer stores the model
 * and references and hides the panel; GetShowEnumerator fills the panel from the current model and
 * plays the show clips forward; GetHideEnumerator plays them backward; GetShowNewWorldEnumerator
 * chains a hide and a show for a new world. The isShowing and isHiding flags and showNewWorldCount
 * are shared among these iterators, so overlapping switch requests collapse into one.
 * GetInitializer has to be iterated before the others, since it sets anim and the model.
 */
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;
using Landetix.Model.Item;
using Landetix.Model.World;
using System.Collections;
using UnityEngine;
using AssetManager = TeldaRel.Singleton<Landetix.GameComponent.Common.CachedResourceManager>;

namespace Landetix.GameComponent.WorldMap.WorldSelect {
    
    
    public class WorldDescriptionController : GameBehaviour {
        
        // Animation to call when showing World description
        private static readonly string showAnimation = "MainVisualIN";
        
        /// <summary>
        /// Title clip played on titleAnim alongside the show clip, forward on show and backward on
        /// hide.
        /// </summary>
        private static readonly string titleAnimationIn = "NameTitleL";
        
        // Animation to call after arbitrary world is selected.
        private static readonly string confirmAnimation = "ChooseStory";

        // Animation object to apply to show/hide progress.
        private Animation anim;

        /// <summary>
        /// Unlock-condition message; GetInitializer makes it transparent, and GetShowEnumerator
        /// shows it only for locked worlds.
        /// </summary>
        private SystemMessageController unlockConditionMessageController;

        [SerializeField]
        private Animation titleAnim;

        /// <summary>
        /// Filled from every CharacterBustUp component on characterBustUpGo; each gets the same
        /// character texture.
        /// </summary>
        private CharacterBustUp[] characterBustUps;

        [SerializeField]
        private GameObject characterBustUpGo;

        [SerializeField]
        private ClanMark clanMark;

        [SerializeField]
        private UITexture titleTextTexture;

        [SerializeField]
        private UILabel descriptionLabel;

        [SerializeField]
        private UILabel descriptionShadowLabel;

        [SerializeField]
        private GameObject rewardIconContainer;

        [SerializeField]
        private GameObject itemIconRoot;

        private ItemIcon itemIcon;

        public GameObject ItemIconRoot {
            get {
                return this.itemIconRoot;
            }
        }
        
        private GiftModelBuilder giftModelBuilder;
        
        private WorldModel worldModel;
        
        /// <summary>
        /// True from the start of GetShowEnumerator until both clips stop;
        /// GetShowNewWorldEnumerator waits on it.
        /// </summary>
        private bool isShowing;
        
        private bool isHiding;
        
        /// <summary>
        /// Number of GetShowNewWorldEnumerator calls still running; each call adds one on entry and
        /// removes one on each of its exits.
        /// </summary>
        private int showNewWorldCount;
        
        /// <summary>
        /// As an iterator, none of this body runs until the enumerator is advanced; the first
        /// MoveNext runs all of it and ends. The panel starts inactive and the message starts at
        /// alpha zero through a zero-duration tween.
        /// </summary>
        public IEnumerator GetInitializer(WorldModel worldModel, SystemMessageController systemMessageController, ItemIcon itemIcon, GiftModelBuilder giftModelBuilder) {
            this.anim = this.GetComponent<Animation>();
            
            this.gameObject.SetActive(false);
            
            this.worldModel = worldModel;

            this.unlockConditionMessageController = systemMessageController;
            TweenAlpha.Begin(unlockConditionMessageController.gameObject, 0f, 0f);

            this.characterBustUps = this.characterBustUpGo.GetComponents<CharacterBustUp>();
            
            this.itemIcon = itemIcon;
            
            this.giftModelBuilder = giftModelBuilder;
            
            this.SetupRewardIcon(this.worldModel);
            
            yield break;
        }
        
        public IEnumerator PlayChooseAnimationEnumerator() {
            this.anim.Play(confirmAnimation);
            
            while (this.anim.isPlaying) {
                yield return null;
            }
        }
        
        public IEnumerator GetShowEnumerator() {
            this.isShowing = true;
            
            Debug.Log("GetShowEnumerator");
            
            this.SetTitleTexture(this.worldModel.ID);
            
            // The reward container is shown only when the world has a first-clear reward;
            // SetupRewardIcon fills the icon itself.
            this.rewardIconContainer.SetActive(this.worldModel.FirstTimeClearReward.HasValue);
            
            foreach (CharacterBustUp characterBustUp in this.characterBustUps) {
                characterBustUp.SetTexture(this.worldModel.CharacterID);
            }
            
            this.clanMark.SetClanMarkByCharacterID(this.worldModel.CharacterID);
            
            this.descriptionLabel.text = this.worldModel.Description;
            this.descriptionShadowLabel.text = this.worldModel.Description;
            // Locked worlds hide the description and its shadow label; the unlock message is shown
            // in their place further below.
            this.descriptionLabel.gameObject.SetActive(!this.worldModel.IsLocked());
            this.descriptionShadowLabel.gameObject.SetActive(!this.worldModel.IsLocked());
            
            this.gameObject.SetActive(true);

            // Rewinds the show clip to its start at normal speed and full weight; indexing a clip
            // name the component lacks yields null, which is skipped.
            AnimationState state = this.anim[showAnimation];
            if (state != null) {
                state.normalizedTime = 0f;
                state.speed = 1f;
                state.weight = 1f;
                state.enabled = true;
            }
            
            AnimationState stateTitle = this.titleAnim[titleAnimationIn];
            if (stateTitle != null) {
                stateTitle.normalizedTime = 0f;
                stateTitle.speed = 1f;
                stateTitle.weight = 1f;
                stateTitle.enabled = true;
            }
            // Play() without a clip name starts each component's default clip.
            this.anim.Play();
            this.titleAnim.Play();

            if (this.worldModel.IsLocked()) {
                Debug.Log("Lockされてる");
                TweenAlpha.Begin(unlockConditionMessageController.gameObject, 0f, 1f);
                this.unlockConditionMessageController.Show();

            } else {
                Debug.Log("Unlockされてる");
            }

            // Yields each frame until both the panel clip and the title clip have stopped.
            while (this.anim.isPlaying || this.titleAnim.isPlaying) {
                yield return null;
            }
            
            this.isShowing = false;
        }
        
        public IEnumerator GetHideEnumerator() {
            this.isHiding = true;

            this.unlockConditionMessageController.Hide();

            // Uses the same clips as showing, started from their end with speed -1 so they play
            // backward.
            AnimationState state = this.anim[showAnimation];
            if (state != null) {
                state.normalizedTime = 1f;
                state.speed = -1f;
                state.weight = 1f;
                state.enabled = true;
            }
            
            AnimationState stateTitle = this.titleAnim[titleAnimationIn];
            if (stateTitle != null) {
                stateTitle.normalizedTime = 1f;
                stateTitle.speed = -1f;
                stateTitle.weight = 1f;
                stateTitle.enabled = true;
            }
            
            this.anim.Play();
            this.titleAnim.Play();
            
            while (this.anim.isPlaying || this.titleAnim.isPlaying) {
                yield return null;
            }
            
            this.isHiding = false;
        }
        
        public IEnumerator GetShowNewWorldEnumerator(WorldModel worldModel) {
            this.showNewWorldCount++;
            
            // A new world is not applied while a show is still running.
            while (this.isShowing) {
                yield return null;
            }
            
            this.worldModel = worldModel;
            
            // The model and message text are updated even when this call exits early below, so the
            // switch that does run displays the newest world.
            this.unlockConditionMessageController.Initialize(this.gameObject, worldModel.GetUnlockText(), SystemMessageController.PositionType.Bottom, -250);
            
            // Example: request A is hiding when request B arrives. B raises the count to 2, sees
            // isHiding, stores its world and leaves; A's SetupRewardIcon and show then use B's
            // world.
            if (this.isHiding) {
                this.showNewWorldCount--;
                
                yield break;
            }
            
            // Example: two requests waiting on the same show. The first to resume sees a count of
            // 2, stores its world and leaves; the second then sees 1 and performs the hide and
            // show.
            if (this.showNewWorldCount >= 2) {
                this.showNewWorldCount--;
                
                yield break;
            }
            
            // Runs the hide and show iterators inline and yields whatever they yield, so this
            // coroutine ends only after the new world is fully shown.
            IEnumerator hideEnumerator = this.GetHideEnumerator();
            while (hideEnumerator.MoveNext()) {
                yield return hideEnumerator.Current;
            }
            
            // Refreshes the reward icon between hide and show, while the panel is hidden.
            this.SetupRewardIcon(this.worldModel);
            
            IEnumerator showEnumeartor = this.GetShowEnumerator();
            while (showEnumeartor.MoveNext()) {
                yield return showEnumeartor.Current;
            }
            
            this.showNewWorldCount--;
        }
        
        private void SetTitleTexture(uint worldID) {
            Texture2D texture = AssetManager.Instance.ResourceCache.GetResource<Texture2D>(Path.World.TitlePath(worldID));
            this.titleTextTexture.mainTexture = texture;
            // The widget is resized to the texture's pixel size.
            this.titleTextTexture.width = texture.width;
            this.titleTextTexture.height = texture.height;
        }
        
        private void SetupRewardIcon(WorldModel worldModel) {
            // Without a reward the icon keeps whatever it showed before; GetShowEnumerator hides
            // the container instead.
            if (!worldModel.FirstTimeClearReward.HasValue) {
                return;
            }
            
            GiftBundleListModelBuilder giftBundleListModelBuilder = new GiftBundleListModelBuilder();
            GiftBundleListModel giftBundleListModel = giftBundleListModelBuilder.BuildByGiftID(worldModel.FirstTimeClearReward.Value);
            // Only the first gift of the reward bundle is shown on the icon.
            AbstractGiftModel firstGift = giftBundleListModel.GetFirstGiftModel();
            
            this.itemIcon.Initialize(firstGift.ItemModel, ItemIcon.ShowType.Opend);
        }

        private void Start() {
            
        }
        
        // Update is called once per frame.
        private void Update() {
            
        }
    }
}
