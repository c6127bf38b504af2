/*
 * Each frame, also in the editor, places the target object on the straight line between the start
 * and end objects at the fraction rate.
 */
using UnityEngine;

namespace Landetix
{
	namespace GameComponent
	{
		namespace ScenarioEnding
		{
			[ExecuteInEditMode()]
			public class ScrollController : MonoBehaviour
			{
				[SerializeField]
				GameObject targetObject;
				[SerializeField]
				GameObject startObject;
				[SerializeField]
				GameObject endObject;

				[Range(0.0f, 1.0f)]
				public float rate;

				public void Initialize(Vector3 start, Vector3 end)
				{
					// Moves the endpoint objects themselves, so the next Update interpolates
					// between the new positions.
					startObject.transform.localPosition = start;
					endObject.transform.localPosition = end;
				}

				void Update()
				{
					// Example: rate 0.5 with start (0,0,0) and end (0,600,0) puts the target at
					// (0,300,0).
					targetObject.transform.localPosition = Vector3.Lerp(startObject.transform.localPosition, endObject.transform.localPosition, rate);
				}
			}
		}
	}
}
