using System.Collections.Generic;

namespace Landetix.Dao.PlayerData
{
    /// <summary>
    /// Read-only settings for one war-field chain run. The list properties have no setters, so
    /// callers receive the lists themselves and cannot replace them. InitialCutSceneID is nullable,
    /// so a setting may carry no opening cut scene. InitialMaxRound and ExtendRoundCount are
    /// unsigned round counts, and LifeRecoverRate is a float.
    /// </summary>
    public interface IUserWarFieldChainSettingData
    {
        /// <summary>
        /// デッキID.
        /// </summary>
        byte DeckID { get; }

        /// <summary>
        /// 陣営で絞り込む.
        /// </summary>
        List<uint> ClanIDs { get; }

        /// <summary>
        /// 属性で絞り込む.
        /// </summary>
        List<byte> AttributeIDs { get; }

        /// <summary>
        /// 状態異常IDリスト.
        /// </summary>
        List<int> AbnormalStateIDs { get; }

        /// <summary>
        /// ボーナス獲得数.
        /// </summary>
        int BonusLootCount { get; }

        /// <summary>
        /// 初期ターン.
        /// </summary>
        uint InitialMaxRound { get; }

        /// <summary>
        /// ライフの回復率.
        /// </summary>
        float LifeRecoverRate { get; }

        /// <summary>
        /// ターン延長.
        /// </summary>
        uint ExtendRoundCount { get; }

        /// <summary>
        /// チェイン設定ID.
        /// </summary>
        uint ChainConfigID { get; }

        /// <summary>
        /// 特効IDリスト.
        /// </summary>
        List<uint> SpecialEffectIDs { get; }

        /// <summary>
        /// ヘルプアイテムIDリスト.
        /// </summary>
        List<uint> HelpItemIDs { get; }

        /// <summary>
        /// シーンスタート時のカットシーンID.
        /// </summary>
        uint? InitialCutSceneID { get; }

        /// <summary>
        /// 失効日時.
        /// </summary>
        long ExpiresAt { get; }

        /// <summary>
        /// 結果シーン名.
        /// </summary>
        string ResultScene { get; }
    }
}
