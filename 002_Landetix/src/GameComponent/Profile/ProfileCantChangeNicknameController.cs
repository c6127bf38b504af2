/*
 * Controls the popup saying the nickname can't be changed. Initialize hides it and can anchor its
 * UIWidget to a parent. Show registers it for the back key, activates it and plays the open clip.
 * Close, also reached through Back, unregisters it, raises CloseStart and plays the close clip,
 * then destroys the object unless destroyOnClose was turned off. Each animation coroutine holds a
 * touch guard while its clip plays and runs its callback before lifting the guard.
 */
using UnityEngine;
using System.Collections;
using System;
using TeldaRel.Scene;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.Profile
{
    public class ProfileCantChangeNicknameController : GameBehaviour, IBackKeyAcceptable
    {
        /// <summary>
        /// Set through Initialize's optional parameter; when false, Close only animates and leaves
        /// the object in place.
        /// </summary>
        bool destroyOnClose = true;

        private const string openAnimation = "OpenCantChangeName";
        private const string closeAnimation = "CloseCantChangeName";
        private const string touchGuardKey = "touchGuardKey";

        public Action CloseStart = () => { };

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="parent">親</param>
        public void Initialize(GameObject parent, bool destroyOnClose = true)
        {
            this.gameObject.SetActive(false);
            this.destroyOnClose = destroyOnClose;
            if (parent != null)
            {
                // Anchoring is skipped when the parent is null, so the widget keeps its existing
                // anchors.
                this.gameObject.GetComponent<UIWidget>().SetAnchor(parent.transform);
            }
        }

        /// <summary>
        /// 表示する
        /// </summary>
        public void Show(Action callback = null)
        {
            // Registered before the open clip starts, so the back key can already close the popup
            // while it is still opening.
            HistoryManager.PushBackableElem(this);

            this.gameObject.SetActive(true);

            this.StartCoroutine(this.GetOpenAnimationEnumerator(callback));
        }



        /// <summary>
        /// 閉じる
        /// </summary>
        public void Close()
        {
            HistoryManager.RemoveBackableElem(this);
            this.CloseStart();
            this.StartCoroutine(this.GetCloseAnimationEnumerator(() =>
            {
                if(this.destroyOnClose)
                {
                    // Unity delays Destroy until the end of the frame, so the coroutine still
                    // reaches its Unguard right after this callback.
                    GameObject.Destroy(this.gameObject);
                }
            }));
        }

        /// <summary>
        /// 表示アニメーション
        /// </summary>
        public IEnumerator GetOpenAnimationEnumerator(Action callback = null)
        {
            TouchGuardManager.Guard(touchGuardKey);
            this.GetComponent<Animation>().Play(openAnimation);
            // Polls this one clip by name, so other clips on the same Animation don't extend the
            // wait.
            while (this.GetComponent<Animation>().IsPlaying(openAnimation))
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
            TouchGuardManager.Unguard(touchGuardKey);
        }

        /// <summary>
        /// 閉じるアニメーション
        /// </summary>
        public IEnumerator GetCloseAnimationEnumerator(Action callback = null)
        {
            TouchGuardManager.Guard(touchGuardKey);
            this.GetComponent<Animation>().Play(closeAnimation);
            while (this.GetComponent<Animation>().IsPlaying(closeAnimation))
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
            TouchGuardManager.Unguard(touchGuardKey);
        }

        /// <summary>
        /// 戻るキーを押した時の処理
        /// </summary>
        public void Back()
        {
            this.Close();
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
