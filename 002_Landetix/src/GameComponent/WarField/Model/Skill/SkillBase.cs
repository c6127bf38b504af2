using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Model.Skill
{
	/// <summary>
	/// スキルの機能を実装する共通基底クラス。
	/// </summary>
	public abstract class SkillBase : ModelBase, ISkill
	{
        protected IWarField warField;
		#region プロパティ
		/// <summary>
		/// IDを取得（必ずサブクラスで実装する）
		/// ※ユーザースキルのスキルスロットID、ＡＩのスキルIDが入る
		/// </summary>
		/// <value>The identifier.</value>
		public abstract uint ID { get; }

		/// <summary>
		/// スキル解禁ランク
		/// </summary>
		public abstract int RequiredRank { get; }

		/// <summary>
		/// 自分のランクがこのスキルの解禁状態にあるかどうか？
		/// </summary>
		public abstract bool IsLocked { get; }

		/// <summary>
        /// 発動可能回数
		/// ※スキルを解禁したときに値が入る。
		/// ※AIは発動回数固定
		/// </summary>
		/// <value>The capacity.</value>
		public abstract uint Capacity { get; }

		/// <summary>
		/// 残りの発動回数
        /// スキルの消費時に減算する。
		/// ※AIは発動回数固定
		/// </summary>
		/// <value>The remaining capacity.</value>
		public abstract uint RemainingCapacity { get; }

        /// <summary>
        /// スキルを使用可能かどうか
        /// ※ターン消費の概念がスキルクラス内部にはないので、外部のマネージャクラスが処理する。
        /// </summary>
        /// <returns><c>true</c> if this instance can use; otherwise, <c>false</c>.</returns>
        public abstract bool CanUse();


        /// <summary>
        /// スキルを消費する※RemainingCapacity（使用可能回数）を１減らす
        /// </summary>
        public abstract bool Consume();

        #endregion

		#region コンストラクタ
		protected SkillBase()
		{

		}
		#endregion

		#region マスタデータから取得できる値

		/// <summary>
		/// スキルマスタＩＤ
		/// </summary>
		/// <value>The skill identifier.</value>
		public uint SkillID { get { return ((DaoEntry)this.WarFieldSkillMaster).ID; } }

		/// <summary>
		/// スキル種別（*SkillTypeを参照する）
		/// </summary>
		/// <value>The type.</value>
		public uint Type { get { return this.WarFieldSkillMaster.Type; } }

		/// <summary>
		/// 効果の対象タイプ（*TargetTypeを参照すること）
		/// </summary>
		/// <value>The type of the target.</value>
		public uint TargetType { get { return this.WarFieldSkillMaster.TargetType; } }

		/// <summary>
		/// 画像ＩＤ
		/// </summary>
		/// <value>The image identifier.</value>
		public uint ImageID { get { return this.WarFieldSkillMaster.ImageID; } }

		/// <summary>
		/// スキル名
		/// </summary>
		/// <value>The name.</value>
		public string Name { get { return this.WarFieldSkillMaster.Name; } }

		/// <summary>
		/// スキルの効果説明文
		/// </summary>
		/// <value>The description.</value>
		public string Description { get { return this.WarFieldSkillMaster.Description; } }

        /// <summary>
        /// スキル情報
        /// </summary>
        /// <value>The skill master.</value>
        public WarFieldSkillMasterEntry WarFieldSkillMaster { get; protected set; }

        /// <summary>
        /// Must run before any master-based property is read, since all of them go through
        /// WarFieldSkillMaster.
        /// </summary>
        public void Initialize(WarFieldSkillMasterEntry warFieldSkillMaster)
        {
           WarFieldSkillMaster = warFieldSkillMaster;
        }

        public virtual void PostInitialize(IWarField warField)
        {
            this.warField = warField;
        }

		#endregion

        #region シリアライズ用

        public virtual void LoadSaveData(System.Collections.Generic.Dictionary<string, System.Object> saveData)
        {
        }

        public virtual System.Collections.Generic.Dictionary<string, System.Object> ToSaveData()
        {
            Dictionary<string, System.Object> saveData = new Dictionary<string, System.Object>();
            saveData["SkillID"] = this.SkillID;
            saveData["ID"] = this.ID;

            return saveData;
        }
        #endregion
    }
}
