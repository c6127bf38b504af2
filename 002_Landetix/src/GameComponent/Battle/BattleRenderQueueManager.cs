/*
 * Gives battle particles and other renderers render queues of their own by cloning their shared
 * materials. Each source material is cloned once; later requests for the same source get the same
 * clone back. Particle clones get rising queues that start one above
 * BattleTranparentRenderQueue.Particle, in the order their source materials are first seen, and
 * Initialize must run first to set that start. GetSharedMaterialRenderQueue instead gives a clone
 * the queue the caller passes. Both paths share one dictionary, so whichever call sees a material
 * first fixes its queue.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// バトルシーンにおいて <see cref="BattleOpaqueRenderQueue"/> と <see cref="BattleTranparentRenderQueue"/> で十分にレンダーキューの制御ができないものを動的に解決するクラスです。
	/// 戦闘シーンはもうシーン遷移しないことが前提のクラスです。遷移する場合はインスタンスを作り直して初期化し直してください。
	/// </summary>
	public class BattleRenderQueueManager 
	{
		/// <summary>
		/// パーティクルに対するレンダーキューの開始値
		/// <see cref="BattleTranparentRenderQueue.Particle"/> をとるとよい
		/// </summary>
		private int particleCustomRenderQueueStart;

		// パーティクルに対して最後に設定したレンダーキュー
		private int particleLastSetRenderQueue;

		// 共用のマテリアルについて、個々のレンダラの毎に異なるレンダーキューを設定できるようにするためにマテリアルのインスタンスを複製して管理する必要があるので、その複製の管理をする辞書
		private Dictionary<Material, Material> materialQueueDict = new Dictionary<Material, Material>();

		public BattleRenderQueueManager()
		{
		}

		/// <summary>
		/// 初期化する
		/// </summary>
		public void Initialize()
		{
			// バトルシーン用のパーティクルに対する初期化
			particleCustomRenderQueueStart = BattleTranparentRenderQueue.Particle;
			// Resets the counter. The first particle clone then gets Particle + 1.
			particleLastSetRenderQueue = particleCustomRenderQueueStart;
		}


		/// <summary>
		/// Example: with a start of 2700, the first new material gets 2701 and the next 2702. A
		/// source seen before returns its existing clone, and the counter does not move.
		/// </summary>
		private Material SetParticleRenderQueueSub( Material srcMaterial )
		{
			if ( srcMaterial == null ) {
				Debug.LogError( "material is null" );
				return null;
			}

			// 既に登録済みのマテリアル(共用マテリアル)はそのマテリアルを返す
			if( materialQueueDict.ContainsKey( srcMaterial ) ) {
				return materialQueueDict[srcMaterial];
			}

			// パーティクル毎にレンダーキューを別々にするのでマテリアルを複製して管理する
			var newMaterial = new Material( srcMaterial );
			// The counter rises before it is assigned, so no clone ever gets the start value
			// itself.
			particleLastSetRenderQueue++;
			newMaterial.renderQueue = particleLastSetRenderQueue;

			// マテリアルの複製の辞書を追加
			materialQueueDict.Add( srcMaterial, newMaterial );

			return newMaterial;
		}

		/// <summary>
		/// 登録済みのマテリアルかどうか
		/// </summary>
		/// <returns>登録済みの場合 true / 未登録は false</returns>
		public bool isRegisteredMaterial( Material srcMaterial )
		{
			// 既に登録済みのマテリアルかどうかをチェックする
			if( materialQueueDict.ContainsKey( srcMaterial ) ) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// 指定した particleInstance のマテリアルに次に割り当てるべきレンダーキューを除法に応じて割り当てる
		/// </summary>
		/// <param name="particleInstance"></param>
		public void SetParticleMaterialRenderQueue( GameObject particleInstance )
		{
			// Null instance: nothing to do.
			if( particleInstance == null ) {
				return;
			}

			// パーティクル全体から ParticleSystemを取得して、それに対して紐づいている Material に対してレンダーキューをセットする
			ParticleSystem[] particles = particleInstance.GetComponentsInChildren<ParticleSystem>( true );

			if( particles == null ) {
				return;
			}

			// 取得した各々 ParticleSystem に対して本処理を呼び出して
			// 次に割り当てるべきレンダーキューを設定する
			foreach( ParticleSystem particle in particles ) {
				// A renderer with no material gets an error log and keeps what it has; otherwise
				// its shared material is replaced by the per-source clone.
				var newMaterial = SetParticleRenderQueueSub( particle.GetComponent<Renderer>().sharedMaterial );
				if( newMaterial != null ) {
					particle.GetComponent<Renderer>().sharedMaterial = newMaterial;
				}
			}
		}

		/// <summary>
		/// 指定したレンダーキューで処理される指定されたマテリアルを返す
		/// </summary>
		/// <param name="srcMaterial">指定したマテリアル</param>
		/// <param name="customRenderQueue">指定したレンダーキュー</param>
		/// <returns></returns>
		public Material GetSharedMaterialRenderQueue( Material srcMaterial, int customRenderQueue )
		{
			// 既に登録済みのマテリアルかどうかをチェックして、登録済みならもうあるマテリアルをそのまま返す
			if( materialQueueDict.ContainsKey( srcMaterial ) ) {
				return materialQueueDict[srcMaterial];
			}

			// 新規作成した場合は、複製して新しく登録して、それを返す
			var newMaterial = new Material( srcMaterial );
			newMaterial.renderQueue = customRenderQueue;

			// 作成した場合はマテリアルの複製の辞書を追加
			materialQueueDict.Add( srcMaterial, newMaterial );

			return newMaterial;
		}
	}
}
