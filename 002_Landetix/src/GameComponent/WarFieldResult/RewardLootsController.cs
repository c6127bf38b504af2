/*
 * Reveals the result loot in three groups, clear, evaluation and luck bonus, one item at a time.
 * Initialize keeps the three view-model lists, and SetInit places a closed box icon for the first
 * clear entry, the first evaluation entry and up to two luck-bonus entries. StartAnimation then
 * walks those boxes in that order: it adds the item icon and name, plays a sound and a grade
 * effect, opens the icon and pauses, and for captures or new characters it waits for a dialog to
 * close. EndAnimation is raised after the last box, and the pause shrinks while the shared
 * SkipController reports skipping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.CharacterDetail;
using Landetix.Model.WarFieldResult;
using Landetix.Model.Inventory;
using Landetix.Model.Character;
using Landetix.GameComponent.Common.Sound;
using TeldaRel;


namespace Landetix.GameComponent.WarFieldResult {
    public class RewardLootsController : GameBehaviour {
        /// <summary>
        /// Each offset is the parent for one box icon; the parents of the two luck-bonus offsets
        /// are panels that SetInit turns on or off.
        /// </summary>
        [SerializeField]
        private GameObject clearLootsOffset;

        [SerializeField]
        private GameObject evaluationLootsOffset;

        [SerializeField]
        private GameObject luckBonus1LootsOffset;

        [SerializeField]
        private GameObject luckBonus2LootsOffset;

        [SerializeField]
        private GameObject itemBoxIconPrefab;

        [SerializeField]
        private GameObject itemIconPrefab;

        [SerializeField]
        private GameObject itemNamePrefab;

        /// <summary>
        /// Pause in seconds after each item opens; GetDeltaTime divides it by 20 while skipping.
        /// </summary>
        [SerializeField]
        private float deltaTime = 0.2f;

        [SerializeField]
        private GameObject characterDetailPrefab;

        [SerializeField]
        private GameObject captureCutinPrefab;

        [SerializeField]
        private GameObject itemDialogPrefab;

        [SerializeField]
        private GameObject dialogOffset;

        /// <summary>
        /// Index 0 serves grades A and S, index 1 SS and index 2 SSS, so the list needs three
        /// entries once an SSS item appears.
        /// </summary>
        [SerializeField]
        private List<string> particlePrefabNames;

        /// <summary>
        /// Starts with an empty handler, so it can be raised with no subscribers and no null check.
        /// </summary>
        public event Action EndAnimation = () => {};

        private List<ILootResultViewModel> clearLootsViewModel;
        private List<ILootResultViewModel> evaluationLootsViewModel;
        private List<ILootResultViewModel> luckBonusLootsViewModel;
        private List<GameObject> clearLootsObjects;
        private List<GameObject> evaluationLootsObjects;
        private List<GameObject> luckBonusLootsObjects;
        private List<LootResultItemModel> totalLootsViewModel;
        /// <summary>
        /// Counts opened items; StartAnimationIter sets it to 0, and ShowDetail sets it back to 0
        /// after any dialog.
        /// </summary>
        private int cc;
        private SkipController skipController;
        private static Action ils;

        /// <summary>
        /// A null view model leaves the lists as they were, null on a first call, so SetInit
        /// creates no boxes and HasContents returns false.
        /// </summary>
        public void Initialize(LootsResultViewModel lootsResultViewModel, SkipController skipController) {
            if (lootsResultViewModel != null) {
                clearLootsViewModel = lootsResultViewModel.ClearLootsViewModel;
                evaluationLootsViewModel = lootsResultViewModel.EvaluationLootsViewModel;
                luckBonusLootsViewModel = lootsResultViewModel.LuckBonusLootsViewModel;
            }

            this.skipController = skipController;

            SetInit();
        }

        public void StartAnimation() {
            StartCoroutine(StartAnimationIter());
        }

        /// <summary>
        /// True when any of the three lists is non-null and non-empty; an Initialize with only
        /// empty lists gives false.
        /// </summary>
        public bool HasContents() {
            if (clearLootsViewModel != null && clearLootsViewModel.Count != 0) { return true; }
            if (evaluationLootsViewModel != null && evaluationLootsViewModel.Count != 0) { return true; }
            if (luckBonusLootsViewModel != null && luckBonusLootsViewModel.Count != 0) { return true; }

            return false;
        }

        /// <summary>
        /// Only builds the closed boxes, graded by colour or style through SetGrade; the icons and
        /// names inside them are added later by StartAnimationIter.
        /// </summary>
        private void SetInit() {
            clearLootsObjects = new List<GameObject>();
            evaluationLootsObjects = new List<GameObject>();
            luckBonusLootsObjects = new List<GameObject>();

            if (clearLootsViewModel != null) {
                int count = clearLootsViewModel.Count;
                if (0 != count) {
                    // Only the first entry is used: a clear list of 3 entries still yields one
                    // box, showing clearLootsViewModel[0].
                    LootResultItemModel item = new LootResultItemModel(clearLootsViewModel[0]);
                    GameObject go = NGUITools.AddChild(clearLootsOffset, itemBoxIconPrefab);
                    ItemBoxIconController itemBoxIconController = go.GetComponent<ItemBoxIconController>();
                    itemBoxIconController.SetGrade(item.Grade);
                    clearLootsObjects.Add(go);
                }
            }

            if (evaluationLootsViewModel != null) {
                int count = evaluationLootsViewModel.Count;
                if (0 != count) {
                    LootResultItemModel item = new LootResultItemModel(evaluationLootsViewModel[0]);
                    GameObject go = NGUITools.AddChild(evaluationLootsOffset, itemBoxIconPrefab);
                    ItemBoxIconController itemBoxIconController = go.GetComponent<ItemBoxIconController>();
                    itemBoxIconController.SetGrade(item.Grade);
                    evaluationLootsObjects.Add(go);
                }
            }

            // The luck-bonus panels are toggled only when the list is non-null; with a null list
            // both keep whatever active state the prefab gave them.
            if (luckBonusLootsViewModel != null) {
                int count = luckBonusLootsViewModel.Count;

                GameObject luckBonus1Panel = luckBonus1LootsOffset.transform.parent.gameObject;
                GameObject luckBonus2Panel = luckBonus2LootsOffset.transform.parent.gameObject;

                // Count 0 hides both panels, 1 shows only the first, and 2 or more shows both,
                // with entries past index 1 ignored.
                if (1 <= count) {
                    luckBonus1Panel.SetActive(true);
                    LootResultItemModel item1 = new LootResultItemModel(luckBonusLootsViewModel[0]);
                    GameObject go1 = NGUITools.AddChild(luckBonus1LootsOffset, itemBoxIconPrefab);
                    ItemBoxIconController itemBoxIconController1 = go1.GetComponent<ItemBoxIconController>();
                    itemBoxIconController1.SetGrade(item1.Grade);
                    luckBonusLootsObjects.Add(go1);
                } else {
                    luckBonus1Panel.SetActive(false);
                }

                if (2 <= count) {
                    luckBonus2Panel.SetActive(true);
                    LootResultItemModel item2 = new LootResultItemModel(luckBonusLootsViewModel[1]);
                    GameObject go2 = NGUITools.AddChild(luckBonus2LootsOffset, itemBoxIconPrefab);
                    ItemBoxIconController itemBoxIconController2 = go2.GetComponent<ItemBoxIconController>();
                    itemBoxIconController2.SetGrade(item2.Grade);
                    luckBonusLootsObjects.Add(go2);
                } else {
                    luckBonus2Panel.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Each loop walks the box objects, not the view-model list, and uses i as a parallel
        /// index, so at most one clear, one evaluation and two luck-bonus items are shown.
        /// </summary>
        private IEnumerator StartAnimationIter() {
            cc = 0;

            if (clearLootsViewModel != null) {
                int count = clearLootsViewModel.Count;
                if (0 != count) {
                    int i = 0;

                    foreach (GameObject go in clearLootsObjects) {
                        GameObject itemIconObj = NGUITools.AddChild(go, itemIconPrefab);
                        ItemIcon itemIcon = itemIconObj.GetComponent<ItemIcon>();
                        LootResultItemModel item = new LootResultItemModel(clearLootsViewModel[i]);
                        // The icon starts hidden so that Open below can reveal it after the sound
                        // and the effect have been started.
                        itemIcon.Initialize(item, ItemIcon.ShowType.Hided);
                        itemIcon.SetAmount(item.Amount);
                        itemIcon.SetScale(ItemIcon.ScaleType.Size100);

                        GameObject itemNameObj = NGUITools.AddChild(go, itemNamePrefab);
                        ItemNameController itemName = itemNameObj.GetComponent<ItemNameController>();
                        itemName.SetName(item.ItemName);

                        OpenSE(item);
                        ShowEffect(go, item.LootResultViewModel);

                        itemIcon.Open();
                        itemName.Show();

                        yield return new WaitForSeconds(GetDeltaTime());

                        // Yielding the nested coroutine holds this loop until ShowDetail, and any
                        // dialog it opened, has finished.
                        yield return StartCoroutine(ShowDetail(clearLootsViewModel[i]));

                        ++cc;
                        ++i;
                    }
                }
            }

            if (evaluationLootsViewModel != null) {
                int count = evaluationLootsViewModel.Count;
                if (0 != count) {
                    int i = 0;

                    foreach (GameObject go in evaluationLootsObjects) {
                        GameObject itemIconObj = NGUITools.AddChild(go, itemIconPrefab);
                        ItemIcon itemIcon = itemIconObj.GetComponent<ItemIcon>();
                        LootResultItemModel item = new LootResultItemModel(evaluationLootsViewModel[i]);
                        itemIcon.Initialize(item, ItemIcon.ShowType.Hided);
                        itemIcon.SetAmount(item.Amount);
                        itemIcon.SetScale(ItemIcon.ScaleType.Size100);

                        GameObject itemNameObj = NGUITools.AddChild(go, itemNamePrefab);
                        ItemNameController itemName = itemNameObj.GetComponent<ItemNameController>();
                        itemName.SetName(item.ItemName);

                        OpenSE(item);
                        ShowEffect(go, item.LootResultViewModel);

                        itemIcon.Open();
                        itemName.Show();

                        yield return new WaitForSeconds(GetDeltaTime());

                        yield return StartCoroutine(ShowDetail(evaluationLootsViewModel[i]));

                        ++cc;
                        ++i;
                    }
                }
            }

            if (luckBonusLootsViewModel != null) {
                int count = luckBonusLootsViewModel.Count;
                if (0 != count) {
                    int i = 0;

                    // Same steps as the groups above, except that cc is counted before the pause
                    // rather than after the dialog.
                    foreach (GameObject go in luckBonusLootsObjects) {
                        GameObject itemIconObj = NGUITools.AddChild(go, itemIconPrefab);
                        ItemIcon itemIcon = itemIconObj.GetComponent<ItemIcon>();
                        LootResultItemModel item = new LootResultItemModel(luckBonusLootsViewModel[i]);
                        itemIcon.Initialize(item, ItemIcon.ShowType.Hided);
                        itemIcon.SetAmount(item.Amount);
                        itemIcon.SetScale(ItemIcon.ScaleType.Size100);

                        GameObject itemNameObj = NGUITools.AddChild(go, itemNamePrefab);
                        ItemNameController itemName = itemNameObj.GetComponent<ItemNameController>();
                        itemName.SetName(item.ItemName);

                        OpenSE(item);
                        ShowEffect(go, item.LootResultViewModel);

                        itemIcon.Open();
                        itemName.Show();

                        ++cc;

                        yield return new WaitForSeconds(GetDeltaTime());

                        yield return StartCoroutine(ShowDetail(luckBonusLootsViewModel[i]));

                        ++i;
                    }
                }
            }

            // Raised only after every group, including all dialogs, has been shown.
            EndAnimation();

            yield return 0;
        }

        /// <summary>
        /// Runs inside the loot coroutine and blocks it while a dialog under dialogOffset is alive;
        /// a capture is checked first, a new character second, and any other entry only waits one
        /// frame.
        /// </summary>
        private IEnumerator ShowDetail(ILootResultViewModel lootResultViewModel) {
            // 捕縛ならダイアログを表示して待つ
            // 捕縛はカットインじゃないとダメなので、武将図鑑表示は抜き

            if (lootResultViewModel.ViewType == LootViewType.Capture) {
                uint charID = lootResultViewModel.CharacterID;
                GameObject go = NGUITools.AddChild(dialogOffset, captureCutinPrefab);
                CharacterCaptureCutinController characterCaptureCutinController = go.GetComponent<CharacterCaptureCutinController>();

                CharacterModel cm = new CharacterBuilder().BuildByCharacterID(charID);
                characterCaptureCutinController.Initialize(cm);
                characterCaptureCutinController.StartAnimation();

                // Ends once the cutin destroys its own game object; Unity's null comparison then
                // treats the destroyed object as null.
                while (go != null) {
                    yield return 0;
                }

                cc = 0;
            } else if (lootResultViewModel.IsNew() && (lootResultViewModel.ItemType == InventoryItemType.Character)) {
                uint charID = lootResultViewModel.CharacterID;

                GameObject go = NGUITools.AddChild(dialogOffset, characterDetailPrefab);
                CharacterDetailController charDetailController = go.GetComponent<CharacterDetailController>();
                CharacterModel cm = new CharacterBuilder().BuildByCharacterID(charID);
                uint nFlag = 0;
                charDetailController.Initialize(cm, nFlag);

                while (go != null) {
                    yield return 0;
                }

                cc = 0;
            }

            yield return 0;
        }

        /// <summary>
        /// Read on every call, so turning skipping on mid-animation shortens the next pause: the
        /// default 0.2 s becomes 0.01 s. Dialog waits in ShowDetail are not shortened.
        /// </summary>
        private float GetDeltaTime() {
            if (skipController.IsSkipping()) {
                return (deltaTime / 20f);
            } else {
                return deltaTime;
            }
        }

        private void OpenSE(IItem item) {
            if (item.ItemType == InventoryItemType.Money || item.ItemType == InventoryItemType.Material) {
                // お金、素材のみ小ぽん音
                Singleton<DeALAudio>.Instance.Play("CommonEffortSE", "GetItem_Normal", null);
            } else {
                // 上記以外が出現したら大ぽん音
                Singleton<DeALAudio>.Instance.Play("CommonEffortSE", "GetItem_Important", null);
            }
        }

        /// <summary>
        /// Adds a particle prefab, loaded by path under the UI effect folder, as a child of the
        /// item's box, so the effect follows the box.
        /// </summary>
        private void ShowEffect(GameObject offset, ILootResultViewModel viewModel) {
            // 武将以外はアイテムエフェクト
            if (viewModel.ItemType != InventoryItemType.Character) {

                // Characters get no particle at all, and grades other than the four listed get
                // none either.
                switch (viewModel.Grade) {
                    case Dao.MasterData.LootMasterEntry.LootGrade.GRADE_A:
                        ParticlePrefabManager.AddChild(offset, "Prefabs/Battle/Effects/UIEffect/" + particlePrefabNames[0]);
                        break;
                    case Dao.MasterData.LootMasterEntry.LootGrade.GRADE_S:
                        ParticlePrefabManager.AddChild(offset, "Prefabs/Battle/Effects/UIEffect/" + particlePrefabNames[0]);
                        break;
                    case Dao.MasterData.LootMasterEntry.LootGrade.GRADE_SS:
                        ParticlePrefabManager.AddChild(offset, "Prefabs/Battle/Effects/UIEffect/" + particlePrefabNames[1]);
                        break;
                    case Dao.MasterData.LootMasterEntry.LootGrade.GRADE_SSS:
                        ParticlePrefabManager.AddChild(offset, "Prefabs/Battle/Effects/UIEffect/" + particlePrefabNames[2]);
                        break;

                    default:
                        break;
                }

            }

        }
    }
}
