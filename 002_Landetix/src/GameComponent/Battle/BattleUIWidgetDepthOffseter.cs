/*
 * Shifts the depth of every UIWidget under this object, its own included, by one shared offset.
 * The widget list is gathered once on first use, inactive widgets included. Setting DepthOffset
 * adds only the difference from the current offset, so each widget holds its earlier depth plus
 * the offset, and ClearDepthOffset takes them back to the depths they had before any offset, as
 * long as nothing else changed them.
 */
using System.Collections.Generic;
using Landetix.GameComponent;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
    /// <summary>
    /// ニュージェネレーションユーザーインターフェースのウィジットの深度をオフセット制御するコンポーネントです。
    /// </summary>
    public class BattleUIWidgetDepthOffseter : GameBehaviour
    {
        /// <summary>
        /// ウィジットのキャッシュ。
        /// </summary>
        private List<UIWidget> widgetsCache;
        
        /// <summary>
        /// 現在の深度オフセット。
        /// </summary>
        private int currentDepthOffset = 0;

        /// <summary>
        /// ニュージェネレーションユーザーインターフェースウィジットを取得します。
        /// </summary>
        /// <value>ニュージェネレーションユーザーインターフェースウィジットのキャッシュ</value>
        private List<UIWidget> widgets
        {
            get
            {
                if (this.widgetsCache == null)
                {
                    this.widgetsCache = new List<UIWidget>();
                    // Gathered once, including inactive children; widgets added under this object
                    // after the first access are not in the list and are never shifted.
                    UIWidget[] tempCache = this.GetComponentsInChildren<UIWidget>(true);
                    foreach (var widget in tempCache)
                    {
                        this.widgetsCache.Add(widget);
                    }
                }
                return this.widgetsCache;
            }
        }

        /// <summary>
        /// 深度オフセット値を設定・結果を返します。
        /// </summary>
        /// <value>
        /// 深度オフセット値
        /// </value>
        public int DepthOffset
        {
            get { return this.currentDepthOffset; }
            set { this.SetDepthOffset(value); }
        }

        /// <summary>
        /// 深度オフセット値を設定します。
        /// </summary>
        /// <param name="offset"> 深度オフセット値 </param>
        private void SetDepthOffset(int offset)
        {
            // Works by difference: from offset 5, setting 8 adds 3 to each widget's depth, and
            // setting 0 subtracts 5.
            var diff = offset - this.currentDepthOffset;
            foreach (var widget in this.widgets)
            {
                widget.depth += diff;
            }

            this.currentDepthOffset = offset;
        }

        /// <summary>
        /// 深度オフセット値を初期化します。
        /// </summary>
        public void ClearDepthOffset()
        {
            this.DepthOffset = 0;
        }
    }
}
