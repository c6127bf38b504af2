using System.Collections.Generic;
using Landetix.Model.Character;
using Landetix.Model.Character.Trait;

namespace Landetix.Model.RankMatch
{
	/// <summary>
	/// A character's state during a rank match, on top of its base stats.
	/// </summary>
	public interface IRmcCharacterModel : ICharacter, ILeveledCharacter
	{
		/// <summary>
		/// キャラクターを識別するスロットID
		/// </summary>
		byte SlotID { get; }

		/// <summary>
		/// 現在発動中のバッドステータス一覧
		/// </summary>
		List<AbnormalStateID> AbnormalStateAttacks { get; }

		/// <summary>
		/// 記録された現在の命値
		/// </summary>
		uint CurrentLife { get; }

		/// <summary>
		/// 最後に記録された命値
		/// </summary>
		uint LastLife { get; }

		/// <summary>攻撃時の命値</summary>
		uint EffectiveLife { get; }

		/// <summary>
		/// 攻撃時の槍値
		/// </summary>
		uint EffectiveAtk { get; }

		/// <summary>
		/// 実効弓値.
		/// </summary>
		uint EffectiveDef { get; }

		/// <summary>
		/// 実効刀値.
		/// </summary>
		uint EffectiveWis { get; }

		/// <summary>武将AIID</summary>
		uint BattleAIID { get; }

		/// <summary>
		/// Battle skill gauge as it stands now.
		/// </summary>
		uint CurrentBattleSkillGauge { get; }

		/// <summary>
		/// バフ効果を考慮して最大命値を補正
		/// </summary>
		void CorrectMaxLife();
	}
}
