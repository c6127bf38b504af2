/*
 * Exposes the parts of a limited-scenario list prefab that builders need: the grid GameObject that
 * cells are parented to, and the scroll view. ResetPosition runs as a coroutine that waits one
 * frame before resetting and updating the scroll view, so cells added in the same frame are
 * already in place.
 */
using Landetix.Model.WorldMap.Limited;
using System.Collections;
using UnityEngine;

namespace Landetix
{
    namespace GameComponent
    {
        namespace WorldMap
        {
            /// <summary>
            /// 限定シナリオリストの構造を作る
            /// </summary>
            public class ListViewBaseStructure : GameBehaviour
            {
                [SerializeField]
                private UIGrid scenarioCellAttachedGrid;

                [SerializeField]
                private UIScrollView scrollView;

                void Start()
                {
                }

                void Update()
                {
                }

                /// <summary>
                /// セルを貼り付ける支柱を取得する
                /// </summary>
                /// <returns></returns>
                public GameObject GetCellAttachedBase()
                {
                    return scenarioCellAttachedGrid.gameObject;
                }

                /// <summary>
                /// 縦スクロールバーの表示・非表示をする
                /// </summary>
                /// <param name="active"></param>
                public void SetVerticalScrollBarActive(bool active)
                {
                    // A scroll view without a vertical scroll bar is left untouched.
                    if (scrollView.verticalScrollBar != null)
                    {
                        scrollView.verticalScrollBar.gameObject.SetActive(active);
                    }
                }

                /// <summary>
                /// ScrollViewの位置を修正する
                /// </summary>
                public void ResetPosition()
                {
                    StartCoroutine(ResetPositionEnumerator());
                }

                private IEnumerator ResetPositionEnumerator()
                {
                    // Yielding null resumes on the next frame, after the frame in which the cells
                    // were added.
                    yield return null;

                    scrollView.ResetPosition();
                    scrollView.UpdatePosition();
                }
            }
        }
    }
}
