/*
 * Hosts the recommended-character items in a centering scroll view on the gacha top screen.
 * Initialize anchors the panel and wraps the caller's recenter callback, and AddScrollItems
 * reparents the item objects under the shared parent and recenters. Scroll moves the spring target
 * by one item width and recenters when the spring stops, while CloseCenteredItem closes the
 * centered item, or a forced one, and passes the caller's callback through to that item's Close.
 */
using System;

using UnityEngine;

using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.Gacha
{
    /// <summary>
    /// フィーチャー武将：スクロールビュー
    /// </summary>
    public class GachaTopFeatureCharacterScrollView : GachaObjectBase
    {
        /// <summary>
        /// 基準位置アタッチ先のPanel
        /// </summary>
        [SerializeField]
        private UIPanel anchorPanel;

        /// <summary>
        /// CenterOnChild
        /// </summary>
        [SerializeField]
        private UICenterOnChildExtended scrollViewCenterOnChild;

        /// <summary>
        /// フィーチャー武将PrefabをInstance化した際の親TransformとするTransform
        /// </summary>
        [SerializeField]
        private Transform parentFeatureCharacterItem;

        /// <summary>
        /// ゆっくり滑るスクロール時の強度
        /// </summary>
        [SerializeField]
        private float scrollStrength;

        /// <summary>
        /// 基準Panel
        /// </summary>
        public Transform AnchorPanelTransform { get { return anchorPanel.transform; } }

        /// <summary>
        /// ScrollView
        /// </summary>
        public UIScrollView ScrollView { get { return GetComponent<UIScrollView>(); } }

        /// <summary>
        /// スクロールビューの中央に位置するオブジェクト
        /// </summary>
        public GameObject CenteredObject { get { return scrollViewCenterOnChild.centeredObject; } }
        
        /// <summary>
        /// 初期化処理
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        public void Initialize(Transform anchorTransform, Action onRecenterFinished)
        {
            // A null anchor leaves the panel's anchors as they are; otherwise top and bottom
            // follow the given transform and refresh on enable.
            if (anchorTransform != null)
            {
                anchorPanel.topAnchor.target    = anchorTransform;
                anchorPanel.bottomAnchor.target = anchorTransform;
                anchorPanel.updateAnchors = UIRect.AnchorUpdate.OnEnable;
                anchorPanel.ResetAnchors();
            }

            // The caller's callback is wrapped so that a null onRecenterFinished is skipped when
            // centering finishes.
            scrollViewCenterOnChild.onFinished = () =>
            {
                if (onRecenterFinished != null)
                {
                    onRecenterFinished();
                }
            };

            Initialize();
        }

        /// <summary>
        /// ScrollViewに登録するスクロールアイテムを追加する
        /// </summary>
        /// <param name="scrollItems"></param>
        public void AddScrollItems(GameObject[] scrollItems)
        {
            foreach (GameObject obj in scrollItems)
            {
                obj.transform.parent = parentFeatureCharacterItem;
            }

            // Recentering right after the reparenting makes the view center on one of the newly
            // added items.
            scrollViewCenterOnChild.Recenter();
        }
        
        /// <summary>
        /// スクロールビューの中央にあるオブジェクトを閉じる
        /// </summary>
        public void CloseCenteredItem(Action callBack, GameObject forceCenteredObject = null)
        {
            // A forced object overrides the one currently centered; whichever is chosen must carry
            // a GachaTopFeatureCharacterItem.
            GameObject centeredObject = forceCenteredObject == null ? scrollViewCenterOnChild.centeredObject : forceCenteredObject;

            if (centeredObject != null)
            {
                centeredObject.GetComponent<GachaTopFeatureCharacterItem>().Close(callBack);
            }
            else
            {
                // With nothing to close the callback runs at once, so the caller receives it
                // either after the close animation or immediately.
                if (callBack != null)
                {
                    callBack();
                }
            }
        }

        /// <summary>
        /// ScrollViewを1アイテム分スクロールさせる
        /// </summary>
        public void Scroll()
        {
            float size    = scrollViewCenterOnChild.gameObject.GetComponent<UIWrapContent>().itemSize;
            // The new target starts from the spring's previous target rather than the panel's
            // current position, so calls made while a spring is still moving add up: with an item
            // size of 500 and a target x of 0, two quick calls aim at -1000. A SpringPanel must
            // already exist on this object.
            Vector3 target = GetComponent<SpringPanel>().target;

            target.x -= size;
            SpringPanel spring = SpringPanel.Begin(gameObject, target, scrollStrength);
            spring.onFinished = () =>
            {
                // Once the spring stops, recentering snaps the view onto the nearest item.
                scrollViewCenterOnChild.Recenter();
            };
        }
    }
}
