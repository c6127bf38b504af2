/*
 * Runs the sell-back ("banishment") of owned characters for money. Initialize loads the builder
 * and a snapshot of the user's decks, which IsBanishableCharacter uses together with each
 * character's protection flag. Callers list eligible characters, collect targets with
 * Add/RemoveTargetCharacter, and can preview the payout and warnings. Banish then credits the
 * user, deletes each target, clears the selection and returns before/after money with log tables.
 * Deck membership is read from the snapshot taken in Initialize, so later deck edits are seen only
 * after Initialize runs again.
 */
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Model.Character.Banishment
{
    public class BanishmentModel
    {
        /// <summary>
        /// Targets at or above this rarity are reported by GetWarningTargetCharacter.
        /// </summary>
        public const int WARNING_RARITY = 3;

        /// <summary>
        /// Current selection; every entry was checked by IsBanishableCharacter when added, and
        /// entries are not checked for duplicates.
        /// </summary>
        private List<UserCharacterModel> targetCharacterList;

        private UserCharacterBuilder userCharacterBuilder;

        private Deck.DecksModel decks;

        public BanishmentModel()
        {
            Initialize();
        }

        /// <summary>
        /// 予想払い戻し資金
        /// </summary>
        public int ExpectedEarnMoney
        {
            get
            {
                int expectedEarnMoney = 0;
                // Recomputed from the current selection on every read.
                foreach (UserCharacterModel target in targetCharacterList)
                {
                    int earnMoney = GetEarnMoney(target);

                    expectedEarnMoney += earnMoney;
                }

                return expectedEarnMoney;
            }
        }

        /// <summary>
        /// 払い戻し価格算出
        /// </summary>
        public static int GetEarnMoney(UserCharacterModel target)
        {
            // Interpolates linearly from SellPriceMin at level 1 to SellPriceMax at max level,
            // truncating by integer division. Example: min 100, max 500, level 3 of 5 gives 100 +
            // (400 * 2) / 4 = 300.
            int earnMoney = (int)target.SellPriceMin;

            // With a max level of 1 the divisor would be zero, so only the minimum price is paid.
            if (target.CharacterMaxLevel > 1)
            {
                earnMoney += (int)(
                    (target.SellPriceMax - target.SellPriceMin) *
                    (target.CharacterLevel - 1)) / (int)(target.CharacterMaxLevel - 1);
            }

            return earnMoney;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            targetCharacterList = new List<UserCharacterModel>();

            userCharacterBuilder = new UserCharacterBuilder();

            var userDeckModelMap = new Deck.UserDeckModelBuilder().BuildAll();
            // Taken once here; IsDeckSetCharacter answers from this snapshot.
            decks = new Deck.DecksBuilder().BuildByDeckMap(userDeckModelMap);
        }

        /// <summary>
        /// デッキにセットしているかどうか
        /// </summary>
        public bool IsDeckSetCharacter(UserCharacterModel chara)
        {
            return decks.IsOrganized(chara);
        }

        /// <summary>
        /// 払い戻し可能かどうか
        /// </summary>
        public bool IsBanishableCharacter(UserCharacterModel chara)
        {
            // Protected characters and characters placed in any deck are excluded.
            if (!chara.IsProtected && 
                !IsDeckSetCharacter(chara))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 所持キャラクターから払い戻し可能なキャラクターを抽出
        /// </summary>
        public List<UserCharacterModel> GetBanishableCharacters()
        {
            List<UserCharacterModel> banishableCharacterList = new List<UserCharacterModel>();

            IList<UserCharacterModel> hasCharacters = userCharacterBuilder.BuildAll(null);

            foreach (var chara in hasCharacters)
            {
                if (IsBanishableCharacter(chara))
                {
                    banishableCharacterList.Add(chara);
                }
            }

            return banishableCharacterList;
        }

        public UserCharacterModel[] GetTargetCharacters()
        {
            return targetCharacterList.ToArray();
        }

        public bool AddTargetCharacter(UserCharacterModel userCharacter)
        {
            // Delegates by instance ID, so the stored model is rebuilt by the builder rather than
            // being the passed object.
            return AddTargetCharacter(userCharacter.InstanceID);
        }

        /// <summary>
        /// 払い戻し予定のキャラクターを追加
        /// </summary>
        public bool AddTargetCharacter(uint userCharacterEntityId)
        {
            // Adding the same ID twice stores two entries, both counted in ExpectedEarnMoney.
            UserCharacterModel userCharacter = userCharacterBuilder.BuildByID(userCharacterEntityId);

            if (!IsBanishableCharacter(userCharacter))
            {
                global::Debug.LogWarning("Deck character can't banish!");

                return false;
            }

            targetCharacterList.Add(userCharacter);

            return true;
        }

        public int RemoveTargetCharacter(UserCharacterModel userCharacter)
        {
            return RemoveTargetCharacter(userCharacter.InstanceID);
        }

        /// <summary>
        /// 払い戻し予定のキャラクターを削除
        /// </summary>
        public int RemoveTargetCharacter(uint userCharacterEntityId)
        {
            // Only the first entry with a matching instance ID is removed; the returned value is
            // its former index, or -1 when none matched.
            int index = targetCharacterList.FindIndex(targetCharacter => 
                targetCharacter.InstanceID == userCharacterEntityId);

            if (index < 0)
            {
                return -1;
            }

            targetCharacterList.RemoveAt(index);

            return index;
        }

        /// <summary>
        /// 払い戻し予定のキャラクターをクリア
        /// </summary>
        public void ClearTargetCharacter()
        {
            targetCharacterList.Clear();
        }

        /// <summary>
        /// 警告が必要なキャラクターリストを取得する
        /// </summary>
        public List<UserCharacterModel> GetWarningTargetCharacter()
        {
            List<UserCharacterModel> warningTargetCharacters = new List<UserCharacterModel>();
            foreach (UserCharacterModel target in targetCharacterList)
            {
                // Any accumulated experience also triggers a warning, whatever the rarity.
                if (target.Rarity >= WARNING_RARITY || target.CharacterExp > 0)
                {
                    warningTargetCharacters.Add(target);
                }
            }

            return warningTargetCharacters;
        }

        /// <summary>
        /// 払い戻し
        /// </summary>
        public BanishmentResult Banish()
        {
            // An empty selection returns null without touching money, so callers must handle null.
            if (targetCharacterList.Count == 0)
            {
                return null;
            }

            // Re-filters before paying so that characters which are no longer banishable are
            // neither paid for nor deleted.
            targetCharacterList.RemoveAll(target => !IsBanishableCharacter(target));

            // 資金増加
            UserModel user = ModelFacade.Get<UserModel>();
            int beforeMoney = user.Money;
            // ExpectedEarnMoney is read after the filter, so the payout matches the characters
            // actually removed.
            int afterMoney = beforeMoney + ExpectedEarnMoney;
			user.Money = afterMoney;

            // 払い戻し結果生成
            BanishmentResult result = new BanishmentResult();
            result.BeforeMoney = beforeMoney;
            result.AfterMoney = afterMoney;

            result.getItemLog = new Hashtable();
            result.useItemLogs = new List<Hashtable>();

            // ログ出力
            Inventory.InventoryItemMoney money = new Inventory.InventoryItemMoney();
            result.getItemLog.Add("get_item_type", (int)Inventory.InventoryItemType.Money.TypeID);
            result.getItemLog.Add("get_item_id", money.InstanceID);
            result.getItemLog.Add("get_item_name", money.ItemData.ItemName);
            result.getItemLog.Add("get_item_from", "BANISHMENT");
            // Same total as used for afterMoney, since the list has not changed in between.
            result.getItemLog.Add("num", ExpectedEarnMoney);
            // Deletes each target's user data and records one use log per character with a count
            // of 1.
            foreach (UserCharacterModel target in targetCharacterList)
            {
                // DBから削除
                userCharacterBuilder.RemoveEvenUserData(target);

                Hashtable useItemLog = new Hashtable();
                useItemLog.Add("use_item_type", (int)Inventory.InventoryItemType.Character.TypeID);
                useItemLog.Add("use_item_id", (int)target.CharacterID);
                useItemLog.Add("use_item_name", target.Name);
                useItemLog.Add("num", 1);
                useItemLog.Add("use_item_purpose", "OBJ_BANISH");
                useItemLog.Add("rarity", target.Rarity);
                result.useItemLogs.Add(useItemLog);
            }

            // Empties the selection so ExpectedEarnMoney drops to zero, then the character
            // inventory list is refreshed to reflect the deletions.
            targetCharacterList.Clear();

            // インベントリ更新
            Inventory.InventoryModel.GetInventory<Inventory.CharacterInventory>().UpdateList();

            return result;
        }
    }
}
