/*
 * Builds a torch row from a GameObject's direct children and chooses where its battle power comes
 * from. In one mode an RmcBattlePowerModel pushes values through its BattlePowerTick event. In the
 * other, a BattlePower is stored on the container and pulled by UpdateDisplay. Setting one source
 * clears the other, and the remaining methods forward to the container.
 */
using UnityEngine;

using System.Collections.Generic;

using Landetix.Model;
using Landetix.Model.RankMatch;
using Landetix.GameComponent.Battle;

namespace Landetix.GameComponent.RankMatch
{
	public class Rmc3DTorchManager
	{
		/// <summary>
		/// Every direct child of go becomes a torch, and the container component is added to go
		/// itself.
		/// </summary>
		public Rmc3DTorchManager( GameObject go )
		{
			//! オブジェクト取得
			List< GameObject > childObjects = Rmc3DUtil.GetChildObjects( go );
			
			//! 生成
			Rmc3DTorchContainer torchContainerTemp = go.AddComponent< Rmc3DTorchContainer >();
			
			//! 初期化
			torchContainerTemp.Initialize( childObjects );
			
			//! 生成
			torchContainer = torchContainerTemp;
		}
		
		//! たまRMCセット
		public void SetRmcBattlePower( RmcBattlePowerModel _rmcBattlePowerModel )
		{
			if( null == torchContainer )
			{
				Debug.LogError( "torch is null");
				return;
			}
			
			//! たんもど
			torchContainer.battlePower = null;

			//! リセット
			ResetBattlePowerTick( _rmcBattlePowerModel );
		}
		
		//! たまセット
		public void SetBattlePower( BattlePower battlePower )
		{
			if( null == torchContainer )
			{
				Debug.LogError( "torch is null");
				return;
			}
			
			//! たんもど
			torchContainer.battlePower = battlePower;

			//! リセット
			ResetBattlePowerTick( null );
		}
		
		//! リセット
		public void ResetBattlePowerTick( RmcBattlePowerModel _rmcBattlePowerModel = null )
		{
			// The old model is unsubscribed before the new one is stored, so at most one model
			// feeds the container at a time; passing null only detaches.
			if( null != rmcBattlePowerModel)
			{
				rmcBattlePowerModel.BattlePowerTick -= torchContainer.UpdateDisplay;
				rmcBattlePowerModel = null;
			}
			
			rmcBattlePowerModel = _rmcBattlePowerModel;
			
			if( null != rmcBattlePowerModel)
			{
				rmcBattlePowerModel.BattlePowerTick += torchContainer.UpdateDisplay;
			}
		}
		
		//! たまセット(リザルト用)
		public void UpdateDisplayByBattlePowerNum( int battlePowerNum )
		{
			torchContainer.UpdateDisplayByBattlePowerNum( battlePowerNum );
		}
		
		//! カメラレイヤーセット
		public void SetCameraLayer( string layerName )
		{
			torchContainer.SetCameraLayer( layerName );
		}
		
		public void SetWeatherParticle( RmcFeverState weather )
		{
			torchContainer.SetWeatherParticle( weather );
		}
		
		public void UpdateDisplay()
		{
			// Only the stored-BattlePower source is polled here; in model mode battlePower is null
			// and values arrive through the event instead.
			if( null == torchContainer.battlePower)
			{
				return;
			}
			
			torchContainer.UpdateDisplayBattlePower();
		}

		public void Show( float duration = 0.25f )
		{
			torchContainer.Show( duration );
		}

		public void Hide( float duration = 0.25f )
		{
			torchContainer.Hide( duration );
		}
		
		//! 操作
		public GameObject GetTorchGameObject( int index )
		{
			return torchContainer.GetTorchGameObject( index );
		}
		
		public GameObject GetTorchGameObjectLastBurned()
		{
			return torchContainer.GetTorchGameObjectLastBurned();
		}
		
		public void SetTorchFireOpacity( int index, float opaticy )
		{
			torchContainer.SetTorchFireOpacity( index, opaticy );
		}
		
		//=========================================================================
		//! private
		//=========================================================================
		//! RMC用の方
		private RmcBattlePowerModel rmcBattlePowerModel;
		
		//! コンテナ
		private Rmc3DTorchContainer torchContainer;
	}
}
