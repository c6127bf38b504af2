/*
 * Builds one war field enemy from its master row plus the level and optional variation taken from
 * a unit set entry. The constructor fixes every stat once. It first narrows the boost settings to
 * those matching this enemy's clan and attribute. It then computes each stat from the character's
 * enhancement curve at the given level and adds that stat's boost amount, and finally derives
 * ranks, AI, traits, resistances and skills. The order of these steps is required, because each
 * boost method multiplies the WithoutBoost value assigned just before it. Most other properties
 * read straight through to the master row, and the abnormal state list is built on first read and
 * then cached.
 */
using System;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model.Clan;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;
using TeldaRel.Transaction;

namespace Landetix.Model.WarField
{
	public class EnemyCharacter
	{
		private WarFieldEnemyMasterEntry warFieldEnemyMaster;
		private CharacterModel characterModel;
		private EnemyBattleActiveSkillModel battleActiveSkill;
		private List<AbnormalStateID> abnomalStateAttacks;
		private List<IUserWarFieldParameterBoostSettingData> parameterBoostSettings;
		private CharacterTypeModel characterTypeModel;
		private CharacterTypeEffectApplicationModel characterTypeEffectApplicationModel;
		
		public EnemyCharacter(WarFieldEnemyMasterEntry warFieldEnemyMaster, uint enemyUnitID, byte unitID, byte slotID, WarFieldEnemyUnitSet.ContentEnemy setConetntEnemy, List<IUserWarFieldParameterBoostSettingData> parameterBoostSettings)
		{
			// Must be assigned first: the filter below reads BelongingTo and AttributeID, and the
			// stat methods read the base, max and LvMax columns through this field.
			this.warFieldEnemyMaster = warFieldEnemyMaster;
			
			// キャラクターマスターを検索する.
			CharacterBuilder builder = new CharacterBuilder();
			// The character model supplies the EnhancementCurve used by every Get...OfLevel
			// method, so it has to exist before any stat is computed.
			CharacterModel characterModel = builder.BuildByCharacterID(warFieldEnemyMaster.CharacterID);
			this.characterModel = characterModel;

            // A null list becomes an empty one, so each boost method then returns 0 and the
            // boosted stats equal the unboosted ones.
            this.parameterBoostSettings = FilterParameterBoostSettings(parameterBoostSettings);

			// 敵ユニットID.
			this.EnemyUnitID = enemyUnitID;
			
			// ユニット番号.
			this.UnitID = unitID;
			
			// スロット番号.
			this.SlotID = slotID;
			
			// 所属クランを検索する.
			this.Clan = new ClanBuilder().BuildByClanID( this.warFieldEnemyMaster.BelongingTo );
			
			// レベル
			uint level = setConetntEnemy.Lv;
			// The level must lie between 1 and the master row's LvMax; otherwise the first stat
			// method below throws ArgumentOutOfRangeException.
			this.Lv = level;
			
			// ライフ
            MaxLifeWithoutBoost = GetLifeOfLevel(level);
            // Example: MaxLifeWithoutBoost 1000 with two matching settings of Life 1.2 and 1.1
            // gives a boost of 0.3, an amount of 300 and a MaxLife of 1300. In an unchecked
            // context a negative amount, such as 0.8 giving -200, wraps through the uint cast and
            // the addition to 800.
            MaxLife = MaxLifeWithoutBoost + (uint)GetBoostAmountOfMaxLifeChange();
			
			// 攻撃
            AtkWithoutBoost = GetAtkOfLevel(level);
            Atk = AtkWithoutBoost + (uint)GetBoostAmountOfAtkChange();
			
			// 防御
            DefWithoutBoost = GetDefOfLevel(level);
            Def = DefWithoutBoost + (uint)GetBoostAmountOfDefChange();
			
			// 知力 
            WisWithoutBoost = GetWisOfLevel(level);
            Wis = WisWithoutBoost + (uint)GetBoostAmountOfWisChange();

			// ランク
			CharacterParameterRankStrategy strategy = new CharacterParameterRankStrategy();
			// Ranks are taken from the boosted values, so a boost can move an enemy into a higher
			// rank.
			this.AtkRank = strategy.EnrankValue(this.Atk);
			this.DefRank = strategy.EnrankValue(this.Def);
			this.WisRank = strategy.EnrankValue(this.Wis);

			// AI ID
			IWarFieldEnemyVariation variationEnemy = null;
			// The variation is only read when a unit set entry is passed. Without a variation, the
			// AI, traits and resistances all come from the master row.
			if (setConetntEnemy != null)
			{
				variationEnemy = setConetntEnemy.Variation;
			}
			BattleAIID = warFieldEnemyMaster.BattleAIID;
			
			// ユニット特性/耐性
			ITraitHolderDataEntry enemyMasterAssistance = warFieldEnemyMaster;
			IResistanceHolderDataEntry enemyMasterResistance = warFieldEnemyMaster;
			if (variationEnemy != null)
			{
				BattleAIID = variationEnemy.BattleAIID;
				enemyMasterAssistance = variationEnemy;
				enemyMasterResistance = variationEnemy;
			}
			// The master row and the variation both implement the holder interfaces, so the same
			// builders serve either source.
			this.Trait = TraitModelBuilder.BuildByTraitHolderData(enemyMasterAssistance);
			this.Resistance = new ResistanceModelBuilder().BuildByResistanceHolderData(enemyMasterResistance);

			// Built from the final BattleAIID, so a variation's AI also selects the skills that
			// AbnomalStateAttacks later reads.
			battleActiveSkill = EnemyBattleActiveSkillModelBuilder.BuildByEnemeyMaster(BattleAIID);
			
			// キャラクタータイプ
			characterTypeModel = CharacterTypeID == 0 ? null : new CharacterTypeBuilder().BuildByID(CharacterTypeID);
			characterTypeEffectApplicationModel = new CharacterTypeEffectApplicationModel();
		}
		
