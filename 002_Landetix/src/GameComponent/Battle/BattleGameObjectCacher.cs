/*
 * Per-object timer that tells its owner when a set lifetime has passed and when the object is
 * destroyed; both reports go through callbacks supplied by Initialize and removed by Clear.
 */
using UnityEngine;
using System;


namespace Landetix.GameComponent.Battle {
	public class BattleGameObjectCacher : GameBehaviour {
		/// <summary>
		/// Zero or negative means no timer, and Update does nothing.
		/// </summary>
		private float lifeTimeSec = -1f;
		public float LifeTimeSec
		{
			get
			{
				return lifeTimeSec;
			}
			set
			{
				lifeTimeSec = value;
			}
		}
		private float elapsedTime;

		private Action<GameObject> onLifeTimeEnded;
		private Action<GameObject> onDestroyExternaly;

		public void Initialize(Action<GameObject> onLifeTimeEnded, Action<GameObject> onDestroyExternaly) {
			lifeTimeSec = -1f;
			this.onLifeTimeEnded = onLifeTimeEnded;
			this.onDestroyExternaly = onDestroyExternaly;
			elapsedTime = 0;
			enabled = false;
		}

		public void Clear() {
			onLifeTimeEnded = null;
			onDestroyExternaly = null;
			enabled = false;
		}

		public void Restart() {
			enabled = true;
			elapsedTime = 0;
		}

		// Update is called once per frame
		void Update () {
			// 寿命が設定されている場合のみ処理する
			if (lifeTimeSec > 0) {
				// Example: with LifeTimeSec 2, frames add deltaTime until the total reaches 2; the
				// callback then runs once and the component disables itself until Restart.
				elapsedTime += Time.deltaTime;
				
				// キャッシュに格納して一端使用を終了する
				if (elapsedTime >= lifeTimeSec && onLifeTimeEnded != null) {
					onLifeTimeEnded(this.gameObject);
					enabled = false;
				}
			}
		}

		// 外部からオブジェクトが破棄された
		void OnDestroy() {
			// Null after Clear, so destruction by the pool itself does not call back.
			if (onDestroyExternaly != null)
			{
			    onDestroyExternaly(this.gameObject);
			    enabled = false;
			}
		}
	}
}
