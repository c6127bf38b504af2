/*
 * Base class for the Other screen's full-screen views, giving two ways to move to a sub view and
 * two back actions. Both move methods wrap the prefab in an OtherBackKeyAcceptor pushed onto
 * HistoryManager. They differ only in whether the new view opens before this one closes or after
 * this one's OnDialogClosed event.
 */
using UnityEngine;
using Landetix.GameComponent.Common.UI;
using TeldaRel.Scene;

namespace Landetix.GameComponent.Other
{
    /// <summary>
    /// viewの基底クラス
    /// </summary>
	public abstract class OtherViewBase : FullScreenDialogBase
    {
        /// <summary>
        /// 次のViewを開く
        /// </summary>
        /// <param name="nextViewPrefab">Next view prefab.</param>
        protected virtual void OpenNextView(GameObject nextViewPrefab)
        {
            // ---- エラー
            if (nextViewPrefab == null)
            {
                Debug.LogError("nextViewPrefab is null!");
                return;
            }

            // Immediate variant: the next view is created and opened first, and this view is
            // closed afterwards, so both exist until Close takes effect.
            OtherBackKeyAcceptor backKeyAcceptor = new OtherBackKeyAcceptor(nextViewPrefab, transform.parent.gameObject);
	        HistoryManager.PushBackableElem(backKeyAcceptor);
			backKeyAcceptor.OpenView();
            
            // ---- ダイアログを閉じる
            Close();

        }

        /// <summary>
        /// 次のViewを開く
        /// </summary>
        /// <param name="nextViewPrefab">Next view prefab.</param>
        protected virtual void OpenNextViewAfterClose(GameObject nextViewPrefab)
        {
            // ---- エラー
            if (nextViewPrefab == null)
            {
                Debug.LogError("nextViewPrefab is null!");
                return;
            }

            // Deferred variant: the handler is subscribed and removes itself after one run, so the
            // next view is created only once this view has closed.
            System.Action onDialogClosed = ()=>{};
            onDialogClosed = ()=>{
                OtherBackKeyAcceptor backKeyAcceptor = new OtherBackKeyAcceptor(nextViewPrefab, transform.parent.gameObject); // ▲親が要る
				HistoryManager.PushBackableElem(backKeyAcceptor);
				backKeyAcceptor.OpenView();
                OnDialogClosed -= onDialogClosed;
            };
            OnDialogClosed += onDialogClosed;
            // ---- ダイアログを閉じる
            Close();

        }

        /// <summary>
        /// 1つ戻る（hader.Back_Btn）
        /// 引数なし
        /// </summary>
        protected void GoBack()
		{
			((System.Action<object[]>)HistoryManager.ProcessBackKey)(SceneSwitchManagerSetting.BackkeyTransitionParameters);
		}

		/// <summary>
		/// This makes the same call as GoBack: both hand the back-key transition parameters to
		/// HistoryManager.ProcessBackKey, and the cast picks the overload that takes an object
		/// array.
		/// </summary>
		protected void GoBackAfterClose()
		{
			((System.Action<object[]>)HistoryManager.ProcessBackKey)(SceneSwitchManagerSetting.BackkeyTransitionParameters);
		}
	}
}