		public CharacterModel CharacterModel {
			get {
				return characterModel;
			}
		}
		
		public uint ID {
			get {
				return warFieldEnemyMaster.ID;
			}
		}
		
		public uint EnemyUnitID {
			get;
			private set;
		}

		public byte UnitID {
			get;
			private set;
		}
		
		public byte SlotID {
			get;
			private set;
		}
		
		public uint CharacterID {
			get {
				return warFieldEnemyMaster.CharacterID;
			}
		}
		
		public string Name {
			get {
				return warFieldEnemyMaster.Name;
			}
		}
		
		public uint AttributeID {
			get {
				return warFieldEnemyMaster.AttributeID;
			}
		}
		
		public uint BelongingTo {
			get {
				return warFieldEnemyMaster.BelongingTo;
			}
		}
		
		public ClanModel Clan {
			get;
			private set;
		}
		
		public uint Rarity {
			get {
				return warFieldEnemyMaster.Rarity;
			}
		}
		
		public uint CharacterTypeID {
			get {
				return warFieldEnemyMaster.CharacterTypeID;
			}
		}
		
		public CharacterTypeModel CharacterTypeModel {
			get {
				return characterTypeModel;
			}
		}
		
		public virtual CharacterTypeEffectApplicationModel CharacterTypeEffectApplicationModel {
			get {
				return characterTypeEffectApplicationModel;
			}
		}

		public uint MaxLife {
			get;
			private set;
		}
		
		/// <summary>
		/// Worked out on every read from MaxLife, which already includes boosts, and the character
		/// model's own Life property.
		/// </summary>
		public uint EffectiveLife {
			get {
				return CharacterTypeEffectApplicationModel.ApplyParameterEffect(this.MaxLife, CharacterModel.Properties.Life);
			}
		}
		
		public uint Lv {
			get;
			private set;
		}
		
		public uint MaxLv {
			get {
				return warFieldEnemyMaster.LvMax;
			}
		}
		
		public uint Atk {
			get;
			private set;
		}
		
		public uint Def {
			get;
			private set;
		}

		public uint Wis {
			get;
			private set;
		}
		
		public CharacterParameterRankModel AtkRank {
			get;
			private set;
		}
		
		public CharacterParameterRankModel DefRank {
			get;
			private set;
		}
		
		public CharacterParameterRankModel WisRank {
			get;
			private set;
		}
		
		public uint CaptureRate {
			get {
				return warFieldEnemyMaster.CaptureRate;
			}
		}
		
		/// <summary>
		/// Any nonzero CaptureRate makes the enemy capturable.
		/// </summary>
		public bool Capturable {
			get {
				return CaptureRate != 0;
			}
		}
		
		public uint BattleAIID {
			get;
			private set;
		}
		
		public uint JobID {
			get {
				return warFieldEnemyMaster.JobID;
			}
		}
		
		public TraitModel Trait {
			get;
			private set;
		}
		
		public ResistanceModel Resistance {
			get;
			private set;
		}

        public uint MaxLifeWithoutBoost
        {
            get;
            private set;
        }

        public uint AtkWithoutBoost
        {
            get;
            private set;
        }

        public uint DefWithoutBoost
        {
            get;
            private set;
        }

        public uint WisWithoutBoost
        {
            get;
            private set;
        }

