using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// 戦闘SceneのSingletonObject
	/// </summary>
	public class BattleSceneSingletonBase<T> : GameBehaviour
                                             where T : BattleSceneSingletonBase<T>
	{
		private static T instance;

		public static bool DoseExist
		{
			get
			{
				return instance != null;
			}
		}

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					// The instance is found in the scene on first access, and Initialize runs
					// then, not in Awake.
					instance = FindObjectOfType<T>();
					if (instance == null)
					{
						Debug.LogWarning(typeof(T).Name + "'s game object instance can't be found in hierarchy.");
					}

					if (instance != null)
					{
						instance.Initialize();
					}
				}
				return instance;
			}
		}

		/// <summary>
		/// This runs on any destroyed object of type T, not only on the registered one, and
		/// releases and clears the registered instance either way.
		/// </summary>
		void OnDestroy()
		{
			if (instance != null)
			{
				instance.Release();
			}
			instance = null;
		}


		#region 初期化、解放処理


		/// <summary>
		/// Singleton initialize process, called when the instance is first found.
		/// </summary>
		protected virtual void Initialize()
		{
		}


		/// <summary>
		/// Please release resource in this.
		/// </summary>
		protected virtual void Release()
		{
		}
		#endregion
	}
}
