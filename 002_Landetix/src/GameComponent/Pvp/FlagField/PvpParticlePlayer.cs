/*
 * Spawns a particle prefab as a child of this object and tracks the live instances. Show loads the
 * prefab from EffectBasePath plus ParticleName, instantiates it and resets its local transform. It
 * then applies the layer, sorting and render queue settings to all the instance's renderers. Show
 * does nothing while any instance is alive, so at most one exists at a time. Update drops entries
 * whose objects have been destroyed, and Hide destroys all of them at once.
 */
namespace Landetix.GameComponent.Pvp.FlagField
{
	using System.Collections.Generic;
	using Landetix.GameComponent.Common.Particle;
	using UnityEngine;
	using Debug = global::Debug;

	public class PvpParticlePlayer : MonoBehaviour
	{
		public enum ShowTimming
		{
			OnAwake,

			OnStart,

			None,
		}

		public enum SortingLayerID
		{
			Default = 0,
			Default_plus_1 = 1,
			Default_minus_1 = -1,
		}

		[SerializeField] public string ParticleName;
		/// <summary>
		/// The base path and name are joined by plain concatenation, so the trailing slash matters.
		/// "Prefabs/Pvp/Effects/" and "Smoke" give "Prefabs/Pvp/Effects/Smoke".
		/// </summary>
		[SerializeField] public string EffectBasePath = "Prefabs/Pvp/Effects/";
		[SerializeField] public string LayerName = "Default";
		[SerializeField] public int SortingOrderOffset;
		[SerializeField] public SortingLayerID _SortingLayerID;
		/// <summary>
		/// Any negative value leaves each renderer's render queue unchanged.
		/// </summary>
		[SerializeField] public int customRenderQueue = -1;
		[SerializeField] public ShowTimming showTimming = ShowTimming.OnStart;

		private class ParticleInst
		{
			public GameObject go;
			public string particleName;
		}
		private List<ParticleInst> particleInsts = new List<ParticleInst>();

		private string GetResourcePath(string particleName)
		{
			return this.EffectBasePath + particleName;
		}

		private GameObject LoadPrefab(string resourcePath)
		{
			return ParticlePrefabManager.LoadPrefab(resourcePath);
		}

		private GameObject CreateObject(GameObject prefab)
		{
			if (prefab == null)
			{
				Debug.LogError(string.Format("failed to instantiate prefab. prefab is null "));
				return null;
			}

			var instance_go = (GameObject)GameObject.Instantiate(prefab);
			if (instance_go == null)
			{
				Debug.LogError("failed to instatiate gameobject : " + prefab);
			}
			return instance_go;
		}

		private void AddSortingOrderOffsetAndLayer(GameObject instance, int offset, int layer)
		{
			var renderers = instance.GetComponentsInChildren<Renderer>(true);
			foreach (var childRenderer in renderers)
			{
				// The offset is added to each renderer's existing order, so a prefab child at
				// order 3 with offset 2 ends at 5. The sorting layer ID is the enum's integer
				// value.
				childRenderer.sortingOrder += offset;
				childRenderer.sortingLayerID = (int)this._SortingLayerID;
				if (this.customRenderQueue >= 0)
				{
					// Renderer.material gives this renderer its own material copy, so the queue
					// change stays on this instance.
					childRenderer.material.renderQueue = this.customRenderQueue;
				}
				childRenderer.gameObject.layer = layer;
			}
		}

		private void Awake()
		{
			if (showTimming == ShowTimming.OnAwake)
			{
				this.Show();
			}
		}

		private void Start()
		{
			if (showTimming == ShowTimming.OnStart)
			{
				this.Show();
			}
		}

		private void Update()
		{
			// destroy expired instance
			if (this.IsShowing())
			{
				// Destroy()されると、そのインスタンスはnull判定になる
				// でリストから参照を削除する
				List<ParticleInst> destroyList = new List<ParticleInst>();
				foreach (var inst in this.particleInsts)
				{
					if (inst.go == null)
					{
						destroyList.Add(inst);
					}
				}

				foreach (var inst in destroyList)
				{
					this.particleInsts.Remove(inst);
				}
			}
		}

		public bool IsShowing()
		{
			return this.particleInsts.Count > 0;
		}

		public bool IsShowing(string particleName)
		{
			return (this.particleInsts.Find(x => x.particleName == particleName) != null);
		}

		public void ShowByName(string particleName)
		{
			// The name is stored even when Show then returns early because an instance is still
			// alive.
			this.ParticleName = particleName;

			this.Show();
		}

		public void Show()
		{
			if (this.IsShowing()) { return; }
			if (this.ParticleName == null || this.ParticleName == "") { return; }

			var instance_go = this.CreateObject(this.LoadPrefab(this.GetResourcePath(this.ParticleName)));

			if (instance_go == null)
			{
				return;
			}

			// The layer is set on the root here and again on every renderer's object below it.
			var layer = LayerMask.NameToLayer(this.LayerName);
			instance_go.layer = layer;
			instance_go.transform.parent = this.gameObject.transform;
			instance_go.transform.localPosition = Vector3.zero;
			instance_go.transform.localRotation = Quaternion.identity;
			instance_go.transform.localScale = Vector3.one;
			this.AddSortingOrderOffsetAndLayer(instance_go, this.SortingOrderOffset, layer);

			var particleInst = new ParticleInst();
			particleInst.go = instance_go;
			particleInst.particleName = this.ParticleName;
			this.particleInsts.Add(particleInst);
		}

		public void Hide(float fadeTimeSpan)
		{
			// With nothing showing this returns at once; otherwise every instance is destroyed at
			// once and the list is emptied.
			if (this.IsShowing() == false)
			{
				return;
			}
			else
			{
				if (fadeTimeSpan <= 0)
				{
					foreach (var particleInst in particleInsts)
					{
						GameObject.Destroy(particleInst.go);
					}
					this.particleInsts.Clear();
				}
				else
				{
					foreach (var particleInst in particleInsts)
					{
						GameObject.Destroy(particleInst.go);
					}
					this.particleInsts.Clear();
				}
			}
		}
	}
}
