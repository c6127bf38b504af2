/*
 * Plays the retreat sequence for a war field chain. Execute starts a coroutine and then waits one
 * frame at a time on a local flag that only that coroutine's final callback clears. The coroutine
 * adds a cut-in prefab and a retreat dialog prefab under the chain's UIRoot. It plays the first
 * cut-in take once the dialog's content is shown, and waits until the dialog is dismissed and that
 * take has ended, in either order. It then plays a second take on the same cut-in object, destroys
 * it, waits one second and calls back. A caller that yields on Execute therefore resumes only
 * after the whole sequence is over.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.WarField.Model.Chain;
using Landetix.GameComponent.WarField.Model.WinCondition;
using Landetix.GameComponent.WarField.Model.Score;
using Landetix.GameComponent.Common.Sound;

namespace Landetix.GameComponent.WarField.Controller.Chain
{
    /// <summary>経過画面：撤退チェインのハンドラクラス</summary>
    class WarFieldRetireChainHandler : GameBehaviour, IRetireChainHandler
    {
        /// <summary>
        /// ハンドラ処理
        /// </summary>
        public IEnumerator Execute(WarField.Model.Chain.WarFieldChain warFieldChain
            , IWarFieldScore score
            , WinConditionType winConditionType
            , Boolean isExpired
            )
        {
            // Cleared only by the callback at the very end of PlayRetireCutInRoutine, so Execute
            // cannot finish before the one-second wait there has elapsed.
            bool isPlayingCutIn = true;
            StartCoroutine(this.PlayRetireCutInRoutine(warFieldChain, score, winConditionType, isExpired, () =>
                {
                    // カットインが終わったらコールバックが呼び出されるので、フラグを折る
                    isPlayingCutIn = false;
                }));

            while (isPlayingCutIn)
            {
                yield return null;
            }
        }

        private IEnumerator PlayRetireCutInRoutine(WarField.Model.Chain.WarFieldChain warFieldChain, 
            IWarFieldScore score,
            WinConditionType winConditionType, Boolean isExpired, System.Action onCutInCompleted)
        {
            // Both prefabs are added as children of this UIRoot, so the cut-in and the dialog
            // share one NGUI root.
            UIRoot uiRoot = warFieldChain.GetComponentInChildren<UIRoot>();

            // prefabのロード
            GameObject cutInPrefab = Resources.Load<GameObject>("Prefabs/WarField/CutIn/RetireWarField");
            GameObject retireChainDialogPrefab = Resources.Load<GameObject>("Prefabs/WarField/Chain/RetireChainDialog");
            GameObject cutInGameObject = NGUITools.AddChild(uiRoot.gameObject, cutInPrefab);
            GameObject retireChainDialogGameObject = NGUITools.AddChild(uiRoot.gameObject, retireChainDialogPrefab);

            // カットイン・・・カットインのシーンをロード
            RetireCutInController cutInController = cutInGameObject.GetComponent<RetireCutInController>();
            // TakeName is set after Initialize and is read by the next Play call, so the first
            // Play runs "Take2".
            cutInController.Initialize(false);
            cutInController.TakeName = "Take2";

            // 撤退画面・・・撤退画面のシーンをロード
            RetireChainDialogController retireChainDialogController = 
                retireChainDialogGameObject.GetComponent<RetireChainDialogController>();
            // The win condition is passed to the dialog as its underlying number.
            retireChainDialogController.Initialize(score, (uint)winConditionType, isExpired);
            // The dialog is anchored to the UIRoot and its anchors are updated at once, so it is
            // laid out against the screen before Show runs.
            UIRect rect = retireChainDialogController.GetComponent<UIRect>();
            rect.SetAnchor(uiRoot.transform);
            rect.UpdateAnchors();

            // The dialog's OK callback both clears this flag and destroys the dialog object, so
            // nothing else has to remove it.
            bool waitingDialog = true;
            System.Action onOk = () =>
                {
                    waitingDialog = false;
                    // 撤退画面を破棄
                    GameObject.Destroy(retireChainDialogGameObject);
                };

            bool playingFirstCutIn = true;
            // Show invokes this once the dialog content appears, so the first cut-in take begins
            // only then; the take's end clears playingFirstCutIn.
            System.Action onShowContent = () =>
                {
                    cutInController.Play(() =>
                    {
                        playingFirstCutIn = false;
                    });
                };

            retireChainDialogController.ShowBackgroundOnShow = true;
            retireChainDialogController.HideHudBeforeShow = false;
            retireChainDialogController.HideFooterBeforeShow = true;

            // 「ユニット全滅」の SE を鳴らす。
            DeALAudio.Instance.Play("WarField3DSE", "Lose");

            retireChainDialogController.Show(onOk, onShowContent, null);

            // The two conditions finish independently, so the wait holds until the dialog is
            // closed and the first take has ended, whichever comes last.
            while (waitingDialog || playingFirstCutIn)
            {
                yield return null;
            }

            // カットインを再生する
            bool playingSecondCutIn = true;
            // The same controller is reused; changing TakeName before the second Play selects the
            // other take.
            cutInController.TakeName = "Take3";
            // The textures are gathered once, and the loop below marks each one changed every
            // frame while the take plays so NGUI refreshes them.
            UITexture[] textures = cutInController.GetComponentsInChildren<UITexture>();

            cutInController.Play(() =>
                {
                    playingSecondCutIn = false;
                });

            while (playingSecondCutIn)
            {
                foreach (UITexture texture in textures)
                {
                    texture.MarkAsChanged();
                }
                yield return null;
            }

            // カットインを破棄
            GameObject.Destroy(cutInController.gameObject);

            // 1秒待つ
            yield return new WaitForSeconds(1.0f);

            // The caller's completion callback runs only after the cut-in is destroyed and the
            // one-second pause has passed.
            onCutInCompleted();
        }
    }
}
