/*
 * Shows a point count in the first child TextMesh, which is looked up lazily and again on later
 * calls while none exists; without one the call does nothing.
 */
using UnityEngine;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.City
{
	public class IconEffectCtrl : GameBehaviour
	{
		private TextMesh numericTextMesh;

		public void UpdatePointNumeric(int ptNumeric)
		{
			if (numericTextMesh == null)
			{
				numericTextMesh = GetComponentInChildren<TextMesh>();
			}
			if (numericTextMesh != null)
			{
				numericTextMesh.text = ptNumeric.ToString();
			}
		}
		
		void Start()
		{

		}
		
		void Update()
		{

		}
	}

}
