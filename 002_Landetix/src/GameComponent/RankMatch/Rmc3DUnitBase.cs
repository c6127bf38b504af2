/*
 * Groups the troops of one side. Initialize turns each given object into a troop that shares one
 * pawn material, and the intro, battle-start and HP calls fan out to those troops. Finish reports
 * from the troops are counted so the caller's callback runs once, after the last troop reports.
 */
using UnityEngine;

using System.Collections.Generic;

using Landetix.GameComponent.Battle;
using Landetix.Model;

namespace Landetix.GameComponent.RankMatch
{
	//! 3d部隊オブジェクトコンポーネント
	public class Rmc3DUnitBase : GameBehaviour
	{
		//=========================================================================
		//! public
		//=========================================================================
		//! セレクトフラグ
		public virtual bool IsSelect
		{
			// The base unit always reports itself as selected and ignores writes; Rmc3DUnitFriend
			// stores and displays the flag.
			get{ return true; }
			set{ }
		}
		
		//! 初期化
		public virtual void Initialize( List< GameObject > objs, Rmc3DPawnMaterial pawnMaterial )
		{
			// pawnMaterial must be assigned before IsSelect is cleared, because the friend
			// override of IsSelect writes to the material at once.
			var troopList = new List< Rmc3DTroop >();
			
			//! 部隊生成
			foreach ( GameObject troopObj in objs )
			{
				troopList.Add( CreateTroop( troopObj, pawnMaterial ) );
			}
			
			//! 部隊割り当て
			troops = troopList;
			//! Material割り当て
			this.pawnMaterial = pawnMaterial;
			//! 味方部隊選択精製
			IsSelect = false;
		}
		
		//! 部隊生成
		protected virtual Rmc3DTroop CreateTroop( GameObject go, Rmc3DPawnMaterial pawnMaterial )
		{
			var troop =  go.AddComponent< Rmc3DTroop >();
			troop.Initialize( go, pawnMaterial );
			return troop;
		}
		
		//! イントロ
		public void PlayIntro( bool isReverse, System.Action finishCallback, bool isImmdiate = false )
		{
			//! コールバックを管理するためにラップ
			int waitCount = this.troops.Count;
			int finisCount = 0;
			// Each call has its own counter, so overlapping calls do not mix. Interrupted troop
			// sequences still report, so the count still completes.
			System.Action intro = delegate()
			{
				finisCount++;
				if( finisCount == waitCount )
				{
					if( null != finishCallback )
					{
						finishCallback();
					}
				}
			};
			// Every troop writes the same material alpha, so the whole unit fades together.
			System.Action< float > setOpacity = delegate( float alpha )
			{
				pawnMaterial.Alpha = alpha;
			};
			foreach ( Rmc3DTroop troop in this.troops ) 
			{
				troop.PlayIntro( isReverse, setOpacity, intro, isImmdiate );
			}
		}
		
		//! 開始
		public virtual void PlayStartBattle( System.Action finishCallback )
		{
			// An unselected unit skips the animation but still reports completion at once.
			if( !IsSelect )
			{
				//! 味方部隊が未選択なら再生しない
				if( null != finishCallback )
				{
					finishCallback.Invoke();
				}
				return;
			}
			
			//! コールバックを管理するためにラップ
			int waitCount = this.troops.Count;
			int finisCount = 0;
			System.Action intro = delegate()
			{
				finisCount++;
				if( finisCount == waitCount )
				{
					if( null != finishCallback )
					{
						finishCallback();
					}
				}
			};
			foreach ( Rmc3DTroop troop in this.troops ) 
			{
				troop.PlayStartBattle( intro );
			}
		}
		
		//! charaIndex（部隊のindex）からHP分の演出を再生
		public void SetCharaHp( int charaIndex, float hpRate, bool withAnime )
		{
			// Troops are matched by the index parsed from their object names, not by list
			// position, and the first match wins.
			var troop = troops.Find(
				delegate( Rmc3DTroop  x )
				{
					return ( x.TroopIndex == charaIndex );
				}
			);
			
			if( null == troop )
			{
				Debug.LogError( string.Format( "failed to find chara troop index [{0}], isFriend [{1}]", charaIndex, this is Rmc3DUnitFriend ) );
				return;
			}

			troop.SetHp( hpRate, withAnime );
		}
		
		//=========================================================================
		//! protected
		//=========================================================================
		protected List< Rmc3DTroop > troops;
		protected Rmc3DPawnMaterial pawnMaterial;
	}
}