		/// <summary>
		/// Removes duplicates from the skill model's abnormal state attacks and sorts them
		/// ascending by numeric value; for example, 3, 1, 3 becomes 1, 3. The list is stored on
		/// first read, and later reads return that same instance, so a caller that changes it
		/// changes what every later read sees.
		/// </summary>
		public List<AbnormalStateID> AbnomalStateAttacks
		{
			get {
				// 取得済みならそれを返す
				if (abnomalStateAttacks != null)
				{
					return abnomalStateAttacks;
				}
				
				// AbnormalStateID list
				HashSet<int> abnormalStateIDSet = new HashSet<int>();
				battleActiveSkill.AbnomalStateAttacks.ForEach(delegate(AbnormalStateID abnormalStateID) {
					if (!abnormalStateIDSet.Contains((int)abnormalStateID))
					{
						abnormalStateIDSet.Add((int)abnormalStateID);
					}
				});
				
				// ソートしなおす
				int[] abnormalStateIDList = new int[abnormalStateIDSet.Count];
				abnormalStateIDSet.CopyTo(abnormalStateIDList);
				// Ascending order by the enum's integer value.
				Array.Sort(abnormalStateIDList, delegate(int a, int b) {
					return a - b;
				});

				List<AbnormalStateID> tmp = new List<AbnormalStateID>();
				Array.ForEach(abnormalStateIDList, delegate(int abnormalStateID) {
					tmp.Add((AbnormalStateID)abnormalStateID);
				});
				
				this.abnomalStateAttacks = tmp;
				return abnomalStateAttacks;
			}
		}

		/// <summary>
		/// Slot number 1 marks the main character of a unit.
		/// </summary>
		public bool IsMainCharacter {
			get {
				return SlotID == 1;
			}
		}

		/// <summary>
		/// Returns the curve value running from the master's base value at level 1 to its max value
		/// at LvMax. Level 0 and levels above LvMax throw. The float result is truncated toward
		/// zero by the uint cast. The Def, Wis and Life methods below follow the same steps with
		/// their own columns.
		/// </summary>
		private uint GetAtkOfLevel(uint level) {
			if (level < 1)
			{
				throw new ArgumentOutOfRangeException("Level should be more than 1!");
			}
			
			if (warFieldEnemyMaster.LvMax < level)
			{
				throw new ArgumentOutOfRangeException("Level out of max level of this character!");
			}
			
			float atk = characterModel.EnhancementCurve.GetValue(
				warFieldEnemyMaster.AtkBase,
				warFieldEnemyMaster.AtkMax,
				1,
				warFieldEnemyMaster.LvMax,
				level);
			
			return (uint)atk;
		}
		
		private uint GetDefOfLevel(uint level) {
			if (level < 1)
			{
				throw new ArgumentOutOfRangeException("Level should be more than 1!");
			}
			
			if (warFieldEnemyMaster.LvMax < level)
			{
				throw new ArgumentOutOfRangeException("Level out of max level of this character!");
			}
			
			float def = characterModel.EnhancementCurve.GetValue(
				warFieldEnemyMaster.DefBase,
				warFieldEnemyMaster.DefMax,
				1,
				warFieldEnemyMaster.LvMax,
				level);
			
			return (uint)def;
		}
		
		private uint GetWisOfLevel(uint level) {
			if (level < 1)
			{
				throw new ArgumentOutOfRangeException("Level should be more than 1!");
			}
			
			if (warFieldEnemyMaster.LvMax < level)
			{
				throw new ArgumentOutOfRangeException("Level out of max level of this character!");
			}
			
			float wis = characterModel.EnhancementCurve.GetValue(
				warFieldEnemyMaster.WisBase,
				warFieldEnemyMaster.WisMax,
				1,
				warFieldEnemyMaster.LvMax,
				level);
			
			return (uint)wis;
		}
		
		private uint GetLifeOfLevel(uint level) {
			if (level < 1)
			{
				throw new ArgumentOutOfRangeException("Level should be more than 1!");
			}
			
			if (warFieldEnemyMaster.LvMax < level)
			{
				throw new ArgumentOutOfRangeException("Level out of max level of this character!");
			}
			
			float life = characterModel.EnhancementCurve.GetValue(
				warFieldEnemyMaster.LifeBase,
				warFieldEnemyMaster.LifeMax,
				1,
				warFieldEnemyMaster.LvMax,
				level);
			
			return (uint)life;
		}

        /// <summary>
        /// Boosts add up rather than multiply: each setting with a Life value contributes its
        /// multiplier minus 1, and null values are skipped. Two settings of 1.5 therefore give 1.0,
        /// doubling the stat, not 2.25. The product is truncated toward zero by the int cast. The
        /// Atk, Def and Wis methods below repeat this for their own fields.
        /// </summary>
        private int GetBoostAmountOfMaxLifeChange()
        {
            if (parameterBoostSettings == null || parameterBoostSettings.Count == 0)
            {
                return 0;
            }

            decimal boost = 0;
            foreach (var each in parameterBoostSettings)
            {
                if (each.Life != null)
                {
                    boost += (decimal)each.Life - 1.0M;
                }
            }

            int amount = (int)(MaxLifeWithoutBoost * boost);
            return amount;
        }

