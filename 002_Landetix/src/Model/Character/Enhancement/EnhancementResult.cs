/*
 * Holds a before-and-after record of one character enhancement: the base character and material
 * IDs, the money, experience, level, attack, defense, luck, type maturity and opened
 * inherited-trait slots on each side, plus the efficiency and the maturity cap. Every value except
 * IsMaturedInThisEnhancement is a plain settable property, and that one is derived from the two
 * maturity values and MaturityMax. Because this is a struct, assigning it copies every field, but
 * the two ID lists are references, so the copies share them. ToString puts every value into one
 * bracketed string.
 */
using System.Collections.Generic;
using Landetix.Model.Character;

namespace Landetix.Model.Character.Enhancement
{

    /// <summary>
    /// Enhancementの結果クラス
    /// </summary>
    public struct EnhancementResult
    {
        /// <summary>
        /// 元となるキャラの基本DB_ID
        /// </summary>
        public uint BaseCharacterID { get; set; }

        /// <summary>
        /// 素材となるキャラの基本DB_ID一覧
        /// </summary>
        public IList<uint> MaterialCharacterIDs { get; set; }

        /// <summary>
        /// 素材となるキャラのユーザーキャラID一覧
        /// </summary>
        public IList<uint> MaterialUserCharacterIDs { get; set; }

        /// <summary>
        /// 元のキャラの最大レベル
        /// </summary>
        public uint CharacterMaxLevel { get; set; }

        /// <summary>
        /// エンハンス前の所持金
        /// </summary>
        public uint BeforeMoney { get; set; }

        /// <summary>
        /// 元のキャラのエンハンス前のExp
        /// </summary>
        public uint BeforeCharacterExp { get; set; }

        /// <summary>
        /// 元のキャラのエンハンス前のレベル
        /// </summary>
        public uint BeforeCharacterLevel { get; set; }

        /// <summary>
        /// 元のキャラのエンハンス前の攻撃力
        /// </summary>
        public uint BeforeCharacterAttack { get; set; }

        /// <summary>
        /// 元のキャラのエンハンス前の防御力
        /// </summary>
        public uint BeforeCharacterDefense { get; set; }

        /// <summary>
        /// 元のキャラのエンハンス前のラック
        /// </summary>
        public uint BeforeCharacterLuck { get; set; }

        /// <summary>
        /// 元のキャラの型が極めたか
        /// </summary>
        public bool BeforeCharacterTypeMatured { get; set; }

        /// <summary>
        /// 元のキャラの型の極め度
        /// </summary>
        public uint BeforeCharacterTypeMaturity { get; set; }

        /// <summary>
        /// 開放されている受け継がれし者の素質の個数
        /// </summary>
        public uint BeforeOpenedInheritedTraitSlotsNum { get; set; }

        /// <summary>
        /// エンハンス後の所持金
        /// </summary>
        public uint AfterMoney { get; set; }

        /// <summary>
        /// 元のキャラのエンハンス後のExp
        /// </summary>
        public uint AfterCharacterExp { get; set; }

        /// <summary>
        /// 元のキャラのエンハンス後レベル
        /// </summary>
        public uint AfterCharacterLevel { get; set; }

        /// <summary>
        /// 元のキャラのエンハンス後の攻撃力
        /// </summary>
        public uint AfterCharacterAttack { get; set; }

        /// <summary>
        /// 元のキャラのエンハンス後の防御力
        /// </summary>
        public uint AfterCharacterDefense { get; set; }

        /// <summary>
        /// 元のキャラのエンハンス後のラック
        /// </summary>
        public uint AfterCharacterLuck { get; set; }

        /// <summary>
        /// 元のキャラの型が極めたか
        /// </summary>
        public bool AfterCharacterTypeMatured { get; set; }

        /// <summary>
        /// 元のキャラの型の極め度
        /// </summary>
        public uint AfterCharacterTypeMaturity { get; set; }

        /// <summary>
        /// 開放されている受け継がれし者の素質の個数
        /// </summary>
        public uint AfterOpenedInheritedTraitSlotsNum { get; set; }

        /// <summary>
        /// 強化効率
        /// </summary>
        public EnhancementEfficiency Efficiency { get; set; }

        /// <summary>
        /// 極める実験値の最大値
        /// </summary>
        public uint MaturityMax { get; set; }

        /// <summary>
        /// 極めが確定したか?
        /// </summary>
        public bool IsMaturedInThisEnhancement
        {
            get
            {
                // True only when maturity rose during this enhancement and landed exactly on
                // MaturityMax. For example, with MaturityMax 100: before 80 and after 100 gives
                // true; before 100 and after 100 gives false, because the character was already at
                // the cap; before 80 and after 95 gives false. An after value above MaturityMax
                // also gives false, because the check needs equality, not greater-or-equal.
                return BeforeCharacterTypeMaturity < AfterCharacterTypeMaturity && AfterCharacterTypeMaturity == MaturityMax;
            }
        }

        public override string ToString()
        {
            // The 25 placeholders, {0} to {24}, map by position to the 25 arguments in the same
            // order. Adding or removing a property means renumbering every later index and keeping
            // the argument list in step. If the lists are List<uint>, they print their type name,
            // not their elements.
            return string.Format("[EnhancementResult: BaseCharacterID={0}, MaterialCharacterIDs={1}, MaterialUserCharacterIDs={2}, CharacterMaxLevel={3}, BeforeMoney={4}, BeforeCharacterExp={5}, BeforeCharacterLevel={6}, BeforeCharacterAttack={7}, BeforeCharacterDefense={8}, BeforeCharacterLuck={9}, BeforeCharacterTypeMatured={10}, BeforeCharacterTypeMaturity={11}, BeforeOpenedInheritedTraitSlotsNum={12}, AfterMoney={13}, AfterCharacterExp={14}, AfterCharacterLevel={15}, AfterCharacterAttack={16}, AfterCharacterDefense={17}, AfterCharacterLuck={18}, AfterCharacterTypeMatured={19}, AfterCharacterTypeMaturity={20}, AfterOpenedInheritedTraitSlotsNum={21}, Efficiency={22}, MaturityMax={23}, IsMaturedInThisEnhancement={24}]", BaseCharacterID, MaterialCharacterIDs, MaterialUserCharacterIDs, CharacterMaxLevel, BeforeMoney, BeforeCharacterExp, BeforeCharacterLevel, BeforeCharacterAttack, BeforeCharacterDefense, BeforeCharacterLuck, BeforeCharacterTypeMatured, BeforeCharacterTypeMaturity, BeforeOpenedInheritedTraitSlotsNum, AfterMoney, AfterCharacterExp, AfterCharacterLevel, AfterCharacterAttack, AfterCharacterDefense, AfterCharacterLuck, AfterCharacterTypeMatured, AfterCharacterTypeMaturity, AfterOpenedInheritedTraitSlotsNum, Efficiency, MaturityMax, IsMaturedInThisEnhancement);
        }
    }
}
