using System.Collections.Generic;

namespace Landetix.Model.Character.Evolution
{
    /// <summary>
    /// Snapshot of money, character identity, luck and skill before and after one evolution.
    /// </summary>
    public class EvolutionResult
    {
        public EvolutionResult()
        {

        }

        /// <summary>
        /// 素材となるアイテム群
        /// </summary>
        /// <value>
        /// The material items.
        /// </value>
        public IList<IRequiredItem> MaterialItems { get; set; }

        /// <summary>
        /// 進化前の所持金
        /// </summary>
        /// <value>
        /// The before money.
        /// </value>
        public uint BeforeMoney { get; set; }

        /// <summary>
        /// 進化前のキャラのインスタンスID
        /// </summary>
        /// <value>
        /// The before character instance identifier.
        /// </value>
        public uint BeforeCharacterInstanceID { get; set; }

        /// <summary>
        /// 進化前のキャラのID
        /// </summary>
        /// <value>
        /// The before character I.
        /// </value>
        public uint BeforeCharacterID { get; set; }

        /// <summary>
        /// 進化前のキャラのラック
        /// </summary>
        /// <value>
        /// The before luck.
        /// </value>
        public uint BeforeLuck { get; set; }

        /// <summary>
        /// 進化前のキャラのアクティブスキル名
        /// </summary>
        /// <value>
        /// The name of the before active skill.
        /// </value>
        public string BeforeActiveSkillName { get; set; }

        /// <summary>
        /// 進化後の所持金
        /// </summary>
        /// <value>
        /// The after money.
        /// </value>
        public uint AfterMoney { get; set; }

        /// <summary>
        /// 進化後のキャラのインスタンスID
        /// </summary>
        /// <value>
        /// The after character instance identifier.
        /// </value>
        public uint AfterCharacterInstanceID { get; set; }

        /// <summary>
        /// 進化後のキャラのID
        /// </summary>
        /// <value>
        /// The after character I.
        /// </value>
        public uint AfterCharacterID { get; set; }

        /// <summary>
        /// 進化後のキャラのレベル
        /// </summary>
        /// <value>
        /// The after character level.
        /// </value>
        public uint AfterCharacterLevel { get; set; }

        /// <summary>
        /// 進化後のキャラのラック
        /// </summary>
        /// <value>
        /// The after luck.
        /// </value>
        public uint AfterLuck { get; set; }

        /// <summary>
        /// 進化後のキャラのアクティブスキル名
        /// </summary>
        /// <value>
        /// The name of the after active skill.
        /// </value>
        public string AfterActiveSkillName { get; set; }

        /// <summary>
        /// The labels say ActiveSkillLevel but positions 4 and 10 print BeforeLuck and AfterLuck;
        /// keep argument order in step with the format when editing.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[EvolutionResult: MaterialItems={0}, BeforeMoney={1}, BeforeCharacterInstanceID={2}, BeforeCharacterID={3}, BeforeActiveSkillLevel={4}, BeforeActiveSkillName={5}, AfterMoney={6}, AfterCharacterInstanceID={7}, AfterCharacterID={8}, AfterCharacterLevel={9}, AfterActiveSkillLevel={10}, AfterActiveSkillName={11}]", MaterialItems, BeforeMoney, BeforeCharacterInstanceID, BeforeCharacterID, BeforeLuck, BeforeActiveSkillName, AfterMoney, AfterCharacterInstanceID, AfterCharacterID, AfterCharacterLevel, AfterLuck, AfterActiveSkillName);
        }
    }
}
