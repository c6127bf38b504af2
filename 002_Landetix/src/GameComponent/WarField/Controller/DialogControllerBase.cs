/*
 * Base for dialogs whose opening and closing run as coroutines supplied by subclasses. Show and
 * Hide store a one-shot callback and call Open or Close. OpenEffect and CloseEffect start the
 * subclass show or hide routine, and OnOpen and OnClose release the touch guard and then run the
 * stored callback once. Init caches the widget's four anchor offsets, so RemoveOffset can stretch
 * the widget over its anchor target and ResetOffset can restore the offsets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using UnityEngine;
using Landetix.GameComponent.NPCWarField.Helper;
using Landetix.GameComponent.WarField.Helper;

namespace Landetix.GameComponent.WarField.Controller
{
    /// <summary>
    /// ダイアログコントローラのベース。
    /// </summary>
    public abstract class DialogControllerBase : GameDialogBase
    {
        #region event

        /// <summary>
        /// Starts with an empty handler so OnDestroy can raise it without a null check; subclasses
        /// add unsubscribe actions to it.
        /// </summary>
        protected event Action destroy = () => { };
        protected Action onOpened;
        protected Action onClosed;

        #endregion

        #region フィールド

        private List<int> initialOffsets;

        #endregion

        protected UIWidget UIWidget;

        protected FloatAnimationHelper AlphaAnimationHelper;

        protected virtual void Start()
        {
            Init();
        }

        protected virtual void Init()
        {
            AlphaAnimationHelper = GetComponent<FloatAnimationHelper>();

            UIWidget = GetComponent<UIWidget>();
            if (UIWidget != null)
            {
                // The order is left, right, bottom, top, matching the indexes ResetOffset reads;
                // the list stays null when there is no UIWidget, so ResetOffset depends on one
                // being present.
                initialOffsets = new List<int>
                {
                    UIWidget.leftAnchor.absolute,
                    UIWidget.rightAnchor.absolute,
                    UIWidget.bottomAnchor.absolute,
                    UIWidget.topAnchor.absolute
                };
            }
        }

        protected override void OnDestroy()
        {
            destroy();
            base.OnDestroy();
        }

        protected override void OnClose()
        {
            TouchGuardManager.Unguard(CloseTouchGuardKey);

            if (onClosed != null)
            {
                // The field is cleared before the call, so the callback runs only once, and a Hide
                // or Show made inside it can store a new callback without it being wiped.
                var callback = onClosed;
                onClosed = null;
                callback();
            }
        }

        protected abstract IEnumerator GetHideRoutine(Action callback);

        protected override void CloseEffect(Action callback)
        {
            // Substitutes a no-op so subclass hide routines can invoke the callback without
            // checking for null.
            if (callback == null)
            {
                callback = () => { };
            }
            StartCoroutine(GetHideRoutine(callback));
        }

        protected override void OnOpen()
        {
            TouchGuardManager.Unguard(OpenTouchGuardKey);

            if (onOpened != null)
            {
                var callback = onOpened;
                onOpened = null;
                callback();
            }
        }

        protected abstract IEnumerator GetShowRoutine(Action callback);

        protected override void OpenEffect(Action callback)
        {
            if (callback == null)
            {
                callback = () => { };
            }
            StartCoroutine(GetShowRoutine(callback));
        }

        public void Show(Action callback = null)
        {
            onOpened = callback;
            Open();
        }

        public void Hide(Action callback)
        {
            onClosed = callback;
            Close();
        }

        protected abstract IEnumerator PlayShow();

        protected abstract IEnumerator PlayHide();

        /// <summary>
        /// UIWidgetのオフセットを削除する。
        /// </summary>
        protected void RemoveOffset()
        {
            // Relative positions of 0 and 1 with zero absolute offset place each edge exactly on
            // the anchor target's matching edge.
            UIWidget.leftAnchor.Set(0f, 0);
            UIWidget.rightAnchor.Set(1f, 0);
            UIWidget.bottomAnchor.Set(0f, 0);
            UIWidget.topAnchor.Set(1f, 0);
        }

        /// <summary>
        /// UIWidgetのオフセットを初期値に戻す。
        /// </summary>
        protected void ResetOffset()
        {
            UIWidget.leftAnchor.Set(0f, initialOffsets[0]);
            UIWidget.rightAnchor.Set(1f, initialOffsets[1]);
            UIWidget.bottomAnchor.Set(0f, initialOffsets[2]);
            UIWidget.topAnchor.Set(1f, initialOffsets[3]);
        }
    }
}
