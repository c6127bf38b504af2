/*
 * Wraps a UserCharacterModel as a reusable cell for the base-character grid, answering the base
 * type's value overrides straight from the model. Initialize binds a pooled GameObject: it looks
 * up three controllers, subscribes this object's input events on the list controller and runs each
 * initializer to completion. It then pushes the cached deck, favorite, selection, attribute and
 * detail-label state. BeforeDetach removes those delegates and drops the references. While
 * detached, the setters and operations only update cached fields, and the next Initialize
 * reapplies them.
 */
using System;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.CharacterReinforce.Controller;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using UnityEngine;

namespace Landetix.GameComponent.CharacterReinforce.Controller
{
    public class ListedBaseCharacter : CharacterScrollableGridContent<UserCharacterModel>
    {
        /// <summary>
        /// Kept from the constructor so Initialize can pass it to the list controller's initializer
        /// on every bind.
        /// </summary>
        private IResourceCache resourceCache;
        private ListUserCharacterController listCharacterController;
        private ListDetailedUserCharacterController listDetailedCharacterController;
        private ListBaseUserCharacterController listBaseCharacterController;
        /// <summary>
        /// These timing sources are only passed on to the controllers at each bind and are never
        /// read here.
        /// </summary>
        private Func<SwitchingTimingInfo> detailLabelTimer;
        private Func<SwitchingTimingInfo> badgeSpriteTimer;
        private TimeLine timeLine;
        private bool isSelected;
        /// <summary>
        /// Hold the exact delegate instances added in Initialize, so BeforeDetach removes those
        /// same instances from the controller.
        /// </summary>
        private Action<ListUserCharacterController, bool> attachedPress;
        private Action<ListUserCharacterController> attachedTapped;
        private Action<ListUserCharacterController> attachedLongTapped;
        private Action<ListUserCharacterController> attachedBeginSwipe;
        private Action<ListUserCharacterController, Vector2> attachedDragging;
        /// <summary>
        /// Cached label target, defaulting to the level. Initialize reapplies it, so a rebound cell
        /// shows the last property chosen.
        /// </summary>
        private UserCharacterModel.Properties detailLabelTarget = UserCharacterModel.Properties.CharacterLevel;

        #region Initialize

        public ListedBaseCharacter(
            IResourceCache resourceCache,
            UserCharacterModel userCharacter,
            TimeLine timeLine,
            Func<SwitchingTimingInfo> detailLabelTimer,
            Func<SwitchingTimingInfo> badgeSpriteTimer)
        {
            this.resourceCache = resourceCache;
            this.Character = userCharacter;
            this.timeLine = timeLine;
            this.detailLabelTimer = detailLabelTimer;
            this.badgeSpriteTimer = badgeSpriteTimer;
        }

        #endregion

        #region Override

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

        #endregion

        #region CharacterScrollableGridCell 実装

        public override uint CharacterID
        {
            get
            {
                return this.Character.CharacterID;
            }
        }

        /// <summary>
        /// Always null, and the setter discards writes, so assigning a unit has no effect on this
        /// cell.
        /// </summary>
        public override byte? UnitID
        {
            get
            {
                return null;
            }

            set
            {
                // 通常の仕様では設定しない。
            }
        }

        public override long Date
        {
            get
            {
                return this.Character.CreatedAt;
            }
        }

        public override uint Rarity
        {
            get
            {
                return this.Character.Rarity;
            }
        }

        public override uint Life
        {
            get
            {
                return this.Character.Life;
            }
        }

        public override uint Defense
        {
            get
            {
                return this.Character.Defense;
            }
        }

        public override uint Cost
        {
            get
            {
                return this.Character.Cost;
            }
        }

        public override string ClanName
        {
            get
            {
                return this.Character.ClanName;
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
                return this.Character.EnhancementMaturity;
            }
        }

        #endregion

        public bool IsOrganizedInDeck { get; set; }

