/*
 * Serialized table that pairs animation names with root bone names and looks up an entry by
 * animation name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// RootMotionを使うアニメーション名とルートボーン名の対応付け。
	/// </summary>
	[Serializable]
	public class RootMotionBoneName{
		public string animName;
		public string rootBoneName;
	}
	
	public class BattlePawnRootMotionSetting : GameBehaviour {

		[SerializeField]
		private List<RootMotionBoneName> RootMotionBoneNameList = new List<RootMotionBoneName>();
		
		/// <summary>
		/// Returns the first entry whose animName matches exactly, or null when none does.
		/// </summary>
		public RootMotionBoneName GetRootBoneName(string animName){
			return RootMotionBoneNameList.Find(x => x.animName == animName );
		}
	}
}


//EOF
