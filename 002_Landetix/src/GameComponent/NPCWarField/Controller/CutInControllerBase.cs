/*
 * Base class for cut-in controllers that play a named take on the object's AnimatorData and report
 * completion through a callback. Play and Wait each start a coroutine that polls or waits and then
 * invokes the callback if it is not null. Load2DParticle lets subclasses attach particle prefabs
 * under a given parent.
 */
using System;
using System.Collections;
using UnityEngine;
using MateAnimatorExt;
using Landetix.GameComponent.NPCWarField.Helper;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	
	/// <summary>
	/// カットインコントローラの基底クラスです。
	/// </summary>
	public abstract class CutInControllerBase : GameBehaviour, ICutInController
    {
		/// <summary>
		/// 再生に使用するアニメーターデータです。
		/// </summary>
		protected AnimatorData AnimData;

		/// <summary>
		/// Default take name that Play uses unless a caller sets TakeName first.
		/// </summary>
		private string takeName = "Take1";

		/// <summary>
		/// マメットのテイク名を取得、設定をします。
		/// </summary>
		public string TakeName
		{
			get { return this.takeName; }
			set { this.takeName = value; }
		}

		/// <summary>
		/// コントローラを初期化します。
		/// </summary>
		public virtual void Initialize() { }

		/// <summary>
		///　テイクを再生し、再生完了後にコールバック呼び出します
		/// </summary>
		public virtual void Play(Action callback)
		{
			this.StartCoroutine(this.GetPlayRoutine(callback));
		}

		/// <summary>
		///　テイクを再生し、再生完了待ちのコルーチンを返します
		/// </summary>
		protected virtual IEnumerator GetPlayRoutine(Action callback)
		{
			// The component is fetched on each play, so the object must carry an AnimatorData by
			// the time Play runs.
			this.AnimData = this.gameObject.GetComponent<AnimatorData>();
			this.AnimData.Play(this.TakeName, false);

			// Polled once per frame; the callback fires on the first frame in which isPlaying is
			// false.
			while (this.AnimData.isPlaying)
			{
				yield return null;
			}

			if (callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// 2Dパーティクルのプレハブを読み込み、親ゲームオブジェクトの子として追加します
		/// </summary>
		/// <param name="prefabPath">読み込むプレハブのパス</param>
		/// <param name="parentGameObject">出力先の親ゲームオブジェクト</param>
		protected void Load2DParticle(string prefabPath, GameObject parentGameObject)
		{
			var layerNumber = LayerMask.NameToLayer("2DUI");
			var parent = Resources.Load<GameObject>(prefabPath);
			var instance = NGUITools.AddChild(parentGameObject, parent);
			// The layer is set after instantiation, so the particle renders on the 2DUI layer
			// whatever layer the prefab was saved with.
			NGUITools.SetLayer(instance, layerNumber);
			instance.name = "Particle";
		}

		/// <summary>
		///　指定秒数だけ待ってからコールバックを呼び出します
		/// </summary>
		/// <param name="duration">待つ時間（秒数）</param>
		/// <param name="callback">待機後に呼び出すコールバック</param>
		public void Wait(float duration, Action callback)
		{
			this.StartCoroutine(this.WaitRoutine(duration, callback));
		}

		/// <summary>
		///　指定秒数だけ待つコルーチンを返します
		/// </summary>
		/// <param name="duration">待つ時間（秒数）</param>
		/// <param name="callback">待機後に呼び出すコールバック</param>
		private IEnumerator WaitRoutine(float duration, Action callback)
		{
			// WaitForSeconds uses scaled time, so a change to Time.timeScale changes the real
			// delay.
			yield return new WaitForSeconds(duration);

			if (callback != null)
			{
				callback();
			}
		}

	}
}
