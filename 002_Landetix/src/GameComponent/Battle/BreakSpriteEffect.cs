/*
 * Passes BreakingCoef to the "_BreakCoef" float of the material that a UIWidget on the same object
 * renders with. It hooks the widget's onRender in Start and again whenever the inspector validates
 * the component.
 */
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	public class BreakSpriteEffect : GameBehaviour
	{
		#region --SerializeField methods--
		[SerializeField]
		private float breakingCoef = 0.0f;
		#endregion

		#region --Properties--
		public float BreakingCoef
		{
			get { return breakingCoef; }
			// Code writes are clamped to 0..1, so 1.4 becomes 1; inspector edits write the field
			// directly and are not clamped.
			set { breakingCoef = Mathf.Clamp01(value); }
		}
		#endregion

		#region --Unity methods--
		private void Start()
		{
			SetupOnRenderCallback();
		}

		private void OnValidate()
		{
			SetupOnRenderCallback();
		}
		#endregion

		private void SetupOnRenderCallback()
		{
			var uiWidget = GetComponent<UIWidget>();
			if (uiWidget != null)
			{
				// This replaces any earlier onRender callback. The lambda reads the field at
				// render time, so later changes apply without hooking again.
				uiWidget.onRender = (mat) =>
				{
					mat.SetFloat("_BreakCoef", breakingCoef);
				};
			}
		}
	}
}
