using System.Collections;
using Landetix.Library.Resource;
using UnityEngine;

namespace Landetix.GameComponent.Deck.Controller
{
	/// <summary>
	/// The status label shown over a deck's cards; its prefab is loaded before the deck is built.
	/// </summary>
	public class StatusLabel : GameBehaviour
	{
		public const string PrefabPath = "Prefabs/Deck/StatusLabel";

		public static IEnumerator LoadPrefab(IResourceCache resourceCache)
		{
			bool isLoaded = false;
			resourceCache.GetResourceAsync<GameObject>(PrefabPath, prefab => isLoaded = true);
			while (!isLoaded)
			{
				yield return null;
			}
		}
	}
}
