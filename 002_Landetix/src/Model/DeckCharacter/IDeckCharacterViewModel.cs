using System;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.SpecialFeature;

namespace Landetix.Model.DeckCharacter
{
	/// <summary>
	/// 部隊に組み込まれたキャラ
	/// </summary>
	public interface IDeckCharacterViewModel
	{
		/// <summary>
		/// キャラスロットIDに変更があったときに発行されるイベント。
		/// </summary>
		event Action<byte?> SlotIDChanged;

		/// <summary>
		/// コストが超過しているかどうかに変更があった時に発行されるイベント。
		/// </summary>
		event Action<bool> CostOverChanged;

		/// <summary>
		/// コストを表示するかどうかに変更があった時に発行されるイベント。
		/// </summary>
		event Action<bool> ShowCostOverChanged;

		/// <summary>キャラクターのマスターID</summary>
		uint CharacterID { get; }

		/// <summary>キャラクターの命値</summary>
		uint CharacterLife { get; }

		/// <summary>キャラクターの弓値</summary>
		uint CharacterDefense { get; }

		/// <summary>キャラクターのコスト</summary>
		uint CharacterCost { get; }

		/// <summary>キャラクターのレベル</summary>
		uint CharacterLevel { get; }

		/// <summary>キャラクターの槍値</summary>
		uint CharacterAttack { get; }

		/// <summary>キャラクターの刀値</summary>
		uint CharacterWisdom { get; }

		/// <summary>キャラクターの家ID</summary>
		uint CharacterClanID { get; }

		/// <summary>キャラクターの家名</summary>
		string CharacterClanName { get; }

		/// <summary>キャラクターのラック</summary>
		uint CharacterLuck { get; }

		/// <summary>キャラクターのレアリティ</summary>
		uint CharacterRarity { get; }

		/// <summary>キャラクターの属性値</summary>
		uint CharacterAttributeID { get; }

		/// <summary>キャラクターが配置されるスロットのID</summary>
		/// <remarks>配置されていない場合, null となる</remarks>
		byte? SlotID { get; set; }

		/// <summary>キャラクターが配置されると, コストが超えてしまう場合に true となる</summary>
		bool IsCostOver { get; set; }

		/// <summary>
		/// コスト超過を表示するかどうか
		/// </summary>
		bool ShowCostOver { get; set; }

		/// <summary>
		/// character がセットされているか
		/// </summary>
		bool HasCharacter { get; }

		/// <summary>
		/// 武将種別モデルを取得できます。
		/// </summary>
		CharacterTypeModel CurrentCharacterTypeModel { get; }

		/// <summary>
		/// 特別特性の取得
		/// </summary>
		T GetSpecialFeature<T>() where T : class, ISpecialFeature;
	}
}
