/*
 * Shows a one-shot cutin for a first-time reward and then removes itself. Initialize stores the
 * view model and fills in the title sprite, the amount label and, for rewards other than gold, an
 * item icon. StartAnimation then runs a coroutine that fades the back in, fades the title, item
 * and amount in together, waits, fades the back out and destroys the whole game object. Only
 * Initialize sets content, so the coroutine animates whatever is already in place.
 */
using UnityEngine;
using Landetix.Model.WarFieldResult;
using Landetix.Model.Inventory;
using TeldaRel;
using Landetix.GameComponent.Common.UI;
using System.Collections;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.WarFieldResult
{
    public class FirstTimeRewardCutinController : GameBehaviour
    {
        [SerializeField]
        private GameObject backObject;

        [SerializeField]
        private GameObject titleObject;

        /// <summary>
        /// Expected to have direct children named "Gold" and "Other"; a non-gold reward hides
        /// "Gold" and adds its icon under this object.
        /// </summary>
        [SerializeField]
        private GameObject itemObject;

        [SerializeField]
        private GameObject amountObject;

        /// <summary>
        /// Instantiated once per Initialize for non-gold rewards; it must carry ItemIcon and
        /// UIWidget components.
        /// </summary>
        [SerializeField]
        private GameObject itemIconPrefab;

        IFirstTimeRewardResultViewModel firstTimeRewardResultViewModel;

        /// <summary>
        /// Seconds to hold after the title, item and amount fade-ins have all finished, before the
        /// back starts fading out.
        /// </summary>
        [SerializeField]
        private float waitTime = 0.1f;

        /// <summary>
        /// Delay in seconds from starting the back fade-in to starting the other three fade-ins, so
        /// the back leads.
        /// </summary>
        [SerializeField]
        private float backDiffTime = 0.13333333f; // 8f/60f

        public void Initialize(IFirstTimeRewardResultViewModel firstTimeRewardResultViewModel)
        {
            this.firstTimeRewardResultViewModel = firstTimeRewardResultViewModel;
            SetInit();
        }

        void Start()
        {
        }

        public void StartAnimation()
        {
            StartCoroutine(StartAnimationIter());
        }

        private void SetInit()
        {
            // With a null view model nothing is set, and the prefab's own sprite, label and
            // children stay as they are.
            if (firstTimeRewardResultViewModel != null)
            {
                titleObject.GetComponent<UISprite>().spriteName = GetTitleSpriteName();
                // Resizes the sprite to the native size of the sprite just chosen, since the
                // titles can differ in size.
                titleObject.GetComponent<UISprite>().MakePixelPerfect();
                amountObject.GetComponent<UILabel>().text = GetAmountText(firstTimeRewardResultViewModel.Amount);

                // Gold rewards skip this block and keep the prefab's "Gold" child visible, with no
                // icon added.
                if (firstTimeRewardResultViewModel.ItemType != InventoryItemType.Gold)
                {
                    var gold = itemObject.transform.FindChild("Gold").gameObject;
                    if (gold != null)
                    {
                        gold.SetActive(false);
                    }

                    var other = itemObject.transform.FindChild("Other").gameObject;
                    if (other != null)
                    {
                        // The parent of "Other" is itemObject itself, so the new icon becomes a
                        // sibling of "Other" rather than its child.
                        GameObject go = NGUITools.AddChild(other.transform.parent.gameObject, itemIconPrefab);
                        ItemIcon itemIconController = go.GetComponent<ItemIcon>();
                        itemIconController.Initialize(firstTimeRewardResultViewModel.Gift.ItemModel, ItemIcon.ShowType.Opend);
                        UIWidget widget = go.GetComponent<UIWidget>();
                        // Turning the widget off and on runs its disable and enable handlers
                        // again, now that the icon holds its item.
                        widget.enabled = false;
                        widget.enabled = true;
                    }
                }
            }
        }

        private string GetTitleSpriteName()
        {
            // Maps each reward type to a sprite name; any other value falls back to the same
            // sprite as ScenarioClear.
            if (firstTimeRewardResultViewModel.FirstTimeRewardType == Model.WarFieldResult.FirstTimeRewardType.WarFieldClear)
            {
                return "wat_clear";
            }
            else if (firstTimeRewardResultViewModel.FirstTimeRewardType == Model.WarFieldResult.FirstTimeRewardType.SEvaluation)
            {
                return "s_eval";
            }
            else if (firstTimeRewardResultViewModel.FirstTimeRewardType == Model.WarFieldResult.FirstTimeRewardType.ScenarioClear)
            {
                return "scenario";
            }
            else if (firstTimeRewardResultViewModel.FirstTimeRewardType == Model.WarFieldResult.FirstTimeRewardType.WorldClear)
            {
                return "scenario_all";
            }

            return "scenario";
        }

        private string GetAmountText(uint count)
        {
            // Only counts above one get a label: 1 or 0 gives an empty string, and 5 gives "×5".
            if (count > 1)
            {
                return string.Format("×{0}", count);
            }
            return string.Empty;
        }

        private IEnumerator StartAnimationIter()
        {
            var backAnim = backObject.GetComponent<Animation>();
            var titleAnim = titleObject.GetComponent<Animation>();
            var itemAnim = itemObject.GetComponent<Animation>();
            var amountAnim = amountObject.GetComponent<Animation>();

            // Hides all four parts up front, so none of them shows before its own fade-in plays.
            backObject.GetComponent<UIWidget>().alpha = 0.0f;
            titleObject.GetComponent<UISprite>().alpha = 0.0f;
            itemObject.GetComponent<UIWidget>().alpha = 0.0f;
            amountObject.GetComponent<UILabel>().alpha = 0.0f;

            yield return new WaitForSeconds(0.1f);

            backAnim.Play("Fadein");

            yield return new WaitForSeconds(backDiffTime);

            titleAnim.Play("Fadein");
            itemAnim.Play("Fadein");
            amountAnim.Play("Fadein");

            // Polls once per frame until all three fade-ins have stopped; yielding 0 waits a
            // single frame.
            while (titleAnim.isPlaying || itemAnim.isPlaying || amountAnim.isPlaying)
            {
                yield return 0;
            }

            yield return new WaitForSeconds(waitTime);

            // Only the back gets a fade-out clip; the title, item and amount receive no animation
            // of their own here.
            backAnim.Play("Fadeout");

            while (backAnim.isPlaying)
            {
                yield return 0;
            }

            // Destroys this cutin's whole game object once the fade-out ends, so the controller
            // cannot be started a second time.
            Destroy(gameObject);

            yield return 0;
        }


        /// <summary>
        /// Copies the material and sets _MainTex from the path and _MaskTex from the same path with
        /// "_mask" before its extension. For example, "a/b.png" uses "a/b.png" and "a/b_mask.png".
        /// If there is no dot, the path is the prefix and ".png" is used. If either texture is
        /// missing, the error is logged and the copy is returned without textures.
        /// </summary>
        private Material ReplaceMaterial(Material mat, string thumbnailPath)
        {
            return UIMisc.SetThumbnailTextures(new Material(mat), thumbnailPath);
        }
    }
}
