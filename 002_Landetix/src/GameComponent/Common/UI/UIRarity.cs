/*
 * Keeps a row of child sprite marks, cloned from a template, equal in number to the rarity value,
 * and lays them out in a line inside this object's widget rect. Each property setter stores its
 * field and calls Rebuild. Rebuild reads the UISprite components under this object, adds clones or
 * destroys marks until their number equals rarity, then renames and places each one. Layout
 * decides the step between marks and alignment decides which edge the row starts from. Rebuild
 * also runs at Start, and does nothing while no template is assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	[RequireComponent(typeof(UIWidget))]
	[ExecuteInEditMode]
    public class UIRarity : GameBehaviour
    {
		[SerializeField]
		UISprite starTemplate;

        [SerializeField]
        Alignment align;

        [SerializeField]
        LayoutType layout;

        [SerializeField]
        int spaceSize;

        [SerializeField]
        int alignmentWidth;

        [SerializeField]
        int markDepth;

        [SerializeField]
        int maxRarity = 7;

        [SerializeField]
        int minRarity = 1;

        [SerializeField]
        int rarity = 1;

        [SerializeField]
        Color markColorTint =  new Color(1f, 1f, 1f, 1f);

		/// <summary>
		/// Refilled from the hierarchy on every Rebuild, so it mirrors the current children rather
		/// than keeping its own state between calls.
		/// </summary>
		List<UISprite> marks = new List<UISprite>();

        /// <summary>
        /// Only this setter clamps, so a rarity typed into the inspector is not clamped until
        /// ClampRarityNumber runs.
        /// </summary>
        public int Rarity{
            get{ return rarity; } 
            set
            {
                rarity = value;    
                ClampRarityNumber();
                Rebuild();
            }
        }

        public Alignment Align{
            get{ return align; } 
            set
            {
                align = value;    
                Rebuild();
            }
        }

        public LayoutType Layout
		{
			get { return layout; }
			set 
			{
				layout = value;
				Rebuild();
			}
		}

		public int SpaceSize
		{
			get { return spaceSize; }
			set 
			{
				spaceSize = value;
				Rebuild();
			}
		}

		public int AlignmentWidth
		{
			get { return alignmentWidth; }
			set 
			{
				alignmentWidth = value;
				Rebuild();
			}
		}

		public Color MarkColorTint
		{
			get { return markColorTint; }
			set 
			{
				markColorTint = value;
				Rebuild();
			}
		}

		/// <summary>
		/// Looked up with GetComponent on every access; the RequireComponent attribute keeps a
		/// UIWidget on this object.
		/// </summary>
		public UIWidget Widget
		{
			get { return GetComponent<UIWidget>(); }
		}

        public enum Alignment
        {
            Left,
            Center,
            Right,
        }

        public enum LayoutType
        {
            Fill,
            FixedSize,
            MarkSize
        }

        public int MarkDepth{
            get{ return markDepth;   } 
            set
            {
                markDepth = value;    
                Rebuild();
            }
        }

        void Start()
		{
			Rebuild();
		}

        /// <summary>
        /// Forces max to at least 1 and min to at least 0, swaps them if inverted, then clamps
        /// rarity. Example: max 0, min 3, rarity 5 gives max 1, then a swap to min 1 and max 3, and
        /// rarity becomes 3.
        /// </summary>
        public void ClampRarityNumber()
        {
            maxRarity = Mathf.Max(maxRarity, 1);
            minRarity = Math.Max(minRarity, 0);

            if(maxRarity < minRarity)
            {
                var tmp = maxRarity;
                maxRarity = minRarity;
                minRarity = tmp;
            }

            rarity = Mathf.Clamp(rarity, minRarity, maxRarity);
        }

        public void Rebuild()
        {
            if (starTemplate == null)
            {
                return;
            }

			// Unity's GetComponentsInChildren also searches this GameObject itself, and the true
			// argument includes inactive children.
			var rarityMarks = GetComponentsInChildren<UISprite>(true);

            marks.Clear();
            foreach (var m in rarityMarks)
            {
                marks.Add(m);
            }

            // Positive means clones are missing and negative means there are too many. Example:
            // rarity 3 with 5 existing marks gives -2, so the first two marks in the list are
            // destroyed.
            var increase = rarity - marks.Count;
            if (increase != 0)
            {
                if (increase > 0)
                {
                    for (int i = 0; i < increase; ++i)
                    {
                        var newObj = NGUITools.AddChild(gameObject, starTemplate.gameObject);
                        var target = newObj.GetComponent<UISprite>();
                        marks.Add(target);
                    }
                }
                else
                {
					var decrease = -increase;
                    for (int i = 0; i < decrease; ++i)
                    {
						var targetObj = marks[0];
                        marks.RemoveAt(0);
                        // DestroyImmediate removes the object at once, which the later layout
                        // relies on. Deferred Destroy is not allowed in edit mode, where this
                        // component also runs.
                        GameObject.DestroyImmediate(targetObj.gameObject);
                    }
                }
            }

            if (marks.Count > 0)
            {
                var parent = Widget;
                var drawRect = UIMisc.GetRect(parent, false);

                for (int i = 0; i < marks.Count; ++i)
                {
                    var rarityMark = marks[i];
                    // Names follow the final list order, 0 to count-1.
                    rarityMark.name = i.ToString();
					UpdateRarityMarkSprite(rarityMark, i, marks.Count, drawRect);
                }
            }

        }

		void UpdateRarityMarkSprite(UISprite inSprite, int index, int count, Rect drawRect)
		{
			if (inSprite == null)
			{
				return;
			}

			// レイアウトサイズが0の場合はなにもしない
			if (count == 0)
			{
				return;
			}

			float layoutWidth = 0f;
			switch (layout)
			{
			case LayoutType.Fill:
				// Fill spreads the marks across the rect width less half a mark. Example: width
				// 300, mark width 40, count 4 gives (300 - 20) / 4 = 70 per step.
				layoutWidth = (drawRect.width - inSprite.width / 2f) / count;
				break;
			case LayoutType.FixedSize:
				// FixedSize ignores the mark's own width and uses the configured slot width plus
				// spacing.
				layoutWidth = alignmentWidth + spaceSize;
				break;
			case LayoutType.MarkSize:
				layoutWidth = inSprite.width + spaceSize;
				break;
			}

			switch (align)
			{
			case Alignment.Left:
				inSprite.pivot = UIWidget.Pivot.Left;
				inSprite.transform.localPosition = new Vector3(drawRect.x + layoutWidth * index, drawRect.center.y, 0f);
				break;

			case Alignment.Center:
				inSprite.pivot = UIWidget.Pivot.Center;
				// Centres the row on the rect. Example: count 3 with step 70 puts indices 0, 1 and
				// 2 at -70, 0 and +70 from the centre.
				inSprite.transform.localPosition = new Vector3(drawRect.center.x + layoutWidth * (index - (count - 1) * 0.5f), drawRect.center.y, 0f);
				break;

			case Alignment.Right:
				inSprite.pivot = UIWidget.Pivot.Right;
				// Counts from the right edge, so the last index sits exactly on it and earlier
				// ones step leftward.
				inSprite.transform.localPosition = new Vector3(drawRect.x + drawRect.width - layoutWidth * (count - 1 - index), drawRect.center.y, 0f);
				break;
			}

			inSprite.color = markColorTint;
			// Each later mark draws one depth above the one before it, starting at markDepth.
			inSprite.depth = markDepth + index;
		}
    }
}
