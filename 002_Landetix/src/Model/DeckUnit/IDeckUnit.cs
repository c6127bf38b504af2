using System.Collections.Generic;

using Landetix.Model.Character;
using Landetix.Model.Deck;

namespace Landetix.Model.DeckUnit
{
	/// <summary>
	/// 部隊のユニットのモデル
	/// </summary>
	public interface IDeckUnit<T, U>
		where T : class, ILeveledCharacter, IOrganizedInDeck
		where U : class, ILeveledCharacter
	{
		/// <summary>キャラクターモデルのコレクションを取得</summary>
		IList<T> Characters { get; }

		/// <summary>ユニットID</summary>
		byte UnitID { get; }

		/// <summary>スロットの数</summary>
		byte SlotNum { get; }

		/// <summary>大将キャラクターを設定するスロットID</summary>
		byte LeaderCharacterSlotID { get; }

		/// <summary>軍師キャラクターを設定するスロットID</summary>
		byte StrategistCharacterSlotID { get; }

		/// <summary>スロットIDの一覧</summary>
		IList<byte> SlotIds { get; }

		/// <summary>部隊の槍の合計値に対応</summary>
		uint TotalAttack { get; }

		/// <summary>部隊の弓の合計値に対応</summary>
		uint TotalDefense { get; }

		/// <summary>ユニットにセットされた，刀の合計値に対応</summary>
		uint TotalWisdom { get; }

		/// <summary>部隊の命の合計値に対応</summary>
		uint TotalLife { get; }

		/// <summary>コスト値の合計</summary>
		uint TotalCost { get; }

		/// <summary>部隊の合計ラックに対応</summary>
		uint TotalLuck { get; }

		/// <summary>部隊のレアリティの合計に対応</summary>
		uint TotalRarity { get;}

		/// <summary>
		/// キャラクターをセットする
		/// </summary>
		/// <param name="slotID">スロットID</param>
		/// <param name="characterModel">セットするキャラクター</param>
		/// <returns>置き換えられたキャラクター</returns>
		T SetCharacter(byte slotID, U characterModel);
		/// <summary>
		/// Overload for a character already organized into a deck; returns the character it
		/// replaced.
		/// </summary>
		T SetCharacter(byte slotID, T characterModel);

		/// <summary>
		/// キャラクターを取得する
		/// </summary>
		/// <param name="slotID">取得対象のスロットID</param>
		/// <returns>取得したキャラクター</returns>
		T GetCharacter(byte slotID);

		/// <summary>
		/// 大将スロットにセットされたキャラクターを取得
		/// </summary>
		/// <returns>大将キャラクター</returns>
		T GetLeaderCharacter();

		/// <summary>
		/// 軍師スロットにセットされたキャラクターを取得
		/// </summary>
		/// <returns>軍師キャラクター</returns>
		T GetStrategistCharacter();

		/// <summary>
		/// 指定したスロットが埋まっているかどうかを調べる
		/// </summary>
		/// <param name="slotID">スロットID</param>
		/// <returns>埋まっていればtrue</returns>
		bool IsSlotFilled(byte slotID);

		/// <summary>
		/// 全てのスロットが埋まっているかどうか？
		/// </summary>
		/// <returns>埋まっていたら，true</returns>
		bool IsFullyFilled();

		/// <summary>
		/// 指定されたidを持つキャラクターの，スロットIDを返す
		/// </summary>
		/// <returns>スロットID</returns>
		byte? GetSlotID(uint id);

		/// <summary>
		/// 指定したスロットIDの次のIDを返す。
		/// </summary>
		/// <returns>次のスロットID</returns>
		byte? GetNextSlotID(byte slotID);

		/// <summary>
		/// バリデートして、エラーがあったらエラー列挙を返す
		/// </summary>
		/// <returns>エラー内容</returns>
		IList<ValidationError> Validate(uint maxUnitCost);

		/// <summary>
		/// 設定したときに、コストを超えたキャラクターになるかどうかを返します。
		/// </summary>
		bool IsCostOverIfSet(byte slotID, U characterModel, uint maxCost);

		/// <summary>
		/// 設定したときに、レアリティでコストを超えたキャラクターになるかどうかを返します。
		/// </summary>
		bool IsRarityCostOverIfSet(byte slotID, U characterModel, uint maxCost);
	}
}
