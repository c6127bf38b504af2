/*
 * Draws one required-material slot from an IUserRequiredItem: the required or remaining count, the
 * possessed count, the background sprite, the item thumbnail and an optional item name. Assigning
 * UserRequiredItem runs every update step and then applies gray-out, so an empty slot is dimmed
 * and a filled one is restored. Gray-out works over a list of GrayOutTarget entries built in
 * Awake; SetGrayOut tweens each target's color either to a gray or back to its default color.
 * IsDisplayItemNameEnabled can be switched on its own and redraws only the name.
 */
namespace Landetix.GameComponent.CharacterEvolution.Controller
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Landetix.GameComponent.CharacterReinforce.Controller;
    using Landetix.GameComponent.Common.UI;
    using Landetix.Model.Character.Evolution;
    using Landetix.Model.Inventory;
    using UnityEngine;

    public class UserReuqiredItemController : GameBehaviour
    {
        /// <summary>
        /// Background sprite for a slot that holds an item; the disabled name below is used when
        /// the slot is empty.
        /// </summary>
        private static string evolutionMaterialBackgroundEnabled = "EvolutionMaterialBackground1";

        private static string evolutionMaterialBackgroundDisabled = "EvolutionMaterialBackground2";

        /// <summary>
        /// The thumbnail.
        /// </summary>
        [SerializeField]
        private UIThumbnail thumbnail;

        /// <summary>
        /// The required label.
        /// </summary>
        [SerializeField]
        private UILabel requiredNumLabel;

        /// <summary>
        /// The posessed label.
        /// </summary>
        [SerializeField]
        private UILabel posessedNumLabel;

        [SerializeField]
        private UISprite backgroundSprite;

        /// <summary>
        /// The main animator data.
        /// </summary>
        [SerializeField]
        private MateAnimatorExt.AnimatorData mainAnimatorData;

        [SerializeField]
        private UILabel itemNameLabel;

        [SerializeField]
        private UISprite itemNameLabelBG;

        /// <summary>
        /// The user required item for this controller.
        /// </summary>
        private IUserRequiredItem userRequiredItem;

        /// <summary>
        /// Backing field for IsDisplayItemNameEnabled; the name appears only when this is true and
        /// an item is assigned.
        /// </summary>
        private bool isDisplyItemNameEnabled;

        private enum MainAnimationTake
        {
            Missing,
            HasRequiredNum
        }

        /// <summary>
        /// Describes one object to dim: how its gray is chosen and which color restores it.
        /// </summary>
        public class GrayOutTarget
        {
            public GrayOutMode Mode { get; set; }

            /// <summary>
            /// Called only when gray-out is lifted, so the restore color is worked out at that
            /// moment.
            /// </summary>
            public Func<Color> DefaultColorFunc { get; set; }

            public GameObject Target { get; set; }

            public enum GrayOutMode
            {
                /// <summary>
                /// Overrideモードは、指定されたカラーを直接代入
                /// </summary>
                Override,
                
                /// <summary>
                /// Blendモードは、指定されたカラーを引いた値をセット
                /// </summary>
                Blend
            }
        }

        /// <summary>
        /// Filled by UpdateGrayOutTarget in Awake; while it is empty, SetGrayOut changes nothing.
        /// </summary>
        private IList<GrayOutTarget> grayOutTargets = new List<GrayOutTarget>();

        public IUserRequiredItem UserRequiredItem
        {
            get
            {
                return this.userRequiredItem;
            }

            set
            {
                this.SetUserRequiredItem(value);
            }
        }

        public bool IsDisplayItemNameEnabled 
        {
            get 
            {
                return isDisplyItemNameEnabled; 
            }
            set 
            {
                // Setting the flag redraws only the name label, not the rest of the slot.
                isDisplyItemNameEnabled = value;
                this.UpdateItemName();
            }
        }
        
        private void Awake()
        {
            // Only the thumbnail is registered, in Override mode.
            this.UpdateGrayOutTarget();
        }


        public void SetGrayOut(bool isGrayOut)
        {
            if (isGrayOut)
            {
                foreach (var grayOutTarget in this.grayOutTargets)
                {
                    // Entries whose target is gone are skipped instead of failing.
                    if (grayOutTarget.Target == null)
                    {
                        continue;
                    }

                    UIWidget widget = grayOutTarget.Target.gameObject.GetComponent<UIWidget>();
					Color c;
                    switch (grayOutTarget.Mode)
                    {
                        case GrayOutTarget.GrayOutMode.Blend:
						{
							c = widget.color;
							// Blend darkens each RGB channel of the widget's current color by
							// 115/255 and keeps alpha, so a white 1.0 channel becomes about 0.549.
							c.r = c.r - (115.0f / 255.0f);
							c.g = c.g - (115.0f / 255.0f);
							c.b = c.b - (115.0f / 255.0f);
                        }
							break;

                        case GrayOutTarget.GrayOutMode.Override:
						{
							// Override sets a fixed gray of 140/255 per channel at full alpha,
							// whatever the current color.
							c = new Color32(140, 140, 140, 255);
						}
							break;

                        default:
						{
                            // Any mode outside the two handled values stops with an exception.
                            throw new Exception("Invalid mode!");
						}
                    }
                    // Each change is a 0.05 second tween, not an instant color set.
                    TweenColor.Begin(grayOutTarget.Target, 0.05f, c);
                }
            }
            else
            {
                foreach (var grayOutTarget in this.grayOutTargets)
                {
                    if (grayOutTarget.Target == null)
                    {
                        continue;
                    }

                    // Restoring uses the target's DefaultColorFunc, which gives white for the
                    // thumbnail.
                    TweenColor.Begin(grayOutTarget.Target, 0.05f, grayOutTarget.DefaultColorFunc());
                }
            }

            
        }

        /// <summary>
        /// Sets the user required item.
        /// </summary>
        /// <param name="userRequiredItem">User required item.</param>
        private void SetUserRequiredItem(IUserRequiredItem userRequiredItem)
        {
            this.userRequiredItem = userRequiredItem;
            // The label, background, texture and name steps each handle a null item themselves;
            // gray-out runs last and is on exactly when the item is null.
            this.UpdateRequiredNumLabel();
            this.UpdatePosessedNumLabel();
            this.UpdateBackground();
            this.UpdateItemTexture();
            this.UpdateItemName();
            this.SetGrayOut(this.userRequiredItem == null);
        }

        ///<summary>
        /// Updates the required label.
        ///</summary>
        private void UpdateRequiredNumLabel()
        {
            if (this.UserRequiredItem == null)
            {
                requiredNumLabel.text = string.Empty;
            }
            else
            {
                // When enough is held, the label shows the required amount and plays
                // HasRequiredNum; otherwise it shows Num minus PosessedNum (5 required and 2 held
                // gives 3) and plays the Missing take with true passed.
                if (this.UserRequiredItem.HasRequiredNum)
                {
                    requiredNumLabel.text = TeldaRel.Localize.Text.Get("character_reinforce.ui.required_num", this.UserRequiredItem.Num);
                    this.mainAnimatorData.Stop();
                    this.mainAnimatorData.PlayAtTime(
                        MainAnimationTake.HasRequiredNum.ToString(),
                        0, 
                        false);
                }
                else
                {
                    requiredNumLabel.text = TeldaRel.Localize.Text.Get("character_reinforce.ui.remaining_num", this.UserRequiredItem.Num - this.UserRequiredItem.PosessedNum);
                    this.mainAnimatorData.Stop();
                    this.mainAnimatorData.PlayAtTime(
                        MainAnimationTake.Missing.ToString(),
                        0,
                        true);
                }
            }
        }

        ///<summary>
        /// Updates the posessed label.
        ///</summary>
        private void UpdatePosessedNumLabel()
        {
            if (this.UserRequiredItem == null)
            {
                posessedNumLabel.text = string.Empty;
            }
            else
            {
                // Uses DisplayPosessedNum, a separate value from the PosessedNum used in the
                // remaining count.
                posessedNumLabel.text = TeldaRel.Localize.Text.Get("character_reinforce.ui.posessed_num", this.UserRequiredItem.DisplayPosessedNum);
            }
        }

        private void UpdateItemName()
        {
            // The name is hidden by setting its background's alpha to 0, not by deactivating it.
            if (this.UserRequiredItem == null || !this.isDisplyItemNameEnabled)
            {
                itemNameLabel.text = string.Empty;
                itemNameLabelBG.alpha = 0;
            }
            else
            {
                itemNameLabel.text = this.UserRequiredItem.Name;
                itemNameLabelBG.alpha = 1;
            }
        }

        private void UpdateBackground()
        {
            if (this.UserRequiredItem == null)
            {
                backgroundSprite.spriteName = UserReuqiredItemController.evolutionMaterialBackgroundDisabled;
            }
            else
            {
                backgroundSprite.spriteName = UserReuqiredItemController.evolutionMaterialBackgroundEnabled;
            }
        }

        private void UpdateItemTexture()
        {
            if (this.UserRequiredItem == null)
            {
                NGUITools.SetActive(this.thumbnail.gameObject, false);
            }
            else
            {
                NGUITools.SetActive(this.thumbnail.gameObject, true);
                // Item data is looked up by type and ID on every assignment to get the thumbnail
                // path.
                IItem item = InventoryDataModel.GetItemData(this.UserRequiredItem.InventoryItemType, this.UserRequiredItem.ID);
                thumbnail.ThumbnailPath = item.ThumbnailImagePath;
            }
        }

        /// <summary>
        /// Serves as the gray-out restore color and returns the same white as GetDefaultColor.
        /// </summary>
        private Color GetMainColor()
        {
            return this.GetDefaultColor();
        }

        private Color GetDefaultColor()
        {
			return new Color32(255, 255, 255, 255);
        }

        private void UpdateGrayOutTarget()
        {
            // Clearing first keeps the list from growing if this method runs again.
            this.grayOutTargets.Clear();

            this.grayOutTargets.Add(new GrayOutTarget()
            {
                DefaultColorFunc = this.GetMainColor,
                Target = this.thumbnail.gameObject,
                Mode = GrayOutTarget.GrayOutMode.Override
            });
        }
    }
}
