/*
 * Shows a horizontally paged list of candidate characters, one page per scrollParent width, using
 * a small pool of recycled prefab instances. Assigning Contents sizes the pool and hides every
 * instance. Each Update works out which pages fall inside this widget's width from the scroll
 * offset, attaches those contents to pooled objects placed at width × index, and hides the rest.
 * Dragging moves scrollParent sideways, and releasing snaps to the nearest page through
 * ShowContent, which tweens or jumps there and then raises ShowingIndexUpdated. ShowingIndex is
 * the page the selected character is read from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.DeckOrganize.Controller
{
    [RequireComponent(typeof(UIWidget))]
    public class CharacterCandidateListController : GameBehaviour
    {
        [SerializeField]
        private GameObject characterPrefab = default(GameObject);
        [SerializeField]
        private UIWidget scrollParent = default(UIWidget);

        private UIWidget uiWidget;
        /// <summary>
        /// Pool of prefab instances under scrollParent, reused across pages; only
        /// InitializeGameObjects grows or shrinks it.
        /// </summary>
        private IList<GameObject> gameObjectBuffer = new List<GameObject>();
        private IList<ICandidateCharacterController> contents;
        /// <summary>
        /// Starts with an empty handler so it can be invoked without a null check; OnPress passes
        /// it as the callback after a snap.
        /// </summary>
        public event Action<int> ShowingIndexUpdated = index => { };

        public int ShowingIndex { get; private set; }

        public Landetix.Model.Character.ISpecialFeatureUserCharacter SelectedSpecialFeatureUserCharacterModel
        {
            get
            {
                // With no contents assigned there is no selection, so null is returned.
                if (this.Contents == null)
                {
                    return null;
                }
                return this.Contents[this.ShowingIndex].SpecialFeatureUserCharacterModel;
            }
        }

        public IList<ICandidateCharacterController> Contents
        {
            get
            {
                return this.contents;
            }
            set
            {
                this.contents = value;
                // Resizing the pool reads uiWidget, which Start assigns, so Contents has to be set
                // after Start has run. Nothing is visible again until the next Update places the
                // pages.
                this.InitializeGameObjects();
            }
        }

        public int DefaultIndex
        {
            set
            {
                this.ShowingIndex = value;
                // Jumps without animation and with no callback, so ShowingIndexUpdated is not
                // raised.
                this.ShowContent(this.ShowingIndex, false, null);
            }
        }

        private void Start()
        {
            this.uiWidget = this.gameObject.GetComponent<UIWidget>();
        }

        private void Update()
        {
            // Nothing to place, so the pool is left as it is.
            if (this.Contents == null || this.Contents.Count == 0)
            {
                return;
            }

            // Visible page range: with this widget and scrollParent both 640 wide and scroll x at
            // -640, start is 320, leftEdge 640 and rightEdge 1280, so pages 1 and 2 are placed.
            // The range is then clamped to valid content indices.
            var scrollPosition = this.scrollParent.gameObject.transform.localPosition.x;
            var start = -scrollPosition - this.uiWidget.width / 2f;
            var leftEdge = (int)(start + this.scrollParent.width / 2f);
            var rightEdge = leftEdge + this.uiWidget.width;
            // Integer division truncates here, while the last index is floored.
            var firstGameObjectIndex = leftEdge / this.scrollParent.width;
            var lastGameObjectIndex = (int)Math.Floor((float)rightEdge / this.scrollParent.width);
            firstGameObjectIndex = Math.Max(firstGameObjectIndex, 0);
            lastGameObjectIndex = Math.Min(lastGameObjectIndex, this.Contents.Count - 1);

            var pairIndex = 0;
            // Pooled objects are handed out in order, one per visible page.
            for (var i = firstGameObjectIndex; i <= lastGameObjectIndex; i++)
            {
                var gameObject = this.gameObjectBuffer[pairIndex];
                NGUITools.SetActive(gameObject, true);
                this.Contents[i].Attach(gameObject);
                // Page i always sits at x = scrollParent width × i inside scrollParent.
                gameObject.transform.localPosition = new Vector3(this.scrollParent.width * i, 0f, 0f);
                pairIndex++;
            }

            // Pooled objects not used this frame are hidden.
            for (var i = pairIndex; i < this.gameObjectBuffer.Count; i++)
            {
                NGUITools.SetActive(this.gameObjectBuffer[i], false);
            }
        }

        public void OnPress(bool isPress)
        {
            if (!isPress)
            {
                // Nearest page to the current offset: with width 640 and x at -900, -900 / 640 ≈
                // -1.41 rounds to -1, giving index 1, which is then clamped to the content range.
                int index = -Mathf.RoundToInt((float)this.scrollParent.gameObject.transform.localPosition.x / this.scrollParent.width);
                if (index < 0)
                {
                    index = 0;
                }
                else if (this.Contents.Count - 1 < index)
                {
                    index = this.Contents.Count - 1;
                }
                this.ShowContent(index, true, this.ShowingIndexUpdated);
            }
        }

        public void OnDrag(Vector2 delta)
        {
            var touchPositionOfScreen = UICamera.lastTouchPosition;
            // The touch point and the point moved by delta both go to world space, so scrollParent
            // moves by the finger's world-space distance; only x is applied.
            var touchPositionOfWorld = UICamera.currentCamera.ScreenToWorldPoint(touchPositionOfScreen);

            var draggedPositionOfScreen = touchPositionOfScreen + delta;
            var draggedPositionOfWorld = UICamera.currentCamera.ScreenToWorldPoint(draggedPositionOfScreen);

            Vector2 diff = draggedPositionOfWorld - touchPositionOfWorld;

            var p = this.scrollParent.gameObject.transform.position;
            p.x += diff.x;
            this.scrollParent.gameObject.transform.position = p;
        }

        private void InitializeGameObjects()
        {
            // UIWidget widths are ints, so the division floors: a 640-wide view with 640-wide
            // pages and 10 items needs 1 + 2 = 3 objects.
            var neededGameObjectCount = Math.Min(this.uiWidget.width / this.scrollParent.width, this.Contents.Count) + 2;
            if (this.gameObjectBuffer.Count < neededGameObjectCount)
            {
                var difference = neededGameObjectCount - this.gameObjectBuffer.Count;
                for (var i = 0; i < difference; i++)
                {
                    GameObject gameObject = NGUITools.AddChild(this.scrollParent.gameObject, this.characterPrefab);
                    this.gameObjectBuffer.Add(gameObject);
                }
            }
            else if (neededGameObjectCount < this.gameObjectBuffer.Count)
            {
                var difference = this.gameObjectBuffer.Count - neededGameObjectCount;
                for (var i = 0; i < difference; i++)
                {
                    // Instances are destroyed from the front of the list until the count matches.
                    Destroy(this.gameObjectBuffer[0]);
                    this.gameObjectBuffer.RemoveAt(0);
                }
            }
            // Every instance starts hidden; Update activates the ones for visible pages.
            foreach (var go in this.gameObjectBuffer)
            {
                NGUITools.SetActive(go, false);
            }
        }

        public void ShowContent(int index, bool animation = true, Action<int> callback = null)
        {
            if (this.Contents == null)
            {
                throw new Exception("Contents is null! Can't show anything");
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(string.Format("index should be equal to or greater than 0! index={0}", index));
            }
            if (this.Contents.Count <= index)
            {
                throw new ArgumentOutOfRangeException(string.Format("index should be less than count of contents! index={0}, count={1}", index, this.Contents.Count));
            }

            // ShowingIndex changes at once, before any tween finishes.
            this.ShowingIndex = index;
            // Moving scrollParent to minus width × index brings that page to the origin.
            var destination = new Vector3(-this.scrollParent.width * index, 0f, 0f);
            if (animation)
            {
                // 0.2-second ease-out tween; when it finishes it runs the callback if any,
                // refreshes the panel and removes the tween component.
                var tween = TweenPosition.Begin(this.scrollParent.gameObject, 0.2f, destination);
                tween.method = UITweener.Method.EaseOut;
                if (callback != null)
                {
                    tween.SetOnFinished(() =>
                    {
                        callback(index);
                        UpdatePanel();
                        DestroyImmediate(tween);
                    });
                }
                else
                {
                    tween.SetOnFinished(() =>
                    {
                        UpdatePanel();
                        DestroyImmediate(tween);
                    });
                }
            }
            else
            {
                // Without animation the same steps run immediately.
                this.scrollParent.gameObject.transform.localPosition = destination;
                if (callback != null)
                {
                    callback(index);
                }
                UpdatePanel();
            }
        }

        private void UpdatePanel()
        {
            // Turning scrollParent off and on makes Unity run the disable and enable handlers of
            // it and its children.
            NGUITools.SetActive(this.scrollParent.gameObject, false);
            NGUITools.SetActive(this.scrollParent.gameObject, true);
        }
    }
}
