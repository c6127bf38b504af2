/*
 * Holds a character's battle parameters in settable properties, which a single constructor fills
 * from positional arguments. The constructor rejects an OrganizedResistanceModel as the
 * resistance. It copies the reserved-loot and special-feature lists into new list instances and
 * turns null into an empty list, so adding to or removing from the caller's list later does not
 * change this object. Clone passes the current values back through the same constructor. The clone
 * therefore gets its own lists holding the same elements, while Trait and Resistance remain shared
 * references.
 */
using System;
using System.Collections.Generic;
using Landetix.Model.Character.Trait;

namespace Landetix.Model.Battle
{
	/// <summary>
	/// 戦闘に関するキャラクターパラメーター
	/// </summary>
	public class CharacterData
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CharacterData(
			byte slotID,
			/* キャラクターの情報 */
			uint characterID,
			string name,
			uint attributeID,
			uint rarity,
			uint currentLv,
			uint maxLv,
			int expForCurrentLv,
			int maxExpForCurrentLv,
			uint belongingTo,
			uint jobID,
			uint maxLife,
			uint currentLife,
			uint lastLife,
			uint effectiveAtk,
			uint effectiveDef,
			uint effectiveWis,
			uint battleAIID,
			int currentBtlSklGauge,
			uint maxBtlSklGauge,
			List<CharacterReservedLoot> reservedLoots,
			/* 追加情報 */
			TraitModel trat,
			IResistance resistance,
			uint luck,
			uint currentCharacterTypeID,
			int currentCharacterTypeMaturity,
			List<SpecialFeatureType> validSpecialFeatures = null)
		{
			// The is check also matches any subclass of OrganizedResistanceModel. A null
			// resistance passes the check and is stored as null.
			if (resistance is OrganizedResistanceModel)
			{
				throw new Exception("Can't specify OrganizedResistanceModel as resistance!");
			}

			// Every value is assigned straight from its parameter. Clone repeats this parameter
			// order exactly, so a new field must be added to the constructor, the property list
			// and Clone at the same position.
			this.SlotID = slotID;

			this.CharacterID = characterID;
			this.Name = name;
			this.AttributeID = attributeID;
			this.Rarity = rarity;
			this.Lv = currentLv;
			this.MaxLv = maxLv;
			this.ExpForCurrentLv = expForCurrentLv;
			this.MaxExpForCurrentLv = maxExpForCurrentLv;
			this.BelongingTo = belongingTo;
			this.JobID = jobID;
			this.MaxLife = maxLife;
			this.CurrentLife = currentLife;
			this.LastLife = lastLife;
			this.EffectiveAtk = effectiveAtk;
			this.EffectiveDef = effectiveDef;
			this.EffectiveWis = effectiveWis;
			this.BattleAIID = battleAIID;
			this.CurrentBtlSklGauge = currentBtlSklGauge;
			this.MaxBtlSklGauge = maxBtlSklGauge;
			// Creating a new list here means Clone and other callers never share the list object
			// with the source. The CharacterReservedLoot elements are still the same references,
			// so edits to an element are visible through both lists.
			this.ReservedLoots = reservedLoots == null ? new List<CharacterReservedLoot>() : new List<CharacterReservedLoot>(reservedLoots);

			this.Trait = trat;
			this.Resistance = resistance;
			this.Luck = luck;
			this.CurrentCharacterTypeID = currentCharacterTypeID;
			this.CurrentCharacterTypeMaturity = currentCharacterTypeMaturity;
			// The same copy-or-empty rule as ReservedLoots, so validSpecialFeatures is non-null
			// right after construction. It can only become null if the public setter assigns null
			// later.
			this.validSpecialFeatures = validSpecialFeatures == null ? new List<SpecialFeatureType>() : new List<SpecialFeatureType>(validSpecialFeatures);
		}

		/// <summary>
		/// スロットID
		/// </summary>
		public byte SlotID { get; set; }

		/// <summary>
		/// キャラクターのマスターID
		/// </summary>
		public uint CharacterID { get; set; }

		/// <summary>
		/// キャラクター名
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// キャラクター攻撃前HP
		/// </summary>
		public uint LastLife { get; set; }

