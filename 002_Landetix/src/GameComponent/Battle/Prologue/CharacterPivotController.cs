/*
 * Each frame, also in edit mode, moves a marker object to show the pivot of the
 * CharacterController on the same object.
 */
using Landetix.GameComponent.Common;
using UnityEngine;

namespace Landetix.GameComponent.Battle.Prologue
{
	/// <summary>
	/// 加護艦のスプライトをパーツ内でうごかすクラス
	/// </summary>
	[ExecuteInEditMode]
	public class CharacterPivotController : GameBehaviour
	{
		const float PivotRange = 1024f;

		[SerializeField]
		GameObject pivotObject;

		void Update()
		{
			CharacterController c = this.GetComponent<CharacterController>();

			if( c != null ) {
				// Maps the pivot from 0 to 1024 onto -1 to 1. Example: 768 gives 0.5, so x becomes
				// 0.5 * 1024 / 4 = 128.
				var pivotX = (2 * (c.PivotX / PivotRange) - 1);
				var pivotY = (2 * (c.PivotY / PivotRange) - 1);

				pivotObject.transform.localPosition = new Vector3( pivotX * 1024 / 4, -pivotY * 512 / 2, 0 );
			}
		}
	}
}
