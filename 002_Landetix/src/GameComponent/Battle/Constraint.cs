using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// Keeps its object at the height of InitialWorldPosition while the object follows its parent
	/// over the ground, as a pawn's blob shadow does.
	/// </summary>
	public class Constraint : GameBehaviour
	{
		public Vector3 InitialWorldPosition;

		private void Awake()
		{
			InitialWorldPosition = transform.position;
		}

		private void LateUpdate()
		{
			var pos = transform.position;
			pos.y = InitialWorldPosition.y;
			transform.position = pos;
		}
	}
}
