/*
 * Shows a first-time reward as a panel with a localized title, a description sentence, an amount
 * and an item icon, then fades it in when asked. Initialize stores the view model and a skip flag
 * and fills in the texts and the icon. StartAnimation runs a coroutine that fades the title in
 * first and then the item and description together, using shorter "FadeinSkip" clips when the skip
 * flag was set. Unlike the cutin, the panel stays in place afterwards; callers poll IsAnimating to
 * learn when the fades are over.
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
    public class FirstTimeRewardPanelController : GameBehaviour
    {
        [SerializeField]
        private GameObject titleObject;

        [SerializeField]
        private GameObject itemObject;

        [SerializeField]
        private GameObject descObject;

        [SerializeField]
        private GameObject amountObject;

        /// <summary>
        /// Receives the localized title text; titleObject itself is only faded, not written to.
        /// </summary>
        [SerializeField]
        private UILabel textLabel;

        [SerializeField]
        private GameObject itemIconPrefab;

        IFirstTimeRewardResultViewModel firstTimeRewardResultViewModel;

        /// <summary>
        /// True from the coroutine's first step until both fade stages end; read by callers through
        /// IsAnimating.
        /// </summary>
        private bool isAnimating = false;

        /// <summary>
        /// Chooses the "FadeinSkip" clips instead of "Fadein"; it is fixed when Initialize runs and
        /// is not re-read from elsewhere.
        /// </summary>
        private bool isSkip = false;

        public void Initialize(IFirstTimeRewardResultViewModel firstTimeRewardResultViewModel, bool isSkip)
        {
            this.firstTimeRewardResultViewModel = firstTimeRewardResultViewModel;
            this.isSkip = isSkip;
            SetInit();
        }

        public void StartAnimation()
        {
            StartCoroutine(StartAnimationIter());
        }

        /// <summary>
        /// StartAnimation returns right after starting the coroutine, so callers poll this each
        /// frame; it is false both before the animation starts and after it ends.
        /// </summary>
        public bool IsAnimating()
        {
            return isAnimating;
        }

        private void SetInit()
        {
            if (firstTimeRewardResultViewModel != null)
            {
                textLabel.text = GetTitleName();
                // Looks up a direct child named "Text" under descObject to hold the description
                // sentence.
                descObject.transform.FindChild("Text").GetComponent<UILabel>().text = GetDescriptionText();
                amountObject.GetComponent<UILabel>().text = GetAmountText();

                // For gold, the prefab's "Gold" child stays visible and no icon is created.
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
                        // The icon is parented to itemObject, which is the parent of "Other", so
                        // it sits beside "Other".
                        GameObject go = NGUITools.AddChild(other.transform.parent.gameObject, itemIconPrefab);
                        ItemIcon itemIconController = go.GetComponent<ItemIcon>();
                        itemIconController.Initialize(firstTimeRewardResultViewModel.Gift.ItemModel, ItemIcon.ShowType.Opend);
                        UIWidget widget = go.GetComponent<UIWidget>();
                        // Toggling the widget reruns its disable and enable handlers after the
                        // icon has been given its item.
                        widget.enabled = false;
                        widget.enabled = true;
                    }
                }
            }
        }

        private string GetTitleName()
        {
            // An unknown reward type gives an empty title, not a fallback key.
            if (firstTimeRewardResultViewModel.FirstTimeRewardType == Model.WarFieldResult.FirstTimeRewardType.WarFieldClear)
            {
                return TeldaRel.Localize.Text.Get("warfieldresult.first_time_reward.warfield_clear");
            }
            else if (firstTimeRewardResultViewModel.FirstTimeRewardType == Model.WarFieldResult.FirstTimeRewardType.SEvaluation)
            {
                return TeldaRel.Localize.Text.Get("warfieldresult.first_time_reward.s_evaluation");
            }
            else if (firstTimeRewardResultViewModel.FirstTimeRewardType == Model.WarFieldResult.FirstTimeRewardType.ScenarioClear)
            {
                return TeldaRel.Localize.Text.Get("warfieldresult.first_time_reward.scenario_clear");
            }
            else if (firstTimeRewardResultViewModel.FirstTimeRewardType == Model.WarFieldResult.FirstTimeRewardType.WorldClear)
            {
                return TeldaRel.Localize.Text.Get("warfieldresult.first_time_reward.scenario_all");
            }

            return string.Empty;
        }

        private string GetDescriptionText()
        {
            string name = firstTimeRewardResultViewModel.Name;
            // Inserts the reward's name into a fixed Japanese sentence; unlike the title, this
            // text is not looked up through Localize.
            return string.Format("{0}を獲得しました。", name);
        }

        private string GetAmountText()
        {
            uint amount = firstTimeRewardResultViewModel.Amount;

            // An amount of 1 shows nothing; an amount of 12 shows "×12".
            if (amount > 1)
            {
                return string.Format("×{0}", amount);
            }
            return string.Empty;
        }

        private IEnumerator StartAnimationIter()
        {
            isAnimating = true;

            var titleAnim = titleObject.GetComponent<Animation>();
            var itemAnim = itemObject.GetComponent<Animation>();
            var descAnim = descObject.GetComponent<Animation>();

            // Only the three faded parts start invisible; amountObject's alpha and animation are
            // left untouched by this coroutine.
            titleObject.GetComponent<UISprite>().alpha = 0.0f;
            itemObject.GetComponent<UIWidget>().alpha = 0.0f;
            descObject.GetComponent<UIWidget>().alpha = 0.0f;

            // Both branches run the same two stages, the title first and then item and description
            // together, and differ only in the clip names.
            if (isSkip == false)
            {
                titleAnim.Play("Fadein");

                // Waits frame by frame for the title clip, so the item and description start only
                // after it is done.
                while (titleAnim.isPlaying)
                {
                    yield return 0;
                }

                itemAnim.Play("Fadein");
                descAnim.Play("Fadein");

                while (itemAnim.isPlaying || descAnim.isPlaying)
                {
                    yield return 0;
                }
            }
            else
            {
                titleAnim.Play("FadeinSkip");

                while (titleAnim.isPlaying)
                {
                    yield return 0;
                }

                itemAnim.Play("FadeinSkip");
                descAnim.Play("FadeinSkip");

                while (itemAnim.isPlaying || descAnim.isPlaying)
                {
                    yield return 0;
                }
            }

            // Cleared only after the second stage finishes, which is what IsAnimating callers wait
            // on.
            isAnimating = false;

            yield return 0;
        }

        private Material ReplaceMaterial(Material mat, string thumbnailPath)
        {
            return UIMisc.SetThumbnailTextures(new Material(mat), thumbnailPath);
        }


    }
}
