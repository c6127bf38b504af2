/*
 * Base for pooled entries. It ties a key and a cached flag to the BattleGameObjectCacher on the
 * pooled object, and wraps the subclass hooks in the steps the manager calls to initialise, store,
 * load and clear.
 */
using UnityEngine;

namespace Landetix.GameComponent.Battle {
	public abstract class IBattleGameObjectCacheBase
	{
		private BattleGameObjectCacher _cacher;
		public BattleGameObjectCacher cacher
		{
			get
			{
				return _cacher;
			}
		}

		/// <summary>
		/// Null until Initialize supplies a cacher.
		/// </summary>
		public GameObject instance 
		{
			get
			{
			    if (_cacher != null)
			    {
			        return _cacher.gameObject;
			    }
			    else
			    {
			        return null;
			    }
			}
		}


		private string _key;
		public string key
		{
			get
			{
				return _key;
			}
		}

		private bool isCached;
		public bool IsCached
		{
			get
			{
				return isCached;
			}
		}

		public virtual bool isStoreToCache()
		{
			return true;
		}

		public void Initialize(BattleGameObjectCacher cacher, string key) {
			_cacher = cacher;
			_key = key;
			isCached = false;
			OnInitialize();
		}

		public void StoreToCache() {
			// The hook runs before the object is deactivated, while its components are still
			// active.
			OnStoreToCache();
			if (instance != null)
			{
				instance.SetActive(false);
			}
			isCached = true;
		}

		public void LoadFromCache(Vector3 pos, Quaternion rot) {
			// Activation and the timer restart come before the hook, which then positions the
			// object.
			if (instance != null)
			{
				instance.SetActive(true);
			}
			if (cacher != null)
			{
				cacher.Restart();
			}
			OnLoadFromCache(pos, rot);
			isCached = false;
		}

		public void ClearCache() {
			OnClearCache();

			// Callbacks are cleared before destruction so the cacher's OnDestroy does not report
			// back; the object is destroyed only in play mode.
			if (cacher != null)
			{
				cacher.Clear();
			}
			if (Application.isPlaying)
			{
			    if (cacher != null)
				if (cacher.gameObject != null)
				{
					Object.Destroy(cacher.gameObject);
				}
			}
			isCached = false;
		}

	    public abstract void OnInitialize();

	    public abstract void OnLoadFromCache(Vector3 pos, Quaternion rot);

	    public abstract void OnStoreToCache();

	    public abstract void OnClearCache();
	}
}