		/// <summary>
		/// 現在HP
		/// </summary>
		public uint CurrentLife { get; set; }

		/// <summary>
		/// 最大HP
		/// </summary>
		public uint MaxLife { get; set; }

		/// <summary>
		/// 属性ID
		/// </summary>
		public uint AttributeID { get; set; }

		/// <summary>
		/// レア度
		/// </summary>
		public uint Rarity { get; set; }

		/// <summary>
		/// レベル
		/// </summary>
		public uint Lv { get; set; }

		/// <summary>
		/// レベルキャップ
		/// </summary>
		public uint MaxLv { get; set; }

		/// <summary>
		/// 現在のレベルに到達するのに必要だった経験値
		/// </summary>
		public int ExpForCurrentLv { get; set; }

		/// <summary>
		/// 次のレベルに上がるために必要な経験値
		/// </summary>
		public int MaxExpForCurrentLv { get; set; }

		/// <summary>
		/// 補正済み攻撃力
		/// </summary>
		public uint EffectiveAtk { get; set; }

		/// <summary>
		/// 補正済み防御力
		/// </summary>
		public uint EffectiveDef { get; set; }

		/// <summary>
		/// 補正後知力
		/// </summary>
		public uint EffectiveWis { get; set; }

		/// <summary>
		/// バトルAIID
		/// </summary>
		public uint BattleAIID { get; set; }

		/// <summary>
		/// 所属ユニットID
		/// </summary>
		public uint BelongingTo { get; set; }

		/// <summary>
		/// 職業ID
		/// </summary>
		public uint JobID { get; set; }

		/// <summary>
		/// バトルスキルゲージ
		/// コスト付きスキル用
		/// </summary>
		public int CurrentBtlSklGauge { get; set; }

		/// <summary>
		/// 最大バトルスキルゲージ
		/// コスト付きスキル用
		/// </summary>
		public uint MaxBtlSklGauge { get; set; }

		/// <summary>
		/// 予約済みドロップデータ
		/// </summary>
		public List<CharacterReservedLoot> ReservedLoots { get; set; }

		/// <summary>
		/// 特性情報
		/// </summary>
		public TraitModel Trait { get; set; }

		/// <summary>
		/// 異常状態耐性情報
		/// </summary>
		public IResistance Resistance { get; set; }

		/// <summary>
		/// 運
		/// </summary>
		public uint Luck { get; set; }

		/// <summary>
		/// 現在のキャラクタータイプのID
		/// </summary>
		public uint CurrentCharacterTypeID { get; set; }

		/// <summary>
		/// 現在のキャラクタータイプの成長度
		/// </summary>
		public int CurrentCharacterTypeMaturity { get; set; }

		/// <summary>
		/// 有効なキャラクター特性
		/// </summary>
		public List<SpecialFeatureType> validSpecialFeatures { get; set; }

		/// <summary>
		/// シャローコピー
		/// </summary>
		/// <returns></returns>
		public CharacterData Clone()
		{
			// The argument order must match the constructor. Many neighbouring parameters are
			// uint, so swapping two of them would still compile. Because Clone goes through the
			// constructor, the resistance check runs again: if Resistance was later set to an
			// OrganizedResistanceModel through its public setter, Clone throws.
			return new CharacterData(
				this.SlotID,
				this.CharacterID,
				this.Name, 
				this.AttributeID, 
				this.Rarity,
				this.Lv,
				this.MaxLv,
				this.ExpForCurrentLv,
				this.MaxExpForCurrentLv,
				this.BelongingTo,
				this.JobID,
				this.MaxLife,
				this.CurrentLife,
				this.LastLife,
				this.EffectiveAtk,
				this.EffectiveDef,
				this.EffectiveWis,
				this.BattleAIID,
				this.CurrentBtlSklGauge,
				this.MaxBtlSklGauge,
				this.ReservedLoots,
				this.Trait, 
				this.Resistance,
				this.Luck,
				this.CurrentCharacterTypeID,
				this.CurrentCharacterTypeMaturity,
				this.validSpecialFeatures
			);
		}
	}
}
