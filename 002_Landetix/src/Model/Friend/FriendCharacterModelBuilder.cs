/*
 * Builds FriendCharacterModel instances from the several data shapes in which a friend or helper
 * can arrive. Each public method creates a new inherited-trait slot strategy and
 * CharacterTypeBuilder, then takes owner fields and character fields from its sources. It builds
 * the matured effects from the matured type IDs and the current type model from the type ID, and
 * passes TraitModelBuilder.BuildByTraitIDs as the trait combiner. Three methods first swap an
 * invalid current type ID for the character's master base type through GetSafeCharacterTypeID; the
 * other two pass the received ID unchanged.
 */
using Landetix.Dao.PlayerData;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;
using Landetix.Model.Character.Trait;
using Landetix.Model.Event;

namespace Landetix.Model.Friend
{
    /// <summary>
    /// Holds no state, so one instance can be reused for any number of builds.
    /// </summary>
    public class FriendCharacterModelBuilder
    {
        public FriendCharacterModelBuilder()
        {
        }

        /// <summary>
        /// Reads owner and character fields from one friend cell. The current type ID is used as
        /// received, without GetSafeCharacterTypeID, though the model's CurrentCharacterTypeID
        /// still falls back to the master base type when it is invalid.
        /// </summary>
        public FriendCharacterModel BuildByIFriendCellModel(IFriendCellModel friendCellModel)
        {
            //特殊枠の作成指示用ストラテジー
            var strategyBuilder = new InheritedTraitSlotStrategyBuilder();
            // A new strategy per call, shared by every inherited-trait slot of the model built
            // here.
            IInheritedTraitSlotStrategy strategy = strategyBuilder.Build();

            //キャラクター種類モデルのビルダー
            var characterTypeBuilder = new CharacterTypeBuilder();

            //キャラクター情報により変化する情報を埋め込む
            return new FriendCharacterModel(
                friendCellModel.ID,
                friendCellModel.Name,
                friendCellModel.FriendRelation == FriendRelation.Unrelated,
                friendCellModel.Rank,
                friendCellModel.LastPlayTime,
                friendCellModel.CharacterID,
                friendCellModel.CharacterExp,
                friendCellModel.CharacterLuck,
                friendCellModel.CharacterLimitBreakLevel,
                friendCellModel.CharacterCurrentCharacterTypeID,
                friendCellModel.CharacterMaturedCharacterTypeIDs,
                friendCellModel.InheritedTraits,
                strategy,
                TraitModelBuilder.BuildByTraitIDs,
                characterTypeBuilder.BuildMaturedEffectByCharacterTypeIDs(friendCellModel.CharacterMaturedCharacterTypeIDs), characterTypeBuilder.BuildByID(friendCellModel.CharacterCurrentCharacterTypeID));
        }

        /// <summary>
        /// data.helpers.friendからモデルを構成して返します
        /// </summary>
        public FriendCharacterModel BuildForFriendHelper(UserHelperDataEntry userHelperDataEntry,
            SearchedPlayerModel searchedPlayerModel)
        {
            //特殊枠の作成指示用ストラテジー
            var strategyBuilder = new InheritedTraitSlotStrategyBuilder();
            IInheritedTraitSlotStrategy strategy = strategyBuilder.Build();

            //キャラクター種類モデルのビルダー
            var characterTypeBuilder = new CharacterTypeBuilder();

            // Type ID from the searched player, not checked, used for the current type model.
            var characterType = searchedPlayerModel.CharacterCurrentCharacterTypeID;
            // Only PlayerID and the relation come from the helper entry. Name, rank, last play
            // time and all character data come from the searched player.
            return new FriendCharacterModel(
                userHelperDataEntry.PlayerID, //フレンドデータ通常フィールド
                searchedPlayerModel.Name, //フレンドデータ通常フィールド
                userHelperDataEntry.FriendRelation == FriendRelation.Unrelated, //フレンドデータ通常フィールド
                searchedPlayerModel.Rank, //フレンドデータ通常フィールド
                searchedPlayerModel.LastPlayTime, //フレンドデータ通常フィールド
                searchedPlayerModel.CharacterID, //キャラクター情報フィールド
                searchedPlayerModel.CharacterExp, //キャラクター情報フィールド
                searchedPlayerModel.CharacterLuck, //キャラクター情報フィールド
                searchedPlayerModel.CharacterLimitBreakLevel, //キャラクター情報フィールド
                searchedPlayerModel.CharacterCurrentCharacterTypeID, //キャラクター情報フィールド
                searchedPlayerModel.CharacterMaturedCharacterTypeIDs, //キャラクター情報フィールド
                searchedPlayerModel.InheritedTraits, //フレンドデータ通常フィールド
                strategy,
                TraitModelBuilder.BuildByTraitIDs,
                characterTypeBuilder.BuildMaturedEffectByCharacterTypeIDs(searchedPlayerModel.CharacterMaturedCharacterTypeIDs),
                characterTypeBuilder.BuildByID(characterType));
        }

