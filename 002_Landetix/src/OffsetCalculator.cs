/*
 * Keeps two targets placed around two anchors every frame, also in the editor: half of the
 * vertical distance between the anchors is subtracted from the start offset for the top target and
 * added to the end offset for the bottom target.
 */
using UnityEngine;

namespace Landetix
{
	namespace GameComponent
	{
		namespace ScenarioEnding
		{
			[ExecuteInEditMode()]
			public class OffsetCalculator : GameBehaviour
			{
				[SerializeField]
				GameObject topAncher;
				[SerializeField]
				GameObject topTarget;
				[SerializeField]
				GameObject bottomAncher;
				[SerializeField]
				GameObject bottomTarget;

				[SerializeField]
				float offsetStartY = -300.0f;
				[SerializeField]
				float offsetEndY = 300.0f;


				public float Height
				{
					// Top minus bottom, so it is negative when the top anchor is below the bottom
					// one.
					get { return topAncher.transform.localPosition.y - bottomAncher.transform.localPosition.y; }
				}

				void Update()
				{
					// Example: anchors at 400 and -200 give height 600 and half 300, so the top
					// target goes to -300-300 = -600 and the bottom target to 300+300 = 600.
					float halfHeight = Height / 2.0f;

					topTarget.transform.localPosition = new Vector3(0.0f, offsetStartY - halfHeight, 0.0f);
					bottomTarget.transform.localPosition = new Vector3(0.0f, offsetEndY + halfHeight, 0.0f);
				}
			}
		}
	}
}
