/*
 * Creates background bars for a list, one per row, stacked vertically under offsetObject.
 */
namespace Landetix.GameComponent.Character.Controller
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// リスト配置するカードの背景バー
    /// </summary>
    public class ListCardBarController : GameBehaviour
    {
        /// <summary>
        /// オフセットの原点
        /// </summary>
        [SerializeField]
        private GameObject offsetObject = null;

        /// <summary>
        /// バーのプレハブ
        /// </summary>
        [SerializeField]
        private GameObject barPregab = null;

        /// <summary>
        /// Distance between rows; bar i sits at local y = verticalSpan × i, so the default 100
        /// gives 0, 100, 200.
        /// </summary>
        [SerializeField]
        private float verticalSpan = 100f;

        /// <summary>
        /// Yields after each bar so a coroutine can spread creation over frames; a count of 0 or
        /// less creates nothing.
        /// </summary>
        public IEnumerator GetInitializer(int count)
        {
            for (int i = 0; i < count; ++i)
            {
                this.CreateBar(i);
                yield return 0;
            }
        }

        /// <summary>
        /// バーを生成します
        /// </summary>
        private GameObject CreateBar(int i)
        {
            var bar = NGUITools.AddChild(this.offsetObject, this.barPregab);
            bar.transform.localPosition = new Vector3(0, this.verticalSpan * i, 0);

            return bar;
        }
    }
}