        /// <summary>
        /// フレンド以外のヘルパーのデータからモデルを構成して返します
        /// </summary>
        public FriendCharacterModel BuildForNonFriendHelper(UserHelperDataEntry userHelperDataEntry,
            SearchedPlayerModel searchedPlayerModel)
        {
            //特殊枠の作成指示用ストラテジー
            var strategyBuilder = new InheritedTraitSlotStrategyBuilder();
            IInheritedTraitSlotStrategy strategy = strategyBuilder.Build();

            //キャラクター種類モデルのビルダー
            var characterTypeBuilder = new CharacterTypeBuilder();

            // Checked first, so both the model and BuildByID get a type ID that passes
            // IsCharacterTypeIDValid.
            uint characterType = GetSafeCharacterTypeID(userHelperDataEntry.CharacterCurrentCharacterTypeID, userHelperDataEntry.CharacterID);

            // Owner name, rank and last play time come from the searched player, while all
            // character data comes from the helper entry.
            return new FriendCharacterModel(
                userHelperDataEntry.PlayerID, //フレンドヘルパーデータ通常フィールド
                searchedPlayerModel.Name, //検索用データ通常フィールド
                userHelperDataEntry.FriendRelation == FriendRelation.Unrelated, //フレンドヘルパーデータ通常フィールド
                searchedPlayerModel.Rank, //検索用データ通常フィールド
                searchedPlayerModel.LastPlayTime, //検索用データ通常フィールド
                userHelperDataEntry.CharacterID, 
                userHelperDataEntry.CharacterExp, //キャラクター情報フィールド
                userHelperDataEntry.CharacterLuck, //キャラクター情報フィールド
                userHelperDataEntry.CharacterLimitBreakLevel, //キャラクター情報フィールド
                characterType, //キャラクター情報フィールド
                userHelperDataEntry.CharacterMaturedCharacterTypeIDs, //キャラクター情報フィールド
                userHelperDataEntry.InheritedTraits, //フレンドヘルパーデータ通常フィールド
                strategy,
                TraitModelBuilder.BuildByTraitIDs,
                characterTypeBuilder.BuildMaturedEffectByCharacterTypeIDs(userHelperDataEntry.CharacterMaturedCharacterTypeIDs),
                characterTypeBuilder.BuildByID(characterType));
        }

