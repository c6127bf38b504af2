using UnityEngine;
using Landetix.Model.Gacha;

namespace Landetix.GameComponent.Gacha
{
	/// <summary>
	/// What a prefab spawned by the gacha portal screen implements: the controller and model are
	/// set first, then Initialize with the anchor it was spawned under.
	/// </summary>
	interface IGachaPortalObject
	{
		void Initialize(Transform anchorTransform);

		GachaPortalController GachaPortalCtrl { get; set; }

		GachaModel GachaModel { get; set; }
	}
}
