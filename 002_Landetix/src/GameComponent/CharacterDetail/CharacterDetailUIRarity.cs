/*
 * Shows a character's rarity as a row of star sprites, creating copies of a template or destroying
 * child sprites until the count matches the rarity. It runs in edit mode too, so editing values in
 * the inspector rebuilds the row. The Rarity and MaxRarity setters first normalize and clamp
 * through SetRarity, then rebuild the row. Stars are laid out from a start point that centers a
 * full row of maxRarity stars.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.CharacterDetail
{
    [RequireComponent(typeof (UIWidget))]
    [ExecuteInEditMode]
    public class CharacterDetailUIRarity : GameBehaviour
    {
        #region Variables

        [SerializeField]
        private GameObject starTemplate;

        [SerializeField]
        private int maxRarity = 7;

        [SerializeField]
        private int minRarity = 1;

        [SerializeField]
        private int rarity = 1;

        private List<UISprite> marks = new List<UISprite>();

        #endregion Variables

        #region Public function

        public int MaxRarity
        {
            get { return maxRarity; }
            set
            {
                maxRarity = value;
                // The current rarity is re-clamped, because the new maximum may be below it.
                SetRarity(rarity);
                UpdateRarityMark();
            }
        }

        public int Rarity
        {
            get { return rarity; }
            set
            {
                SetRarity(value);
                UpdateRarityMark();
            }
        }

        public UIWidget Widget
        {
            get { return GetComponent<UIWidget>(); }
        }

        #endregion Public function

        #region Private function

        private void Start()
        {
            SetRarity(rarity);
            UpdateRarityMark();
        }

        /// <summary>
        /// Both bounds are raised to at least 1 and swapped if they are reversed, then the input is
        /// clamped. With min 1 and max 7, an input of 9 gives 7 and an input of 0 gives 1.
        /// </summary>
        private void SetRarity(int inRarity)
        {
            maxRarity = Mathf.Max(maxRarity, 1);
            minRarity = Mathf.Max(minRarity, 1);
            if (maxRarity < minRarity)
            {
                var tmp = maxRarity;
                maxRarity = minRarity;
                minRarity = tmp;
            }
            rarity = Mathf.Clamp(inRarity, minRarity, maxRarity);
        }

        private void UpdateRarityMark()
        {
            marks.Clear();
            // The list is rebuilt from all UISprite components found in the children on every
            // call, so any such sprite counts as a star.
            var components = GetComponentsInChildren<UISprite>();
            foreach (var star in components)
            {
                marks.Add(star);
            }

            // Without a template the list is collected but the count is not changed and nothing is
            // laid out.
            if (starTemplate == null)
            {
                return;
            }

            // With rarity 5 and 3 existing stars, 2 are added. With 7 existing stars, the first 2
            // are destroyed.
            int diffRarity = rarity - marks.Count;
            if (diffRarity == 0)
            {
                return;
            }

            if (diffRarity > 0)
            {
                for (int i = 0; i < diffRarity; i++)
                {
                    var child = NGUITools.AddChild(gameObject, starTemplate);
                    var sprite = child.GetComponent<UISprite>();
                    marks.Add(sprite);
                }
            }
            else
            {
                for (int i = 0, imax = -diffRarity; i < imax; i++)
                {
                    var sprite = marks[0];
                    marks.RemoveAt(0);
                    // DestroyImmediate is used because this can run in edit mode, where the
                    // deferred Destroy does not apply.
                    DestroyImmediate(sprite.gameObject);
                }
            }

            UIWidget myWidget = Widget;
            int depthOffset = 1;
            Vector3 localCenterPos = myWidget.localCenter;
            Vector3 initialPos = new Vector3(0, localCenterPos.y, localCenterPos.z);

            if (marks.Count > 0)
            {
                float width = marks[0].width;
                // The start point centers a full row of maxRarity stars. With maxRarity 7 and
                // width 40, x is -120, so the stars sit at -120, -80 and so on. A lower rarity
                // leaves the row on the left part of those slots.
                float x = -(maxRarity - 1) / 2.0f * width;

                for (int i = 0; i < marks.Count; i++)
                {
                    var mark = marks[i];
                    mark.name = i.ToString();

                    if (i < rarity)
                    {
                        // Every star gets the same depth, one above this widget.
                        mark.depth = myWidget.depth + depthOffset;
                        mark.transform.localPosition = new Vector3(initialPos.x + x + i * width, initialPos.y, 0);
                    }
                }
            }
        }

        #endregion Private function
    }
}
