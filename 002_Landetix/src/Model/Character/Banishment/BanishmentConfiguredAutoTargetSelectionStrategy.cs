/*
 * Chooses characters to recommend for automatic banishment under an AutoBanishmentConfig.
 * GetRecommendedTarget runs three steps in order: it drops protected, favorite and config-excluded
 * characters, sorts the rest with Money characters first and then cheapest first, and finally
 * spreads them over rarity bands and numbered groups of fixed size, stopping once the group cap is
 * reached. The band and group assignment of the last call stays in UserCharactersMap for
 * DumpUserCharactersMap to print.
 */
using Landetix.GameComponent.CharacterBanishment.AutoBanishment;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.Model.Character.Banishment
{
    public class BanishmentConfiguredAutoTargetSelectionStrategy : IBanishmentAutoTargetSelectionStrategy
    {
        /// <summary>
        /// Band index (position in rarityBoundaries) to group number (from 1, counted across all
        /// bands) to the characters in that group. Null until a call finishes chopping.
        /// </summary>
        public Dictionary<int, Dictionary<int, List<UserCharacterModel>>> UserCharactersMap { get; private set; }

        private AutoBanishmentConfig config;
        /// <summary>
        /// Thresholds searched in order by CalcCharacterGroup. With a descending list such as [5,
        /// 3, 1], band 0 holds the rarest characters.
        /// </summary>
        private List<uint> rarityBoundaries;
        /// <summary>
        /// Characters per group before a new group opens.
        /// </summary>
        private int targetCountPerGroup;
        /// <summary>
        /// Highest group number that may be opened; once it is used up, no further characters are
        /// recommended.
        /// </summary>
        private int targetGroupMax;

        public BanishmentConfiguredAutoTargetSelectionStrategy(
            AutoBanishmentConfig config, List<uint> rarityBoundaries, int targetCountPerGroup, int targetGroupMax)
        {
            this.config = config;
            this.rarityBoundaries = rarityBoundaries;
            this.targetCountPerGroup = targetCountPerGroup;
            this.targetGroupMax = targetGroupMax;
        }

        public IList<UserCharacterModel> GetRecommendedTarget(IList<UserCharacterModel> candidates)
        {
            // Cleared first so a dump never shows the map of an earlier call while this one runs
            // or if it throws.
            this.UserCharactersMap = null;

            var filteredCandidates = FilterCandidates(candidates);
            // Sorting must come before chopping: groups fill in sorted order, so the cap keeps the
            // first-sorted characters.
            SortUserCharacters(filteredCandidates);
            filteredCandidates = ChopUserCharacters(filteredCandidates);
            return filteredCandidates;
        }

        private List<UserCharacterModel> FilterCandidates(IList<UserCharacterModel> candidates)
        {
            var results = new List<UserCharacterModel>();
            var detectModel = new FavoriteCharacterDetectionModel();

            foreach (var candidate in candidates)
            {
                // 保護対象は除外
                if (candidate.IsProtected)
                {
                    continue;
                }

                // お気に入り登録したキャラクターは除外
                if (detectModel.IsFavoriteCharacter(candidate))
                {
                    continue;
                }

                // 自動選択を設定していない場合
                if (!this.config.EnableAutoBanishment)
                {
                    continue;
                }

                // 強化付きキャラクターを設定していない場合&キャラクターにEXPがある場合
                if (this.config.IncludeEnhancedCharacters == false && candidate.CharacterExp > 0)
                {
                    continue;
                }

                // 進化キャラを設定していない場合&キャラクターが進化している場合
                if (this.config.IncludeEvolvedCharacters == false && candidate.IsEvolved == true)
                {
                    continue;
                }

                // 開花、特性継承したキャラを設定していない場合&キャラクターが開花、特性継承している場合
                bool haveAnyHavingTraitsCharacters = candidate.TraitModel.InheritedTraits.Count > 0 || candidate.TraitModel.InnateTraits.Count > 0;
                if (this.config.IncludeHavingTraitsCharacters == false && haveAnyHavingTraitsCharacters == true)
                {
                    continue;
                }

                // 強化素材を設定していない場合&強化素材の場合
                if (!this.config.IncludeEnhancementCharacters && candidate.IsAttribute(CharacterAttributeModel.Types.Material))
                {
                    continue;
                }

                // アサリン以下を除外するのはアサリン以外キャラの場合
                if (this.config.MaxRarity < candidate.Rarity && !candidate.IsAttribute(CharacterAttributeModel.Types.Money))
                {
                    continue;
                }

                results.Add(candidate);
            }

            return results;
        }

        private void SortUserCharacters(List<UserCharacterModel> userCharacters)
        {
            // List.Sort is not stable, so characters equal on every key below can come out in any
            // order.
            userCharacters.Sort((UserCharacterModel a, UserCharacterModel b) =>
            {
                // 最優先でアサリンにする。他のキャラの売却値次第で、アサリンの方が多い場合がある。
                if (a.IsAttribute(CharacterAttributeModel.Types.Money) && !b.IsAttribute(CharacterAttributeModel.Types.Money))
                {
                    return -1;
                }
                if (!a.IsAttribute(CharacterAttributeModel.Types.Money) && b.IsAttribute(CharacterAttributeModel.Types.Money))
                {
                    return 1;
                }

                var result = 0;

                // レアリティの昇順
                result = a.Rarity.CompareTo(b.Rarity);
                if(result != 0) return result;

                // 売却値の昇順
                var earnMoneyA = BanishmentModel.GetEarnMoney(a);
                var earnMoneyB = BanishmentModel.GetEarnMoney(b);
                result = earnMoneyA.CompareTo(earnMoneyB);
                if (result != 0) return result;

                // 登録タイミング順
                result = a.CreatedAt.CompareTo(b.CreatedAt);

                return result;
            });
        }

        private List<UserCharacterModel> ChopUserCharacters(List<UserCharacterModel> userCharacters)
        {
            // まずは全部のレアリティ区間で間引かれたキャラ一覧を作る
            var characterResults = new List<UserCharacterModel>();

            // レアリティ区間ごとにキャラリストを作る
            var groupedUserCharactersList = new List<List<UserCharacterModel>>();
            // One bucket per boundary, indexed like rarityBoundaries.
            for (int i = 0; i < this.rarityBoundaries.Count; i++)
            {
                groupedUserCharactersList.Add(new List<UserCharacterModel>());
            }

            // レアリティ区間ごとにキャラを分ける
            foreach (var userCharacter in userCharacters)
            {
                int index = CalcCharacterGroup(userCharacter);
                groupedUserCharactersList[index].Add(userCharacter);
            }

            // レアリティ区間とグループごとに、売却キャラリストを作る
            var userCharactersMap = new Dictionary<int, Dictionary<int, List<UserCharacterModel>>>();
            for (int i = 0; i < groupedUserCharactersList.Count; i++)
            {
                userCharactersMap.Add(i, new Dictionary<int, List<UserCharacterModel>>());
            }

            List<UserCharacterModel> groupUserCharacters = null;

            // 指定数のキャラごとに売却キャラリストの格納場所を変える
            int nextUserCharacterGroup = 1;

            // 売却キャラリストの格納場所を作る関数
            Action<int> createGroup = (rarityBoundaryIndex) =>
            {
                groupUserCharacters = null;
                if (this.targetGroupMax >= nextUserCharacterGroup)
                {
                    groupUserCharacters = new List<UserCharacterModel>();
                    userCharactersMap[rarityBoundaryIndex].Add(nextUserCharacterGroup, groupUserCharacters);
                    nextUserCharacterGroup++;
                }
            };

            // レアリティ区間の一番高い値から、順に売却キャラリストに入れていく
            for (int index = groupedUserCharactersList.Count - 1; index >= 0; index--)
            {
                var groupedUserCharacters = groupedUserCharactersList[index];

                // キャラクターが存在しない場合
                if (groupedUserCharacters.Count == 0)
                {
                    continue;
                }

                // 売却キャラクターリストを作る
                createGroup(index);
                // The cap was reached in an earlier band, so the remaining bands are skipped.
                if (groupUserCharacters == null)
                {
                    break;
                }

                foreach (var userCharacter in groupedUserCharacters)
                {
                    characterResults.Add(userCharacter);
                    groupUserCharacters.Add(userCharacter);
                    // Example: with targetCountPerGroup 2 and targetGroupMax 2 and one band of
                    // five, group 1 gets c1 and c2, group 2 gets c3 and c4, then no group 3 can
                    // open and c5 is left out. A group that fills on the band's last character
                    // still opens a new group, which stays empty in the map.
                    if (groupUserCharacters.Count >= this.targetCountPerGroup)
                    {
                        // 指定数入ったので新しいリストを作る
                        createGroup(index);
                        if (groupUserCharacters == null)
                        {
                            // Ends only this band; the outer loop then meets the null check after
                            // createGroup at the next non-empty band and stops too.
                            break;
                        }
                    }
                }
            }

            this.UserCharactersMap = userCharactersMap;

            return characterResults;
        }

        /// <summary>
        /// Returns the index of the first boundary at or below the rarity. With [5, 3, 1], rarity 6
        /// gives 0, rarity 4 gives 1 and rarity 2 gives 2.
        /// </summary>
        private int CalcCharacterGroup(UserCharacterModel userCharacter)
        {
            int count = 0;
            foreach (var rarityBoundary in this.rarityBoundaries)
            {
                if (rarityBoundary <= userCharacter.Rarity)
                {
                    break;
                }
                count++;
            }
            return count;
        }

        /// <summary>
        /// Debug text with one line per character giving band index, boundary value, group number
        /// and rarity; empty groups add no line, and a null map gives only the header.
        /// </summary>
        public string DumpUserCharactersMap()
        {
            var result = "BanishmentConfiguredAutoTargetSelectionStrategy.UserCharacterMap:";

            if (this.UserCharactersMap == null)
            {
                return result;
            }

            var messages = new List<string>();
            foreach (var kv1 in this.UserCharactersMap)
            {
                int rarityBoundaryIndex = kv1.Key;
                var rarityBoundary = this.rarityBoundaries[rarityBoundaryIndex];
                var groups = kv1.Value;
                foreach (var kv2 in groups)
                {
                    int group = kv2.Key;
                    var userCharacters = kv2.Value;
                    foreach (var userCharacter in userCharacters)
                    {
                        var message = String.Format("RarityBoundaryIndex={0}, RarityBoundary={1}, Group={2}, UserCharacter={3}, Rarity={4}",
                            rarityBoundaryIndex, rarityBoundary, group, userCharacter.ToString(), userCharacter.Rarity);
                        messages.Add(message);
                    }
                }
            }

            result += "\n" + String.Join("\n", messages.ToArray());

            return result;
        }
    }
}
