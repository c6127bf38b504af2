/*
 * Pooled particle effect. On registration it collects the effect's rendering particle systems and
 * takes over its lifetime. It then restarts, hides and fades those systems as the pool loads and
 * stores it. Each PsFader remembers a system's starting alpha, so Alpha can scale it and storing
 * can restore it. Mesh particles on overlay layers are kept out of the pool.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Landetix.GameComponent.Battle {
	public class BattleParticleInstance : IBattleGameObjectCacheBase 
	{
		/// <summary>
		/// Set when any collected system renders meshes; checked by isStoreToCache.
		/// </summary>
		private bool isIncludeMeshParticle = false;
		private List<PsFader> psList = new List<PsFader>();

		private float _alpha = 1.0f;

		public BattleParticleInstance()
		{
		}

		/// <summary>
		/// Changes only the start colour, so it affects particles emitted from now on.
		/// </summary>
		public float Alpha 
		{
			get
			{
				return _alpha;
			}

			set
			{
				_alpha = value;
				foreach(var ps in psList)
				{
					ps.Fade(value);
				}
			}
		}

		/// <summary>
		/// Also rewrites live particles, and does not update the stored Alpha value.
		/// </summary>
		public void SetExternalAlphaImmediately(float alpha)
		{
			foreach(var ps in psList)
			{
				ps.Fade(alpha, true);
			}
		}

		public override void OnInitialize() {
			// Componentを削除
			var particleUtilFuncs = instance.GetComponentsInChildren<Landetix.GameComponent.Common.Particle.KillParticleAfterLifeTime>(true);
			// The longest lifetime among these components becomes the cacher's timer, e.g. 1.5 and
			// 3 give 3. The components are removed so that the pool, not they, ends the effect.
			// With none found, the timer stays -1 and never fires.
			if (particleUtilFuncs != null && particleUtilFuncs.Length > 0)
			{
				float lifeTimeSec = -1;
				foreach(var puf in particleUtilFuncs)
				{
					lifeTimeSec = Mathf.Max(puf.GetLifeTime (), lifeTimeSec);
					Object.Destroy(puf);
				}
                
				cacher.LifeTimeSec = lifeTimeSec;
			}

			if (instance != null)
			{
				// フェードさせるパーティクルシステムをリストに追加。
				ParticleSystem[] pss = instance.GetComponentsInChildren<ParticleSystem>(true);
				foreach (var ps in pss)
				{
					// Systems without an enabled renderer are not added, so fading, pausing and
					// restarting skip them.
					var mr = ps.GetComponent<Renderer>() as ParticleSystemRenderer;
					// [VSC-3627]
					// renderする設定でないパーティクルは読みこむ必要がないので除外処理を実施する。
					if (mr == null || mr.enabled == false)
					{
						continue;
					}
					// 汎用メッシュを使用するパーティクルはゲーム画面より上のレイヤーで
					// 使われたいた場合にそちらのカメラでアルファが変えられるのを防止する。
					if (mr != null && mr.renderMode == ParticleSystemRenderMode.Mesh)
					{
						isIncludeMeshParticle = true;
					}

					psList.Add(new PsFader(ps));
				}
			}
		}

		public override void OnLoadFromCache(Vector3 pos, Quaternion rot) 
		{
			if (instance != null)
			{
				instance.transform.position = pos;
				instance.transform.rotation = rot;
			}

			// Simulate(0) resets each system before Play(true) restarts it and its children.
			foreach(var ps in psList)
			{
				// PSをレストア
				ps.ps.Simulate(0.0f);
				ps.ps.Play(true);
				ps.ps.GetComponent<Renderer>().enabled = true;
			}
		}

		public override void OnStoreToCache() {
			foreach(var ps in psList)
			{
				// オプジェクトプールに格納されている間は無効状態にしておく
				ps.ps.Clear();
				ps.ps.Stop();
				ps.ps.playOnAwake = false;
				ps.ps.GetComponent<Renderer>().enabled = false;
			}
			// Restores each start alpha to its original, since Lerp with factor 1 returns
			// originalAlpha.
			Alpha = 1;
		}

		public override void OnClearCache() {

		}

		/// <summary>
		/// A false result makes the manager destroy the object instead of pooling it.
		/// </summary>
		public override bool isStoreToCache()
		{
			// 汎用メッシュで、ゲーム画面よりも上のレイヤー（カットインやデバッグなど)で使用される
			// パーティクルはキャッシュ格納しない。
			// 例：8004501,8046502
			bool canStore = true;
			if (isIncludeMeshParticle)
			{
				if (instance.layer == LayerMask.NameToLayer("2DUI") ||
				    instance.layer == LayerMask.NameToLayer("CutScene"))
				{
					canStore = false;
				}
			}
			return canStore;
		}

		public void Suspend()
		{
			foreach(var ps in psList)
			{
				ps.ps.Pause();
				ps.ps.GetComponent<Renderer>().enabled = false;
			}
		}

		public void Resume()
		{
			foreach(var ps in psList)
			{
				ps.ps.Play();
				ps.ps.GetComponent<Renderer>().enabled = true;
			}
		}

		/// <summary>
		/// False while pooled; otherwise true if any collected system is still alive.
		/// </summary>
		public bool isShowing()
		{
			if (IsCached)
			{
				return false;
			}

			bool anyAlive = false;
			foreach(var ps in psList)
			{
				if (ps.ps.IsAlive())
				{
					anyAlive = true;
					break;
				}
			}
			return anyAlive;
		}

		/// <summary>
		/// Longest duration of the collected systems, or 0 when none were collected.
		/// </summary>
		public float GetDuration()
		{
			float duration = 0;
			foreach(var ps in psList)
			{
				if (duration < ps.ps.duration)
				{
					duration = ps.ps.duration;
				}
			}
			return duration;
		}

		public class PsFader
		{
			private float originalAlpha;

			public PsFader(ParticleSystem _ps)
			{
				ps = _ps;
				// Captured once, so later fades scale from this value rather than compounding.
				originalAlpha = _ps.startColor.a;
			}

			public ParticleSystem ps { get; private set; }

			public void Fade(float fadeFactor, bool includeEmittedParticles = false, int particleArrayLength = 100)
			{
				var color = ps.startColor;
				// Mathf.Lerp clamps the factor to 0..1; e.g. original alpha 0.8 and factor 0.5
				// give 0.4.
				color.a = Mathf.Lerp(0f, originalAlpha, fadeFactor);
				ps.startColor = color;

				if (includeEmittedParticles)
				{
					const int MAX_EMITTED_PARTICLES = 100;

					// The requested length is clamped to 0..100 before the buffer is sized.
					if (particleArrayLength < 0)
					{
						Debug.LogWarning(string.Format("particleArrayLength:{0} is negative!", particleArrayLength));
						particleArrayLength = 0;
					}
					if (particleArrayLength > MAX_EMITTED_PARTICLES)
					{
						Debug.LogWarning(string.Format("particleArrayLength:{0} is too large!", particleArrayLength));
						particleArrayLength = MAX_EMITTED_PARTICLES;
					}

					// SetParticles replaces the live set with what it is given, so the buffer holds every
					// live particle even past particleArrayLength (at most 100).
					ParticleSystem.Particle[] particles = new ParticleSystem.Particle[Mathf.Max(particleArrayLength, ps.particleCount)];
					int particleCount = ps.GetParticles(particles);
					for (int i = 0; i < particleCount; ++i)
					{
						Color particleColor = particles[i].color;
						particleColor.a = color.a;
						particles[i].color = particleColor;
					}

					ps.SetParticles(particles, particleCount);
				}
			}

			public void Reset()
			{
				var color = ps.startColor;
				color.a = originalAlpha;
				ps.startColor = color;
			}
		}
	}
}