        /// <summary>
        /// dataDAOの中のhelpersエントリだけから助っ人のデータを構成して返します
        /// </summary>
        public FriendCharacterModel BuildByOnlyUserHelperDataEntry(UserHelperDataEntry userHelperDataEntry)
        {
            //特殊枠の作成指示用ストラテジー
            var strategyBuilder = new InheritedTraitSlotStrategyBuilder();
            IInheritedTraitSlotStrategy strategy = strategyBuilder.Build();
            
            //キャラクター種類モデルのビルダー
            var characterTypeBuilder = new CharacterTypeBuilder();

            // Same check as the other helper builds, so an invalid stored type falls back to the
            // master base type.
            uint characterType = GetSafeCharacterTypeID(userHelperDataEntry.CharacterCurrentCharacterTypeID, userHelperDataEntry.CharacterID);

            // Every field, including owner name and rank, comes from the helper entry alone, so no
            // searched player data is needed.
            return new FriendCharacterModel(
                userHelperDataEntry.PlayerID, //フレンドヘルパーデータ通常フィールド
                userHelperDataEntry.PlayerName,
                userHelperDataEntry.FriendRelation == FriendRelation.Unrelated, //フレンドヘルパーデータ通常フィールド
                userHelperDataEntry.Rank, //フレンドヘルパーデータ通常フィールド
                userHelperDataEntry.LastPlayTime, //フレンドヘルパーデータ通常フィールド
                userHelperDataEntry.CharacterID, //キャラクター情報フィールド
                userHelperDataEntry.CharacterExp, //キャラクター情報フィールド
                userHelperDataEntry.CharacterLuck, //キャラクター情報フィールド
                userHelperDataEntry.CharacterLimitBreakLevel, //キャラクター情報フィールド
                characterType, //キャラクター情報フィールド
                userHelperDataEntry.CharacterMaturedCharacterTypeIDs, //キャラクター情報フィールド
                userHelperDataEntry.InheritedTraits, //フレンドヘルパーデータ通常フィールド
                strategy,
                TraitModelBuilder.BuildByTraitIDs,
                characterTypeBuilder.BuildMaturedEffectByCharacterTypeIDs(userHelperDataEntry.CharacterMaturedCharacterTypeIDs),
                characterTypeBuilder.BuildByID(characterType));
        }

        /// <summary>
        /// Builds from a single helper record that already carries the owner friend flag, so no
        /// relation comparison is done.
        /// </summary>
        public FriendCharacterModel BuildBySingleHelperData(SingleHelperData singleHelperData)
        {
            //特殊枠の作成指示用ストラテジー
            var strategyBuilder = new InheritedTraitSlotStrategyBuilder();
            IInheritedTraitSlotStrategy strategy = strategyBuilder.Build();

            //キャラクター種類モデルのビルダー
            var characterTypeBuilder = new CharacterTypeBuilder();
            // Checked against master data before both the model and the type model use it.
            uint characterType = GetSafeCharacterTypeID(singleHelperData.CharacterCurrentCharacterTypeID, singleHelperData.CharacterID);

            // The matured effects are built from the same matured ID list that is passed to the
            // model, so the two stay consistent.
            return new FriendCharacterModel(
                singleHelperData.OwnerPlayerID, //親プレイヤーID通常フィールド
                singleHelperData.OwnerName, //親プレイヤーの名前
                singleHelperData.IsOwnerFriend, //親フレンドシップ通常フィールド
                singleHelperData.Rank, //親ランク通常フィールド
                singleHelperData.LastPlayTime, //親最終プレイ時刻
                singleHelperData.CharacterID, //キャラクターID
                singleHelperData.CharacterExp, //キャラクター経験値
                singleHelperData.CharacterLuck, //キャラクター運
                singleHelperData.CharacterLimitBreakLevel, 
                characterType, //キャラクター種類ID
                singleHelperData.CharacterMaturedCharacterTypeIDs,
                singleHelperData.InheritedTraits,
                strategy,
                TraitModelBuilder.BuildByTraitIDs,
                characterTypeBuilder.BuildMaturedEffectByCharacterTypeIDs(singleHelperData.CharacterMaturedCharacterTypeIDs),
                characterTypeBuilder.BuildByID(characterType));
        }

        /// <summary>
        /// 正当なキャラクター種類ID を返します
        /// </summary>
        private uint GetSafeCharacterTypeID(uint characterTypeIDCandidate, uint characterID)
        {
            // An invalid candidate falls back to the base type from master data. An unusable
            // stored type ID thus gives the character's default CharacterTypeID.
            if (!CharacterTypeModel.IsCharacterTypeIDValid(characterTypeIDCandidate))
            {
                // A master model is built only for this lookup and then discarded; the resulting
                // FriendCharacterModel builds its own on first access.
                var characterBuilder = new CharacterBuilder();
                var characterModel = characterBuilder.BuildByCharacterID(characterID);
                return characterModel.CharacterTypeID;
            }
            // A valid candidate is returned unchanged.
            return characterTypeIDCandidate;
        }
    }
}
