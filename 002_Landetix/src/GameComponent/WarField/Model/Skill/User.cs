/*
 * A skill owned by the user, backed by a master entry and placed in a numbered slot. Initialize
 * decides from the user's rank whether the skill is locked and gives an unlocked skill one use.
 * PostInitialize can then replace the remaining uses with a value carried in chain data, and
 * LoadSaveData can replace it again from save data. CanUse and Consume read and lower that
 * remaining count, which is also what gets saved.
 */
using UnityEngine;
using Landetix.Dao.MasterData;
using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model.Chain;
using Landetix.GameComponent.WarField.Model.Player;
using Landetix.GameComponent.WarField.Model.Skill;

namespace Landetix.GameComponent.WarField.Model.Skill
{
	/// <summary>
	/// スキルオブジェクト
	/// </summary>
	public class User : SkillBase
	{
		//初期化のときに指定された値を使用
		private uint id;
		private int requiredRank;
		private bool isLocked;
        private uint capacity;
        private uint remainingCapacity;

		#region プロパティ

		/// <summary>
		/// IDを取得
		/// ※ユーザースキルのスキルスロットID、ＡＩのスキルIDが入る
		/// </summary>
		/// <value>The identifier.</value>
		public override uint ID { get { return this.id; } }

        /// <summary>
		/// スキル解禁ランク
		/// </summary>
        public override int RequiredRank { get { return requiredRank; } }

        /// <summary>
		/// 自分のランクがこのスキルの解禁状態にあるかどうか？
		/// </summary>
        public override bool IsLocked { get { return isLocked; } }

        /// <summary>
		/// 発動可能回数
		/// ※スキルを解禁したときに値が入る。
		/// </summary>
        public override uint Capacity { get { return capacity; } }

        /// <summary>
		/// 残りの発動回数
		/// </summary>
        public override uint RemainingCapacity { get { return remainingCapacity; } }

		#endregion

		#region コンストラクタ

        public User()
		{

		}

		#endregion

		/// <summary>
		/// ファクトリから呼ばれる
		/// 世界樹の情報を使って初期化
		/// </summary>
		/// <param name="id">スキルスロットID</param>
		/// <param name="userRank">ユーザーのランク</param>
		/// <param name="warFieldSkillMaster">Skill master.</param>
		public void Initialize(uint id, int userRank, WarFieldSkillMasterEntry warFieldSkillMaster)
		{
            this.Initialize(warFieldSkillMaster);

            this.id = id;
            this.requiredRank = warFieldSkillMaster.RequiredRank;
            // Locked when the user's rank is below the requirement. Example: rank 3 against a
            // requirement of 5 gives a locked skill with capacity 0, while rank 5 or more gives
            // capacity 1.
            this.isLocked = userRank < this.requiredRank;
            this.capacity = (uint)(this.isLocked ? 0 : 1);
			// A freshly initialized skill starts with all of its capacity left.
			this.remainingCapacity = this.capacity;
        }

        /// <summary>
        /// Overload that takes chain data; it sets the war field through the base version first.
        /// </summary>
        public void PostInitialize(IWarField warField, WarFieldChainData chainData)
        {
            base.PostInitialize(warField);

            if (chainData != null)
            {
                // Remaining uses come from chain data only when it holds a value for this skill's
                // master ID; otherwise the value from Initialize stays.
                uint? remainingCapacity = chainData.GetSkillRemainingCapacity(this.SkillID);
                if (remainingCapacity != null)
                {
                    this.remainingCapacity = (uint)remainingCapacity;
                }
            }
        }

        /// <summary>
        /// スキルの使用可能回数を取得
        /// </summary>
        /// <returns></returns>
        public override bool CanUse()
        {
            if (this.remainingCapacity > 0)
            {
                return true;
            }
            return false;
        }

        public override bool Consume()
        {
            // Lowers the remaining count by one and always reports success.
            this.remainingCapacity--;
			return true;

        }

        #region 保存
        public override void LoadSaveData(System.Collections.Generic.Dictionary<string, System.Object> saveData)
        {
            base.LoadSaveData(saveData);
            // A save without RemainingCapacity leaves the current count unchanged.
            if (saveData.ContainsKey("RemainingCapacity"))
            {
                this.remainingCapacity = uint.Parse(saveData["RemainingCapacity"].ToString());
            }
        }

        public override System.Collections.Generic.Dictionary<string, System.Object> ToSaveData()
        {
            Dictionary<string, System.Object> saveData = base.ToSaveData();
            // Added to the SkillID and ID written by the base, so the count survives a reload.
            saveData["RemainingCapacity"] = this.remainingCapacity;
            return saveData;
        }
        #endregion
    }
}
