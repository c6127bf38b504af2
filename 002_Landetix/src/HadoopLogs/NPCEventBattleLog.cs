/*
 * Builds one record for a battle in the NPC event war field and sends it. Each property setter
 * stores its value in a backing field and also writes it into LogEntry under a snake_case key, so
 * assigning a property is what fills the record. The static Send gathers data from the battle's
 * attacking and defending units, the battle result, the session and war field entries, the reward
 * gifts and the user's battle power. It reduces them to counts, sums and comma-joined strings,
 * hands all 25 values to the full constructor, then calls the inherited Send. The dictionary and
 * hashtable constructors instead pass stored data to base initializers.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Landetix.Dao.MutableDao;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.GameComponent.NPCWarField.Model.Battle;
using Landetix.Model;
using Landetix.Model.Battle;
using Landetix.Model.Character;
using Landetix.Model.Event;
using Landetix.Model.Friend;
using Landetix.Model.Gacha;
using Landetix.Model.Inventory;
using Landetix.Model.Item;
using Landetix.Model.Shop;
using Battle = Landetix.GameComponent.NPCWarField.Model.Battle.Battle;

namespace Landetix.HadoopLogs
{
    /// <summary>
    /// NPCイベント-ワールドバトルログ
    /// NPCイベントのワールドバトルを行った時の記録が取得できます。
    /// <remarks>
    /// <para>[注意]アセットロックワードバトルは、表示しません。</para>
    /// <para>同ワードを複数回クリアした場合、ワードの空白(skipしているワード及び、クリアしたワード以降のワード台座)は記録されません。</para>
    /// <para>is_skip_battleログの種類が増えました。</para>
    /// </remarks>
    /// </summary>
    public class NPCEventBattleLog : ComboLogBase
    {

        /// <summary>
        /// Like the other backing fields in this class, this is assigned only inside its property
        /// setter, which writes LogEntry at the same time.
        /// </summary>
        private uint rangeId;
        /// <summary>
        /// ワードID
        /// </summary>
        public uint RangeId
        {
            get { return rangeId; }
            set
            {
                rangeId = value;
                // The key written here matches the string listed in logFields; every setter in
                // this class follows the same two steps with its own key.
                LogEntry["range_id"] = rangeId;
            }
        }

        private uint stageId;
        /// <summary>
        /// ステージID
        /// </summary>
        public uint StageId
        {
            get { return stageId; }
            set
            {
                stageId = value;
                LogEntry["stage_id"] = stageId;
            }
        }

        private int result;
        /// <summary>
        /// 戦闘結果
        /// 0:敗北
        /// 1:勝利
        /// </summary>
        public int Result
        {
            get { return result; }
            set
            {
                // Send passes 1 only when the battle result reports side 1 as the winner, and 0
                // otherwise, including when there is no result at all.
                result = value;
                LogEntry["result"] = result;
            }
        }
        private int tryCount;
        /// <summary>
        /// 挑戦回数（セッション内）
        /// </summary>
        public int TryCount
        {
            get { return tryCount; }
            set
            {
                tryCount = value;
                LogEntry["try_count"] = tryCount;
            }
        }
        private int isAuto;
        /// <summary>
        /// 自動戦闘
        /// 0:未実施
        /// 1:実施
        /// </summary>
        public int IsAuto
        {
            get { return isAuto; }
            set
            {
                isAuto = value;
                LogEntry["is_auto"] = isAuto;
            }
        }
        private uint totalBattleCount;
        /// <summary>
        /// トータル挑戦回数（セッション外）
        /// </summary>
        public uint TotalBattleCount
        {
            get { return totalBattleCount; }
            set
            {
                // Send takes this from the war field entry's TotalBattleCount, or 0 when that
                // entry is null.
                totalBattleCount = value;
                LogEntry["total_battle_count"] = totalBattleCount;
            }
        }
        private int battleLoseFlag;
        /// <summary>
        /// バトルに負けた事によってスキップしたかどうか
        /// 1: バトルに勝った
        /// 2: バトルに負けたのでスキップした
        /// 3: 次のステージへ進んだ時にバトルスキップした
        /// </summary>
        public int BattleLoseFlag
        {
            get { return battleLoseFlag; }
            set
            {
                battleLoseFlag = value;
                LogEntry["battle_lose_flag"] = battleLoseFlag;
            }
        }
        private int useBattlePoint;
        /// <summary>
        /// 使用バトルポイント
        /// </summary>
        public int UseBattlePoint
        {
            get { return useBattlePoint; }
            set
            {
                // Send converts the session's UsedBattlePower from uint to int before it arrives
                // here, and passes 0 when there is no session.
                useBattlePoint = value;
                LogEntry["use_battle_point"] = useBattlePoint;
            }
        }
        private int battlePoint;
        /// <summary>
        /// バトル時点でのbattle_point残数
        /// </summary>
        public int BattlePoint
        {
            get { return battlePoint; }
            set
            {
                // Send reads this from the user's current BattlePower value, or 0 when no
                // BattlePower object is set.
                battlePoint = value;
                LogEntry["battle_point"] = battlePoint;
            }
        }
        private uint deckStrength;
        /// <summary>
        /// プレイヤー側の戦力値
        /// </summary>
        public uint DeckStrength
        {
            get { return deckStrength; }
            set
            {
                // Send computes this as the sum of EffectiveAtk over the attacking unit's
                // characters, and 0 when there is no attacking unit.
                deckStrength = value;
                LogEntry["deck_strength"] = deckStrength;
            }
        }
        private string cardId;
        /// <summary>
        /// プレイヤー側女子ID
        /// </summary>
        public string CardId
        {
            get { return cardId; }
            set
            {
                // Send joins the attacking unit's character IDs with commas in list order, e.g.
                // IDs 101 and 102 give "101,102"; it is empty when there is no attacking unit.
                cardId = value;
                LogEntry["card_id"] = cardId;
            }
        }
        private uint enemyDeckStrength;
        /// <summary>
        /// 敵側戦力値
        /// </summary>
        public uint EnemyDeckStrength
        {
            get { return enemyDeckStrength; }
            set
            {
                enemyDeckStrength = value;
                LogEntry["enemy_deck_strength"] = enemyDeckStrength;
            }
        }
        private string enemyCardId;
        /// <summary>
        /// 敵側女子ワードID
        /// </summary>
        public string EnemyCardId
        {
            get { return enemyCardId; }
            set
            {
                enemyCardId = value;
                // Built like CardId, but from the defending unit's characters.
                LogEntry["enemy_card_id"] = enemyCardId;
            }
        }
        private int enemyRank;
        /// <summary>
        /// 敵側ランク
        /// </summary>
        public int EnemyRank
        {
            get { return enemyRank; }
            set
            {
                enemyRank = value;
                // Send always passes 0 for this field.
                LogEntry["enemy_rank"] = enemyRank;
            }
        }
        private string getItemId;
        /// <summary>
        /// 取得アイテム
        /// 回数、個数と 取得アイテムIDとの組み合わせをカンマ区切りで表現。
        /// 回数<カンマ>アイテムID<カンマ>アイテム取得個数<カンマ>アイテムID・・・・・を繰り返しで書く。
        /// 例）2<カンマ>30010202<カンマ>3<カンマ>40110021<カンマ>50000015<カンマ>1<カンマ>40001182・・・
        /// </summary>
        public string GetItemID
        {
            get { return getItemId; }
            set
            {
                getItemId = value;
                // As Send builds it, the string alternates element ID and amount for each gift,
                // e.g. gifts (5001, 2) and (5002, 1) give "5001,2,5002,1".
                LogEntry["get_item_id"] = getItemId;
            }
        }
        private uint getMoney;
        /// <summary>
        /// 金貨
        /// 取得した金貨の数
        /// </summary>
        public uint GetMoney
        {
            get { return getMoney; }
            set
            {
                getMoney = value;
                // Send sums the amounts of Money-type gifts into this value.
                LogEntry["get_money"] = getMoney;
            }
        }
        private uint getGold;
        /// <summary>
        /// ゴールド
        /// 取得したゴールドの数
        /// </summary>
        public uint GetGold
        {
            get { return getGold; }
            set
            {
                getGold = value;
                LogEntry["get_gold"] = getGold;
            }
        }
        private uint getMultiItemNum;
        /// <summary>
        /// 胸のドキドキ
        /// 取得した胸ドキの数
        /// </summary>
        public uint GetMultiItemNum
        {
            get { return getMultiItemNum; }
            set
            {
                getMultiItemNum = value;
                // Send fills this with the summed amounts of Gem-type gifts.
                LogEntry["get_multi_item_num"] = getMultiItemNum;
            }
        }
        private int helperRarityDiff;
        /// <summary>
        /// キャラクターレアリティ差分
        /// 助っ人キャラクターのレアリティと、助っ人キャラクターを除いたプレイヤー側キャラクターの最大レアリティの差分
        /// </summary>
        public int HelperRarityDiff
        {
            get { return helperRarityDiff; }
            set
            {
                helperRarityDiff = value;
                LogEntry["helper_rarity_diff"] = helperRarityDiff;
            }
        }
        private int helperInvoked;
        /// <summary>
        /// 助っ人招致した時に、0 or 1を送信する
        /// 0:助っ人無し
        /// 1:助っ人有り
        /// </summary>
        public int HelperInvoked
        {
            get { return helperInvoked; }
            set
            {
                helperInvoked = value;
                LogEntry["helper_invoked"] = helperInvoked;
            }
        }
        private string usedHelperCharacter;
        /// <summary>
        /// 使用助っ人キャラクター情報
        /// 使用女子ID、レアリティ、レベル／経験値、ライフの順でカンマ区切りで表現。
        /// </summary>
        public string UsedHelperCharacter
        {
            get { return usedHelperCharacter; }
            set
            {
                usedHelperCharacter = value;
                // Send formats this as character ID, rarity, level and max life, e.g.
                // "1001,4,30,2500", and leaves it empty when the session has no helper map.
                LogEntry["used_helper_character"] = usedHelperCharacter;
            }
        }
        private int isSkipBattle;
        /// <summary>
        /// バトルスキップするかどうか
        /// 0: スキップしなかった
        /// 1: スキップした
        /// </summary>
        public int IsSkipBattle
        {
            get { return isSkipBattle; }
            set
            {
                isSkipBattle = value;
                // Send copies the war field entry's IsSkipBattle flag as 1 or 0, and uses 0 when
                // the entry is null.
                LogEntry["is_skip_battle"] = isSkipBattle;
            }
        }
        private string deckLife;
        /// <summary>
        /// 戦闘時開始時の所持キャラクターのライフ値
        /// 女子1〜6の順にカンマ区切りで出力
        /// </summary>
        public string DeckLife
        {
            get { return deckLife; }
            set
            {
                // Send uses each attacking character's MaxLife, joined in the same order as the
                // IDs in CardId, so the two strings line up position by position.
                deckLife = value;
                LogEntry["deck_life"] = deckLife;
            }
        }
        private string comboSkill;
        /// <summary>
        /// combo発動スキル
        /// 相性により発動したスキルの位置、スキル名をカンマ区切りでではなく左詰めで順に半角スペースで区切りで
        /// 出力する。
        /// 例：ドロドロ ブロック
        /// comboスキルが発動していない場合は、空で表記する。
        /// </summary>
        public string ComboSkill
        {
            get { return comboSkill; }
            set
            {
                comboSkill = value;
                // Send takes this from the battle result's enemy-battle-log data, or uses an empty
                // string when there is no result.
                LogEntry["combo_skill"] = comboSkill;
            }
        }
        private int isFriendsHelp;
        /// <summary>
        /// 助っ人に友達キャラを使用したかどうか
        /// 0 : 使用していない
        /// 1 : 使用している
        /// </summary>
        public int IsFriendsHelp
        {
            get { return isFriendsHelp; }
            set
            {
                // Send sets 1 when the helper data reports its owner as a friend, and 0 when there
                // is no helper map.
                isFriendsHelp = value;
                LogEntry["is_friends_help"] = isFriendsHelp;
            }
        }

        public override bool NeedCheck
        {
            get { return true; }
        }

        public override string SakashoLogLabel
        {
            get { return "NPC_EVENT_BATTLE"; }
        }

        private string logId = "020101";
        public override string LogId
        {
            get { return logId; }
        }

        /// <summary>
        /// Holds 25 keys in the same order as the full constructor's parameters; each key is
        /// written by exactly one property setter.
        /// </summary>
        private List<string> logFields = new List<string>() {
            "range_id", "stage_id", "result", "try_count", "is_auto", "total_battle_count", "battle_lose_flag"
            , "use_battle_point", "battle_point", "deck_strength", "card_id", "enemy_deck_strength", "enemy_card_id"
            , "enemy_rank", "get_item_id", "get_money", "get_gold", "get_multi_item_num", "helper_rarity_diff"
            , "helper_invoked", "used_helper_character", "is_skip_battle", "deck_life", "combo_skill", "is_friends_help"
        };
        public override List<string> LogFields
        {
            get { return logFields; }
        }


        /// <summary>
        /// Assigns through the properties rather than the fields, so every value also lands in
        /// LogEntry; the assignment order follows logFields.
        /// </summary>
        public NPCEventBattleLog(uint range_id, uint stage_id, int result, int try_count, int isAuto, uint totalBattleCount, int battleLoseFlag
            , int useBattlePoint, int battlePoint, uint deckStrength, string cardId, uint enemyDeckStrength, string enemyCardId
            , int enemyRank, string getItemId, uint getMoney, uint getGold, uint getMultiItemNum, int helperRarityDiff
            , int helperInvoked, string usedHelperCharacter, int isSkipBattle, string deckLife, string comboSkill, int isFriendsHelp)
        {
            RangeId = range_id;
            StageId = stage_id;
            Result = result;
            TryCount = try_count;
            IsAuto = isAuto;
            TotalBattleCount = totalBattleCount;
            BattleLoseFlag = battleLoseFlag;
            UseBattlePoint = useBattlePoint;
            BattlePoint = battlePoint;
            DeckStrength = deckStrength;
            CardId = cardId;
            EnemyDeckStrength = enemyDeckStrength;
            EnemyCardId = enemyCardId;
            EnemyRank = enemyRank;
            GetItemID = getItemId;
            GetMoney = getMoney;
            GetGold = getGold;
            GetMultiItemNum = getMultiItemNum;
            HelperRarityDiff = helperRarityDiff;
            HelperInvoked = helperInvoked;
            UsedHelperCharacter = usedHelperCharacter;
            IsSkipBattle = isSkipBattle;
            DeckLife = deckLife;
            ComboSkill = comboSkill;
            IsFriendsHelp = isFriendsHelp;
        }
        /// <summary>
        /// Sets nothing; callers assign whichever properties they need afterwards.
        /// </summary>
        public NPCEventBattleLog()
        {
        }
        /// <summary>
        /// Delegates to the base initializer to rebuild a record from stored key/value data.
        /// </summary>
        public NPCEventBattleLog(Dictionary<string, object> logDict)
        {
            InitializeByDict(logDict);
        }
        public NPCEventBattleLog(Hashtable logHash)
        {
            InitializeByHash(logHash);
        }

        /// <summary>
        /// Null checks on the battle, the result, the session, the war field entry and the gifts
        /// make the fields they feed fall back to 0, -1 or an empty string.
        /// </summary>
        public static void Send(uint rangeId, int isAuto, int battleLoseFlag, int tryCount, BattleResult battleResult, Battle currentBattle, UserNPCWarFieldSessionDataEntry session, UserNPCWarFieldDataEntry npcWarFieldData, GiftBundleListModel gifts)
        {
            // Both units are read up front, so a missing battle is treated as two missing units by
            // the checks and loops below.
            IUnit attackingUnit = (currentBattle != null) ? currentBattle.AttackingUnit : null;
            IUnit DefendingUnit = (currentBattle != null) ? currentBattle.DefendingUnit : null;

            // 戦闘は、プレイヤー側が勝負を仕掛けている前提
            if(attackingUnit != null && attackingUnit.Side != 1)
                return;
            // Together with the attacker check above, this drops the log when a present attacker
            // is not on side 1 or a present defender is not on side 2; a missing unit passes its
            // check.
            if(DefendingUnit != null && DefendingUnit.Side != 2)
                return;

            List<string> playerCardIds = new List<string>();
            List<string> enemyCardIds = new List<string>();
            List<string> deckLife = new List<string>();
            uint playerDeckStrength = 0;
            uint enemyDeckStrength = 0;

            // Stays 0 unless the attacking unit has a current area; that area's ID becomes
            // stage_id.
            uint cureentAreaId = 0;

            if (attackingUnit != null)
            {
                cureentAreaId = attackingUnit.CurrentArea != null ? attackingUnit.CurrentArea.ID : 0;
                // One pass builds three results in step. For characters with EffectiveAtk 1200 and
                // 800 the strength is 2000, and their IDs and max lives are appended in that same
                // order.
                attackingUnit.Characters.ForEach(character =>
                {
                    playerCardIds.Add(character.CharacterID.ToString());
                    deckLife.Add(character.MaxLife.ToString());
                    playerDeckStrength += character.EffectiveAtk;
                });
            }
            if (DefendingUnit != null)
            {
                // Only IDs and strength are collected for the defender; its lives are not logged.
                DefendingUnit.Characters.ForEach(character =>
                {
                    enemyCardIds.Add(character.CharacterID.ToString());
                    enemyDeckStrength += character.EffectiveAtk;
                });
            }

            List<string> itemIds = new List<string>();
            uint gem = 0;
            uint gold = 0;
            uint money = 0;

            if (gifts != null)
            {
                // Every gift, currency or not, adds its element ID and then its amount to itemIds,
                // so the joined string keeps each pair together.
                gifts.GetGiftList().ForEach(gift =>
                {
                    itemIds.Add(gift.ElementID.ToString());
                    itemIds.Add(gift.Amount.ToString());
                    // Type IDs are compared against Gem, Gold and Money; a gift of any other type
                    // appears only in itemIds.
                    if (gift.ItemModel.ItemType.TypeID == InventoryItemType.Gem.TypeID)
                    {
                        gem += gift.Amount;
                    }
                    else if (gift.ItemModel.ItemType.TypeID == InventoryItemType.Gold.TypeID)
                    {
                        gold += gift.Amount;
                    }
                    else if (gift.ItemModel.ItemType.TypeID == InventoryItemType.Money.TypeID)
                    {
                        money += gift.Amount;
                    }
                });
            }

            uint totalBattleCount = (npcWarFieldData != null) ? npcWarFieldData.TotalBattleCount : 0;
            uint useBattlePoint = (session != null) ? session.UsedBattlePower : 0;
            // Read from the user model when Send runs, so it is the battle point value at that
            // moment.
            BattlePower battlePower = ModelFacade.Get<UserModel>().BattlePower;
            int initialBattlePoint = (battlePower != null) ? battlePower.Value : 0;
            // The win test compares GetWonSide with 1, the side the attacker is required to hold
            // above.
            int result = (battleResult != null && battleResult.GetWonSide() == 1) ? 1 : 0;

            // helperRarityDiff stays -1 when there is no helper data.
            int helperRarityDiff = -1;
            int helperInvoked = 0;
            string usedHelperCharacter = string.Empty;
            int isFriendsHelp = 0;
            if (session != null && session.HelperInfoMap != null)
            {
                // The session's helper map is turned into helper data, then into a friend
                // character model that supplies the helper's rarity.
                Model.Event.SingleHelperData helperData = new SingleHelperDataBuilder().BuildByDict(session.HelperInfoMap);
                FriendCharacterModel friendCharacterModel = new FriendCharacterModelBuilder().BuildBySingleHelperData(helperData);
                uint maxPlayerRarity = 0;
                // Scans only the attacking unit's characters; with rarities 3, 5 and 4 the maximum
                // is 5, so a helper of rarity 4 gives a diff of -1.
                foreach (var character in currentBattle.AttackingUnit.Characters)
                {
                    maxPlayerRarity = Math.Max(maxPlayerRarity, character.Rarity);
                }
                // The helper's rarity minus the best player rarity; negative when the helper is lower.
                helperRarityDiff = (int)friendCharacterModel.Rarity - (int)maxPlayerRarity;
                // A helper map without a slot ID still fills the rarity and character fields, but
                // reports helper_invoked as 0.
                helperInvoked = helperData.SlotID.HasValue ? 1 : 0;
                // The rarity comes from the friend model, while character ID, level and max life
                // come from the helper data.
                usedHelperCharacter = string.Format("{0},{1},{2},{3}", helperData.CharacterID, friendCharacterModel.Rarity, helperData.Level, helperData.MaxLife);
                isFriendsHelp = helperData.IsOwnerFriend ? 1 : 0;
            }

            int isSkipBattle = (npcWarFieldData != null && npcWarFieldData.IsSkipBattle) ? 1 : 0;

            // stage_id is the attacker's area ID rather than a parameter, and enemy_rank is fixed
            // at 0.
            NPCEventBattleLog Log = new NPCEventBattleLog(
                /* range_id */rangeId,
                /* stage_id */cureentAreaId,
                /* result */result,
                /* try_count */tryCount,
                /* is_auto */isAuto,
                /* total_battle_count */totalBattleCount,
                /* battle_lose_flag */battleLoseFlag,
                /* use_battle_point */ (int)useBattlePoint,
                /* battle_point */initialBattlePoint,
                /* deck_strength */playerDeckStrength,
                /* card_id */string.Join(",", playerCardIds.ToArray()),
                /* enemy_deck_strength */enemyDeckStrength,
                /* enemy_card_id */string.Join(",", enemyCardIds.ToArray()),
                /* enemy_rank */0,
                /* get_item_id */string.Join(",", itemIds.ToArray()),
                /* get_money */money,
                /* get_gold */gold,
                /* get_multi_item_num */gem,
                /* helper_rarity_diff */helperRarityDiff,
                /* helper_invoked */helperInvoked,
                /* used_helper_character */usedHelperCharacter,
                /* is_skip_battle */isSkipBattle,
                /* deck_life */string.Join(",", deckLife.ToArray()),
                /* combo_skill */(battleResult != null) ? battleResult.resultForEnemyBattleLog.comboSkill : string.Empty,
                /* is_friends_help */isFriendsHelp
                );
            // Sends through the inherited instance method; because this static method returns
            // nothing, the caller never sees the record.
            Log.Send();
        }
    }
}
