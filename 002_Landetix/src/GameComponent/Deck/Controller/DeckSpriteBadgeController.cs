/*
 * Shows a deck's total cost, and optionally its total rarity, as "current/limit" text paired with
 * a label sprite in switching label and sprite widgets. Either initializer stores the limits and
 * one of two deck model kinds, makes the cost label and sprite visible, and calls UpdateView.
 * UpdateView rebuilds the sprite list and the text list in the same order, cost first and rarity
 * second, so each text lines up with its sprite. With a rarity limit the two entries are reset and
 * left switching; without one only the cost entry exists and switching is stopped.
 */
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;
using Landetix.Model.DeckUnit;

using UnityEngine;

using Landetix.Model.Character;

namespace Landetix.GameComponent.Deck.Controller
{
    public class DeckSpriteBadgeController : GameBehaviour
    {
        [SerializeField]
        private UISprite costWithRaritySprite;

        [SerializeField]
        private UILabel costWithRarityLabel;

        [SerializeField]
        private UISwitchingSprite switchingSprite;

        [SerializeField]
        private UISwitchingLabel switchingLabel;

        [SerializeField]
        private Vector3 raritySpritePosition;

        [SerializeField]
        private Vector3 costSpritePosition;

        private IResourceCache resourceCache;

        /// <summary>
        /// Null means only the cost entry is shown; a value adds a rarity entry and is the
        /// denominator of its text.
        /// </summary>
        public uint? maxTotalRarity { get; private set; }

        /// <summary>
        /// Only one model feeds the texts; this one wins when both are set.
        /// </summary>
        private IDeckUnit<IOrganizedUserCharacter, IUserCharacter> deckUnitModel;

        private IDeckUnit<IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> specialFeatureCharacterDeckUnitModel;

        private Landetix.Model.Animation.TimeLine timeLine;

        private System.Func<Landetix.GameComponent.Common.UI.SwitchingTimingInfo> updateTimer;

        private uint maxCost;

        /// <summary>
        /// As an iterator, nothing here runs until the caller steps it, for example through
        /// StartCoroutine; the whole body then runs on the first step and the iterator ends at
        /// once.
        /// </summary>
        public IEnumerator GetInitializer(IResourceCache resourceCache, IDeckUnit<IOrganizedUserCharacter, IUserCharacter> deckUnitModel, uint maxCost, System.Func<Landetix.GameComponent.Common.UI.SwitchingTimingInfo> updateTimer = null, uint? maxTotalRarity = null)
        {
            this.resourceCache = resourceCache;
            this.deckUnitModel = deckUnitModel;
            this.updateTimer = updateTimer;
            this.maxCost = maxCost;
            this.maxTotalRarity = maxTotalRarity;

            SetVisibility(true);
            UpdateView();

            yield break;
        }

        /// <summary>
        /// Same steps as the overload above, storing a special-feature deck model instead.
        /// </summary>
        public IEnumerator GetInitializer(IResourceCache resourceCache, IDeckUnit<IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> specialFeatureCharacterDeckUnitModel, uint maxCost, System.Func<Landetix.GameComponent.Common.UI.SwitchingTimingInfo> updateTimer = null, uint? maxTotalRarity = null)
        {
            this.resourceCache = resourceCache;
            this.specialFeatureCharacterDeckUnitModel = specialFeatureCharacterDeckUnitModel;
            this.updateTimer = updateTimer;
            this.maxCost = maxCost;
            this.maxTotalRarity = maxTotalRarity;

            SetVisibility(true);
            UpdateView();

            yield break;
        }

        public void UpdateView()
        {
            // Returns without changes unless all four widget references are set, leaving the
            // previous lists in place.
            if (!HasGameObjectComponent())
            {
                return;
            }

            if (switchingSprite != null)
            {
                switchingSprite.Sprites = GetParameterSpriteList();
            }

            if (switchingLabel != null)
            {
                switchingLabel.Texts = GetParameterTextList();
            }

            if (maxTotalRarity.HasValue)
            {
                switchingLabel.ResetAnimation();
                switchingSprite.ResetAnimation();
            }

            // The argument is written to Stopped, so with a rarity limit false is passed and the
            // two entries keep switching, and without one true is passed and the single cost entry
            // stays still.
            AnimationControll(!maxTotalRarity.HasValue);
        }

        /// <summary>
        /// Writes the flag straight into Stopped on each widget that is set: true stops switching,
        /// false allows it.
        /// </summary>
        private void AnimationControll(bool enable = false)
        {
            if (switchingLabel != null)
            {
                switchingLabel.Stopped = enable;
            }

            if (switchingSprite != null)
            {
                switchingSprite.Stopped = enable;
            }
        }

        /// <summary>
        /// Both references are read without a null check, so they must be assigned before either
        /// initializer runs; alpha is reset to fully opaque.
        /// </summary>
        private void SetVisibility(bool activeSelf = false)
        {
            NGUITools.SetActive(costWithRarityLabel.gameObject, activeSelf);
            NGUITools.SetActive(costWithRaritySprite.gameObject, activeSelf);

            costWithRaritySprite.alpha = 1;
            costWithRarityLabel.alpha = 1;
        }

        private bool HasGameObjectComponent()
        {
            return costWithRarityLabel != null
                    && costWithRaritySprite != null
                    && switchingLabel != null
                    && switchingSprite != null;
        }

        /// <summary>
        /// The cost entry always comes first and the rarity entry second, matching
        /// GetParameterTextList, so index i of both lists describes the same value; both reuse the
        /// atlas of the widget's current sprite.
        /// </summary>
        private IList<SwitchingSprite> GetParameterSpriteList()
        {
            IList<SwitchingSprite> list = new List<SwitchingSprite>();

            // コスト
            list.Add(new SwitchingSprite
                {
                        Atlas = switchingSprite.Sprite.atlas,
                        SpriteName = "TotalCostLabel",
                        LocalPosition = this.costSpritePosition
                });

            if (maxTotalRarity.HasValue)
            {
                // レア
                list.Add(new SwitchingSprite
                    {
                            Atlas = switchingSprite.Sprite.atlas,
                            SpriteName = "TotalRarityLabel",
                            LocalPosition = this.raritySpritePosition
                    });
            }

            return list;
        }

        /// <summary>
        /// TotalCost 12 with maxCost 30 gives "12/30", and TotalRarity 7 with maxTotalRarity 10
        /// gives "7/10"; with no model set the list comes back empty.
        /// </summary>
        private IList<SwitchingText> GetParameterTextList()
        {
            IList<SwitchingText> textList = new List<SwitchingText>();
            if (deckUnitModel != null)
            {
                textList.Add(new SwitchingText { Text = string.Format("{0}/{1}", deckUnitModel.TotalCost, this.maxCost), Color = Color.white });
                if (maxTotalRarity.HasValue)
                {
                    textList.Add(new SwitchingText { Text = string.Format("{0}/{1}", deckUnitModel.TotalRarity, maxTotalRarity.Value), Color = Color.white });
                }
            }
            else if (specialFeatureCharacterDeckUnitModel != null)
            {
                textList.Add(new SwitchingText { Text = string.Format("{0}/{1}", specialFeatureCharacterDeckUnitModel.TotalCost, this.maxCost), Color = Color.white });
                if (maxTotalRarity.HasValue)
                {
                    textList.Add(new SwitchingText { Text = string.Format("{0}/{1}", specialFeatureCharacterDeckUnitModel.TotalRarity, maxTotalRarity.Value), Color = Color.white });
                }
            }

            return textList;
        }
    }
}
