/*
 * A friend-side unit that keeps an inspector-set unit index and shows selection with rim lighting.
 * Selecting sets rim intensity and starts a coroutine that pulses rim power. Deselecting zeroes
 * the intensity and stops the pulse.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using Landetix.GameComponent.Battle;

namespace Landetix.GameComponent.RankMatch
{
	//! 3d部隊オブジェクトコンポーネント
	public class Rmc3DUnitFriend : Rmc3DUnitBase
	{
		//=========================================================================
		//! public
		//=========================================================================
		//! Unityで編集できるunitIndex
		public int UnitIndex
		{
			get{ return unitIndex; }
			set{ unitIndex = value; }
		}
		
		[SerializeField]
		private int unitIndex;
		
		//=========================================================================
		//! public
		//=========================================================================
		//! セレクトフラグ
		public override bool IsSelect
		{
			get{ return isSelect; }
			set
			{
				// The setter reapplies the colour even when the value has not changed;
				// SetSelectColor makes sure only one pulse runs.
				isSelect = value;
				SetSelectColor( value );
			}
		}
		
		bool isSelect;
		
		//=========================================================================
		//! private
		//=========================================================================
		//! セレクトカラーパーティクル管理
		private IEnumerator selectColorAnimation = null;
		
		//! セレクトカラーの変更
		public void SetSelectColor( bool isSelect )
		{
			// エフェクトの強さをリムライトで再現
			float rimIntensity = ( isSelect ) ? 1.5f : 0f;
			pawnMaterial.RimInensity = rimIntensity;
			if ( isSelect )
			{
				// Checking the stored coroutine stops a second selection from starting a second
				// pulse.
				if ( null == selectColorAnimation )
				{
					selectColorAnimation = UpdateSelectColor();
					StartCoroutine( selectColorAnimation );
				}
			}
			else
			{
				if ( null != selectColorAnimation )
				{
					StopCoroutine( selectColorAnimation );
					selectColorAnimation = null;
				}
			}
		}
		
		//! 更新
		private IEnumerator UpdateSelectColor()
		{
			// The interval is 1 s. The sine maps each cycle onto 0 to 1: at 0 s the factor is 0.5
			// and rim power is 2.5, at 0.25 s the factor is 1 and power is 3.5, and at 0.75 s the
			// factor is 0 and power is 1.5.
			float interval = Mathf.Max( 0.1f, 1f );
			float time = 0f;
			while ( true )
			{
				float lerpFactor = time / interval;
				lerpFactor = Mathf.Sin( lerpFactor * Mathf.PI * 2f );
				lerpFactor = lerpFactor * 0.5f + 0.5f;
				//! エフェクトの強さをリムライトで再現
				
				float rimPower = Mathf.Lerp( 1.5f, 3.5f, lerpFactor );
				pawnMaterial.RimPower = rimPower;
				
				time += Time.deltaTime;
				// Subtracting one interval keeps time inside a single cycle without a jump in
				// phase.
				if ( time > interval )
				{
					time -= interval;
				}
				yield return null;
			}
		}
	}
}
