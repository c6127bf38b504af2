/*
 * Builds the user's skill list from the war field skill master data held in HeapManager. Entries
 * are sorted by RequiredRank in ascending order, and each becomes a User component on its own new
 * GameObject named from its master ID. Slot IDs are assigned 1, 2, 3 and so on in that order, so
 * lower-rank skills get lower slot IDs.
 */
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Model.Skill
{
    /// <summary>
    /// スキルを生成するファクトリ
    /// </summary>
    public class SkillFactory
    {
		public SkillFactory()
		{
		}

		/// <summary>
		/// ファクトリーメソッド（スキル情報を初期化（読み込み））
		/// </summary>
        public List<User> CreateUsers(int userRank)
		{
			// マスタ情報取得
            WarFieldSkillMaster warFieldSkillMaster = (WarFieldSkillMaster)HeapManager.Get(typeof(WarFieldSkillMaster).ToString());

            List<WarFieldSkillMasterEntry> skillMasters = ((TeldaRel.Transaction.Dao)warFieldSkillMaster).Entries<WarFieldSkillMasterEntry>();
            // List.Sort is not stable, so entries that share a RequiredRank can receive their slot
            // IDs in any order.
            skillMasters.Sort((WarFieldSkillMasterEntry a, WarFieldSkillMasterEntry b) => {
                return a.RequiredRank - b.RequiredRank;
            });
            List<User> skills = new List<User>();

            // スロットIDは1から
            uint nextSlotID = 1;
            foreach (WarFieldSkillMasterEntry skillMaster in skillMasters)
			{
                GameObject skillObject = new GameObject(string.Format("Skill_{0}", ((DaoEntry)skillMaster).ID));
                User skill = skillObject.AddComponent<Landetix.GameComponent.WarField.Model.Skill.User>();
                // userRank decides, per skill, whether it starts locked; see User.Initialize.
                skill.Initialize(nextSlotID, userRank, skillMaster);
                skills.Add(skill);
                ++nextSlotID;
			}

            return skills;
		}
	}
}
