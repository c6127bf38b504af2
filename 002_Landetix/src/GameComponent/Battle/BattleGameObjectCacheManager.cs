/*
 * Pools battle GameObjects by string key so finished objects can be reused instead of recreated.
 * RegistUsingList attaches a BattleGameObjectCacher to a new object, wraps it in a CacheObject and
 * records it in usingList, which keeps every registered entry whether in use or idle. Idle entries
 * also sit in a per-key InstanceCaches list. LoadFromCache takes an idle entry of a key, and
 * StoreToCache returns one, either by direct call or through the cacher's lifetime callback. When
 * RAM is judged too small and NeverDisabled is false, registration and loading refuse and stored
 * objects are destroyed; pooled objects are parented under a holder GameObject made in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Landetix.GameComponent.Battle {
	public class BattleGameObjectCacheManager<CacheObject> where CacheObject : IBattleGameObjectCacheBase,new() {
		/// <summary>
		/// Idle entries of one key; an entry is here only between being stored and being loaded
		/// again.
		/// </summary>
		private class InstanceCaches {
			private List<CacheObject> cacheList = new List<CacheObject>();		// キャッシュに残っているデータリスト.

			public InstanceCaches() {
			}
			
			public bool DoseExistCache {
			    get
			    {
			        return cacheList.Count > 0;
			    }
			}

			public void RemoveFromCache(CacheObject obj) {
				if (obj != null && cacheList.Contains(obj)) {
					cacheList.Remove (obj);
				}
			}

			public void StoreToCache(CacheObject obj) {
				if (obj != null) {
					obj.StoreToCache();
					cacheList.Add(obj);
				}
			}

			/// <summary>
			/// キャッシュからロードする
			/// </summary>
			/// <returns>成功したらCacheObjectが返る</returns>
			public CacheObject LoadFromCache(Vector3 pos, Quaternion rot) {

				// Takes the entry at index 0, the one stored longest ago, and returns null when
				// none is idle.
				if (cacheList.Count == 0) {
					return null;
				}

				// 先頭のキャッシュを取り出して削除する
				CacheObject obj = cacheList[0];
				cacheList.Remove(obj);

				// キャッシュからロードして、利用
				obj.LoadFromCache(pos, rot);

				return obj;
			}
		}

		/// <summary>
		/// Key to idle list; GetCaches creates a list the first time a key is seen.
		/// </summary>
		private Dictionary<string, InstanceCaches> cacheDict = new Dictionary<string, InstanceCaches>();
		private GameObject thisGameObject;
		/// <summary>
		/// All registered entries, active or idle, until removed or cleared.
		/// </summary>
		private List<CacheObject> usingList = new List<CacheObject>();

		public BattleGameObjectCacheManager(GameObject parentObject, string name) {
			// 管理用GameObjetを生成
			var newGameObject = new GameObject();
			newGameObject.name = name;
			newGameObject.transform.parent = parentObject.transform;
			newGameObject.transform.localPosition = Vector3.zero;
			newGameObject.transform.localRotation = Quaternion.identity;
			newGameObject.transform.localScale = Vector3.one;
			thisGameObject = newGameObject;
		}

		private bool neverDisabled;
		public bool NeverDisabled {
			get {
				return neverDisabled;
			}
			set {
				neverDisabled = value;
			}
		}

		public List<CacheObject> UsingList {
		    get
		    {
		        return usingList;
		    }
		}

		/// <summary>
		/// Returns null and logs an error for a null or empty key; any other key always gets a
		/// list.
		/// </summary>
		private InstanceCaches GetCaches(string key) {
			if (string.IsNullOrEmpty(key)) {
				Debug.LogError(string.Format("key[{0}] is null or empty", key));
				return null;
			}

			if (cacheDict.ContainsKey (key)) {
				// 登録済のキャッシュを返す
				return cacheDict [key];
			}

			// 新規に登録
			InstanceCaches caches = new InstanceCaches ();
			cacheDict.Add (key, caches);
			return caches;
		}

		/// <summary>
		/// Called from the cacher's OnDestroy, so an object destroyed by other code is dropped from
		/// both the idle list and usingList.
		/// </summary>
		private void OnDestroyObjectExternaly(GameObject instance) {
			// 自分以外から破棄されてしまったので登録から除外する
			var target = usingList.Find(x => x.instance == instance);
			if (target == null)
			{
				return;
			}
			var caches = GetCaches(target.key);
			if (caches != null) {
				caches.RemoveFromCache(target);
			}
			usingList.Remove(target);
		}

		/// <summary>
		/// オブジェクトを管理リストに新規登録する
		/// キャッシュを作ってない場合に使用出来る
		/// </summary>
		/// <returns>管理リストに新規追加したCacheObjectのNewしたインスタンスを返す</returns>
		public CacheObject RegistUsingList(GameObject instance, string key) {
			if (instance == null || string.IsNullOrEmpty(key)) {
				return null;
			}

			// On refusal nothing is attached and null is returned, so the caller keeps the
			// instance unmanaged.
			if(NeverDisabled == false && UtilFunc.isRAMSizeEnoughForCache() == false)
			{
				// RAMサイズが足りなければキャッシュ不可
				return null;
			}

			// 管理用Componentを作成して初期化
			var cacher = instance.AddComponent<BattleGameObjectCacher>();
			if (cacher == null) {
				Debug.LogError("failed to AddComponent BattleGameObjectCacher");
				return null;
			}
			// Initialize disables the cacher and resets its lifetime to -1, so Restart must follow
			// to enable it; the timer only runs once the entry's OnInitialize sets a positive
			// lifetime.
			cacher.Initialize(StoreToCache, OnDestroyObjectExternaly);
			cacher.Restart();

			// usingに登録して管理
			CacheObject obj = new CacheObject ();
			if (obj == null) {
				Debug.LogError("failed to new CacheObject()");
				return null;
			}

			obj.Initialize(cacher, key);

			usingList.Add(obj);
			instance.transform.parent = thisGameObject.transform;
			return obj;
		}

		/// <summary>
		/// オブジェクトをキャッシュにファイルする
		/// </summary>
		public void StoreToCache(GameObject instance) {

			if (instance == null) {
				return;
			}

			// If the object is registered, its cacher then reports through OnDestroy, which
			// removes the entry from usingList.
			if(NeverDisabled == false && UtilFunc.isRAMSizeEnoughForCache() == false)
			{
				// RAMサイズが足りない@削除してからキャッシュ活用しない
				instance.SetActive(false);
				UnityEngine.Object.Destroy(instance);
				return;
			}
			
			var target = usingList.Find (x => x.cacher.gameObject == instance);
            if (target != null)
            {
                // An entry that is already idle is skipped, so storing it twice does not add it to
                // the idle list twice.
                if (target.IsCached == false)
                {
                    var caches = GetCaches(target.key);
                    if (caches != null)
                    {
                        if (target.isStoreToCache() == true)
                        {
                            caches.StoreToCache(target);
                            target.instance.transform.parent = thisGameObject.transform;
                        }
                        else
                        {	// キャッシュ格納せずに破棄
                            caches.RemoveFromCache(target);
                            usingList.Remove(target);
                            // ClearCache nulls the cacher's callbacks before destroying the
                            // object, so OnDestroyObjectExternaly is not called for an entry
                            // already removed here.
                            target.ClearCache();
                        }
                    }
                }
            }
		}

		/// <summary>
		/// Null means the caller must create a new object and register it; a loaded entry stays in
		/// usingList.
		/// </summary>
		public CacheObject LoadFromCache(string key, Vector3 pos, Quaternion rot) {

			if(NeverDisabled == false && UtilFunc.isRAMSizeEnoughForCache() == false)
			{	// RAMサイズが足りない
				return null;
			}


			var caches = GetCaches(key);
			if (caches == null) {
				return null;
			}

			return caches.LoadFromCache(pos, rot);
		}

		/// <summary>
		/// 管理しているキャッシュに格納していないオブジェクトをキャッシュに格納する(主に戦闘終了時等にクリーン)
		/// </summary>
		public void StoreToCacheAll()
		{
			// Removals are gathered and done after the loop, since removing from usingList inside
			// its foreach would throw.
			var clearList = new List<CacheObject>();

			foreach(var obj in usingList)
			{
				if (obj.IsCached == false)
				{
					// キャッシュに格納する
					if (obj.isStoreToCache() == true)
					{
						var caches = GetCaches(obj.key);
						if (caches != null)
						{
							caches.StoreToCache(obj);
							obj.instance.transform.parent = thisGameObject.transform;
						}
					}
					else
					{
						clearList.Add(obj);
					}
				}
			}

			foreach(var obj in clearList)
			{
				usingList.Remove(obj);
				var caches = GetCaches(obj.key);
				if (caches != null)
				{
					caches.RemoveFromCache(obj);
				}
				obj.ClearCache();
			}
		}

		/// <summary>
		/// 管理している使用中のオブジェクトを強制で削除する。
		/// </summary>
		public void ClearCache() {
			// Idle entries are in usingList too, so every pooled object is cleared. Each
			// ClearCache nulls the callbacks first, so no OnDestroy callback changes usingList
			// while it is being iterated.
			cacheDict.Clear();
			foreach (var obj in usingList) {
				obj.ClearCache();
			}
			usingList.Clear();
		}
	}
}
