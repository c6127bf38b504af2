/*
 * Shows a current and maximum level as sprite numbers, and hides or shows the whole display
 * through its widget's alpha rather than by deactivating the object.
 */
using UnityEngine;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.CharacterEvolution.Controller
{
		[RequireComponent(typeof(UIWidget))]
		public class CharacterEvolutionLevelController : GameBehaviour
		{
				#region fields

				[SerializeField]
				private UISpriteNumber currentLevel;
				[SerializeField]
				private UISpriteNumber maxLevel;
				private UIWidget widget;
				private bool isVisible = true;

				#endregion

				#region mono

				private void Awake ()
				{
						widget = GetComponent<UIWidget> ();
						// Must run after the widget is fetched, since the setter writes widget
						// alpha.
						Visible = true;
				}

				#endregion

				#region properties

				public bool Visible {
						get {
								return isVisible;
						}
						set {
								isVisible = value;
								// Alpha is only ever fully opaque or fully transparent.
								if (isVisible) {
										widget.alpha = 1f;
								} else {
										widget.alpha = 0f;
								}
						}
				}

				#endregion

				#region public method

				public void SetLevel (uint level, uint maxLevel)
				{
						currentLevel.Number = level;
						// The parameter shadows the field, so "this." selects the sprite number.
						this.maxLevel.Number = maxLevel;
				}

				#endregion
		}
}
