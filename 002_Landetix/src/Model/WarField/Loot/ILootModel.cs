using System;

using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model.Item;

namespace Landetix.Model.WarField.Loot
{
	/// <summary>
	/// 報酬モデル
	/// </summary>
	public interface ILootModel
	{
		/// <summary>
		/// 報酬を開封した時のイベント
		/// </summary>
		event Action<AbstractGiftModel> NotifyOpenLoot;

		/// <summary>報酬種別</summary>
		LootMasterEntry.LootType Type { get; }

		/// <summary>
		/// ドロップ種別
		/// </summary>
		UserLootDataEntry.LootDropType DropType { get; }

		/// <summary>報酬のグレード</summary>
		LootMasterEntry.LootGrade Grade { get; }

		/// <summary>
		/// 報酬アイテムモデル
		/// </summary>
		AbstractGiftModel Gift { get; }

		/// <summary>
		/// ボーナス報酬かどうか
		/// </summary>
		bool IsBonus { get; }

		/// <summary>
		/// ドロップ済みかどうか
		/// </summary>
		bool Dropped { get; }

		/// <summary>
		/// ドロップした順番
		/// </summary>
		uint DropOrder { get; }

		/// <summary>
		/// Marks this loot as dropped and records dropOrder as its place in the drop sequence.
		/// </summary>
		void Drop(uint dropOrder);
		
		/// <summary>
		/// Reverses a drop.
		/// </summary>
		void Return();

		/// <summary>
		/// Hadoop にログを送信する
		/// </summary>
		/// <param name="sessionID">セッションID</param>
		/// <param name="scenarioID">シナリオID</param>
		/// <param name="warFieldID">戦場ID</param>
		/// <param name="warFieldTitle">戦場タイトル</param>
		/// <param name="isCleared">クリアしたかどうか</param>
		void SendHadoopLog(long sessionID, uint scenarioID, uint warFieldID, string warFieldTitle, bool isCleared);

		/// <summary>
		/// Overload that takes its log fields from a war field chain entry.
		/// </summary>
		void SendHadoopLog(UserWarFieldChainDataEntry userWarFieldChainDataEntry);

		/// <summary>
		/// ユーザーの報酬データを取り出す
		/// </summary>
		UserLootDataEntry UserLootData { get; }

		/// <summary>
		/// Opens the loot; NotifyOpenLoot is raised with the gift.
		/// </summary>
		void Open();

		/// <summary>
		/// この報酬がNEWなのかを取得する
		/// </summary>
		/// <returns>NEWなら <c>true</c></returns>
		bool IsNew();
	}
}
