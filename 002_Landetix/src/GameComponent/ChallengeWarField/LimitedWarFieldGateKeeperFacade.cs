/*
 * Shows why a limited war field cannot be entered. It asks LimitedWarFieldGateKeeperModel for a
 * list of blocking statuses and opens one dialog for each matching status, built from the
 * serialized prefabs under the parent given to Initialize. Initialize must run first:
 * CheckIfEnterable does nothing while no model is set, and each Build method reads the stored
 * parent, depth, position and shadow flag. CheckIfEnterable caches the status list so that
 * DisposeUI can later destroy a dialog chosen from it. When a dialog closes, its GameObject is
 * destroyed; for every status but DeckCostOver, the cancel callback then runs after a half-second
 * delay.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TeldaRel.Localize;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.WorldMap.Dialog;
using Landetix.Model.ChallengeWarField;
using UnityEngine;
using DeckCostOverDialogController = Landetix.GameComponent.WorldMap.Dialog.DeckCostOverDialogController;
using ToDeckOrganizeDialogController = Landetix.GameComponent.WorldMap.Dialog.ToDeckOrganizeDialogController;


namespace Landetix.GameComponent.ChallengeWarField
{
    /// <summary>
    /// Limited-time測定ポイントのお知らせ
    /// </summary>
    /// <remarks>
    /// 本クラスはGateKeeperFacadeのように、入場可否をチェックするのではなく(GateKeeperFacadeを使うので)、非入場時にだけ、入場できない理由を提示する。
    /// </remarks>
	public class LimitedWarFieldGateKeeperFacade : GameBehaviour
	{
        /// <summary>
        /// 消去対象となる影スプライトの名前
        /// </summary>
        private const string SpriteName = "BackgroundShadow";

        /// <summary>
        /// Instance of the simple close prefab made by BuildSimpleCloseDialog; its close handler
        /// and DisposeUI destroy it.
        /// </summary>
        private UnityEngine.GameObject simpleCloseDialogGO;

        /// <summary>
        /// Instance of the deck organize prefab, shared by the NoCharacterInDeck and NonQualified
        /// dialogs; each build overwrites it.
        /// </summary>
        private UnityEngine.GameObject toDeckOrganizeDialogGO;

        /// <summary>
        /// Instance of the deck cost over prefab made by BuildDeckCostOverDialog; its close handler
        /// and DisposeUI destroy it.
        /// </summary>
        private UnityEngine.GameObject deckCostOverDialogGO;

        /// <summary>
        /// Object under which every dialog is added as a child through NGUITools.AddChild.
        /// </summary>
        private UnityEngine.GameObject parent;

        /// <summary>
        /// Model asked for blocking statuses; it stays null until Initialize runs, and
        /// CheckIfEnterable returns at once while it is null.
        /// </summary>
        private LimitedWarFieldGateKeeperModel gateKeeperModel;

        /// <summary>
        /// Depth given to each dialog's UIWidget, after a cast to int.
        /// </summary>
        private uint depth;

        /// <summary>
        /// Only its x and y are used, as the width and height of each dialog's UIWidget.
        /// </summary>
        private Vector2 position;

        /// <summary>
        /// When true, every dialog build also removes the first sprite named BackgroundShadow under
        /// this component's parent.
        /// </summary>
        private bool cleardShadowSprite;

        /// <summary>
        /// Statuses from the last CheckIfEnterable call; DisposeUI reads this list to pick which
        /// dialog to destroy.
        /// </summary>
        private List<LimitedWarFieldGateKeeperModel.Status> cachedLimitedStatusList;

        /// <summary>
        /// SimpleDialogのPrefab
        /// </summary>
        [SerializeField]
        private GameObject simpleCloseDialogPrefab;

        /// <summary>
        /// ToDeckOrganizeDialogのPrefab
        /// </summary>
        [SerializeField]
        private GameObject toDeckOrganizeDialogPrefab;

        /// <summary>
        /// DeckCostOverDialogのPrefab
        /// </summary>
        [SerializeField]
        private GameObject deckCostOverDialogPrefab;

        /// <summary>
        /// OK用のハンドル
        /// </summary>
        public System.Action OnDeckCalback = () =>
        {
        };

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name='gateKeeperModel'>
        /// Gate keeper model.
        /// </param>
        /// <param name='parent'>
        /// Parent.
        /// </param>
        /// <param name='depth'>
        /// Depth.
        /// </param>
        /// <param name='cleardShadowSprite'>
        /// Cleared shadow sprite.
        /// </param>
        public void Initialize(LimitedWarFieldGateKeeperModel gateKeeperModel, GameObject parent, uint depth, Vector2 position, bool cleardShadowSprite = false)
        {
            // Only stores the values; nothing is built until CheckIfEnterable finds a blocking
            // status.
            this.gateKeeperModel = gateKeeperModel;
            this.parent = parent;
            this.depth = depth;
            this.position = position;
            this.cleardShadowSprite = cleardShadowSprite;
        }

        /// <summary>
        /// 入場可否チェック
        /// </summary>
        /// <param name='cancelCallback'>
        /// Cancel callback.
        /// </param>
        public void CheckIfEnterable(System.Action<int> onSuccess, System.Action cancelCallback)
        {
            //空の時点で呼ばれてエラーを返しているので抑止
            if (this.gateKeeperModel == null)
            {
                // On this path neither onSuccess nor cancelCallback is invoked.
                return;
            }
            var statusList = this.gateKeeperModel.CheckIfEnterable();
            // The list is cached before any dialog opens, so DisposeUI sees the statuses that
            // opened the dialogs.
            this.cachedLimitedStatusList = statusList;

            // Each status is tested on its own, so a list holding several statuses opens several
            // dialogs at the same time.
            if (statusList.Contains(LimitedWarFieldGateKeeperModel.Status.DeckCostOver))
            {
                var controller = this.BuildDeckCostOverDialog();
                // Here cancelCallback goes to the dialog controller itself, so the close handler
                // below starts CloseOverlaidDialog without a callback.
                controller.Initialize(OnDeckCalback, cancelCallback, true);
                controller.OnDialogClosed += () =>
                {
                    // The delay coroutine runs on this component, but the dialog object is
                    // destroyed at once, not after the delay.
                    this.StartCoroutine(this.CloseOverlaidDialog());
                    GameObject.Destroy(this.deckCostOverDialogGO);
                };
                controller.Open();
            }
            // A cost overrun against the entry condition gets a plain message dialog;
            // cancelCallback runs half a second after that dialog closes.
            if (statusList.Contains(LimitedWarFieldGateKeeperModel.Status.EnterConditionDeckCostOver))
            {
                var controller = this.BuildSimpleCloseDialog();
                controller.Initialize(Text.Get("challenge_war_field.gate_keeper.deck_cost_over"), Text.Get("challenge_war_field.gate_keeper.deck_cost_over_title"));
                controller.OnDialogClosed += () =>
                {
                    this.StartCoroutine(this.CloseOverlaidDialog(cancelCallback));
                    GameObject.Destroy(this.simpleCloseDialogGO);
                };
                controller.Open();
            }

            // NoCharacterInDeck and NonQualified use the same prefab and field, so if both are
            // present the field holds only the dialog built second.
            if (statusList.Contains(LimitedWarFieldGateKeeperModel.Status.NoCharacterInDeck))
            {
                var controller = this.BuildToDeckOrganizeDialog();
                // OnDeckCalback is given to the dialog as its action for going to deck
                // organisation.
                controller.Initialize(Text.Get("war_field.deck_selection.no_unit_available"), Text.Get("war_field.deck_selection.no_unit_available_title"), this.OnDeckCalback);
                controller.OnDialogClosed += () =>
                {
                    this.StartCoroutine(this.CloseOverlaidDialog(cancelCallback));
                    GameObject.Destroy(this.toDeckOrganizeDialogGO);
                };

                controller.Open();
            }

            if (statusList.Contains(LimitedWarFieldGateKeeperModel.Status.NonQualified))
            {
                var controller = this.BuildToDeckOrganizeDialog();
                controller.Initialize(Text.Get("challenge_war_field.gate_keeper.non_qualified"), Text.Get("challenge_war_field.gate_keeper.non_qualified_title"), this.OnDeckCalback);
                controller.OnDialogClosed += () =>
                {
                    this.StartCoroutine(this.CloseOverlaidDialog(cancelCallback));
                    GameObject.Destroy(this.toDeckOrganizeDialogGO);
                };

                controller.Open();
            }

            // onSuccess runs straight away with the number of statuses, whether or not any dialog
            // opened; an empty list gives 0 and opens no dialog.
            onSuccess.Invoke(statusList.Count);
        }

        private SimpleCloseDialogController BuildSimpleCloseDialog()
        {
            // Each build replaces the stored GameObject for its kind, so later destruction through
            // the field reaches only the newest instance.
            this.simpleCloseDialogGO = NGUITools.AddChild(this.parent, this.simpleCloseDialogPrefab);
            this.UpdateWidget(this.simpleCloseDialogGO.GetComponent<UIWidget>());
            // The controller is looked up among the children, so it may sit on the instance root
            // or on a nested object.
            return this.simpleCloseDialogGO.GetComponentInChildren<SimpleCloseDialogController>();
        }

        private ToDeckOrganizeDialogController BuildToDeckOrganizeDialog()
        {
            this.toDeckOrganizeDialogGO = NGUITools.AddChild(this.parent, this.toDeckOrganizeDialogPrefab);
            this.UpdateWidget(this.toDeckOrganizeDialogGO.GetComponent<UIWidget>());
            return this.toDeckOrganizeDialogGO.GetComponentInChildren<ToDeckOrganizeDialogController>();
        }

        private DeckCostOverDialogController BuildDeckCostOverDialog()
        {
            this.deckCostOverDialogGO = NGUITools.AddChild(this.parent, this.deckCostOverDialogPrefab);
            this.UpdateWidget(this.deckCostOverDialogGO.GetComponent<UIWidget>());
            return this.deckCostOverDialogGO.GetComponentInChildren<DeckCostOverDialogController>();
        }

        private void UpdateWidget(UIWidget widget)
        {
            // The widget is anchored to this component's parent, sized from depth and position,
            // and then its anchors are reset and updated so the new target and size take effect.
            widget.SetAnchor(this.transform.parent.gameObject);
            widget.depth = (int)this.depth;
            widget.width = (int)this.position.x;
            widget.height = (int)this.position.y;
            widget.ResetAnchors();
            widget.UpdateAnchors();

            if (this.cleardShadowSprite)
            {
                // The shadow is cleared once per dialog build, so opening two dialogs removes up
                // to two BackgroundShadow sprites.
                this.SpriteBackgroundClear();
            }
        }

        private void SpriteBackgroundClear()
        {
            var parent = this.transform.parent.gameObject;
            var parentSprites = parent.GetComponentsInChildren<UISprite>().ToList();

            // Every UISprite under this component's parent is scanned, and only the first one
            // whose GameObject is named BackgroundShadow is destroyed; the break stops after that
            // match.
            foreach (var sprite in parentSprites)
            {
                if (sprite.gameObject.name == SpriteName)
                {
                    NGUITools.Destroy(sprite.gameObject);
                    break;
                }
            }
        }

        /// <summary>
        /// dialogの破棄
        /// </summary>
        public void DisposeUI()
        {
            // Only one dialog is destroyed, chosen by priority: DeckCostOver first, then the entry
            // condition overrun, then either deck organize status.
            if (this.cachedLimitedStatusList.Contains(LimitedWarFieldGateKeeperModel.Status.DeckCostOver))
            {
                //デッキコスト超過ダイアログ
                NGUITools.Destroy(this.deckCostOverDialogGO);
            }
            else if (this.cachedLimitedStatusList.Contains(LimitedWarFieldGateKeeperModel.Status.EnterConditionDeckCostOver))
            {
                //入場条件のコスト超過ダイアログ
                NGUITools.Destroy(this.simpleCloseDialogGO);
            }
            else if (this.cachedLimitedStatusList.Contains(LimitedWarFieldGateKeeperModel.Status.NoCharacterInDeck) || this.cachedLimitedStatusList.Contains(LimitedWarFieldGateKeeperModel.Status.NonQualified))
            {
                //パーティーを作成してください
                // または 戦力が足りていません
                NGUITools.Destroy(this.toDeckOrganizeDialogGO);
            }
        }

        /// <summary>
        /// 古い処理を閉じる
        /// </summary>
        /// <returns>The old dialog.</returns>
        /// <param name="callback">Callback.</param>
        private IEnumerator CloseOverlaidDialog(System.Action callback = null)
        {
            //演出上待つ
            yield return new WaitForSeconds(0.5F);

            // The callback runs only after the 0.5 second wait; when it is null, the coroutine
            // just ends.
            if (callback != null)
            {
                callback();
            }
            yield break;
        }
    }
}
