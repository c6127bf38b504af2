/*
 * Bundles everything one squad action needs to play: owner, squads, skill flags, prefab paths,
 * damage lists and triggered trait parameters. The builder fills it, and the action classes and
 * skill objects read it. Properties can be set only in the constructor, but the lists are stored
 * by reference, so their contents can still change.
 */
using UnityEngine;
using System.Collections.Generic;
using Landetix.Model.Battle;
using Landetix.Model.Character.Trait;

namespace Landetix.GameComponent.Battle
{
	public class SquadActionInfo
	{
		public SquadActionInfo(
			IBattleChara ownerChara
			, BattleSquad ownerSquad
			, SkillType skillType
			, bool isSuperSkill
			, string skillPrefabPath
			, bool IsDamageMultipleTimes
			, List<BattleDamageInfo> damageInfo
			, List<BattleDamageRearInfo> damageRearInfo
			, string specialActionPrefabPath
			, List<TraitBattleParameter> triggeredBattleParametersByActor
			, int traitAddedSkillGauge
			)
		{
			this.OwnerChara = ownerChara;
			this.OwnerSquad = ownerSquad;
			this.SkillType = skillType;
			this.IsSuperSkill = isSuperSkill;
			this.IsDamageMultipleTimes = IsDamageMultipleTimes;
			this.DamageInfoList = damageInfo;
			this.DamageRearInfoList = damageRearInfo;
			this.SkillPrefabPath = skillPrefabPath;
			this.SpecialActionPrefabPath = specialActionPrefabPath;
			this.TriggeredBattleParametersByActor = triggeredBattleParametersByActor;
			this.TraitAddedSkillGauge = traitAddedSkillGauge;

			// One entry is added per front damage entry, in order, with repeats and nulls kept;
			// rear entries are not included. A null damage list makes this loop throw.
			this.TargetSquads = new List<BattleSquad>();
			foreach (var damageInfoItem in this.DamageInfoList)
			{
				this.TargetSquads.Add(damageInfoItem.TargetSquad);
			}
		}

		public IBattleChara OwnerChara { get; private set; }

		public BattleSquad OwnerSquad { get; private set; }

		public List<BattleSquad> TargetSquads { get; private set; }

		public SkillType SkillType { get; private set; }

		public bool IsSuperSkill { get; private set; }

		public string SkillPrefabPath { get; private set; }

		public int TraitAddedSkillGauge { get; private set; }

		public bool IsDamageMultipleTimes { get; private set; }

		public List<BattleDamageInfo> DamageInfoList { get; private set; }
		
		public List<BattleDamageRearInfo> DamageRearInfoList { get; private set; }

		public string SpecialActionPrefabPath { get; private set; }

		public List<TraitBattleParameter> TriggeredBattleParametersByActor { get; private set; }
	}
}