        private int GetBoostAmountOfAtkChange()
        {
            if (parameterBoostSettings == null || parameterBoostSettings.Count == 0)
            {
                return 0;
            }

            decimal boost = 0;
            foreach (var each in parameterBoostSettings)
            {
                if (each.Atk != null)
                {
                    boost += (decimal)each.Atk - 1.0M;
                }
            }

            int amount = (int)(AtkWithoutBoost * boost);
            return amount;
        }

        private int GetBoostAmountOfDefChange()
        {
            if (parameterBoostSettings == null || parameterBoostSettings.Count == 0)
            {
                return 0;
            }

            decimal boost = 0;
            foreach (var each in parameterBoostSettings)
            {
                if (each.Def != null)
                {
                    boost += (decimal)each.Def - 1.0M;
                }
            }

            int amount = (int)(DefWithoutBoost * boost);
            return amount;
        }

        private int GetBoostAmountOfWisChange()
        {
            if (parameterBoostSettings == null || parameterBoostSettings.Count == 0)
            {
                return 0;
            }

            decimal boost = 0;
            foreach (var each in parameterBoostSettings)
            {
                if (each.Wis != null)
                {
                    boost += (decimal)each.Wis - 1.0M;
                }
            }

            int amount = (int)(WisWithoutBoost * boost);
            return amount;
        }

        /// <summary>
        /// A null ClanID or AttributeID matches every enemy; a setting is kept only when each
        /// non-null criterion matches. For example, ClanID 3 with a null AttributeID applies to
        /// every enemy of clan 3. The enemy's AttributeID is cast to byte before the comparison.
        /// </summary>
        private List<IUserWarFieldParameterBoostSettingData> FilterParameterBoostSettings(List<IUserWarFieldParameterBoostSettingData> parameterBoostSettings)
        { // id から敵キャラに適用される boostsetting だけ残す
            if (parameterBoostSettings == null)
            {
                return new List<IUserWarFieldParameterBoostSettingData>();
            }

            List<IUserWarFieldParameterBoostSettingData> relevant = new List<IUserWarFieldParameterBoostSettingData>();
            foreach (var each in parameterBoostSettings)
            {
                if (each.ClanID != null)
                {
                    if (each.ClanID != this.BelongingTo)
                    {
                        continue;
                    }
                }
                if (each.AttributeID != null)
                {
                    if (each.AttributeID != (byte)this.AttributeID)
                    {
                        continue;
                    }
                }
                relevant.Add(each);
            }

            return relevant;
        }
		
		#region Overrides of Object
		/// <summary>
		/// Reading AbnomalStateAttacks here fills its cache if it was not yet filled, and
		/// EffectiveLife is computed afresh.
		/// </summary>
		public override string ToString ()
		{
			List<string> abnormalStateIDStrs = new List<string>();
			AbnomalStateAttacks.ForEach(delegate(AbnormalStateID abnormalStateID) {
				abnormalStateIDStrs.Add(abnormalStateID.ToString());
			});
			string abnormalStateIDStr = "[ " + string.Join(", ", abnormalStateIDStrs.ToArray()) + " ]";
			return string.Format ("[EnemyCharacter: CharacterModel={0}, ID={1}, EnemyUnitID={2}, UnitID={3}, SlotID={4}, CharacterID={5}, Name={6}, AttributeID={7}, BelongingTo={8}, Clan={9}, Rarity={10}, MaxLife={11}, EffectiveLife={12}, Lv={13}, MaxLv={14}, Atk={15}, Def={16}, Wis={17}, AtkRank={18}, DefRank={19}, WisRank={20}, CaptureRate={21}, Capturable={22}, BattleAIID={23}, JobID={24}, Trait={25}, Resistance={26}, AbnomalStateAttacks={27}, IsMainCharacter={28}]"
				, characterModel
				, ID
				, EnemyUnitID
				, UnitID
				, SlotID
				, CharacterID
				, Name
				, AttributeID
				, BelongingTo
				, Clan
				, Rarity
				, MaxLife
				, EffectiveLife
				, Lv
				, MaxLv
				, Atk
				, Def
				, Wis
				, AtkRank
				, DefRank
				, WisRank
				, CaptureRate
				, Capturable
				, BattleAIID
				, JobID
				, Trait
				, Resistance
				, abnormalStateIDStr
				, IsMainCharacter);
		}
		#endregion
	}
}
