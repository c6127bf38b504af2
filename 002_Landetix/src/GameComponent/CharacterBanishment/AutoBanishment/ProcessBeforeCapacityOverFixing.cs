/*
 * Prepares the automatic fix for going over the character limit. It adds an AutoBanishment
 * component to the given root and initializes it. If its config turns the feature off, it removes
 * the component and calls the callback at once. Otherwise it loads the dialog prefab from
 * Resources, creates it under the given parent, sets its background filter from the optional type,
 * brings it to the front and hands the component and callback to the dialog.
 */
using System;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Character.Controller;
using UnityEngine;

namespace Landetix.GameComponent.CharacterBanishment.AutoBanishment
{
    /// <summary>
    /// 所持数の上限超過を解消する前の処理
    /// </summary>
    public class ProcessBeforeCapacityOverFixing
    {
        /// <summary>自動入れ替えダイアログのPrefabのパス</summary>
        private const string autoBanishmentDialogPrefabPath = "Prefabs/CharacterBanishment/AutoBanishmentDialog";

        /// <summary>
        /// 所持数の上限超過を解消する前の処理を実行する
        /// </summary>
        /// <param name="autoBanishmentRootGO">自動入れ替えを付けるルートゲームオブジェクト</param>
        /// <param name="dialogParentGO">ダイアログの親ゲームオブジェクト</param>
        /// <param name="bgFilterType">背景フィルタの種類 背景フィルタなしの場合はnull</param>
        /// <param name="callback">終了後に呼び出されるコールバックです</param>
        public static void Execute(GameObject autoBanishmentRootGO, GameObject dialogParentGO, BackgroundColorFilter.BgFilterType? bgFilterType, Action callback)
        {
            AutoBanishment autoBanishment = autoBanishmentRootGO.AddComponent<AutoBanishment>();
            autoBanishment.Initialize();

            // Config is read only after Initialize, so the order of these two calls matters.
            if (autoBanishment.Config.EnableAutoBanishment == false)
            {
                // Destroy removes only this component, not the root GameObject. Unity performs the
                // removal at the end of the frame, while the callback below runs right away.
                GameObject.Destroy(autoBanishment);
                if (callback != null)
                {
                    callback();
                }

                return;
            }

            // Resources.Load returns null for a missing path, and the as-cast gives null for a
            // non-GameObject asset. Either case makes AddChild produce no usable dialog.
            GameObject dialogPrefab = Resources.Load(autoBanishmentDialogPrefabPath) as GameObject;

            AutoBanishmentDialog dialog = NGUITools.AddChild(dialogParentGO, dialogPrefab).GetComponent<AutoBanishmentDialog>();
            if (bgFilterType != null)
            {
                dialog.BackgroundColorFilter.BgColorFilterActive = true;
                // Unwraps the nullable value that was checked just above.
                dialog.BackgroundColorFilter.BgColorFilterType = (BackgroundColorFilter.BgFilterType)bgFilterType;
            }
            else
            {
                dialog.BackgroundColorFilter.BgColorFilterActive = false;
            }

            // ダイアログを最前面に表示する
            UIMisc.ToForefront(dialog.gameObject, false);

            // On this path Execute does not call the callback itself; responsibility passes to the
            // dialog.
            dialog.Initialize(autoBanishment, callback);
        }
    }
}