        /// <summary>
        /// The value is kept while detached. It is sent to the base controller now if one is bound,
        /// and again by Initialize on the next bind.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                this.isSelected = value;
                if (this.listBaseCharacterController != null)
                {
                    this.listBaseCharacterController.IsSelected = isSelected;
                }
            }
        }

        public bool IsFavorite { get; set; }

        /// <summary>
        /// True only between Initialize and BeforeDetach, since BeforeDetach nulls the list
        /// controller.
        /// </summary>
        public bool IsAttached
        {
            get
            {
                return this.listCharacterController != null;
            }
        }

        #region Event

        /// <summary>
        /// Each event starts with a no-op handler, so its delegate is never null. Initialize
        /// captures the delegate as it stands at bind time, so handlers added after a bind are not
        /// forwarded until the cell is bound again.
        /// </summary>
        public event Action<ListUserCharacterController, bool> Press = (a, b) => { };

        public event Action<ListUserCharacterController> Tapped = a => { };

        public event Action<ListUserCharacterController> LongTapped = a => { };

        public event Action<ListUserCharacterController> BeginSwipe = a => { };

        public event Action<ListUserCharacterController, Vector2> Dragging = (a, b) => { };

        #endregion

        #region Override


        /// <summary>
        /// Assumes the object carries all three controllers; if one is missing, GetComponent
        /// returns null and the calls after it throw. Each initializer is drained by an empty
        /// MoveNext loop, so it finishes within this call and any yielded values are ignored. The
        /// cached properties are assigned only after the initializers run, so the setters' redraws
        /// are the last to touch the sprites.
        /// </summary>
        public override void Initialize(GameObject gameObject)
        {
            this.listCharacterController = gameObject.GetComponent<ListUserCharacterController>();
            this.listDetailedCharacterController = gameObject.GetComponent<ListDetailedUserCharacterController>();
            this.listBaseCharacterController = gameObject.GetComponent<ListBaseUserCharacterController>();

            // The assignment in the parentheses stores the event's current delegate and subscribes
            // that same instance in one step.
            this.listCharacterController.Press += (this.attachedPress = this.Press);
            this.listCharacterController.Tapped += (this.attachedTapped = this.Tapped);
            this.listCharacterController.LongTapped += (this.attachedLongTapped = this.LongTapped);
            this.listCharacterController.BeginSwipe += (this.attachedBeginSwipe = this.BeginSwipe);
            this.listCharacterController.Dragging += (this.attachedDragging = this.Dragging);

            var subInitializer = this.listCharacterController.GetInitializer(
                resourceCache,
                this.Character,
                this.timeLine,
                this.badgeSpriteTimer);

            // Pumps the coroutine enumerator to its end inside this call, so every step runs in
            // the current frame.
            while (subInitializer.MoveNext()) { }

            subInitializer = this.listDetailedCharacterController.GetInitializer(this.timeLine, this.detailLabelTimer);
            while (subInitializer.MoveNext()) { }

            subInitializer = this.listBaseCharacterController.GetInitializer();
            while (subInitializer.MoveNext()) { }

            this.listCharacterController.IsOrganizedInDeck = this.IsOrganizedInDeck;
            this.listCharacterController.IsFavorite = this.IsFavorite;
            this.listBaseCharacterController.IsSelected = this.IsSelected;
            // Read from the model rather than cached, so a rebind always shows the model's current
            // attribute.
            this.listBaseCharacterController.CharacterAttributeID = this.Character.AttributeID;

            // とりあえず詳細項目を合わせておく。
            this.SetDetailLabelTarget(this.detailLabelTarget);
        }

        /// <summary>
        /// Calls OnBeingHidden while the handlers are still subscribed, then removes the stored
        /// delegates. Must follow an Initialize, since it uses the list controller without a null
        /// check.
        /// </summary>
        public override void BeforeDetach(GameObject gameObject)
        {
            this.listCharacterController.OnBeingHidden();

            this.listCharacterController.Press -= this.attachedPress;
            this.listCharacterController.Tapped -= this.attachedTapped;
            this.listCharacterController.LongTapped -= this.attachedLongTapped;
            this.listCharacterController.BeginSwipe -= this.attachedBeginSwipe;
            this.listCharacterController.Dragging -= this.attachedDragging;
            // All controller references are cleared so IsSelected no longer reaches the old cell.
            this.listCharacterController = null;
            this.listDetailedCharacterController = null;
            this.listBaseCharacterController = null;
        }

        #endregion

        /// <summary>
        /// Copied into the list controller just before OnBeingDisplayed, so a later change takes
        /// effect only on the next call.
        /// </summary>
        public float beingDisplayedAnimationDelay;

        #region Detail label

        /// <summary>
        /// Caches the target before the null check so it survives a detach. It is forwarded only
        /// when a controller is bound, and the label timing is then resynced.
        /// </summary>
        public void SetDetailLabelTarget(UserCharacterModel.Properties property)
        {
            this.detailLabelTarget = property;
            if (this.listDetailedCharacterController != null)
            {
                this.listDetailedCharacterController.DetailLabelTarget = property;
            }

            this.SyncDetailLabelTiming();
        }

        public void SyncDetailLabelTiming()
        {
            if (this.listDetailedCharacterController != null)
            {
                this.listDetailedCharacterController.SyncDetailLabelTiming();
            }
        }

        #endregion

        #region Operation

        /// <summary>
        /// Does nothing while detached.
        /// </summary>
        public void OnUpdateView()
        {
            if (this.listCharacterController != null)
            {
                this.listCharacterController.UpdateView();
            }
        }

        /// <summary>
        /// Does nothing while detached; the delay must be set before this call to apply to it.
        /// </summary>
        public void OnBeingDisplayed()
        {
            if (this.listCharacterController != null)
            {
                this.listCharacterController.BeingDisplayedAnimationDelay = this.beingDisplayedAnimationDelay;
                this.listCharacterController.OnBeingDisplayed();
            }
        }

        #endregion
    }
}
