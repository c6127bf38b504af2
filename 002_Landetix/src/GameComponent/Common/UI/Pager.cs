/*
 * Page control that keeps the current page between 1 and maxPage, greys out the arrow at either
 * end and reports each change through ChangePage. Every page change goes through the CurrentPage
 * setter, which updates the arrows, stores the page, then refreshes either a page/max text label
 * or, when no label is set, a row of page icons built on first use. Awake must run before
 * Initialize, since it creates the icon list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Common.UI {
    public class Pager : GameBehaviour {

        [SerializeField]
        private float iconDistance = 50;
        [SerializeField]
        private UILabel pageLabel;

        [SerializeField]
        private string enabledArrowSpriteName = "arrow";
        [SerializeField]
        private string disableArrowSpriteName =  "arrow_disable";
        [SerializeField]
        private GameObject rightButtonGameObject;
        [SerializeField]
        private GameObject leftButtonGameObject;

        [SerializeField]
        private GameObject pageNumberIconPrefab;
        [SerializeField]
        private GameObject pageNumberIconContainer;
        private IList<GameObject> pageNumberIcons;

        /// <summary>
        /// Receives the new page number; it starts as an empty lambda so UpdatePage can invoke it
        /// without a null check.
        /// </summary>
        public Action<uint> ChangePage = (uint a) => { };

        private uint currentPage;
        private uint CurrentPage 
        {
            get 
            {
                return currentPage; 
            }
            set 
            {
                // Out-of-range and unchanged values are ignored without any refresh: on page 1
                // OnClickLeftButton asks for 0, and on the last page OnClickRightButton asks for
                // maxPage+1, both rejected.
                if (value < 1 || value > maxPage || currentPage == value) { return; }

                bool canForward = value != maxPage;
                this.SetEnabledArrowButton(rightButtonGameObject, canForward);
                bool canRewind = value != 1;
                this.SetEnabledArrowButton(leftButtonGameObject, canRewind);

                // Stored before UpdatePage because the label, the icons and the callback all read
                // the stored page.
                currentPage = value;
                UpdatePage();
            }
        }
        private uint maxPage;

        public void Initialize(uint maxPage, uint currentPage) {
            this.maxPage = maxPage;
            this.CurrentPage = currentPage;
            TweenAlpha.Begin(gameObject, 0.0f, 1.0f);
        }

        public void OnClickLeftButton() {
            CurrentPage--;
        }
        public void OnClickRightButton() {
            CurrentPage++;
        }

        private void SetEnabledArrowButton(GameObject arrow, bool enabled) {
            arrow.GetComponent<UIPlayAnimation>().enabled = enabled;
            arrow.GetComponent<UIButton>().enabled = enabled;
            
            if (enabled) {
                arrow.GetComponent<UISprite>().spriteName = this.enabledArrowSpriteName;
            } else {
                arrow.GetComponent<UISprite>().spriteName = this.disableArrowSpriteName;
            }
        }
        
        void Awake() {
            // NGUI's TweenAlpha.Begin takes a duration and a target alpha; a zero-duration tween
            // to 0.01 keeps the pager nearly invisible until Initialize sets alpha 1.
            TweenAlpha.Begin(gameObject, 0.0f, 0.01f);
            this.pageNumberIcons = new List<GameObject>();
        }
        
        void Start() {
        }
        
        void Update() {
        }
    
        private void UpdatePage() {
            if (this.pageLabel != null) {
                this.pageLabel.text = GetPageLabel();
            } else {
                this.UpdatePageNumberIcon();
            }
            
            ChangePage(this.CurrentPage);
        }
        
        private void SetPageNumberIcon() {
            // Icons are spaced iconDistance apart and centred on the container: with 3 pages and
            // distance 50, width is 100 and the x positions are -50, 0 and 50.
            float width = this.iconDistance * (this.maxPage - 1);
            for (uint i = 0; i < maxPage; i++) {
                var prefab = this.pageNumberIconPrefab;

                GameObject icon = NGUITools.AddChild(this.pageNumberIconContainer, prefab);
                var x = this.iconDistance * i - width / 2;
                var position = Vector3.zero;
                position.x = x;
                icon.transform.localPosition = position;
                this.pageNumberIcons.Add(icon);
            }
        }
        
        private void UpdatePageNumberIcon() {
            if (pageLabel == null && this.pageNumberIcons.Count == 0) {
                this.SetPageNumberIcon();
            }
            
            // Icons are kept in creation order, so the nth icon stands for page n; the current
            // page gets the Tab sprite and the others Tab2.
            uint pageNumber = 1;
            foreach (GameObject gameObject in this.pageNumberIcons) {
                UISprite uiSprite = gameObject.GetComponent<UISprite>();
                if (this.currentPage == pageNumber) {
                    uiSprite.spriteName = "Tab";
                } else {
                    uiSprite.spriteName = "Tab2";
                }
                pageNumber++;
            }
        }
        
        private string GetPageLabel() {
            return currentPage + "/" + maxPage;
        }

        public void UpdateCurrentPage(int current)
        {
            this.CurrentPage = (uint)current;
        }
    }
}
