using System.Collections;
using System.Collections.Generic;

using Landetix.Model.Character;
using Landetix.Model.DeckOrganize;
using Landetix.Model.DeckUnit;

namespace Landetix.Model.Deck
{
	/// <summary>
	/// 部隊情報モデル.
	/// </summary>
	public interface IDeck<T, U, W>
		where T : class, IDeckUnit<U, W>
		where U : class, ILeveledCharacter, IOrganizedInDeck
		where W : class, ILeveledCharacter
	{
		/// <summary>
		/// Display name of the deck; the only member here with a setter, so it is the one property
		/// callers may rename in place.
		/// </summary>
		string Name { get; set; }
		/// <summary>
		/// Identifies this deck and is the key that unit restrictions are looked up by, together
		/// with a unit ID.
		/// </summary>
		byte DeckID { get; }
		/// <summary>
		/// Number of deck units, held in a byte, so a deck can never have more than 255 units.
		/// </summary>
		byte UnitNum { get; }
		IList<T> DeckUnits { get; }
		/// <summary>
		/// IDs of the units in this deck, the same byte IDs that GetDeckUnit(byte) takes.
		/// </summary>
		IList<byte> UnitIds { get; }
		/// <summary>
		/// Characters across every unit of the deck, typed as the organized character U rather than
		/// the raw character W.
		/// </summary>
		IList<U> AllCharacters { get; }

		/// <summary>
		/// Deck-wide totals are uint, so they are never negative; they sum the matching per-unit
		/// totals.
		/// </summary>
		uint TotalAttack { get;}
		uint TotalLife { get;}
		uint TotalCost { get;}
		uint TotalLuck { get;}
		uint TotalRarity { get;}

		/// <summary>
		/// The byte overload looks a unit up by its unit ID; the uint overload below takes a
		/// character-level id instead, so picking the wrong overload changes which lookup runs.
		/// </summary>
		T GetDeckUnit(byte unitID);
		T GetDeckUnit(uint id);

		/// <summary>
		/// 指定したスロットが空でない && 指定したキャラクターが, 指定したスロット位置にある && 指定したスロットIDが一致するならば, true を返す
		/// </summary>
		/// <param name="unitID">set する時のユニットID</param>
		/// <param name="slotID">set する時のスロットID</param>
		/// <param name="characterModel">set するキャラクター</param>
		/// <returns>bool</returns>
		bool IsSameNameIfSet(byte unitID, byte slotID, W characterModel, IList<uint> jobIDs = null);

		/// <summary>
		/// Check that no character appears twice in the deck; Validate reports duplicate job IDs
		/// through DupulicatedJobID.
		/// </summary>
		void ValidateDuplicatedCharacter();

		/// <summary>
		/// バリデーションしてエラーがあったら ValidationError を返してくれるラッパー。
		/// </summary>
		/// <returns>エラー内容</returns>
		IList<ValidationError> Validate(uint maxUnitCost);


		/// <summary>
		/// キャラクターと, セットする場所を指定して, edit のときに使用する。
		/// </summary>
		CharacterChange<U> SetCharacter(byte unitID, byte slotID, W characterModel);

		/// <summary>
		/// まだキャラクターが入っていない場合に使用。
		/// </summary>
		CharacterChange<U> SetCharacter(byte unitID, byte slotID, U characterModel);

		/// <summary>
		/// 同じ長さの deck から deck への状態のコピー
		/// </summary>
		/// <param name="dest">入力を受ける deck</param>
		void CopyTo<V>(IDeck<V, U, W> dest) where V : class, IDeckUnit<U, W>;

		/// <summary>
		/// 同じ長さの deck 同士の状態が同じかどうか
		/// </summary>
		/// <param name="deck">比較する deck</param>
		/// <returns>bool</returns>
		bool IsSame<V>(IDeck<V, U, W> deck) where V : class, IDeckUnit<U, W>;
	}

	/// <summary>
	/// ユーザー部隊情報のバリデーションエラー情報
	/// <see cref="Landetix.Model.Deck.IDeck{T, U, W}.Validate"/>
	/// </summary>
	public enum ValidationError
	{
		/// <summary>部隊の大将が指定されていない</summary>
		NotSpecifiedLeader,

		/// <summary>部隊にキャラクターが配置されていない</summary>
		NoUnitAvailable,

		/// <summary>部隊の武将コストが超過している</summary>
		CostOver,

		/// <summary>
		/// 同名武将種別が重複している。
		/// </summary>
		DupulicatedJobID,
	}
}
