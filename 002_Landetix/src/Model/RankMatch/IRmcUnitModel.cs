/*
 * Read-only view of one unit in a rank match: its ID, its characters keyed by byte, a main
 * character, summed current and maximum life with a full-life flag, its side, and its
 * character-type effect model.
 */
using System.Collections.Generic;
using Landetix.Model.Battle;
using Landetix.Model.Character.CharacterType;


namespace Landetix.Model.RankMatch
{
	public interface IRmcUnitModel
	{
		byte UnitID { get; }

		/// <summary>所属する武将</summary>
		Dictionary<byte, IRmcCharacterModel> Characters { get; }

		/// <summary>メインキャラクター</summary>
		IRmcCharacterModel MainCharacter { get; }

		/// <summary>部隊の命の合計</summary>
		uint TotalCurrentLife { get; }

		/// <summary>部隊の最大命値の合計</summary>
		uint TotalMaxLife { get; }

		/// <summary>部隊命値が最大なら true</summary>
		bool IsLifeMax { get; }

		/// <summary>部隊ユニットが所属する陣営</summary>
		Side Side { get; }

		/// <summary>武将種別効果適用モデル</summary>
		CharacterTypeEffectApplicationModel CharacterTypeEffectApplicationModel { get; }
	}
}
