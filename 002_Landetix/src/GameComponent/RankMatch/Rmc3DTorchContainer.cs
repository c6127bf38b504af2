/*
 * Drives a row of torch objects as a gauge of a battle power value. Initialize attaches an
 * Rmc3DTorch to each given object, orders the torches left to right by world X, and leaves the row
 * hidden. A value from UpdateDisplay, UpdateDisplayBattlePower or UpdateDisplayByBattlePowerNum
 * lights the first N torches and puts out the rest through a coroutine, but only while the row is
 * shown. Show and Hide fade every torch and switch particles, and all these paths share the torch
 * list, the hidden flags and the last shown value, so Initialize must run first.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using Landetix.Model;
using Landetix.Model.RankMatch;
using Landetix.GameComponent.Battle;

namespace Landetix.GameComponent.RankMatch
{
	//! たいまつ群オブジェクトコンポーネント
	public class Rmc3DTorchContainer : GameBehaviour
	{
		//=========================================================================
		//! public
		//=========================================================================
		//! 表示する戦力
		public BattlePower battlePower
		{
			get;
			set;
		}
		
		//! 初期化
		public void Initialize(
			List<GameObject> objs
		)
		{
			// The caller's list is sorted in place by world X, so torch index 0 is the leftmost
			// object and lighting by ascending index fills the row from left to right.
			var torches = new List<Rmc3DTorch>();
			
			//! Xで整列
			objs.Sort(
				( GameObject a, GameObject b )
				=>
				a.transform.position.x.CompareTo( b.transform.position.x )
			);
			
			//! やり始める
			foreach ( GameObject torchObj in objs )
			{
				//! 最初の単体配置
				var torch = torchObj.AddComponent< Rmc3DTorch >();
				
				//! 初期化
				torch.Initialize();
				torches.Add( torch );
			}
			
			//! 初期化
			torchList = torches;
			// Both flags start false so Hide below passes its guards; with duration 0 the fade
			// writes opacity 0 before yielding, so the row is invisible when Initialize returns.
			isHidden = false;
			areParticlesHidden = false;
			lastBattlePowerValue = 0;
			Hide( duration:0f );
		}
		
		//! 操作
		public GameObject GetTorchGameObject( int index )
		{
			if( 0 > index || index >= torchList.Count )
			{
				Debug.LogError( string.Format( "index[{0}] is out of torchList.Count[{1}]", index, torchList.Count ) );
				return null;
			}
			
			return torchList[ index ].gameObject;
		}
		
		//! 最後の点灯タイマー取得
		public GameObject GetTorchGameObjectLastBurned()
		{
			if( lastBattlePowerValue <= 0 )
			{
				return null;
			}
			
			// Values above the torch count clamp to the last torch: with 100 torches, 120 gives
			// index 99, and 1 gives index 0.
			int index = Mathf.Min( lastBattlePowerValue - 1, torchList.Count - 1 );
			
			return torchList[ index ].gameObject;
		}
		
		//! Opacityをセットする（タイマー点灯テスト用）
		public void SetTorchFireOpacity( int index, float opaticy )
		{
			torchList[ index ].SetFireOpacity( opaticy );
		}
		
		//! カメラレイヤーを変更
		public void SetCameraLayer( string layerName )
		{
			int layer_ = LayerMask.NameToLayer( layerName );
			
			// Passing true includes inactive children, so renderers of torches that are switched
			// off are moved too.
			Renderer[] rendererList = base.gameObject.GetComponentsInChildren< Renderer >( true );
			foreach( Renderer renderer in rendererList )
			{
				renderer.gameObject.layer = layer_;
			}
			
			foreach ( var torch in torchList )
			{
				torch.particlePlayer.LayerName = layerName;
			}
		}
		
		//! 天気3Dパーティクル更新
		public void SetWeatherParticle( RmcFeverState weather )
		{
			Rmc3DWeatherData.WeatherParticleSet set = Rmc3DWeatherData.GetParticleSet( weather );
			
			foreach ( var torch in torchList )
			{
				torch.SmolderParticle = set.torchFire_Smolder;
				torch.ExtremeParticle = set.torchFire_Extreme;
				torch.StartParticle   = set.torchFire_Start;
				
				torch.ReplayParticle();
			}
		}
		
		//! BattlePower更新表示
		public void UpdateDisplayBattlePower()
		{
			UpdateDisplay( battlePower );
		}
		
		//! BattlePower更新表示
		public void UpdateDisplay( BattlePower _battlePower )
		{
			if( null == _battlePower )
			{
				return;
			}
			
			UpdateDisplayInternal( _battlePower.Value );
		}
		
		//! BattlePower更新表示（リザルト用）
		public void UpdateDisplayByBattlePowerNum( int battlePowerNum )
		{
			UpdateDisplayInternal( battlePowerNum );
		}
		
		//! BattlePower更新表示中身
		private void UpdateDisplayInternal( int battlePowerValue )
		{
			// While hidden, the value is dropped rather than queued, and lastBattlePowerValue
			// keeps the old number, so the first update after Show animates from that old number.
			if( isHidden )
			{
				return;
			}
			
			if( lastBattlePowerValue != battlePowerValue )
			{
				int fromValue = lastBattlePowerValue;
				lastBattlePowerValue = battlePowerValue;
				
				// Only one fill coroutine runs at a time. Its replacement starts from the recorded
				// value even if the stopped one had not reached it, and because the coroutine sets
				// every torch, the row still ends correct.
				if ( null != updateParitcleAnime )
				{
					StopCoroutine( updateParitcleAnime );
					updateParitcleAnime = null;
				}
				
				updateParitcleAnime = UpdateBattlePowerDisplayBody( fromValue, battlePowerValue );
				StartCoroutine( updateParitcleAnime );
			}
		}
		
		//! 表示/非表示
		public void Show( float duration = 0.25f )
		{
			if ( isHidden )
			{
				isHidden = false;
				ShowParticles();
				StartCoroutine( UpdateTorchAlpha( 1f, duration ) );
			}
		}

		public void Hide( float duration = 0.25f )
		{
			if ( !isHidden )
			{
				isHidden = true;
				HideParticles();
				StartCoroutine( UpdateTorchAlpha( 0f, duration ) );
			}
		}
		
		private void ShowParticles()
		{
			if( !areParticlesHidden ) { return; }
			foreach ( Rmc3DTorch torch in torchList )
			{
				torch.Active = true;
			}
			areParticlesHidden = false;
		}
		
		private void HideParticles()
		{
			if( areParticlesHidden ) { return; }
			foreach ( Rmc3DTorch torch in torchList )
			{
				torch.Active = false;
			}
			areParticlesHidden = true;
		}
		
		//=========================================================================
		//! privaate
		//=========================================================================
		//! 点灯間隔
		private const float ParticleStartInterval = 0.2f;
		
		//! コンテナ
		private List< Rmc3DTorch > torchList;
		private bool isHidden;
		private bool areParticlesHidden;
		
		//! 最後に表示した値
		private int lastBattlePowerValue;
		
		//! 再生中のアニメ
		private IEnumerator updateParitcleAnime = null;
		
		//! アニメ体
		private IEnumerator UpdateTorchAlpha( float toAlpha, float duration )
		{
			// The fade starts from the first torch's opacity, so the list must not be empty.
			// Example: a fade from 1 to 0 over 0.25 s gives every torch alpha 0.6 at 0.1 s.
			float fromAlpha = torchList[ 0 ].Opacity;
			float time = 0;
			while ( true )
			{
				float lerpFactor = 1f;
				if ( duration > 0 )
				{
					lerpFactor = Mathf.Clamp01( time / duration );
				}
				float alpha = Mathf.Lerp( fromAlpha, toAlpha, lerpFactor );
				foreach ( Rmc3DTorch torch in torchList )
				{
					torch.Opacity = alpha;
				}
				
				if ( lerpFactor >= 1f )
				{
					break;
				}
				time += Time.deltaTime;
				yield return null;
			}
		}
		
		//! アニメ体
		private IEnumerator UpdateBattlePowerDisplayBody( int nowValue, int setValue )
		{
			// リザルトで使われて100をオーバーするときがある
			setValue = Mathf.Min( setValue, torchList.Count );
			
			//! 進行方向判定
			int startIndex = 0;
			// If clamping makes setValue equal nowValue, for example 100 torches going from 100 to
			// 120, all three stay at their defaults and the loop below does nothing.
			int endIndex = 0;
			int deltaIndex = 1;
			
			// With 10 torches, a rise from 3 to 6 lights torches 3, 4 and 5 left to right, and a
			// fall from 6 to 2 puts out torches 5, 4, 3 and 2 right to left.
			if( nowValue < setValue )
			{
				//! nowよりsetが大きい場合、前に進んでいく = 0から昇順
				startIndex = 0;
				endIndex   = torchList.Count;
				deltaIndex = 1;
			}
			else if( nowValue > setValue )
			{
				//! nowよりsetが小さい場合、後ろに進んでいく = 昇順のままceil(最大数)からスタート、デクリメント
				startIndex = torchList.Count - 1;
				endIndex   = -1;
				deltaIndex = -1;
			}
			
			// Every torch is visited and set. The 0.2 s wait follows each torch whose Firing
			// changes, whether lit or put out, so three changes take 0.6 s and unchanged torches
			// cost nothing.
			for( int index = startIndex; index != endIndex; index += deltaIndex )
			{
				var torch = torchList[ index ];
				//! 整列（set以下なら火を灯す、大きかったら火を消す）
				bool setFiring = ( index < setValue ) ? true : false;
				
				//! 次に火を灯したかどうか判定するために現在の状態を保持
				var isFiringNow = torch.Firing;
				
				//! Firing更新
				torch.Firing = setFiring;
				
				//! もし火をつけようとしたら（＝火が消えている状態から、火がついている状態に変更しようとしたら）
				if ( isFiringNow != setFiring )
				{
					//! 待つ（少しずつ炎がつくように表示する）
					yield return new WaitForSeconds( ParticleStartInterval );
				}
			}
		}
	}
}
