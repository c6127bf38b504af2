/*
 * Wraps a UserCharacterModel as a reusable grid cell, answering the base type's value overrides
 * from the model. Initialize binds a pooled GameObject: it finds the list and detailed
 * controllers, subscribes this object's input events on the list controller and drains both
 * initializers in the same call. It then applies the cached deck flag and detail-label target.
 * BeforeDetach removes the same delegates and clears both references, after which the timing and
 * view methods do nothing until the next Initialize.
 */
using System;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using UnityEngine;

namespace Landetix.GameComponent.CharacterReinforce.Controller
{
    public class ListedUserCharacter : CharacterScrollableGridContent<UserCharacterModel>
    {
        /// <summary>
        /// Kept for the list controller's initializer, which receives it on every bind.
        /// </summary>
        private IResourceCache resourceCache;
        private ListUserCharacterController listCharacterController;
        private ListDetailedUserCharacterController listDetailedCharacterController;
        /// <summary>
        /// The label timer goes to the detailed controller and the badge timer to the list
        /// controller, both at bind time.
        /// </summary>
        private Func<SwitchingTimingInfo> detailLabelTimer;
        private Func<SwitchingTimingInfo> badgeSpriteTimer;
        private TimeLine timeLine;
        /// <summary>
        /// Defaults to the level. It survives a detach and is reapplied in Initialize.
        /// </summary>
        private UserCharacterModel.Properties detailLabelTarget = UserCharacterModel.Properties.CharacterLevel;
        /// <summary>
        /// The exact delegate instances subscribed in Initialize, kept so BeforeDetach removes
        /// those same instances.
        /// </summary>
        private Action<ListUserCharacterController, bool> attachedPress;
        private Action<ListUserCharacterController> attachedTapped;
        private Action<ListUserCharacterController> attachedLongTapped;
        private Action<ListUserCharacterController> attachedBeginSwipe;
        private Action<ListUserCharacterController, Vector2> attachedDragging;

        #region Initialize

        public ListedUserCharacter(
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
        /// Always null, and the setter discards writes.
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

        /// <summary>
        /// Copied into the list controller only inside Initialize, so a change made while bound
        /// shows only after the next bind.
        /// </summary>
        public bool IsOrganizedInDeck { get; set; }

        public bool IsAbleToBeEvolved { get; set; }

        #region Override

        /// <summary>
        /// Assumes both controllers are on the object; if one is missing, GetComponent returns null
        /// and the following lines throw. Both initializers are drained by MoveNext loops within
        /// this call, ignoring yielded values. The deck flag and label target are applied only
        /// after both have finished.
        /// </summary>
        public override void Initialize(GameObject gameObject)
        {
            this.listCharacterController = gameObject.GetComponent<ListUserCharacterController>();
            this.listDetailedCharacterController = gameObject.GetComponent<ListDetailedUserCharacterController>();

            // Each assignment stores the event's current delegate and subscribes that instance.
            // Handlers added to this event later are not part of it and do not fire until the cell
            // is bound again.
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
            // The empty loop pumps the coroutine to its end inside this call.
            while (subInitializer.MoveNext()) { }

            subInitializer = this.listDetailedCharacterController.GetInitializer(this.timeLine, this.detailLabelTimer);
            while (subInitializer.MoveNext()) { }

            this.listCharacterController.IsOrganizedInDeck = this.IsOrganizedInDeck;

            // とりあえず詳細項目を合わせておく。
            this.SetDetailLabelTarget(this.detailLabelTarget);
        }

        /// <summary>
        /// Must follow Initialize, because it uses the list controller without a null check. Once
        /// the references are cleared, the null checks in the other methods skip their work.
        /// </summary>
        public override void BeforeDetach(GameObject gameObject)
        {
            this.listCharacterController.Press -= this.attachedPress;
            this.listCharacterController.Tapped -= this.attachedTapped;
            this.listCharacterController.LongTapped -= this.attachedLongTapped;
            this.listCharacterController.BeginSwipe -= this.attachedBeginSwipe;
            this.listCharacterController.Dragging -= this.attachedDragging;
            this.listCharacterController = null;
            this.listDetailedCharacterController = null;
        }

        #endregion

        /// <summary>
        /// The no-op initial handler keeps the event delegate non-null, so Initialize can subscribe
        /// it directly.
        /// </summary>
        public event Action<ListUserCharacterController, bool> Press = (a, b) => { };

        public event Action<ListUserCharacterController> Tapped = a => { };

        public event Action<ListUserCharacterController> LongTapped = a => { };

        public event Action<ListUserCharacterController> BeginSwipe = a => { };

        public event Action<ListUserCharacterController, Vector2> Dragging = (a, b) => { };

        #region Timing

        /// <summary>
        /// Stores the target before the null check so it persists across a detach. It is forwarded
        /// only when bound, and the timing is then resynced.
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

        /// <summary>
        /// Asks the list controller to realign its badge timing; skipped while detached.
        /// </summary>
        public void SyncBadgeSpriteTiming()
        {
            if (this.listCharacterController != null)
            {
                this.listCharacterController.SyncBadgeSpriteTiming();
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

        #endregion
    }
}
