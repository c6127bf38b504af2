/*
 * Loads a named effect prefab from EffectBasePath and instantiates it under this object with its
 * local transform reset. It then rewrites each child renderer's sorting order, sorting layer,
 * render queue and layer. Show runs on Awake or Start according to showTimming, or when called
 * directly. It does nothing while the global DisableBGEffect flag is set or an instance is already
 * tracked, so Show keeps at most one effect live. Update drops entries whose object has been
 * destroyed, and Hide destroys all tracked instances and clears the list.
 */
using UnityEngine;
using System.Collections.Generic;
using Landetix.GameComponent.Common.Particle;

namespace Landetix.GameComponent.Battle
{
	public class BattleParticlePlayer : MonoBehaviour
	{
		#region ParticleInst
		/// <summary>
		/// Pairs a spawned instance with the name it was loaded under, so IsShowing(name) can match
		/// it.
		/// </summary>
		private class ParticleInst
		{
			public GameObject go;
			public string particleName;
		}
		#endregion ParticleInst
		
		/// <summary>
		/// These values are cast straight into Renderer.sortingLayerID in
		/// AddSortingOrderOffsetAndLayer.
		/// </summary>
		public enum SortingLayerID
		{
			Default		= 0,
			Default_plus_1	= 1,
			Default_minus_1	= -1,
		}

		#region Field
		[SerializeField]
		public string ParticleName = null;
		
		[SerializeField]
		public int SortingOrderOffset = 0;

		[SerializeField]
		public SortingLayerID _SortingLayerID = SortingLayerID.Default;
		
		[SerializeField]
		public string EffectBasePath = "Prefabs/Battle/Effects/BGEffect/";
		
		[SerializeField]
		public string LayerName = "Default";
		
		/// <summary>
		/// A negative value leaves each renderer's material render queue untouched.
		/// </summary>
		[SerializeField]
		public int customRenderQueue = -1;

		[SerializeField]
		public ShowTimming showTimming = ShowTimming.OnStart;
		
		private List<ParticleInst> particleInsts = new List<ParticleInst>();
		#endregion Field
		
		public enum ShowTimming
		{
			OnAwake,
			OnStart,
			None,
		}

		private string GetResourcePath( string particleName )
		{
			return EffectBasePath + particleName;
		}

		private GameObject LoadPrefab( string resourcePath )
		{
			return ParticlePrefabManager.LoadPrefab( resourcePath );
		}
		
		private GameObject CreateObject( GameObject prefab )
		{
			if( prefab == null ) {
				Debug.LogError( string.Format( "failed to instantiate prefab. prefab is null ") );
				return null;
			}
			GameObject instance = GameObject.Instantiate( prefab ) as GameObject;
			if( instance == null ) {
				Debug.LogError( "failed to instatiate gameobject : " + prefab );
			}
			return instance;
		}
		
		/// <summary>
		/// Inactive children are included, and offset is added to each existing order: a prefab
		/// order of 3 with offset 2 ends at 5. Reading renderer.material gives each renderer its
		/// own material instance before its queue is set.
		/// </summary>
		private void AddSortingOrderOffsetAndLayer( GameObject instance, int offset, int layer )
		{
			// @note 子オブジェクトも影響
			Renderer[] renderers = instance.GetComponentsInChildren< Renderer >( true );
			
			foreach( var renderer in renderers ) {
				renderer.sortingOrder += offset;
				
				// @note レンダーキューの設定
				renderer.sortingLayerID = (int)_SortingLayerID;
				
				if( customRenderQueue >= 0 ) {
					renderer.material.renderQueue = customRenderQueue;
				}
				// @note レイヤー上書き
				renderer.gameObject.layer = layer;	
			}
		}
		
		//-----------------------------------------------------------------
		// MonoBehaviour.XXX () methods
		//-----------------------------------------------------------------
		private void Awake()
		{
			if( showTimming == ShowTimming.OnAwake ) {
				Show();
			}
		}
		
		private void Start()
		{
			if( showTimming == ShowTimming.OnStart ) {
				Show();
			}
		}

		void Update ()
		{
			if( IsShowing() ) {
				// Dead entries are collected first and removed afterwards, because removing from
				// particleInsts inside its own foreach would throw.
				List< ParticleInst > hideParticles = new List< ParticleInst >();
				foreach( var inst in particleInsts ) {
					// Unity's overloaded null check is true once the instance has been destroyed.
					if( inst.go == null ) {
						hideParticles.Add( inst );
					}
				}
				
				foreach( var hideParticle in hideParticles ) {
					particleInsts.Remove( hideParticle );
				}
			}
		}

		#region public members
		public bool IsShowing()
		{
			return particleInsts.Count > 0;
		}
		
		public bool IsShowing( string particleName )
		{
			var targetParticle = particleInsts.Find( x => x.particleName == particleName );
			return ( targetParticle != null );
		}
		
		public void Show( string particleName )
		{
			// Storing the name lets later parameterless Show calls reuse it.
			ParticleName = particleName;
			Show();
		}
		
		public void Show()
		{
			if( BattleGraphicsConfig.Instance.Config.DisableBGEffect ) {
				return;
			}
			
			if( IsShowing() ) {
				return;
			}

			if( string.IsNullOrEmpty( ParticleName ) ) {
				return;
			}
			
			var prefab = LoadPrefab( GetResourcePath( ParticleName ) );
			GameObject instance = CreateObject( prefab );
			if( instance == null ) {
				return;
			}

			// The layer is set before the renderer pass, which copies instance.layer onto every
			// child renderer object.
			instance.layer = LayerMask.NameToLayer( LayerName );
			instance.transform.parent = this.gameObject.transform;
			instance.transform.localPosition = Vector3.zero;
			instance.transform.localRotation = Quaternion.identity;
			instance.transform.localScale = Vector3.one;
			
			this.AddSortingOrderOffsetAndLayer( instance, SortingOrderOffset, instance.layer );
			
			var particleInst = new ParticleInst();
			particleInst.go = instance;
			particleInst.particleName = ParticleName;
			particleInsts.Add( particleInst );
		}
		
		/// <summary>
		/// Every tracked instance is destroyed at once and the list emptied, whatever fadeTimeSpan
		/// holds.
		/// </summary>
		public void Hide( float fadeTimeSpan )
		{
			if( !IsShowing() ) {
				return;
			}
			
			if( fadeTimeSpan <= 0 ) {
				foreach( var inst in particleInsts ) {
					GameObject.Destroy( inst.go );
				}
				particleInsts.Clear();
				return;
			}
			else {
				foreach( var inst in particleInsts ) {
					GameObject.Destroy( inst.go );
				}
				particleInsts.Clear();
			}
		}
		#endregion public members
	}
}
