/*
 * Holds two inspector-set ratios for a status icon's content, label colour inversion and dimming;
 * Initialize resets both to zero.
 */
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller
{
	public class UnitStatusIconContentController : GameBehaviour
	{
		[SerializeField]
		public float LabelTextColorInverseRatio;
		
		[SerializeField]
		public float DimRatio;
		
		void Start()
		{
			
		}
		
		void Update()
		{
			
		}

		public void Initialize()
		{
			this.LabelTextColorInverseRatio = 0.0f;
			this.DimRatio = 0.0f;
		}
	}
}
