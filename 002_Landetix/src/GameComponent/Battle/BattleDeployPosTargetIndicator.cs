/*
 * Shows a marker effect over the friendly squad at the player's current deploy position, and moves
 * it whenever that position changes; it also emits one-shot deploy effects. UpdateIndicator is a
 * coroutine that runs once per frame. It reads the Side.A push position index from the HUD, and
 * when that index differs from pastDeployTargetPos it destroys the tracked effect and emits a new
 * one through CreateEffect. The coroutine ends, removing the marker, when the index goes negative
 * or Stop is set. ShowDeployEffect is static and never touches the tracked marker.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Landetix.Model.Battle;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// デプロイ位置狙いインジケータ
	/// </summary>
	public class BattleDeployPosTargetIndicator
	{
		/// <summary>
		/// effectリソース名
		/// </summary>
		private static readonly string EffectName = "Pre_Appearance";
		/// <summary>
		/// 表示座標補正
		/// </summary>
		private static readonly Vector3 DispPosOffset = new Vector3(0.0f, 0.0f, 2.0f);
		/// <summary>
		/// 出陣エフェクトのリソース名
		/// </summary>
		private static readonly string ApperEffectName = "Appearance";
		/// <summary>
		/// 特技出陣エフェクトのリソース名
		/// </summary>
		private static readonly string SkillApperEffectName = "fx_skill_appearance01";

		/// <summary>
		/// 直前に指定していた出陣位置を保持する. 初期値は入らないインデックスで
		/// </summary>
		private int pastDeployTargetPos = -1;

		/// <summary>
		/// 出現している Effect
		/// </summary>
		private GameObject currentEffectObject;
		/// <summary>
		/// 停止フラグ
		/// </summary>
		public bool Stop;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public BattleDeployPosTargetIndicator()
		{
		}

		/// <summary>
		/// 一定間隔で #pushPosIndex を監視し
		/// 変更があった場合に該当スクワッド上に Effect を表示させます
		/// </summary>
		public IEnumerator UpdateIndicator()
		{
			while(true)
			{
				int currentPushPos = BattleHUD.Instance.CharaStatus.GetCurrentPushPositionIndex(Side.A);
				// A negative index ends the coroutine for good, so a new UpdateIndicator must be
				// started to show the marker again.
				if(currentPushPos < 0){
					this.DestoyEffect();
					yield break;
				}
				if(Stop){
					this.DestoyEffect();
					yield break;
				}
				// Starting from -1, a first read of 2 always differs and creates the marker. Later
				// frames that read 2 do nothing, until a read of 3 swaps the marker over to squad
				// 3.
				if(pastDeployTargetPos != currentPushPos){
					pastDeployTargetPos = currentPushPos;
					DestoyEffect();
					CreateEffect(currentPushPos);
				}
				yield return null;
			}
		}

		private void CreateEffect(int deployPos){
			var squad = BattleGameInfo.Instance.FriendUnit.SquadOfIndex(deployPos);
			// pastDeployTargetPos is already updated at this point, so a failed lookup is not
			// retried until the index changes again.
			if(squad == null){
				Debug.LogError(string.Format("failed to get BattleSquad index[{0}]", deployPos));
				return;
			}
			// The marker is placed 2 units along z from the squad's position, and ShowDeployEffect
			// uses the same offset.
			var effectObj = BattleSceneSingletonBase<BattleEffect>.Instance.EmitEffect(EffectName, squad.transform.position + BattleDeployPosTargetIndicator.DispPosOffset, Quaternion.identity);

			if(effectObj != null) {
				currentEffectObject = effectObj;
			}
		}

		private void DestoyEffect()
		{
			if(currentEffectObject != null){
				// Unity defers Destroy to the end of the frame, so deactivating first hides the
				// effect at once.
				currentEffectObject.SetActive(false);
				GameObject.Destroy(currentEffectObject);
				currentEffectObject = null;
			}
		}

		/// <summary>
		/// 指定したbattleSquadの位置にダイレクト出陣エフェクトを出す
		/// </summary>
		public static void ShowDeployEffect(BattleSquad squad, bool isSkill)
		{
			if(squad == null){
				Debug.LogError("squad is null");
				return;
			}

			// isSkill picks the skill deploy effect, otherwise the normal deploy effect.
			var effectObjName = isSkill ? SkillApperEffectName : ApperEffectName;

			BattleSceneSingletonBase<BattleEffect>.Instance.EmitEffect(effectObjName, squad.transform.position + BattleDeployPosTargetIndicator.DispPosOffset, Quaternion.identity);
		}
	}
}
