/*
 * A skill held by a non-user side: it is always locked, has no rank requirement and no uses, and
 * both CanUse and Consume refuse. Because RemainingCapacity is 0, SkillEffectBase.CanInvoke
 * rejects any effect built on it.
 */
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;

namespace Landetix.GameComponent.WarField.Model.Skill
{
    /// <summary>
	/// スキルオブジェクト
	/// </summary>
	public class Enemy : SkillBase
    {
        //初期化のときに指定された値を使用
        protected uint id;
        /// <summary>
        /// The ID comes only from Initialize and is 0 until then.
        /// </summary>
        public override uint ID { get { return id; } }

        // モブでは設定してない値たち
        public override int RequiredRank { get { return 0; } }
        public override bool IsLocked { get { return true; } }
        public override uint Capacity { get { return 0; } }
        public override uint RemainingCapacity { get { return 0; } }

        /// <summary>
        /// The master entry is set through the base Initialize first, then the caller's ID is kept.
        /// </summary>
        public void Initialize(uint id, WarFieldSkillMasterEntry warFieldSkillMaster)
        {
            this.Initialize(warFieldSkillMaster);
            this.id = id;
        }

        public override void PostInitialize(IWarField warField)
        {
            base.PostInitialize(warField);
        }

        public override bool CanUse()
        {
            // モブにはスキル発動の概念がないので使用不可
            return false;
        }

        public override bool Consume()
        {
            // モブにはスキル発動の概念がないので使用不可
            return false;
        }
    }
}
