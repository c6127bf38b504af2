/*
 * Base for inventory banners that play the "InventoryBannerBaseIn" intro and scroll inside a drag
 * scroll view. Open starts OpenTransition when the object is active. OpenTransition holds
 * IsInTransition true while it runs: it samples the intro start, waits OpenDelay, plays the clip
 * and polls until it ends, or jumps straight to the end when OpenImmediately is set. Owning
 * dialogs set OpenDelay to stagger banners and poll IsInTransition to know when all have opened.
 * ScrollViewForDragging ties the drag collider to a scroll view. Rebuild and OnTap are empty hooks
 * for subclasses.
 */
using System.Collections;
using UnityEngine;
using Landetix.Library;

namespace Landetix.GameComponent.Inventory
{
    /// <summary>
    /// バナー基底
    /// BoxCollider は DragScrollView 上でのドラッグ処理取得に必要
    /// </summary>
    [RequireComponent(typeof(UIWidget))]
    public class InventoryBannerBase : GameBehaviour
    {
        /// <summary>
        /// 開きアニメーションのディレイ時間
        /// </summary>
        private float openDelay;

        /// <summary>
        /// アニメーションなしで即開く
        /// </summary>
        private bool openImmediately = false;

        /// <summary>
        /// トランジション中かどうか
        /// </summary>
        private bool isInTransition = false;

        /// <summary>
        /// ドラッグ処理を実行するための Collider
        /// </summary>
        [SerializeField]
        private Collider dragInputHandleCollision;




        /// <summary>
        /// スクロールビューを包含させる
        /// </summary>
        public UIScrollView ScrollViewForDragging
        {
            get
            {
                // Returns null when the collider carries no UIDragScrollView.
                var dragScrollView = dragInputHandleCollision.GetComponent<UIDragScrollView>();
                if (dragScrollView != null)
                {
                    return dragScrollView.scrollView;
                }
                return null;
            }

            set
            {
                // With no collider assigned, the assignment is silently ignored.
                if (dragInputHandleCollision != null)
                {
                    var dragScrollView = dragInputHandleCollision.GetComponent<UIDragScrollView>();
                    if (dragScrollView == null)
                    {
                        // Added on first assignment, so the prefab does not need a
                        // UIDragScrollView already in place.
                        dragScrollView = dragInputHandleCollision.gameObject.AddComponent<UIDragScrollView>();
                    }
                    dragScrollView.scrollView = value;
                }
            }
        }

        /// <summary>
        /// 開きアニメーションのディレイ時間
        /// </summary>
        public float OpenDelay
        {
            get
            {
                return openDelay;
            }
            set
            {
                // Negative delays are clamped, for example -1 becomes 0.
                openDelay = Mathf.Max(0, value);
            }
        }

        /// <summary>
        /// アニメーションなしで即開く
        /// </summary>
        public bool OpenImmediately
        {
            get
            {
                return openImmediately;
            }
            set
            {
                openImmediately = value;
            }
        }

        /// <summary>
        /// トランジション中かどうか
        /// </summary>
        public bool IsInTransition
        {
            get
            {
                return isInTransition;
            }
            set
            {
                isInTransition = value;
            }
        }

        /// <summary>
        /// 開き
        /// </summary>
        public virtual void Open()
        {
            // Inactive banners do not animate and leave isInTransition unchanged.
            if (gameObject.activeSelf)
            {
                // Started by name, so renaming OpenTransition breaks this call.
                StartCoroutine("OpenTransition");
            }
        }

        /// <summary>
        /// 内容を入れ替える
        /// </summary>
        public virtual void Rebuild()
        {

        }

        /// <summary>
        /// 開きイントロの非表示設定
        /// </summary>
        public void SetupUIVisibilityBeforeOpen()
        {
            // Samples the start of the intro clip so the banner is in its pre-open state before
            // Open runs.
            GetComponent<Animation>().SampleBegin("InventoryBannerBaseIn");
        }

        /// <summary>
        /// 開きトランジション
        /// </summary>
        private IEnumerator OpenTransition()
        {
            // Set before the first yield, so a dialog polling IsInTransition sees true in the same
            // frame.
            isInTransition = true;

            if (!openImmediately)
            {
                GetComponent<Animation>().SampleBegin("InventoryBannerBaseIn");
                yield return new WaitForSeconds(openDelay);
                GetComponent<Animation>().Play("InventoryBannerBaseIn");
                // Polls once per frame until the intro clip stops playing.
                while (GetComponent<Animation>().IsPlaying("InventoryBannerBaseIn"))
                {
                    yield return null;
                }
            }
            else
            {
                // With OpenImmediately set, the banner is shown in its end state with no delay.
                GetComponent<Animation>().SampleEnd("InventoryBannerBaseIn");
            }

            // Cleared on both paths once the banner is fully open.
            isInTransition = false;
        }

        /// <summary>
        /// タップ
        /// </summary>
        public virtual void OnTap()
        {
            
        }
    }
}
