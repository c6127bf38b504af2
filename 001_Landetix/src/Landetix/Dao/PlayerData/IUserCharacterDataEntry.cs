using System.Collections.Generic;

namespace Landetix.Dao.PlayerData
{
    /// <summary>
    /// Player-owned copy of a master character. ID is this row's own key, and CharacterID points
    /// into the master table. ID, CharacterID and CreatedAt are read-only here, while progress
    /// fields can be set. Inherited traits are kept per slot and are nullable, so a slot can hold
    /// no trait. MaturedCharacterTypeIDs has no setter; entries are added through
    /// AddMaturedCharacterType.
    /// </summary>
    public interface IUserCharacterDataEntry
    {
        /// <summary>
        /// UserCharacterDataテーブルIDを取得する
        /// </summary>
        uint ID { get; }

        /// <summary>
        /// マスターテーブルのCharacterID
        /// </summary>
        uint CharacterID { get; }

        /// <summary>
        /// キャラクター経験値
        /// </summary>
        uint CharacterExp { get; set; }

        /// <summary>
        /// アクティブスキルレベル
        /// </summary>
        uint ActiveSkillLevel { get; set; }

        /// <summary>
        /// 運レベル
        /// </summary>
        uint Luck { get; set; }

        /// <summary>
        /// 新規取得フラグ
        /// </summary>
        bool IsNew { get; set; }

        /// <summary>
        /// 進化フラグ
        /// </summary>
        bool IsEvolved { get; set; }

        /// <summary>
        /// 保護フラグ
        /// </summary>
        bool IsProtected { get; set; }

        /// <summary>
        /// キャラクターの取得日時を取得する
        /// </summary>
        long CreatedAt { get; }

        /// <summary>
        /// 破棄されたか
        /// </summary>
        bool IsDisposed { get; }

        /// <summary>
        /// 現在のCharacterType
        /// </summary>
        uint CurrentCharacterTypeID { get; set; }

        /// <summary>
        /// 最後に熟成されたCharacterType
        /// </summary>
        uint LastMaturingCharacterTypeID { get; set; }

        /// <summary>
        /// キャラクター熟成段階
        /// </summary>
        uint CharacterTypeMaturity { get; set; }

        /// <summary>
        /// 限界突破レベル
        /// </summary>
        uint LimitBreakLevel { get; set; }

        /// <summary>
        /// 熟成済みのCharacterTypeの一覧
        /// </summary>
        IList<uint> MaturedCharacterTypeIDs { get; }

        /// <summary>
        /// 継承特性を設定する
        /// </summary>
        void SetInheritedTrait(uint slotID, uint? traitID);

        /// <summary>
        /// 継承特性を取得する
        /// </summary>
        uint? GetInheritedTrait(uint slotID);

        /// <summary>
        /// 熟成済みのCharacterTypeに登録済みのもの以外を登録する
        /// </summary>
        /// <param name="characterTypeID"></param>
        void AddMaturedCharacterType(uint characterTypeID);
    }
}
