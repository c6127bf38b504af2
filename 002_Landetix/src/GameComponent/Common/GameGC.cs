/*
 * Bundles a full memory cleanup in Collect and can repeat it on a timer through a coroutine
 * started and stopped by name; the bool flag stops a second coroutine from starting.
 */
using Landetix.GameComponent;
using System.Collections;
using System;

namespace Landetix.GameComponent.Common
{
	public class GameGC : TeldaRel.Singleton<GameGC>
	{
		private bool isContinuousCollectionTaskRunning = false;
		private float _GCIntervalTime = 10f;
		public float GCIntervalTime
		{
			get { return _GCIntervalTime; }
			set
			{
				//過剰に頻繁な連続GCを禁ずる
				_GCIntervalTime = UnityEngine.Mathf.Max(1f, value);
			}
		}
		
		
		
		public void Collect()
		{
			// Draw calls and cached resources are released before UnloadUnusedAssets and
			// GC.Collect, so what they held can be freed in the same pass.
			UIDrawCall.ReleaseInactive();
			CachedResourceManager.Instance.DisposeAllResource();
			UnityEngine.Resources.UnloadUnusedAssets();
			GC.Collect();
		}
		
		
		public void StartContinuousCollection(float intervalTime = 10f)
		{
			GCIntervalTime = intervalTime;
			
			if (!isContinuousCollectionTaskRunning)
			{
				isContinuousCollectionTaskRunning = true;
				StartCoroutine("InternalContinuousCollection");
			}
		}
		
		
		public void StopContinuousCollection()
		{
			if (isContinuousCollectionTaskRunning)
			{
				isContinuousCollectionTaskRunning = false;
				StopCoroutine("InternalContinuousCollection");
			}
		}
		
		
		private IEnumerator InternalContinuousCollection()
		{
			while (true)
			{
				// _GCIntervalTime is read on each pass, so a new interval from a repeat Start call
				// applies from the next wait; the first Collect comes one interval after starting,
				// not immediately.
				yield return new UnityEngine.WaitForSeconds(_GCIntervalTime);
				Collect();
			}
		}
	}
}
