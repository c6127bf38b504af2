/*
 * Wraps a user character model as one entry of a scrollable character grid for trait transmission,
 * and passes the sort and filter properties straight through to that model. An entry has no view
 * until Initialize binds it to a GameObject. Initialize then finds three list controllers on that
 * object, runs their initializers to the end, subscribes to input and copies the cached deck,
 * favorite, selection, detail label and gray-out state onto them. BeforeDetach unsubscribes and
 * drops the controllers, so setters called while detached only store values until the next
 * Initialize. Input from the bound controller is raised again through this entry's own events,
 * with the entry as first argument.
 */
using System;
using Landetix.Library.Resource;
using Landetix.GameComponent.CharacterReinforce.Controller;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Character;
using Landetix.Model.Animation;
using UnityEngine;

namespace Landetix.GameComponent.CharacterTraitTransmission.Controller
{

    public class ListedCandidateUserCharacter : CharacterScrollableGridContent<UserCharacterModel>
    {
        /// <summary>
        /// Kept from construction and handed to the list controller's initializer on every bind.
        /// </summary>
        private IResourceCache resourceCache;
        private ListUserCharacterController listCharacterController;
        private ListDetailedUserCharacterController listDetailedCharacterController;
        private ListBaseUserCharacterController listBaseCharacterController;
        /// <summary>
        /// Timing sources passed on at bind time: the label timer goes to the detailed controller
        /// and the badge timer to the list controller.
        /// </summary>
        private Func<SwitchingTimingInfo> detailLabelTimer;
        private Func<SwitchingTimingInfo> badgeSpriteTimer;
        private TimeLine timeLine;
        private bool isSelected;

        /// <summary>
        /// Each event starts with an empty handler, so raising it with no subscriber never hits
        /// null.
        /// </summary>
        public event Action<ListedCandidateUserCharacter, ListUserCharacterController, bool> Press = (a, b, c) => { };
        
        public event Action<ListedCandidateUserCharacter, ListUserCharacterController> Tapped = (a, b) => { };
        
        public event Action<ListedCandidateUserCharacter, ListUserCharacterController> LongTapped = (a, b) => { };
        
        public event Action<ListedCandidateUserCharacter, ListUserCharacterController> BeginSwipe = (a, b) => { };
        
        public event Action<ListedCandidateUserCharacter, ListUserCharacterController, Vector2> Dragging = (a, b, c) => { };


        /// <summary>
        /// Copied onto the list controller only when OnBeingDisplayed runs, so change it before
        /// that call.
        /// </summary>
        public float beingDisplayedAnimationDelay;
        /// <summary>
        /// Stored even while detached; it reaches the base controller at once if bound, otherwise
        /// on the next Initialize.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;

