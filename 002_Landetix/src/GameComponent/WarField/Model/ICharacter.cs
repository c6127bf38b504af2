using Landetix.Model.Character;
using Landetix.Model.Character.Trait;
using Landetix.Model.Clan;
using Landetix.GameComponent.WarField.Model.Chain;
using Landetix.Model.WarField.Loot;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Model {
    /// <summary>
    /// One character on the war field. It has three life values: EffectiveLife for display,
    /// LastLife which stops at zero, and CurrentLife which is sent to the server. Damage and
    /// recovery should be judged against the right one.
    /// </summary>
    public interface ICharacter {
        /// <summary>
        ///     キャラクタのゲームオブジェクト
        /// </summary>
        GameObject GetGameObject();

        /// <summary>
        ///     キャラクタID
        /// </summary>
        uint CharacterID { get; }

        /// <summary>
        ///     キャラクタ名
        /// </summary>
        string Name { get; }

        /// <summary>
        /// 陣取得ユーザーだからこそのライフ
        /// 一番最後のライフ表示
        /// </summary>
        uint EffectiveLife { get; }

        /// <summary>
        /// This modal will stop at zero.
        /// </summary>
        uint LastLife { get; }

        /// <summary>
        /// This modal update to api server.
        /// </summary>
        uint CurrentLife { get; }

        /// <summary>
        ///     最大ライフ
        /// </summary>
        uint MaxLife { get; }

        /// <summary>
        ///     陣営
        /// </summary>
        uint Side { get; }

        /// <summary>
        ///     ユニットID
        /// </summary>
        byte UnitID { get; }

        /// <summary>
        ///     スロットID. タイトル「デッキ画面」下部に表示される配置編成に使われているキャラクターIDと対応させている。
        /// </summary>
        byte SlotID { get; }

        /// <summary>
        ///     属性ID
        /// </summary>
        uint AttributeID { get; }

        /// <summary>
        ///     レアリティ
        /// </summary>
        uint Rarity { get; }

        /// <summary>
        ///     現在のレベル
        /// </summary>
        uint Lv { get; }

        /// <summary>
        ///     Lv上限
        /// </summary>
        uint MaxLv { get; }

        /// <summary>
        ///     現在のLvに必要な経験値
        /// </summary>
        int ExpForCurrentLv { get; }

        /// <summary>
        ///     現在のLvの最大経験値
        /// </summary>
        int MaxExpForCurrentLv { get; }

        /// <summary>
        ///     攻撃力: 最終補正値
        /// </summary>
        uint EffectiveAtk { get; }

        /// <summary>
        ///     防御力: 最終補正値
        /// </summary>
        uint EffectiveDef { get; }

        /// <summary>
        ///     知略: 最終補正値
        /// </summary>
        uint EffectiveWis { get; }

        /// <summary>
        ///     攻撃力
        /// </summary>
        uint Atk { get; }

        /// <summary>
        ///     防御力
        /// </summary>
        uint Def { get; }

        /// <summary>
        ///     知略
        /// </summary>
        uint Wis { get; }

        /// <summary>
        /// 攻撃力ランク
        /// </summary>
        CharacterParameterRankModel AtkRank { get; }

        /// <summary>
        /// 防御力ランク
        /// </summary>
        CharacterParameterRankModel DefRank { get; }

        /// <summary>
        /// 知略ランク
        /// </summary>
        CharacterParameterRankModel WisRank { get; }

        /// <summary>
        /// ドロップアイテム
        /// </summary>
        List<ILootModel> ReservedLoots { get; }

        /// <summary>
        ///     特性
        /// </summary>
        TraitModel Trait { get; }

        /// <summary>
        ///     属性耐性
        /// </summary>
        IResistance Resistance { get; }

        /// <summary>
        ///     状態異常の攻撃を行う属性ID
        /// </summary>
        List<AbnormalStateID> AbnormalStateAttacks { get; }

        /// <summary>
        ///     運
        /// </summary>
        uint Luck { get; }

        /// <summary>
        ///     対戦AIのID
        /// </summary>
        uint BattleAIID { get; }

        /// <summary>
        ///     所属
        /// </summary>
        uint BelongingTo { get; }

        /// <summary>
        /// 氏族
        /// </summary>
        ClanModel Clan { get; }

        /// <summary>
        ///     職業ID
        /// </summary>
        uint JobID { get; }

        /// <summary>
        ///     現在のスキルゲービジ
        /// </summary>
        int CurrentBtlSklGauge { get; }

        /// <summary>
        ///     スキルゲービジの上限
        /// </summary>
        uint MaxBtlSklGauge { get; }

        /// <summary>
        /// 対戦時助っ人として使われたか
        /// </summary>
        bool IsHelper { get; }

        /// <summary>
        /// キャラクター種別ID
        /// </summary>
        uint CurrentCharacterTypeID { get; }

        /// <summary>
        /// 楽譜の成熟度
        /// </summary>
        int CurrentCharacterTypeMaturity { get; }
        
        /// <summary>
        /// この後、Modelの初期化開始
        /// </summary>
        void PostInitialize(IWarField warField, IPlayer player, IDeck deck, IUnit unit, WarFieldChainData chainData);

        /// <summary>
        /// Modelを助っパー用に初期化する
        /// </summary>
        bool ResetAsHelperCharacter();

        /// <summary>
        ///     ダメージを受ける
        /// </summary>
        void Damage(int amount);

        /// <summary>
        /// リザルトで使うデッキに編成されおり、取得者のキャラクターだったら、データを引き継ぐ。
        /// </summary>
        void TakeOverToCharacter();

        /// <summary>
        /// 撃破キャラクターから、自分が使われたなら、データを引き継ぐ。
        /// </summary>
        void TakeOverFromCharacter(ICharacter originCharacter);

        /// <summary>
        /// 指定したライフ値を回復させる。
        /// 返り値は実際に回復したライフの値を返す
        /// </summary>
        /// <returns>実際に回復したライフ値</returns>
        int RecoverLife(int amount);

        /// <summary>
        ///     空っぽのライフゲージを回復させる。
        ///     真っ白状態だった場合は失敗して、<c>false</c> を返す。
        /// </summary>
        bool RecoverEmptyLife();

        /// <summary>
        ///     スキルゲービジを指定した値で設定する
        /// </summary>
        void SetCurrentBtlSklGauge(int value);

        /// <summary>
        /// セーブデータを変換してデータをセットする
        /// </summary>
        void LoadSaveData(Dictionary<string, object> saveData);

        /// <summary>
        /// セーブデータに変換する
        /// </summary>
        Dictionary<string, object> ToSaveData();
    }
}
