using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// A settings asset that the asset importers and the game share: Instance loads the asset
	/// named after the class from Resources once and keeps it.
	/// </summary>
	public abstract class ImporterScriptableObject<T> : ScriptableObject where T : ImporterScriptableObject<T>
	{
		private static T instance;

		protected static T Instance {
			get {
				if (instance == null) {
					instance = Resources.Load<T>(typeof(T).Name);
				}
				return instance;
			}
		}
	}
}
