/*
 * Scrolls bg1's main texture horizontally each frame by scrollSpeed1 units per second, moving the
 * offset negative for positive speeds.
 */
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	public class BattleUVanime : MonoBehaviour
	{		
		[SerializeField]
		private GameObject bg1;
				
		[SerializeField]
		private float scrollSpeed1 = 0.1f;

		public GameObject TargetObject {
			get { return this.bg1; }
		}
		
		public float ScrollSpeed {
			get { return this.scrollSpeed1; }
		}
		
		void Update()
		{
			
			float offsetX1 = bg1.GetComponent<Renderer>().material.mainTextureOffset.x - Time.deltaTime * scrollSpeed1;
			// An offset of -1.02 wraps to -0.02, keeping it within -1 to 1 while one frame moves
			// less than a unit.
			if(offsetX1 > 1.0f) offsetX1 -= 1.0f;
			else if(offsetX1 < -1.0f) offsetX1 += 1.0f;
			bg1.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(offsetX1, 0.0f);
		}
	}
}
