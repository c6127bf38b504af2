/*
 * Animates one troop of ten pawns in the 3D scene. Initialize finds the troop Animation and the
 * pawn Animations by object name, starts each pawn on a looping idle with the given material and
 * its renderers off, and adds a particle player. The HP rate decides how many pawns stay active.
 * The intro and battle-start sequences run as coroutines through PlayAnimation, which keeps one
 * sequence at a time and fires the replaced sequence's finish callback before starting the next.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using Landetix.GameComponent.Battle;

using TeldaRel.AssetBundle;

namespace Landetix.GameComponent.RankMatch
{
	//! 部隊オブジェクトコンポーネント
	public class Rmc3DTroop : GameBehaviour
	{
		//! 定数
		public const float MoveEffectIntervalSec = 0.5f;
		/// <summary>
		/// Initialize rejects any hierarchy without exactly this many pawn animations, and the pawn
		/// loops index 0 to this count directly.
		/// </summary>
		private const int PawnAnimationCount = 10;
		
		//=========================================================================
		//! public
		//=========================================================================
		//! 頭についてる識別インデックス
		public int TroopIndex
		{
			get
			{
				//! 初期値-1の時だけ名前から取得
				if ( troopIndex < 0 )
				{
					//! フレンド名_38
					//! エネミー名_19
					//! 後ろ2文字で判別、フレンドは29～38、エネミーは19以下であることが条件
					var name = base.gameObject.name;
					// Only the last two characters are read, so "Unit_07" gives 7. A name shorter
					// than two characters makes Substring throw, and non-numeric characters make
					// int.Parse throw.
					var troopIndexString = name.Substring( name.Length - 2 );
					// A name ending "-5" parses to -5 and is rejected below. A valid result is
					// cached, so a later rename is not seen.
					troopIndex = int.Parse( troopIndexString );
					
					//! 2桁以上の指定は禁止（番号が異常であった時検知するため）
					if( troopIndex < 0 || troopIndex > 99 )
					{
						throw new System.Exception( "failed to parse troop index : " + base.gameObject.name );
					}
				}
				
				return troopIndex;
			}
		}
		
		//! 初期化
		public void Initialize( GameObject go, Rmc3DPawnMaterial pawnMaterial )
		{
			// The search includes inactive objects. A later match on the troop name replaces an
			// earlier one. Pawns keep the order GetComponentsInChildren returns, which decides
			// which pawns disappear first as HP drops.
			Animation troopAnimationResult = null;
			var pawnResult = new List< Rmc3DPawn >();
			
			//! 各要素の取得
			Animation[] animations = go.GetComponentsInChildren< Animation >( includeInactive: true );
			foreach( var anime in animations )
			{
				if( anime.gameObject.name == TroopAnimationName )
				{
					//! 部隊
					troopAnimationResult = anime;
				}
				else if( anime.gameObject.name == PawnAnimationName )
				{
					//! 兵隊
					pawnResult.Add( new Rmc3DPawn( anime ) );
				}
			}
			
			//! 例外
			if( null == troopAnimationResult )
			{
				throw new System.Exception( "troopAnimation is null" );
			}
			if( pawnResult.Count != PawnAnimationCount )
			{
				throw new System.Exception( string.Format( "pawnAnimation Count[{0}] is not {1}", pawnResult.Count, PawnAnimationCount ) );
			}
			
			//! 割り当て
			troopAnimation = troopAnimationResult;
			pawns = pawnResult;
			
			//! 初期ステート
			SetInitialState( pawnMaterial );
			
			//! パーティクル生成
			CreatePlarticlePlayer( troopAnimation.gameObject );
		}
		
		//! パーティクル生成
		private void CreatePlarticlePlayer( GameObject go )
		{
			//! 生成
			var particlePlayerTemp = go.AddComponent< BattleUIParticlePlayer >();
			
			//! 初期化
			particlePlayerTemp.LayerName = "Default";
			
			//! 生成
			this.particlePlayer = particlePlayerTemp;
		}
		
		//! 初期ステート
		private void SetInitialState( Rmc3DPawnMaterial pawnMaterial )
		{
			//! Animation
			troopAnimation.playAutomatically = false;
			// The troop animation stays at rest until an intro or battle start enables a state.
			// Pawns are then made invisible and the cache is set to ten, so a first SetHp at full
			// HP changes nothing.
			troopAnimation.Stop();
			
			//! 兵隊
			foreach( var pawn in pawns )
			{
				pawn.SetInitialState( pawnMaterial );
			}
			
			//! 表示不可
			this.SetVisiblity( 0 );
			
			//! 表示数キャッシュ
			pawnCountCache = PawnAnimationCount;
		}
		
		//! 表示数からアニメーションを再生
		private void SetPawnCount( int pawnCount, bool withAnime )
		{
			// isGrow must be taken before the cache is overwritten. With a count of 4, pawns 0 to
			// 3 stay active and the rest are deactivated; the recovery effect plays only on a rise
			// with withAnime set.
			bool isGrow = pawnCount > pawnCountCache;
			
			for( int index = 0; index < PawnAnimationCount; ++index )
			{
				bool alive = ( index < pawnCount ) ? true : false;
				//! 兵隊
				pawns[ index ].Alive = alive;
			}
			
			//! キャッシュ
			this.pawnCountCache = pawnCount;
			
			//! pawnCountが増えた
			if( withAnime && isGrow )
			{
				//! 再生
				particlePlayer.EffectBasePath = "Prefabs/Battle/Effects/";
				particlePlayer.Show( "fx_skill_recovery01" );
			}
		}
		
		//! HPに応じて兵隊の数セット
		public void SetHp( float hpRate, bool withAnime )
		{
			// System.Math.Round rounds halves to even: a rate of 0.25 gives 2.5 and so 2 pawns,
			// and 0.75 gives 7.5 and so 8. Nothing is applied when the rounded count equals the
			// cached one.
			hpRate = Mathf.Clamp01( hpRate );
			
			//! 割合
			float pawnCount = hpRate * (float)PawnAnimationCount;
			int pawnCountRound = (int)System.Math.Round( pawnCount );
			
			if( pawnCountCache != pawnCountRound )
			{
				SetPawnCount( pawnCountRound, withAnime );
			}
		}
		
		//! 表示率セット
		private void SetVisiblity( float visibility )
		{
			for( int index = 0; index < PawnAnimationCount; ++index )
			{
				//! 兵隊
				pawns[ index ].Visibility = visibility;
			}
		}
		
		//! アニメーション再生実行部
		private void PlayAnimation( IEnumerator anim, Action finishCallback )
		{
			//! 再生中なら止める
			if( null != currentAnimation )
			{
				// An interrupted sequence still gets its finish callback, so the counters waiting
				// on it in Rmc3DUnitBase still advance.
				StopCoroutine( currentAnimation );
				CallAnimationFinish();
				currentAnimation = null;
			}
			
			//! 新規再生
			if( null != anim )
			{
				currentAnimation = anim;
				animationFinishCallback = finishCallback;
				StartCoroutine( anim );
			}
		}
		
		//! アニメーション再生終了時コールバック
		private void CallAnimationFinish()
		{
			// Clearing after the call means each sequence's callback runs at most once, even if
			// both the coroutine's own end and a later interruption reach here.
			if( null != animationFinishCallback )
			{
				animationFinishCallback();
				animationFinishCallback = null;
			}
		}
		
		//! イントロ
		public void PlayIntro( bool isReverse, Action<float> setOpacityCallback, Action finishCallback, bool isImmdiate = false )
		{
			PlayAnimation( PlayIntroBody( isReverse, setOpacityCallback, isImmdiate ), finishCallback );
		}
		
		private IEnumerator PlayIntroBody( bool isReverse, Action<float> setOpacityCallback, bool isImmdiate = false )
		{
			string animationStateName = "guntai_intro";
			AnimationState animationState = troopAnimation[ animationStateName ];
			if( null == animationState )
			{
				Debug.LogError( string.Format( "animationState [{0}] of gameObject [{1}] is null", animationStateName, base.name ) );
				CallAnimationFinish();
				yield break;
			}

			// Reverse starts at the end and plays at speed -1, so normalizedTime runs from 1 down
			// to 0; ClampForever holds the final pose.
			animationState.normalizedTime = isReverse ? 1.0f : 0.0f;
			animationState.enabled = true;
			animationState.weight = 1f;
			animationState.speed = isReverse ? -1.0f : 1.0f;
			animationState.wrapMode = WrapMode.ClampForever;

			//! 即
			if( isImmdiate )
			{
				// This path never yields, so the sequence finishes, callback included, inside the
				// StartCoroutine call made by PlayIntro.
				animationState.normalizedTime = isReverse ? 0.0f : 1.0f;
				SetVisiblity( animationState.normalizedTime );
				setOpacityCallback( animationState.normalizedTime );
			}
			//! アニメ
			else
			{
				while ( troopAnimation.isPlaying )
				{
					// normalizedTime drives both pawn visibility and the opacity callback each
					// frame; any value above 0 turns the pawn renderers on.
					SetVisiblity( animationState.normalizedTime );
					setOpacityCallback( animationState.normalizedTime );
					yield return null;
				}
			}

			CallAnimationFinish();
		}
		
		//! 戦闘開始
		public void PlayStartBattle( Action finishCallback )
		{
			PlayAnimation( PlayStartBattleBody(), finishCallback );
		}
		
		private IEnumerator PlayStartBattleBody()
		{
			string animationStateName = GetStartBattleAnimationStateName();
			AnimationState animationState = troopAnimation[ animationStateName ];

			if( null == animationState )
			{
				Debug.LogError( string.Format( "animationState [{0}] of gameObject [{1}] is null", animationStateName, base.name ) );
				CallAnimationFinish();
				yield break;
			}

			animationState.time = 0;
			animationState.enabled = true;
			animationState.weight = 1f;
			animationState.speed = 1.66f;
			animationState.wrapMode = WrapMode.ClampForever;
			
			// The first move effect fires after a random 0.05 to 0.15 s and then every 0.5 s while
			// the animation plays, using the pawnMove effect of the current weather's particle
			// set.
			var moveEffectTime = UnityEngine.Random.Range( 0.05f, 0.15f );
			while ( troopAnimation.isPlaying )
			{				
				if( moveEffectTime <= 0.0f )
				{
					//! 天気3Dパーティクルを使用
					var moveEffectName = Rmc3DWeatherData.GetParticleSet( Rmc3DRoot.Instance.weatherManager.currentWeather ).pawnMove;
					
					//! 再生
					particlePlayer.EffectBasePath = "Prefabs/V6.0/Effects/";
					particlePlayer.ParticleName = moveEffectName;
					particlePlayer.Show( true );
					moveEffectTime =  MoveEffectIntervalSec;
				}
				moveEffectTime -= Time.deltaTime;
				yield return null;
			}

			CallAnimationFinish();
		}
		
		/// <summary>
		/// Rmc3DTroopEnemy overrides this to build a state name per troop.
		/// </summary>
		protected virtual string GetStartBattleAnimationStateName()
		{
			return "guntai_zenshin";
		}
		
		//=========================================================================
		//! private
		//=========================================================================
		//! 定数
		private static readonly string TroopAnimationName = "guntai_anm";
		private static readonly string PawnAnimationName = "heishi";
			
		//! 頭、過負荷隊判定用インデックス（キャッシュ）
		private int troopIndex = -1;

		//! 兵隊分
		private List< Rmc3DPawn > pawns;
		//! 表示数キャッシュ
		private int pawnCountCache = -1;

		//! 部隊のアニメ
		private Animation troopAnimation;
		
		//! パーティクル
		private BattleUIParticlePlayer particlePlayer;
		
		//! アニメーション
		IEnumerator currentAnimation;
		/// <summary>
		/// Both belong to the running sequence, and PlayAnimation replaces them together.
		/// </summary>
		Action animationFinishCallback;
		
		//! 1ポーンアニメーション
		private class Rmc3DPawn
		{
			public Rmc3DPawn( Animation anim )
			{
				this.anim = anim;
				// Only MeshRenderers are collected, inactive ones included. These are what
				// Visibility toggles and what receives the shared material.
				this.renderers = anim.gameObject.GetComponentsInChildren< MeshRenderer >( true );
			}

			private static readonly string PawnAnimationStateName = "heishi_anm";
			
			private Animation anim;
			private MeshRenderer[] renderers;
			
			private bool _enableRenderer = true;

			private bool EnableRenderer
			{
				get{ return _enableRenderer;}
				set
				{
					// Renderers are touched only when the value actually changes.
					if( _enableRenderer != value )
					{
						_enableRenderer = value;
						
						foreach( var renderer in renderers )
						{
							//! Rendererを消してパーティクルだけ残ると色々おかしい
							//! MeshRendererだけを消す
							( renderer as Renderer ).enabled = value;
						}
					}
				}
			}
			
			private bool Active
			{
				get{ return anim.gameObject.activeSelf;}
				set{ anim.gameObject.SetActive( value ); }
			}
			
			/// <summary>
			/// Alive is the pawn object's own active flag, so a dead pawn's animation and children
			/// are deactivated with it.
			/// </summary>
			public bool Alive
			{
				get
				{
					return Active;
				}
				set
				{
					Active = value;
				}
			}
			
			public float Visibility
			{
				set
				{
					// Visibility is effectively on or off: above 0 enables the renderers, and 0 or
					// below disables them. NaN matches neither branch and changes nothing.
					if( value <= 0.0f )
					{
						EnableRenderer = false;
					}
					else if( value > 0.0f )
					{
						EnableRenderer = true;
					}
				}
			}
			
			public void SetInitialState( Rmc3DPawnMaterial pawnMaterial )
			{
				InitMaterial( pawnMaterial );
				InitAnimation();
			}
			
			//! ステート初期化
			private void InitAnimation()
			{
				anim.Play( PawnAnimationStateName );

				anim[ PawnAnimationStateName ].wrapMode = WrapMode.Loop;
				// A random start point in the loop keeps the pawns from moving in step.
				anim[ PawnAnimationStateName ].normalizedTime = UnityEngine.Random.Range( 0.0f, 1.0f );
			}
			
			//! 子テクスチャ初期化
			private void InitMaterial( Rmc3DPawnMaterial pawnMaterial )
			{
				// The first renderer seen while the material has no texture hands over its own
				// mainTexture. Every renderer then switches to pawnMaterial.SharedMaterial, so all
				// pawns given the same pawnMaterial draw with one material.
				for ( int j = 0; j < renderers.Length; j++ )
				{
					//! 本カラーのテクスチャが設定されていなければ、元々の割り当てテクスチャを記憶しておく					
					if ( !pawnMaterial.DoseTextureExist )
					{
						pawnMaterial.SetTexture( renderers[ j ].sharedMaterial.mainTexture );
					}
					
					//! 本カラーのマテリアルを設定
					renderers[ j ].sharedMaterial = pawnMaterial.SharedMaterial;
				}
			}
		}
	}
}