                if (listBaseCharacterController != null)
                {
                    listBaseCharacterController.IsSelected = isSelected;
                }
            }
        }

        /// <summary>
        /// Starts true; a false value grays the entry out through UpdateView.
        /// </summary>
        private bool isTransmittable = true;

        public bool IsTransmittable
        {
            get
            {
                return isTransmittable;
            }
            // Setting the value redraws the gray-out at once when bound; while detached UpdateView
            // does nothing.
            set
            {
                isTransmittable = value;
                UpdateView();
            }
        }

        /// <summary>
        /// Remembered so Initialize can apply it again to a freshly bound detailed controller; the
        /// default shows the character level.
        /// </summary>
        private UserCharacterModel.Properties detailLabelTarget = UserCharacterModel.Properties.CharacterLevel;


        /// <summary>
        /// IsTransmittable is set through its property, but nothing is bound yet, so only the flag
        /// is stored here.
        /// </summary>
        public ListedCandidateUserCharacter(IResourceCache resourceCache, UserCharacterModel userCharacter, bool isTransmittable, TimeLine timeLine, Func<SwitchingTimingInfo> detailLabelTimer, Func<SwitchingTimingInfo> badgeSpriteTimer)
        {
            this.resourceCache = resourceCache;
            this.Character = userCharacter;
            this.IsTransmittable = isTransmittable;
            this.timeLine = timeLine;
            this.detailLabelTimer = detailLabelTimer;
            this.badgeSpriteTimer = badgeSpriteTimer;
        }
        public override bool HasOriginalContent
        {
            get
            {
                return false;
            }
        }

        public override GameObject OriginalContent
        {
            get
            {
                return null;
            }
        }

        public override uint CharacterID
        {
            get { return Character.CharacterID; }
        }

        /// <summary>
        /// Always null, and assignments are ignored.
        /// </summary>
        public override byte? UnitID
        {
            get { return null; }
            set { }
        }


        /// <summary>
        /// Read only in Initialize, so a change made while bound shows only after the next bind.
        /// </summary>
        public bool IsOrganizedInDeck
        {
            get;
            set;
        }

        public bool IsFavorite
        {
            get;
            set;
        }

        /// <summary>
        /// Sorting by date uses the character's creation time.
        /// </summary>
        public override long Date
        {
            get
            {
                return Character.CreatedAt;
            }
        }

        public override uint Rarity
        {
            get
            {
                return Character.Rarity;
            }
        }

        public override uint Life
        {
            get
            {
                return Character.Life;
            }
        }

        public override uint Defense
        {
            get
            {
                return Character.Defense;
            }
        }

        public override uint Cost
        {
            get
            {
                return Character.Cost;
            }
        }

        public override string ClanName
        {
            get
            {
                return Character.ClanName;
            }
        }

        public override uint CharacterLevel
        {
            get
            {
                return this.Character.CharacterLevel;
            }
        }

        public override uint AttributeID
        {
            get
            {
                return this.Character.AttributeID;
            }
        }

        public override uint Attack
        {
            get
            {
                return this.Character.Attack;
            }
        }

        public override uint Wisdom
        {
            get
            {
                return this.Character.Wisdom;
            }
        }

        public override string Kana
        {
            get
            {
                return this.Character.Kana;
            }
        }

        public override uint Luck
        {
            get
            {
                return this.Character.Luck;
            }
        }

        /// <summary>
        /// Reports the character's current type ID, not any other type it may have.
        /// </summary>
        public override uint CharacterTypeID
        {
            get
            {
                return this.Character.CurrentCharacterTypeID;
            }
        }

        public override bool IsProtected
        {
            get
            {
                return this.Character.IsProtected;
            }
        }


        public override uint EnhancementMaturity
        {
            get
            {
                return Character.EnhancementMaturity;
            }
        }

        public bool IsAttached
        {
            get
            {
                return listCharacterController != null;
            }
        }

        /// <summary>
        /// Binds this entry to a view object, which must carry all three list controller
        /// components, or the calls below fail on null.
        /// </summary>
        public override void Initialize(GameObject gameObject)
        {
            listCharacterController = gameObject.GetComponent<ListUserCharacterController>();
            listDetailedCharacterController = gameObject.GetComponent<ListDetailedUserCharacterController>();
            listBaseCharacterController = gameObject.GetComponent<ListBaseUserCharacterController>();

            listCharacterController.Press += ContentPress;
            listCharacterController.Tapped += ContentTapped;
            listCharacterController.LongTapped += ContentLongTapped;
            listCharacterController.BeginSwipe += ContentBeginSwipe;
            listCharacterController.Dragging += ContentDragging;
            // Each initializer is an enumerator drained in a tight loop, so all setup finishes
            // inside this call rather than across frames; the list controller goes first, then the
            // detailed one, then the base one.
            var characterInitializer = listCharacterController.GetInitializer(resourceCache, Character, timeLine, badgeSpriteTimer);
            while (characterInitializer.MoveNext()) { }
            var detailedInitializer = listDetailedCharacterController.GetInitializer(this.timeLine, detailLabelTimer);
            while (detailedInitializer.MoveNext()) { }
            var baseInitializer = listBaseCharacterController.GetInitializer();
            while (baseInitializer.MoveNext()) { }

            // Pushes the values that were cached while no view was bound.
            this.listCharacterController.IsOrganizedInDeck = this.IsOrganizedInDeck;
            this.listCharacterController.IsFavorite = this.IsFavorite;
            this.listBaseCharacterController.IsSelected = this.IsSelected;
            this.listBaseCharacterController.CharacterAttributeID = this.Character.AttributeID;
            // Reapplies the stored label target and syncs its timing with the shared timer.
            SetDetailLabelTarget(detailLabelTarget);
            UpdateView();
        }

        /// <summary>
        /// Removes exactly the handlers added in Initialize, so later input on that GameObject no
        /// longer reaches this entry; the nulls make IsAttached false.
        /// </summary>
        public override void BeforeDetach(GameObject gameObject)
        {
            listCharacterController.Press -= ContentPress;
            listCharacterController.Tapped -= ContentTapped;
            listCharacterController.LongTapped -= ContentLongTapped;
            listCharacterController.BeginSwipe -= ContentBeginSwipe;
            listCharacterController.Dragging -= ContentDragging;
            listCharacterController = null;
            listDetailedCharacterController = null;
            listBaseCharacterController = null;
        }

        /// <summary>
        /// Handlers for the bound controller's input; each raises the matching event of this entry,
        /// adding itself as sender.
        /// </summary>
        public void ContentPress(ListUserCharacterController listCharacterController, bool isPressed)
        {
            Press(this, listCharacterController, isPressed);
        }

        public void ContentTapped(ListUserCharacterController listCharacterController)
        {
            Tapped(this, listCharacterController);
        }

        public void ContentLongTapped(ListUserCharacterController listCharacterController)
        {
            LongTapped(this, listCharacterController);
        }

        public void ContentBeginSwipe(ListUserCharacterController listCharacterController)
        {
            BeginSwipe(this, listCharacterController);
        }

        public void ContentDragging(ListUserCharacterController listCharacterController, Vector2 delta)
        {
            Dragging(this, listCharacterController, delta);
        }

        /// <summary>
        /// Always stores the target; it reaches the detailed controller only while bound, and
        /// timing sync is skipped when detached.
        /// </summary>
        public void SetDetailLabelTarget(UserCharacterModel.Properties property)
        {
            this.detailLabelTarget = property;
            if (listDetailedCharacterController != null)
            {
                this.listDetailedCharacterController.DetailLabelTarget = property;
            }
            SyncDetailLabelTiming();
        }

        public void SyncDetailLabelTiming()
        {
            if (listDetailedCharacterController != null)
            {
                this.listDetailedCharacterController.SyncDetailLabelTiming();
            }
        }

        /// <summary>
        /// Does nothing when detached; when bound it refreshes the gray-out and then redraws the
        /// list controller.
        /// </summary>
        public void OnUpdateView()
        {
            if (listCharacterController != null)
            {
                UpdateView();
                listCharacterController.UpdateView();
            }
        }

        /// <summary>
        /// Hands over the delay before starting the controller's appear animation; skipped when
        /// detached.
        /// </summary>
        public void OnBeingDisplayed()
        {
            if (listCharacterController != null)
            {
                listCharacterController.BeingDisplayedAnimationDelay = beingDisplayedAnimationDelay;
                listCharacterController.OnBeingDisplayed();
            }
        }

        /// <summary>
        /// Grays out the entry exactly when it is not transmittable, and only while a list
        /// controller is bound.
        /// </summary>
        private void UpdateView()
        {
            if (listCharacterController != null)
            {
                listCharacterController.SetGrayOut(!IsTransmittable);
            }
        }
    }
}
