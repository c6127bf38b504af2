/*
 * Shows error dialogs one at a time. The dialog at the head of the queue is the one on screen and
 * stays in the queue until it closes. EnqueueDialog adds a dialog and opens it if nothing is
 * showing. DequeueDialog, called from the dialog's OnClose, removes the head and opens the next
 * one. The queue is capped, and PrepareDestroy tears down every queued dialog when the singleton
 * is being destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using Landetix.GameComponent.Common.UI;
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
    /// <summary>
    /// エラーダイアログ専用のキューイング用クラス.
    /// </summary>
    public class AlertDialogManager : Singleton<AlertDialogManager>, IDestroyPrepareable
    {
        /// <summary>
        /// The head of the queue while it is on screen; null when nothing is showing.
        /// </summary>
        private AlertDialog currentDialog;
        private Queue<AlertDialog> dialogQueue = new Queue<AlertDialog>();
        /// <summary>
        /// The count includes the dialog on screen. With one shown and four waiting, a sixth dialog
        /// is destroyed instead of queued.
        /// </summary>
        private readonly int dialogQueueMaxNum = 5;

        public AlertDialog CurrentDialog
        {
            get
            {
                return currentDialog;
            }
        }

        /// <summary>
        /// エラーダイアログの表示を開始する.
        /// </summary>
        /// <param name="dialog">Dialog.</param>
        public static void EnqueueDialog(AlertDialog dialog)
        {
            if (Instance.dialogQueue.Count >= Instance.dialogQueueMaxNum)
            {
                Debug.LogError("ErrorDialog reaches max limit. Destroy newly instantiated ErrorDialog");

                // The rejected dialog is destroyed here, so the caller's returned reference points
                // to a destroyed object.
                if (dialog != null)
                {
                    GameObject.Destroy(dialog.gameObject);
                }
                return;
            }
            Instance.dialogQueue.Enqueue(dialog);

            // Something is already showing; the new dialog waits until DequeueDialog reaches it.
            if (Instance.currentDialog != null)
            {
                return;
            }

            Instance.OpenPeekDialog();
        }

        /// <summary>
        /// エラーダイアログの表示を終了する.
        /// </summary>
        /// <param name="dialog">Dialog.</param>
        public static void DequeueDialog(AlertDialog dialog)
        {
            if (Instance.dialogQueue.Count <= 0)
            {
                Debug.LogError("There is no dialog in the queue. Skip.");
                return;
            }

            // Only the head that is currently shown can be removed; any other dialog is logged and
            // left in the queue.
            if (Instance.dialogQueue.Peek() != dialog || Instance.currentDialog != dialog)
            {
                Debug.LogError("The dialog you want to dequeue is not peek element. Skip.");
                return;
            }

            Instance.dialogQueue.Dequeue();
            Instance.currentDialog = null;

            // Opens the next waiting dialog right away, if there is one.
            if (Instance.dialogQueue.Count > 0)
            {
                Instance.OpenPeekDialog();
            }
        }

        private void OpenPeekDialog()
        {
            if (currentDialog != null)
            {
                Debug.LogError("There is already an dialog opened. Skip.");
                return;
            }

            if (dialogQueue.Count <= 0)
            {
                Debug.LogError("There is no dialog in the queue. Skip.");
                return;
            }

            // currentDialog is set before Open, so a reentrant EnqueueDialog during Open only
            // queues.
            currentDialog = dialogQueue.Peek();
            if (currentDialog != null)
            {
                currentDialog.Open();
            }
        }

        #region TeldaRel.IDestroyPrepareable用オーバーライド

        public int PrepareDestroyPriority
        {
            get
            {
                return -1;
            }
        }

        public bool IsIgnoredReBootDestroy
        {
            get
            {
                return false;
            }
        }

        public IWaitObject PrepareDestroy(bool isReboot)
        {
            AsyncResult waitObj = new AsyncResult();
            StartCoroutine(PrepareDestroyInternal(waitObj));
            return waitObj;
        }

        private IEnumerator PrepareDestroyInternal(global::TeldaRel.AsyncResult waitObject)
        {
            Debug.Log("AlertDialogManager PrepareDestroyInternal");
            // Destroys the queued dialogs one per frame. The dialog on screen is at the head, so
            // it is destroyed as well.
            while (dialogQueue.Count > 0)
            {
                AlertDialog dialog = dialogQueue.Dequeue();
                if (dialog != null)
                {
                    GameObject.Destroy(dialog.gameObject);
                }
                yield return null;
            }
            // エラーダイアログは強制的にnull化する
            currentDialog = null;
            // Signals the waiting caller only after every queued dialog has been destroyed.
            waitObject.Finalized(null);
            yield return null;
        }
        #endregion
    }
}
