/*
 * Decides for each character whether auto battle invokes its active skill this turn. The default
 * invoker never does. The observing one does whenever the character can use its skill, except for
 * an HP-recovering skill on turn 0.
 */
using Landetix.Model.Character;

namespace Landetix.Model.Battle
{
    /// <summary>
    /// 他プレイヤー戦でのAI動作を使い分けるための抽象層.
    /// 将来的に他プレイヤー戦用のAIを作成する場合は、このクラスを差し替える.
    /// </summary>
    public abstract class AutoBattleSkillInvoker
    {
        public abstract bool IsUseSkill (IBattleChara chara, IBattle battle);
    }
    
    public class DefautlBattleSkillInvoker : AutoBattleSkillInvoker
    {
        public override bool IsUseSkill (IBattleChara chara, IBattle battle)
        {
	      	return false;
        }
    }
	
	/// <summary>
	/// スキル発動可能なキャラクターにスキルを使わせる。ただし初ターンの回復スキルは使わない。
	/// </summary>
	public class ObservingBattleSkillInvoker : AutoBattleSkillInvoker
	{
		public override bool IsUseSkill (IBattleChara chara, IBattle battle)
        {
			if(!chara.IsAbleSkill()) {
				return false;
			}
			if(chara.GetActiveSkillIF().CurrentSkillParam._DamageType == DamageType.ReoverHp && battle.TurnCount == 0) {
				return false;
			}
			return true;
        }
	}
}
