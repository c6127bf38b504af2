/*
 * Reads gacha master tables and cached per-player data to answer what the gacha screens show:
 * which banners are live for this player, which ProductLabel and SakashoProductLabel a button
 * resolves to, prices, affordable draw counts, box contents and the result movie style. The
 * constructor loads five master DAOs once and derives two caches from them: a gold fluctuation
 * cycle length per class, and cumulative rate bands for movie lotteries. ReInitialize rebuilds
 * both after the master data changes. Most lookups go from a banner to its class and group key,
 * then to GachaProductFluctuationsMaster rows, then to GachaProductDao rows fetched from the DAO
 * registry on each call. Purchase counters, results and box state are read from shared DAO or
 * HeapManager storage rather than kept in this object.
 */
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Landetix.Dao.MasterData;
using Landetix.Dao.MutableDao;
using Landetix.Model.Inventory;
using Landetix.Model.Item;
using Landetix.TransactionObject;
using TeldaRel.Localize;
using TeldaRel.Transaction;
using Landetix.HadoopLogs;
using UnityEngine;
using Landetix.Model.Identification;
using Landetix.Model.Character;

namespace Landetix.Model.Gacha
{
    using Identification = Landetix.Dao.MasterData.Identification;

    /// <summary>
    /// Holds no per-draw state of its own; the two derived caches are only valid for the master
    /// data seen by the last Initialize run.
    /// </summary>
    public class GachaModel
    {
        /// <summary>
        /// ゴールドガチャの初めてのガチャのチュートリアルのキーです(クリスタル消費があったら、GemGachaGroupKeyForFirstGemGachaを使う )。
        /// </summary>
        public const int GoldGachaGroupKeyForTutorial = 10001;
        
        /// <summary>
        /// クリスタルガチャの初めてのガチャのチュートリアルのキーです。 
        /// </summary>
        public const int GemGachaGroupKeyForFirstGemGacha = 20001;
        
        
        /// <summary>
        /// マスターブック画面表示出来る対象カードが無いキーです。
        /// </summary>
        public const string NoFeaturedContentID = "0";

        /// <summary>
        /// The lot product types asked of the server; each product read back carries it as its ProductType.
        /// </summary>
        public enum ProductTypeID
        {
            /// <summary>
            /// BOX_GACHA and GACHA take their values from ProductType, so a cast between the two
            /// enums keeps the same product kind.
            /// </summary>
            BOX_GACHA = ProductType.Box,
            GACHA = ProductType.Normal,
        }

        /// <summary>
        /// One lottery table per currency and rarity, built by StoreMovieLotteryDataByType and
        /// consumed by DrawGachaMovieStyleLots.
        /// </summary>
        private struct MovieLotteryData
        {
            public uint rarity;
            /// <summary>
            /// Sum of every Rate for this currency and rarity; the random draw spans from 0 up to
            /// this value.
            /// </summary>
            public uint rateTotal;
            /// <summary>
            /// Descending boundaries: the total first, then the total minus each rate in
            /// descending-rate order, ending at 0. Row i owns the half-open band from element i+1
            /// up to element i.
            /// </summary>
            public List<uint> rateBoundaryValueList;
        }

        /// <summary>
        /// Master DAOs fetched in Initialize; every lookup below reads through these references
        /// until ReInitialize fetches them again.
        /// </summary>
        private GachaPortalBannerMaster gachaPortalBannerMaster;
        private GachaProductFluctuationsMaster gachaProductFluctuationsMaster;
        private GachaCampaignBannerMaster gachaCampaignBannerMaster;
        private GachaFeatureCharacterMaster gachaFeatureCharacterMaster;
        private GachaResultMovieLotteryMaster gachaResultMovieLotteryMaster;
        /// <summary>
        /// Keyed by currency, then one MovieLotteryData per distinct rarity; cleared and refilled
        /// by StoreMovieLotteryData.
        /// </summary>
        private Dictionary<CurrencyType, List<MovieLotteryData>> gachaMovieLotteryData = new Dictionary<CurrencyType, List<MovieLotteryData>>();

        /// <summary>
        /// 特撰ガチャを表示する回数。
        /// </summary>
        private Dictionary<uint, int> goldGachaFluctuationsPurchaseTimes = new Dictionary<uint, int>();

        /// <summary>
        /// Guards Initialize so construction loads the data once; ReInitialize clears it to force a
        /// reload.
        /// </summary>
        private bool isInitialized = false;

        /// <summary>
        /// コンストラクター。データ初期化をします。
        /// </summary>
        public GachaModel()
        {
            Initialize();
        }

        /// <summary>
        /// データ初期化します。
        /// </summary>
        private void Initialize()
        {
            // Returns early so a repeat call keeps the existing caches; ReInitialize is the only
            // shown path that clears the flag first.
            if (this.isInitialized)
            {
                return;
            }

            // The masters must be assigned before the cache building below, because
            // GetValidPeriodPortalBanner and StoreMovieLotteryData read these fields.
            this.gachaPortalBannerMaster = TeldaRel.Transaction.Dao.GetInstance<GachaPortalBannerMaster>();
            this.gachaProductFluctuationsMaster = TeldaRel.Transaction.Dao.GetInstance<GachaProductFluctuationsMaster>();
            this.gachaFeatureCharacterMaster = TeldaRel.Transaction.Dao.GetInstance<GachaFeatureCharacterMaster>();
            this.gachaResultMovieLotteryMaster = TeldaRel.Transaction.Dao.GetInstance<GachaResultMovieLotteryMaster>();
            this.gachaCampaignBannerMaster = TeldaRel.Transaction.Dao.GetInstance<GachaCampaignBannerMaster>();

            // Cleared first so classes whose banners have left their period since the last run do
            // not keep stale cycle lengths.
            this.goldGachaFluctuationsPurchaseTimes.Clear();
            // Only gold banners in their valid period feed the cycle table; the call returns null
            // when none are valid, which leaves the table empty.
            var entries = GetValidPeriodPortalBanner(CurrencyType.Gold);
            if (entries != null)
            {
                foreach (GachaPortalBannerMasterEntry entry in entries)
                {
                    // Only the first GoldFluctuation row per class is used, and its
                    // PurchaseTimes becomes the cycle length for that class.
                    GachaProductFluctuationsMasterEntry productEntry = this.gachaProductFluctuationsMaster.GetFirstMatchedEntry<GachaProductFluctuationsMasterEntry>(
                        delegate(GachaProductFluctuationsMasterEntry obj) { return (obj.Class == entry.Class && obj.ProductLabel == ProductLabel.GoldFluctuation); });

                    if (productEntry != null)
                    {
                        // The table maps a gold class to the PurchaseTimes of its first
                        // GoldFluctuation row. Several banners of one class resolve to that same
                        // first row, so repeated writes store the same value.
                        goldGachaFluctuationsPurchaseTimes[productEntry.Class] = productEntry.PurchaseTimes;
                    }
                }
            }

            // Rebuilt on every initialization so the lottery bands match the current
            // GachaResultMovieLotteryMaster rows.
            this.StoreMovieLotteryData();
            isInitialized = true;
        }

        /// <summary>
        /// ガチャデータ（マスターテータ、キャッシュデータ）を再初期化する。
        /// </summary>
        public void ReInitialize()
        {
            isInitialized = false;
            this.Initialize();
        }

        private void StoreMovieLotteryData()
        {
            // Cleared before refilling because the loop below uses Dictionary.Add, which throws on
            // a key that is already present.
            this.gachaMovieLotteryData.Clear();

            // Casts 0 through the count of CurrencyType names minus one to the enum, so the keys
            // cover every currency only while the enum values run contiguously from 0. Each
            // currency gets a list even when it has no lottery rows.
            for (int i = 0; i < Enum.GetNames(typeof(CurrencyType)).Length; ++i)
            {
                this.gachaMovieLotteryData.Add((CurrencyType)i, new List<MovieLotteryData>());
                this.StoreMovieLotteryDataByType((CurrencyType)i);
            }
        }

        private void StoreMovieLotteryDataByType(CurrencyType currencyType)
        {
            List<GachaResultMovieLotteryMasterEntry> entryList =
                this.gachaResultMovieLotteryMaster.GetAllMatchedEntry<GachaResultMovieLotteryMasterEntry>(delegate(GachaResultMovieLotteryMasterEntry obj) { return obj.CurrencyType == currencyType; });

            // Collects distinct rarities in first-seen order, so a rarity with several rows yields
            // a single MovieLotteryData.
            List<uint> rarityList = new List<uint>();
            foreach (GachaResultMovieLotteryMasterEntry entry in entryList)
            {
                if (!rarityList.Contains(entry.Rarity))
                {
                    rarityList.Add(entry.Rarity);
                }
            }

            for (int i = 0; i < rarityList.Count; ++i)
            {
                MovieLotteryData movieLotteryData = new MovieLotteryData();
                movieLotteryData.rarity = rarityList[i];

                // Queries the master again for this currency and rarity to get the rows whose
                // rates make up the table.
                var sortedEntryList = this.gachaResultMovieLotteryMaster.GetAllMatchedEntry<GachaResultMovieLotteryMasterEntry>(
                    delegate(GachaResultMovieLotteryMasterEntry obj) { return obj.CurrencyType == currencyType && obj.Rarity == rarityList[i]; });

                // Sorts by Rate, descending. DrawGachaMovieStyleLots sorts its own query the same
                // way, which keeps band index i aligned with the same row in both lists.
                sortedEntryList.Sort((entryA, entryB) => entryB.Rate.CompareTo(entryA.Rate));

                foreach (GachaResultMovieLotteryMasterEntry entry in sortedEntryList)
                {
                    movieLotteryData.rateTotal += entry.Rate;
                }

                // Worked example: rates 50, 30 and 20 give rateTotal 100 and boundaries 100, 50,
                // 20, 0. The 50 row then owns [50,100), the 30 row [20,50) and the 20 row [0,20).
                uint carryData = movieLotteryData.rateTotal;
                movieLotteryData.rateBoundaryValueList = new List<uint>();
                movieLotteryData.rateBoundaryValueList.Add(carryData);
                foreach (GachaResultMovieLotteryMasterEntry entry in sortedEntryList)
                {
                    // The subtraction cannot go below zero because carryData starts at the sum of
                    // exactly these rates.
                    carryData -= entry.Rate;
                    movieLotteryData.rateBoundaryValueList.Add(carryData);
                }

                this.gachaMovieLotteryData[currencyType].Add(movieLotteryData);
            }
        }

        /// <summary>
        /// 期限中の「GachaPortalBannerMaster」のデータを取得する。
        /// </summary>
        public List<GachaPortalBannerMasterEntry> GetValidPeriodPortalBanner()
        {
            // Tracks classes already claimed. HashSet.Add returns false for a repeat, so only the
            // first valid-period row of each class, in master order, is considered.
            HashSet<uint> addedClass = new HashSet<uint>();
            IdentificationModel identificationModel = ModelFacade.Get<IdentificationModel>();

            List<GachaPortalBannerMasterEntry> entries = new List<GachaPortalBannerMasterEntry>();
            this.gachaPortalBannerMaster.ForEachEntry<GachaPortalBannerMasterEntry>((entry) =>
            {
                // The class is claimed before the identification test. If the first valid row of a
                // class targets beginners and the player is not one, later valid rows of that
                // class are still skipped.
                if (entry.IsValidPeriod && addedClass.Add(entry.Class))
                {
                    // Normal rows always pass; beginner and returner rows pass only when
                    // IdentificationModel reports the player in that state.
                    if (entry.Identification == Identification.Normal)
                    {
                        entries.Add(entry);
                    }
                    else if (entry.Identification == Identification.Beginner && identificationModel.IsBeginner)
                    {
                        entries.Add(entry);
                    }
                    else if (entry.Identification == Identification.Returner && identificationModel.IsReturner)
                    {
                        entries.Add(entry);
                    }
                }
            });

            // Returns null rather than an empty list, so callers must test for null.
            if (entries.Count == 0)
            {
                Debug.LogWarning("ガチャバナーマスター「GachaPortalBannerMaster」には期限内のデータが設定されておりません。");
                return null; // 設定されておりません。
            }

            // Ascending SortID gives the display order; rows with equal SortID have no guaranteed
            // order because List.Sort is unstable.
            entries.Sort((entryA, entryB) => entryA.SortID.CompareTo(entryB.SortID));

            return entries;
        }

        /// <summary>
        /// Unlike the parameterless overload, keeps every valid-period row, applies no class dedupe
        /// or identification filter, and does not sort.
        /// </summary>
        public List<GachaPortalBannerMasterEntry> GetAllValidPeriodPortalBanner()
        {
            List<GachaPortalBannerMasterEntry> returnValue = this.gachaPortalBannerMaster.GetAllMatchedEntry<GachaPortalBannerMasterEntry>(
                delegate(GachaPortalBannerMasterEntry obj) { return (obj.IsValidPeriod); });

            // Also returns null on an empty result, after logging a warning.
            if (returnValue.Count == 0)
            {
                Debug.LogWarning("ガチャバナーマスター「GachaPortalBannerMaster」には期限内のデータが設定されておりません。");
                return null; // 設定されておりません。
            }

            return returnValue;
        }

        /// <summary>
        /// 期限中の「GachaPortalBannerMaster」のデータを取得する。
        /// </summary>
        public List<GachaPortalBannerMasterEntry> GetValidPeriodPortalBanner(CurrencyType currencyType)
        {
            // Filters on period and currency only, with no identification check, then sorts by
            // ascending SortID.
            List<GachaPortalBannerMasterEntry> returnValue =
                this.gachaPortalBannerMaster.GetAllMatchedEntry<GachaPortalBannerMasterEntry>(
                    delegate(GachaPortalBannerMasterEntry obj) { return (obj.IsValidPeriod && obj.CurrencyType == currencyType); });

            if (returnValue.Count == 0)
            {
                Debug.LogWarning("ガチャバナーマスター「GachaPortalBannerMaster」には期限内のデータが設定されておりません。( CurrencyType : " + currencyType + " )");
                return null; // 設定されておりません。
            }

            returnValue.Sort((entryA, entryB) => entryA.SortID.CompareTo(entryB.SortID));

            return returnValue;
        }


        /// <summary>
        /// 期限中の「GachaPortalBannerMaster」のデータを取得する。
        /// </summary>
        public List<GachaPortalBannerMasterEntry> GetValidPeriodPortalBanner(uint gachaClass)
        {
            // Returns every valid-period row for the class in master order, unsorted, or null with
            // a warning when none match.
            List<GachaPortalBannerMasterEntry> entries =
                this.gachaPortalBannerMaster.GetAllMatchedEntry<GachaPortalBannerMasterEntry>(
                    delegate(GachaPortalBannerMasterEntry obj) { return (obj.IsValidPeriod && obj.Class == gachaClass); });

            if (entries.Count == 0)
            {
                Debug.LogWarning("ガチャバナーマスター「GachaPortalBannerMaster」には期限内のデータが設定されておりません。( Class : " + gachaClass + " )");
                return null; // 設定されておりません。
            }

            return entries;
        }

        /// <summary>
        /// IDで「GachaPortalBannerMaster」のデータを取得する。
        /// </summary>
        public GachaPortalBannerMasterEntry GetPortalBannerByID(uint id)
        {
            // Ignores the valid period, so an expired banner is still found by ID; null when no
            // row has the ID.
            GachaPortalBannerMasterEntry entry = this.gachaPortalBannerMaster.GetFirstMatchedEntry<GachaPortalBannerMasterEntry>(
                delegate(GachaPortalBannerMasterEntry obj) { return (obj.ID == id); });

            return entry;
        }

        public string GetGlobalMenuMessage(Identification identification)
        {
            // Gathers valid-period rows aimed at the requested identification; whether the player
            // actually is a beginner or returner is not checked here.
            List<GachaPortalBannerMasterEntry> returnValue = this.gachaPortalBannerMaster.GetAllMatchedEntry<GachaPortalBannerMasterEntry>(
                delegate(GachaPortalBannerMasterEntry obj)
                {
                    return (obj.IsValidPeriod && obj.Identification == identification);
                });

            if (returnValue == null || returnValue.Count == 0)
            {
                return string.Empty;
            }

            // Beginner and returner take the first row in master order and return its message as
            // is, even when it is empty.
            if (identification == Identification.Beginner || identification == Identification.Returner)
            {
                return returnValue[0].GlobalMenuMessage;
            }

            // Normal rows are ordered newest StartTime first, so the most recently started banner
            // with a non-empty message wins; if every message is empty the result is string.Empty.
            returnValue.Sort((entryA, entryB) => entryB.StartTime.CompareTo(entryA.StartTime));

            foreach (GachaPortalBannerMasterEntry entry in returnValue)
            {
                if (!string.IsNullOrEmpty(entry.GlobalMenuMessage))
                {
                    return entry.GlobalMenuMessage;
                }
            }

            return string.Empty;
        }
        
        public bool IsGachaInThePeriod(Identification identification)
        {
            // First step: at least one valid-period row must target the identification, or the
            // answer is false.
            List<GachaPortalBannerMasterEntry> returnValue = this.gachaPortalBannerMaster.GetAllMatchedEntry<GachaPortalBannerMasterEntry>(
                delegate(GachaPortalBannerMasterEntry obj)
                {
                    return (obj.IsValidPeriod && obj.Identification == identification);
                });


            if (returnValue == null || returnValue.Count == 0)
            {
                return false;
            }


            IdentificationModel identificationModel = ModelFacade.Get<IdentificationModel>();

            // Second step: beginner and returner banners also need the player to be in that state,
            // while a normal banner needs nothing more.
            if (identification == Identification.Beginner && identificationModel.IsBeginner)
            {
                return true;
            }

            if (identification == Identification.Returner && identificationModel.IsReturner)
            {
                return true;
            }


            if (identification == Identification.Normal)
            {
                return true;
            }

            // Reached for a beginner or returner banner when the player is not in that state, or
            // for any other Identification value.
            return false;
        }

        /// <summary>
        /// 期限中の「GachaPortalBannerMaster」のデータをグループキーで取得する。
        /// </summary>
        public GachaPortalBannerMasterEntry GetPortalBannerByGroupKey(int groupKey)
        {
            // Returns the first valid-period row with the group key in master order, or null when
            // none match.
            GachaPortalBannerMasterEntry entry = this.gachaPortalBannerMaster.GetFirstMatchedEntry<GachaPortalBannerMasterEntry>(
                delegate(GachaPortalBannerMasterEntry obj) { return (obj.IsValidPeriod && obj.GroupKey == groupKey); });

            return entry;
        }

        /// <summary>
        /// 期限中のBOXガチャバナーのデータを取得する。
        /// </summary>
        public GachaPortalBannerMasterEntry GetBoxGachaPortalBannerByClass(uint gachaClass)
        {
            // Only rows whose ProductType is Box match, so a normal banner of the same class is
            // never returned here.
            GachaPortalBannerMasterEntry entry = this.gachaPortalBannerMaster.GetFirstMatchedEntry<GachaPortalBannerMasterEntry>(
                delegate(GachaPortalBannerMasterEntry obj) { return (obj.IsValidPeriod && obj.ProductType == ProductType.Box && obj.Class == gachaClass); });

            return entry;
        }

        public List<GachaPortalBannerMasterEntry> GetPortalBannerForTutorial()
        {
            // Holds at most two entries, the gold tutorial banner and then the first gem gacha
            // banner; a banner that is not in its period is left out.
            List<GachaPortalBannerMasterEntry> returnValue = new List<GachaPortalBannerMasterEntry>();

            GachaPortalBannerMasterEntry goldGacha = GetPortalBannerByGroupKey(GoldGachaGroupKeyForTutorial);
            if (goldGacha != null)
            {
                returnValue.Add(goldGacha);
            }

            GachaPortalBannerMasterEntry gemGacha = GetPortalBannerByGroupKey(GemGachaGroupKeyForFirstGemGacha);
            if (gemGacha != null)
            {
                returnValue.Add(gemGacha);
            }

            return returnValue;
        }


        public bool IsTutorialGoldGachaBanner(GachaPortalBannerMasterEntry entry)
        {
            // Compares only GroupKey; the banner's period and currency are not checked.
            if (entry.GroupKey == GoldGachaGroupKeyForTutorial)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Gem banners use the multi-draw label when one resolves for this class, and the plain gem
        /// gacha otherwise. Currencies not listed keep the GemOne default.
        /// </summary>
        public int GetSakashoProductLabel(GachaPortalBannerMasterEntry portalBannerEntry)
        {
            // GemOne is the fallback for any currency the branches below do not list.
            GachaType gachaType = GachaType.GemOne;
            if (portalBannerEntry.CurrencyType == CurrencyType.Gem)
            {
                // Probes whether a GemTen label resolves for this class and the player's purchase
                // count; (ProductLabel)(-1) is the no-match value from GetProductLabel(uint,
                // GachaType).
                var productLabel = GetProductLabel(portalBannerEntry.Class, GachaType.GemTen);
                if (productLabel == (ProductLabel)(-1))
                {
                    gachaType = GachaType.GemOne;
                }
                else
                {
                    gachaType = GachaType.GemTen;
                }
            }
            else if (portalBannerEntry.CurrencyType == CurrencyType.Gold)
            {
                gachaType = GachaType.Gold;
            }
            else if (portalBannerEntry.CurrencyType == CurrencyType.Ticket || portalBannerEntry.CurrencyType == CurrencyType.TimeLimitedTicket)
            {
                gachaType = GachaType.Ticket;
            }


            // Resolves again for the chosen GachaType. GetProductLabel returns a plain
            // ProductLabel, so this nullable always has a value and .Value does not throw; a -1
            // label is passed on as is.
            ProductLabel? myProductLabel = GetProductLabel(portalBannerEntry.Class, gachaType);

            // Maps the class and label to a SakashoProductLabel. The result is 0 when no
            // fluctuation row pairs them, which is what a -1 label gives unless some row carries
            // it.
            int returnValue = GetSakashoProductLabel(portalBannerEntry.Class, myProductLabel.Value);

            return returnValue;
        }

        public int GetSakashoProductLabelForGoldGachaTutorial()
        {
            // Uses the fixed GoldFirst label rather than GetProductLabel, and returns 0 when the
            // tutorial banner is not in its period.
            GachaPortalBannerMasterEntry entry = GetPortalBannerByGroupKey(GoldGachaGroupKeyForTutorial);

            if (entry == null)
            {
                return 0;
            }

            return GetSakashoProductLabel(entry.Class, ProductLabel.GoldFirst);
        }

        public List<GachaProductFluctuationsMasterEntry> GetProduct(uint gachaClass, int groupKey)
        {
            // Returns all fluctuation rows for one banner's class and group key; IsProductsExist,
            // GetProductsQuantity and the time-limited ticket rarity all build on it.
            List<GachaProductFluctuationsMasterEntry> productEntries =
                gachaProductFluctuationsMaster.GetAllMatchedEntry<GachaProductFluctuationsMasterEntry>(
                    delegate(GachaProductFluctuationsMasterEntry obj) { return (obj.Class == gachaClass && obj.GroupKey == groupKey); });
            
            return productEntries;
        }

        public GachaProductFluctuationsMasterEntry GetProduct(int sakashoProductLabel)
        {
            // Returns the first fluctuation row with the given SakashoProductLabel, or null;
            // SendGachaLog uses it to find a box product's class.
            GachaProductFluctuationsMasterEntry productEntry = gachaProductFluctuationsMaster.GetFirstMatchedEntry<GachaProductFluctuationsMasterEntry>(
                delegate(GachaProductFluctuationsMasterEntry obj) { return obj.SakashoProductLabel == sakashoProductLabel; });

            return productEntry;
        }

        public ProductLabel GetProductLabelBySakashoProductLabel(int sakashoProductLabel)
        {
            // Same lookup as GetProductLabel(int), but returns the label directly instead of a
            // nullable.
            GachaProductFluctuationsMasterEntry productEntry = gachaProductFluctuationsMaster.GetFirstMatchedEntry<GachaProductFluctuationsMasterEntry>(
                delegate(GachaProductFluctuationsMasterEntry obj) { return obj.SakashoProductLabel == sakashoProductLabel; });

            return productEntry.ProductLabel;
        }

        public CurrencyType? GetCurrencyTypeBySakashoProductLabel(int sakashoProductLabel)
        {
            // Goes from the SakashoProductLabel to its fluctuation row, then to the first banner
            // of that row's class; neither lookup checks a valid period. Returns null when either
            // step finds nothing.
            GachaProductFluctuationsMasterEntry productEntry = gachaProductFluctuationsMaster.GetFirstMatchedEntry<GachaProductFluctuationsMasterEntry>(
                delegate(GachaProductFluctuationsMasterEntry obj) { return obj.SakashoProductLabel == sakashoProductLabel; });

            if (productEntry == null)
                return null;

            GachaPortalBannerMasterEntry portalBannerEntry =
                gachaPortalBannerMaster.GetFirstMatchedEntry<GachaPortalBannerMasterEntry>(
                    delegate(GachaPortalBannerMasterEntry obj) { return obj.Class == productEntry.Class; });

            if (portalBannerEntry == null)
                return null;

            return portalBannerEntry.CurrencyType;
        }

        public CurrencyType GetCurrencyTypeByGachaType(GachaType gachaType)
        {
            // Uses the first fluctuation row of the GachaType, then the first banner of its class,
            // so the answer comes from whichever class appears first in master order.
            GachaProductFluctuationsMasterEntry productEntry = gachaProductFluctuationsMaster.GetFirstMatchedEntry<GachaProductFluctuationsMasterEntry>(
                delegate(GachaProductFluctuationsMasterEntry obj) { return (obj.GachaType == gachaType); });

            GachaPortalBannerMasterEntry portalBannerEntry = gachaPortalBannerMaster.GetFirstMatchedEntry<GachaPortalBannerMasterEntry>(
                delegate(GachaPortalBannerMasterEntry obj) { return obj.Class == productEntry.Class; });

            return portalBannerEntry.CurrencyType;
        }

        public GachaType GetGachaTypeBySakashoProductLabel(int sakashoProductLabel)
        {
            GachaProductFluctuationsMasterEntry productEntry = gachaProductFluctuationsMaster.GetFirstMatchedEntry<GachaProductFluctuationsMasterEntry>(
                delegate(GachaProductFluctuationsMasterEntry obj) { return obj.SakashoProductLabel == sakashoProductLabel; });

            return productEntry.GachaType;
        }

        public uint GetGachaPriceBySakashoProductLabel(int sakashoProductLabel)
        {
            // Reads GachaProductDao, the product table kept apart from the masters, on each call.
            // The result is 0 when no product has the label, which GetCanPurchaseGachaTimes treats
            // as not purchasable.
            GachaProductDao gachaProductMaster = TeldaRel.Transaction.Dao.GetInstance<GachaProductDao>();
            GachaProductDaoEntry gachaProductEntry
                = gachaProductMaster.GetFirstMatchedEntry<GachaProductDaoEntry>(
                    delegate(GachaProductDaoEntry obj) { return obj.SakashoProductLabel == sakashoProductLabel; });

            if (gachaProductEntry == null)
            {
                return 0;
            }
            
            return gachaProductEntry.Price;
        }

        public string[] GetItemSetNameBySakashoProductLabel(int sakashoProductLabel)
        {
            GachaProductDao gachaProductMaster = TeldaRel.Transaction.Dao.GetInstance<GachaProductDao>();
            GachaProductDaoEntry gachaProductEntry = 
                gachaProductMaster.GetFirstMatchedEntry<GachaProductDaoEntry>(
                    delegate(GachaProductDaoEntry obj) { return obj.SakashoProductLabel == sakashoProductLabel; });

            if (gachaProductEntry == null)
            {
                return null;
            }

            // Products paid in anything but Ticket or TimeLimitedTicket return the entry's own
            // ItemSetName.
            if (gachaProductEntry.CurrencyID != CurrencyID.Ticket && gachaProductEntry.CurrencyID != CurrencyID.TimeLimitedTicket)
            {
                return gachaProductEntry.ItemSetName;
            }

            // チケットの場合、同じグループのItemSetNameを収集。
            List<string> returnValue = new List<string>();

            // Ticket products merge the item sets of every product that shares the group key,
            // keeping each name once in first-seen order. For example, {A,B} and {B,C} give A, B,
            // C.
            List<GachaProductDaoEntry> relatedProductEntries = gachaProductMaster.GetAllMatchedEntry<GachaProductDaoEntry>(
                delegate(GachaProductDaoEntry obj) { return obj.GroupKey == gachaProductEntry.GroupKey; });

            relatedProductEntries.ForEach(delegate(GachaProductDaoEntry entry)
            {
                foreach (string itemSetName in entry.ItemSetName)
                {
                    if (!returnValue.Contains(itemSetName))
                    {
                        returnValue.Add(itemSetName);
                    }
                }
            });

            return returnValue.ToArray();
        }

        public int GetGroupKeyBySakashoProductLabel(int sakashoProductLabel)
        {
            // Supplies the GroupKey that IncreaseLotProductBoughtQuantity needs to find the
            // purchase counter.
            GachaProductDao gachaProductMaster = TeldaRel.Transaction.Dao.GetInstance<GachaProductDao>();
            GachaProductDaoEntry gachaProductEntry = gachaProductMaster.GetFirstMatchedEntry<GachaProductDaoEntry>(
                delegate(GachaProductDaoEntry obj) { return obj.SakashoProductLabel == sakashoProductLabel; });

            return gachaProductEntry.GroupKey;
        }

        public GachaProductDaoEntry GetGachaProductByProductID(int productID)
        {
            GachaProductDao gachaProductMaster = TeldaRel.Transaction.Dao.GetInstance<GachaProductDao>();
            // Returns the first GachaProductDao row with the ProductID, or null when none has it.
            GachaProductDaoEntry gachaProductEntry = gachaProductMaster.GetFirstMatchedEntry<GachaProductDaoEntry>(
                delegate(GachaProductDaoEntry obj)
                {
                    return obj.ProductID == productID;
                });

            return gachaProductEntry;
        }


        public InventoryItemGachaTicket GetTicketInventoryByProductLabel(ProductLabel productLabel)
        {
            // The rarity comes from the label's last decimal digit; InventoryModel.GachaTicket
            // then gives the ticket stock for that rarity.
            uint rarity = GetTicketRarityByProductLabel(productLabel);
            var returnValue = InventoryModel.GachaTicket(rarity);

            return returnValue;
        }

        public uint GetTicketRarityByProductLabel(ProductLabel productLabel)
        {
            // Takes the label's numeric value modulo 10, so a label whose value is 73 gives rarity
            // 3. Callers rely on the last digit of a ticket label being its rarity.
            return (uint)productLabel % 10;
        }

        /// <summary>
        /// キャッシュしてる「ガチャ商品」のデータに、該当の「GachaClass」が存在してるかをチェックする。
        /// </summary>
        public bool IsProductsExist
        {
            get
            {
                // Walks the banners visible to this player, as filtered by the parameterless
                // overload.
                var portalBannerEntrys = GetValidPeriodPortalBanner();

                foreach (var entry in portalBannerEntrys)
                {
                    // Each fluctuation row of the banner must have a counterpart in the product
                    // table for the property to stay true.
                    var gachaProductEntrys = GetProduct(entry.Class, entry.GroupKey);
                    if (gachaProductEntrys == null)
                    {
                        Debug.LogWarning("「GachaProductFluctuationsMaster」には、組「" + entry.Class + "」のデータが設定されておりません。」");
                        return false; // 設定されてない場合False
                    }



                    GachaProductDao gachaProductMaster = TeldaRel.Transaction.Dao.GetInstance<GachaProductDao>();
                    GachaProductDaoEntry gachaProductCacheEntry = null;

                    foreach (var gachaProductEntry in gachaProductEntrys)
                    {
                        // Normal banners must match both group key and SakashoProductLabel; box
                        // products are matched on the label alone.
                        if (entry.ProductType == ProductType.Normal)
                        {
                            gachaProductCacheEntry = gachaProductMaster.GetFirstMatchedEntry<GachaProductDaoEntry>(
                                delegate(GachaProductDaoEntry obj) { return obj.GroupKey == entry.GroupKey && obj.SakashoProductLabel == gachaProductEntry.SakashoProductLabel; });
                        }
                        else if (entry.ProductType == ProductType.Box)
                        {
                            gachaProductCacheEntry = gachaProductMaster.GetFirstMatchedEntry<GachaProductDaoEntry>(
                                delegate(GachaProductDaoEntry obj) { return obj.SakashoProductLabel == gachaProductEntry.SakashoProductLabel; });
                        }


                        // A product that is found but is outside its valid period fails the check
                        // at once, with a warning.
                        if (gachaProductCacheEntry != null && !gachaProductCacheEntry.IsValidPeriod)
                        {
                            Debug.LogWarning("キャッシュしているガチャ商品データ「" + gachaProductCacheEntry.ToString() + "」の期限が過ぎました。");

                            return false; // 設定されてない場合False
                        }

                        // A missing product also fails; both the banner and the fluctuation row
                        // are logged to show which pair broke.
                        if (gachaProductCacheEntry == null)
                        {
                            Debug.LogWarning("「GachaPortalBannerMasterEntry」" + entry.ToString() + "\n上記データはSakashoから取得できていないか、GMToolに登録されておりません。");
                            Debug.LogWarning("「GachaProductFluctuationsMasterEntry」" + gachaProductEntry.ToString() + "\n上記データはSakashoから取得できていないか、GMToolに登録されておりません。");


                            return false;
                        }

                    }
                }

               


                // True only after every row of every banner has passed.
                return true;
            }

        }


        /// <summary>
        /// gacha class, gacha typeによる、「ガチャのボタンぽち時、表示」DBを探し、データを返却する。
        /// </summary>
        public List<GachaProductFluctuationsMasterEntry> GetProductFluctuationsMasterEntry(uint gachaClass, GachaType gachaType)
        {
            // Returns all rows for the class and GachaType in master order; GetProductLabel(uint,
            // GachaType) chooses among them.
            List<GachaProductFluctuationsMasterEntry> productEntries =
                gachaProductFluctuationsMaster.GetAllMatchedEntry<GachaProductFluctuationsMasterEntry>(
                    delegate(GachaProductFluctuationsMasterEntry obj) { return (obj.Class == gachaClass && obj.GachaType == gachaType); });

            return productEntries;

        }

        public int GetConsecutiveBySakashoProductLabel(int sakashoProductLabel)
        {
            GachaProductFluctuationsMasterEntry productEntry = gachaProductFluctuationsMaster.GetFirstMatchedEntry<GachaProductFluctuationsMasterEntry>(
                delegate(GachaProductFluctuationsMasterEntry obj) { return obj.SakashoProductLabel == sakashoProductLabel; });

            return productEntry.Consecutive;
        }

        public ProductLabel? GetProductLabel(int sakashoProductLabel)
        {
            // Nullable variant of the lookup: returns null when no fluctuation row carries the
            // SakashoProductLabel.
            GachaProductFluctuationsMasterEntry gachaProductFluctuationsMasterEntry = gachaProductFluctuationsMaster.GetFirstMatchedEntry<GachaProductFluctuationsMasterEntry>(
                delegate(GachaProductFluctuationsMasterEntry obj) { return obj.SakashoProductLabel == sakashoProductLabel; });

            if (gachaProductFluctuationsMasterEntry == null)
            {
                return null;
            }

            return gachaProductFluctuationsMasterEntry.ProductLabel;
        }

        public int GetSakashoProductLabel(uint gachaClass, ProductLabel productLabel)
        {
            // Reverse mapping from class and ProductLabel to SakashoProductLabel. It returns 0 for
            // no match, and several callers treat 0 as absent.
            GachaProductFluctuationsMasterEntry gachaProductFluctuationsMasterEntry
                = gachaProductFluctuationsMaster.GetFirstMatchedEntry<GachaProductFluctuationsMasterEntry>(
                    delegate(GachaProductFluctuationsMasterEntry obj) { return obj.Class == gachaClass && obj.ProductLabel == productLabel; });

            if (gachaProductFluctuationsMasterEntry == null)
            {
                return 0;
            }

            return gachaProductFluctuationsMasterEntry.SakashoProductLabel;
        }

        public List<GachaItemSetRecordDaoEntry> GetGachaItemSetRecordByItemSetName(string itemSetName)
        {
            // The item set record table is stored in HeapManager under
            // SakashoGetLotItemSetRecord.ItemSetRecordKey; null means it has not been stored yet.
            GachaItemSetRecordDao dao = (GachaItemSetRecordDao) HeapManager.Get(SakashoGetLotItemSetRecord.ItemSetRecordKey);
            if (dao == null)
            {
                return null;
            }

            List<GachaItemSetRecordDaoEntry> entryList =
                dao.GetAllMatchedEntry<GachaItemSetRecordDaoEntry>(
                    delegate(GachaItemSetRecordDaoEntry obj) { return obj.ItemSetName == itemSetName; });

            return entryList;
        }

        /// <summary>
        /// 確定枠のアイテムセット名か
        /// </summary>
        /// <param name="itemSetName">string型 例:"N_commit"</param>
        public bool IsAssurableItemSet(string itemSetName)
        {
            // Matches the marker anywhere in the name and is case-sensitive; a null name throws
            // NullReferenceException.
            return itemSetName.Contains("commit");
        }


        public uint MinRarityOfItemSet(string itemSetName)
        {
            // Returns 0 when the record table is not loaded or the set has no records.
            List<GachaItemSetRecordDaoEntry> entryList = GetGachaItemSetRecordByItemSetName(itemSetName);
            if (entryList == null || entryList.Count == 0)
            {
                return 0;
            }

            // Sorts the returned list in place by ascending CharacterID, then reports the rarity
            // of the character with the smallest ID, built through CharacterBuilder.
            entryList.Sort((entryA, entryB) => entryA.CharacterID.CompareTo(entryB.CharacterID));

            CharacterBuilder characterBuilder = new CharacterBuilder();
            CharacterModel character = characterBuilder.BuildByCharacterID(entryList[0].CharacterID);

            return character.Rarity;
        }



        /// <summary>
        /// 期限中の「GachaCampaignBannerMaster」から該当の「GachaClass」のデータを取得する。無い場合は、nullを返却する。
        /// </summary>
        public GachaCampaignBannerMasterEntry GetShowGachaCampaignBanner(uint gachaClass)
        {
            List<GachaCampaignBannerMasterEntry> entries = gachaCampaignBannerMaster.GetAllMatchedEntry<GachaCampaignBannerMasterEntry>(
                delegate(GachaCampaignBannerMasterEntry obj) { return obj.Class == gachaClass && obj.IsValidPeriod; });

            if (entries.Count == 0)
            {
                return null;
            }

            // When several valid campaign banners share a class, the one with the highest ID wins.
            entries.Sort((entryA, entryB) => entryB.ID.CompareTo(entryA.ID));

            return entries[0];
        }


        public List<GachaFeatureCharacterMasterEntry> GetShowFeatureCharacter(uint gachaClass)
        {
            // Returns every valid-period featured character row for the class, unsorted, or an
            // empty list when none match.
            return gachaFeatureCharacterMaster.GetAllMatchedEntry<GachaFeatureCharacterMasterEntry>(
                delegate(GachaFeatureCharacterMasterEntry obj) { return obj.IsValidPeriod && obj.Class == gachaClass; });
        }



        public ProductLabel GetProductLabel(uint gachaClass, GachaType gachaType)
        {
            // Picks the label of the fluctuation row that applies to the player's next purchase of
            // this class and type.
            List<GachaProductFluctuationsMasterEntry> entries = GetProductFluctuationsMasterEntry(gachaClass, gachaType);

            // A single row is returned without checking IsValid or the purchase count.
            if (entries.Count == 1)
            {
                return entries[0].ProductLabel;
            }
            if (entries.Count > 0)
            {

                // All rows of one class and type are taken to share a group key, so the first
                // row's key selects the purchase counter.
                int groupKey = entries[0].GroupKey;
                // After 2 earlier purchases, the rows are tested with 3.
                int purchaseTimes = this.GetLotProductBoughtQuantity(groupKey) + 1; // + 1なのは、ボタンを押した際に、もう購入成功なので、表示適正

                // Rows with the highest PurchaseTimes come first, so among valid rows the one with
                // the largest threshold wins.
                entries.Sort((entryA, entryB) => entryB.PurchaseTimes.CompareTo(entryA.PurchaseTimes));

                // Non-repeating rows take priority; a repeating row is only tried after every
                // non-repeating row fails IsValid.
                foreach (GachaProductFluctuationsMasterEntry entry in entries)
                {
                    if (entry.IsRepeat)
                    {
                        continue;
                    }

                    if (entry.IsValid(purchaseTimes))
                    {
                        return entry.ProductLabel;
                    }
                }
                foreach (GachaProductFluctuationsMasterEntry entry in entries)
                {
                    if (!entry.IsRepeat)
                    {
                        continue;
                    }

                    if (entry.IsValid(purchaseTimes))
                    {
                        return entry.ProductLabel;
                    }
                }
            }

            // (ProductLabel)(-1) is the no-match value;
            // GetSakashoProductLabel(GachaPortalBannerMasterEntry) tests for it.
            return (ProductLabel)(-1);
            
        }

        public int GetProductsQuantity(CurrencyID currencyID)
        {
            int quantity = 0;

            // Gem is the default, so any CurrencyID other than Gold or Ticket, TimeLimitedTicket
            // included, counts gem banners.
            CurrencyType currencyType = CurrencyType.Gem;

            if (currencyID == CurrencyID.Gem)
            {
                currencyType = CurrencyType.Gem;
            }
            else if (currencyID == CurrencyID.Gold)
            {
                currencyType = CurrencyType.Gold;
            }
            else if (currencyID == CurrencyID.Ticket)
            {
                currencyType = CurrencyType.Ticket;
            }
            


            // Returns 0 when the currency has no valid banners.
            List<GachaPortalBannerMasterEntry> entryList = GetValidPeriodPortalBanner(currencyType);

            if (entryList == null)
            {
                return 0;
            }

            foreach (GachaPortalBannerMasterEntry entry in entryList)
            {
                // Counts distinct SakashoProductLabels per banner and sums across banners, so a
                // label shared by two banners counts twice. Rows {101, 102, 101} on one banner add
                // 2.
                List<GachaProductFluctuationsMasterEntry> productFluctuationEntryList = GetProduct(entry.Class, entry.GroupKey);
                List<int> sakashoProductLabelList = new List<int>();

                foreach (GachaProductFluctuationsMasterEntry productFluctuationEntry in productFluctuationEntryList)
                {
                    if (!sakashoProductLabelList.Contains(productFluctuationEntry.SakashoProductLabel))
                    {
                        sakashoProductLabelList.Add(productFluctuationEntry.SakashoProductLabel);
                    }
                }

                quantity += sakashoProductLabelList.Count;
            }



            return quantity;
        }

        public List<GachaResultDaoEntry> GetGachaResult()
        {
            // Returns the results last stored by CacheGachaResult, or null when the DAO is absent.
            GachaResultDao gachaResultDao = TeldaRel.Transaction.Dao.GetInstance<GachaResultDao>();
            if (gachaResultDao != null)
            {
                return gachaResultDao.Entries<GachaResultDaoEntry>();
            }

            return null;
        }

        public void CacheGachaResult(IList gachaResultList)
        {
            // Tags each raw result dictionary with a uniqueID counting from 0 before the DAO is
            // built from the list.
            gachaResultList = AddAddtionalData(gachaResultList, 0);

            GachaResultDao gachaResultDao =
                new GachaResultDao(gachaResultList);

            // Removes any earlier result set under the same key so that the Add stores the new
            // one.
            HeapManager.Remove(gachaResultDao.DictionaryKey);
            HeapManager.Add(gachaResultDao.DictionaryKey, gachaResultDao);


            List<GachaResultDaoEntry> gachaResultEntries = gachaResultDao.Entries<GachaResultDaoEntry>();
            // Flags results whose character UserItemCollectionModelUtility reports as new; the
            // other entries are left as the DAO built them.
            foreach (GachaResultDaoEntry entry in gachaResultEntries)
            {
                if (UserItemCollectionModelUtility.IsNew(InventoryItemType.Character, entry.CharacterID))
                {
                    entry.SetIsNew(true);
                }
            }
        }

        /// <summary>
        /// Changes the given dictionaries in place and returns the same list. Under the IDictionary
        /// contract, Add throws when the key already exists, so a list that already carries
        /// uniqueID cannot be passed again.
        /// </summary>
        private IList AddAddtionalData(IList itemsList, int startUniqueID)
        {
            uint uniqueID = (uint)startUniqueID;

            // Each element must be an IDictionary; otherwise the foreach cast throws
            // InvalidCastException.
            foreach (IDictionary dictionary in itemsList)
            {
                dictionary.Add("uniqueID", uniqueID);
                uniqueID++;
            }

            return itemsList;
        }

        public void SendGachaLog(int productID, CurrencyID currencyID, int quantity)
        {
            GachaProductDao gachaProductMaster = TeldaRel.Transaction.Dao.GetInstance<GachaProductDao>();
            GachaProductDaoEntry gachaEntry =
                gachaProductMaster.GetFirstMatchedEntry<GachaProductDaoEntry>(
                    delegate(GachaProductDaoEntry obj) { return obj.ProductID == productID; });

            // The product's SakashoProductLabel value is cast straight to ProductLabel for the
            // log.
            var productLabel = (ProductLabel)gachaEntry.SakashoProductLabel;

            GachaPortalBannerMasterEntry bannerEntry = null;
            // Normal products find their banner by group key; box products go from the label to
            // the fluctuation row, then to the class's box banner.
            if (gachaEntry.ProductType == ProductType.Normal)
            {
                bannerEntry = GetPortalBannerByGroupKey(gachaEntry.GroupKey);
            }
            else if (gachaEntry.ProductType == ProductType.Box)
            {
                var gachaProductEntry = this.GetProduct(gachaEntry.SakashoProductLabel);
                bannerEntry = GetBoxGachaPortalBannerByClass(gachaProductEntry.Class);
            }


            GachaResultDao resultCacheDao = TeldaRel.Transaction.Dao.GetInstance<GachaResultDao>();
            List<GachaResultDaoEntry> gachaResultCacheEntries = resultCacheDao.Entries<GachaResultDaoEntry>();
            // Logs once per cached result entry, so a result set of ten entries sends ten
            // execution logs. Ticket purchases also send one UseItemLog per entry.
            gachaResultCacheEntries.ForEach(delegate(GachaResultDaoEntry entry)
            {
                GachaExecLog.SendOnGachaDone(productLabel, (int)currencyID, (uint)quantity, entry.CharacterID, productID, gachaEntry.Name, bannerEntry.Identification);
                GetCardLog.SendOnGachaDone(entry.CharacterID);
                GetItemLog.SendOnGachaDone(entry.CharacterID, currencyID);

                if (currencyID == CurrencyID.Ticket || currencyID == CurrencyID.TimeLimitedTicket)
                {
                    UseItemLog.SendOnPurchase(productID);
                }
            });

        }

        public int GetGoldGachaFluctuationsPurchaseTimes(uint gachaClass)
        {
            // Reads the cycle length stored in Initialize; a class that had no valid gold banner
            // with a GoldFluctuation row has no key, and the indexer throws KeyNotFoundException.
            return this.goldGachaFluctuationsPurchaseTimes[gachaClass];
        }

        public int GetGoldFluctuationsDidTimes(uint gachaClass, int groupKey)
        {
            // Gives the position within the current cycle: with a cycle of 5 and 12 purchases, 12
            // % 5 = 2. A PurchaseTimes of 0 makes the modulo throw DivideByZeroException.
            int usedTimes = this.GetLotProductBoughtQuantity(groupKey);

            return usedTimes % this.goldGachaFluctuationsPurchaseTimes[gachaClass];
        }

        public uint GetGoldFluctuationsRemainingTimes(uint gachaClass, int groupKey)
        {
            // Computes cycle length minus purchases done minus one, so a cycle of 5 with 2 done
            // gives 2. The result reaches 0 when 4 of the 5 are done.
            return (uint)(this.goldGachaFluctuationsPurchaseTimes[gachaClass] - this.GetGoldFluctuationsDidTimes(gachaClass, groupKey) - 1);
        }


        /// <summary>
        /// 該当の商品IDが、最大引ける回数を返却する
        /// </summary>
        public uint GetCanPurchaseGachaTimes(uint gachaClass, ProductLabel productLabel)
        {
            // Finds the class's row for the label to get its SakashoProductLabel; returns 0 when
            // the class has no such label.
            GachaProductFluctuationsMasterEntry entry = gachaProductFluctuationsMaster.GetFirstMatchedEntry<GachaProductFluctuationsMasterEntry>(
                delegate(GachaProductFluctuationsMasterEntry obj) { return (obj.Class == gachaClass && obj.ProductLabel == productLabel); });

            if (entry == null)
                return 0;


            return GetCanPurchaseGachaTimes(entry.SakashoProductLabel);
        }

        public uint GetCanPurchaseGachaTimes(int sakashoProductLabel)
        {
            // A price of 0, meaning no GachaProductDao row, gives 0 draws.
            uint price = GetGachaPriceBySakashoProductLabel(sakashoProductLabel);

            if (price == 0)
            {
                return 0;
            }

            // The currency comes from the first banner of the product's class.
            CurrencyType? currencyType = GetCurrencyTypeBySakashoProductLabel(sakashoProductLabel);
            if (currencyType == null)
            {
                return 0;
            }

            uint quantity = 0;
            if (currencyType != null)
            {
                // Only Gem and Gold are counted from inventory; ticket currencies leave quantity
                // at 0 and so give 0 draws.
                switch (currencyType.Value)
                {
                    case CurrencyType.Gem:
                        InventoryItemGem inventoryItemGem = InventoryModel.Gem();
                        quantity = inventoryItemGem.Count;
                        break;
                    case CurrencyType.Gold:
                        InventoryItemGold inventoryItemGold = InventoryModel.Gold();
                        quantity = inventoryItemGold.Count;
                        break;
                }
            }

            // Integer division, then a clamp to 0..99: 2500 gems at a price of 300 gives 8, while
            // 50000 gives 166, which is capped to 99.
            int remainingCount = Mathf.Clamp((int) (quantity/price), 0, 99); // 99回制限

            return (uint) remainingCount;
        }

        public uint GetCanPurchaseGachaTimes(CurrencyType currencyType)
        {
            // Gem uses the GemOneNormal label; every other currency uses GoldNormal.
            ProductLabel productLabel = currencyType == CurrencyType.Gem ? ProductLabel.GemOneNormal : ProductLabel.GoldNormal;

            // Takes the first valid banner of the currency in master order, unsorted.
            GachaPortalBannerMasterEntry entry = gachaPortalBannerMaster.GetFirstMatchedEntry<GachaPortalBannerMasterEntry>(
                 delegate(GachaPortalBannerMasterEntry obj) { return (obj.IsValidPeriod && obj.CurrencyType == currencyType); });

            if (entry == null)
            {
                return 0;
            }

            return GetCanPurchaseGachaTimes(entry.Class, productLabel);
        }

        public uint? DrawGachaMovieStyleLots(CurrencyType currencyType, uint rarity)
        {
            // Queries the same rows StoreMovieLotteryDataByType used, so the cached bands line up
            // with this list.
            List<GachaResultMovieLotteryMasterEntry> entryList = this.gachaResultMovieLotteryMaster.GetAllMatchedEntry<GachaResultMovieLotteryMasterEntry>(
                delegate(GachaResultMovieLotteryMasterEntry obj) { return obj.CurrencyType == currencyType && obj.Rarity == rarity; });

            // No rows gives null, which GetPlayLightningSETime turns into 0; a single row needs no
            // draw.
            if (entryList.Count == 0)
            {
                return null;
            }
            else if (entryList.Count == 1)
            {
                return entryList[0].MovieStyle;
            }

            // Uses the same descending-Rate sort as the cached table, so band i belongs to
            // entryList[i].
            entryList.Sort((entryA, entryB) => entryB.Rate.CompareTo(entryA.Rate));

            // Takes the precomputed bands for this currency and rarity.
            MovieLotteryData movieLotteryData = this.gachaMovieLotteryData[currencyType].Find(delegate(MovieLotteryData obj) { return obj.rarity == rarity; });

            // UnityEngine.Random.Range with float arguments can return the maximum itself.
            float randomValue = UnityEngine.Random.Range(0f, (float)movieLotteryData.rateTotal);

            int index = -1;
            // Finds the i where boundary[i+1] <= value < boundary[i]. With boundaries 100, 50, 20,
            // 0, a value of 30 lands at index 1.
            for (int i = 0; i < movieLotteryData.rateBoundaryValueList.Count - 1; ++i)
            {
                if (randomValue < movieLotteryData.rateBoundaryValueList[i] && randomValue >= movieLotteryData.rateBoundaryValueList[i + 1])
                {
                    index = i;
                    break;
                }
            }

            // A value equal to rateTotal falls in no band and ends up here, taking the
            // highest-rate row.
            if (index == -1)
            {
                index = 0; // バックアップ用の値(バックアップを使う場合実行してはいけない！)
            }

            return entryList[index].MovieStyle;
        }

        public float GetPlayLightningSETime(uint? movieStyle)
        {
            if (!movieStyle.HasValue)
            {
                return 0.0f;
            }

            float[] movieStyles = {5.17f, 6.63f, 7.57f, 7.57f, 6.63f, 7.57f, 7.57f};

            // Only styles 1 through 7 map to an entry, because the style is used as a one-based
            // index into the fixed table.
            return movieStyles[movieStyle.Value - 1];
        }

        public int GetLotProductBoughtQuantity(int groupKey)
        {
            // Returns 0 when the grouped purchase counter DAO, or its row for the group, is
            // absent.
            UserGroupedLotProductBoughtCountEntry entry = this.GetGroupedLotProductBoughtCountEntry(groupKey);

            if (entry != null)
            {
                return entry.BoughtQuantity;
            }

            return 0;
        }

        public void SetLotProductBoughtQuantity(int groupKey, int boughtQuantity)
        {
            // Does nothing when no row exists for the group, so this method can update a counter
            // but never create one.
            UserGroupedLotProductBoughtCountEntry entry = this.GetGroupedLotProductBoughtCountEntry(groupKey);

            if (entry != null)
            {
                entry.BoughtQuantity = boughtQuantity;
            }

        }

        public void IncreaseLotProductBoughtQuantity(int sakashoProductLabel ,int boughtQuantityToIncrease)
        {
            // Reads, adds and writes back through the two methods above; for a group with no
            // counter row the increase is dropped.
            int groupKey = this.GetGroupKeyBySakashoProductLabel(sakashoProductLabel);
            int boughtQuantity = this.GetLotProductBoughtQuantity(groupKey);

            this.SetLotProductBoughtQuantity(groupKey, boughtQuantity + boughtQuantityToIncrease);
        }

        private UserGroupedLotProductBoughtCountEntry GetGroupedLotProductBoughtCountEntry(int groupKey)
        {
            // Looks in the UserGroupedLotProductBoughtCount DAO for the group key's row, and
            // returns null when the DAO or the row is missing.
            UserGroupedLotProductBoughtCount groupedLotProductBoughtCountMaster = TeldaRel.Transaction.Dao.GetInstance<UserGroupedLotProductBoughtCount>();

            if (groupedLotProductBoughtCountMaster != null)
            {
                UserGroupedLotProductBoughtCountEntry entry = groupedLotProductBoughtCountMaster.GetFirstMatchedEntry<UserGroupedLotProductBoughtCountEntry>(
                    delegate(UserGroupedLotProductBoughtCountEntry obj) { return obj.GroupKey == groupKey; });


                if (entry != null)
                {
                    return entry;
                }
            }

            return null;
        }




        public static bool IsSingleGacha(ProductLabel productLabel)
        {
            // The ten GemTen labels and Ticket7Normal count as bundle draws; every other label,
            // including values not named in the enum, counts as single.
            switch (productLabel)
            {
                case ProductLabel.GemTenFirst:
                case ProductLabel.GemTenSecond:
                case ProductLabel.GemTenThird:
                case ProductLabel.GemTenFourth:
                case ProductLabel.GemTenFifth:
                case ProductLabel.GemTenSixth:
                case ProductLabel.GemTenSeventh:
                case ProductLabel.GemTenEighth:
                case ProductLabel.GemTenNinth:
                case ProductLabel.GemTenTenth:
                case ProductLabel.Ticket7Normal:
                    return false;
                default:
                    return true;
            }
        }

        public static bool IsBundleGacha(ProductLabel productLabel)
        {
            // Exact complement of IsSingleGacha.
            return !IsSingleGacha(productLabel);
        }


        public static bool IsDiscountGacha(ProductLabel productLabel)
        {
            // True for the ten GemTen labels and the ten GemOne ordinal labels; GemOneNormal and
            // every other label give false.
            switch (productLabel)
            {
                case ProductLabel.GemTenFirst:
                case ProductLabel.GemTenSecond:
                case ProductLabel.GemTenThird:
                case ProductLabel.GemTenFourth:
                case ProductLabel.GemTenFifth:
                case ProductLabel.GemTenSixth:
                case ProductLabel.GemTenSeventh:
                case ProductLabel.GemTenEighth:
                case ProductLabel.GemTenNinth:
                case ProductLabel.GemTenTenth:
                case ProductLabel.GemOneSecond:
                case ProductLabel.GemOneThird:
                case ProductLabel.GemOneFourth:
                case ProductLabel.GemOneFifth:
                case ProductLabel.GemOneSixth:
                case ProductLabel.GemOneSeventh:
                case ProductLabel.GemOneEighth:
                case ProductLabel.GemOneNinth:
                case ProductLabel.GemOneTenth:
                case ProductLabel.GemOneFirst:
                    return true;
                default:
                    return false;
            }
        }



        /// <summary>
        /// This is true when more than one valid banner shares every display field with this one.
        /// FeaturedContentIDs is compared by contents.
        /// </summary>
        public bool IsMultipleGroupGacha (GachaPortalBannerMasterEntry entry)
        {
            // The match includes the entry itself when it is in its valid period, which is why the
            // test below needs more than one row.
            List<GachaPortalBannerMasterEntry> entryList = gachaPortalBannerMaster.GetAllMatchedEntry<GachaPortalBannerMasterEntry>(
                delegate(GachaPortalBannerMasterEntry obj)
                {
                    return obj.Class == entry.Class
                    && obj.CurrencyType == entry.CurrencyType
                    && obj.SortID == entry.SortID
                    && obj.StartTime == entry.StartTime
                    && obj.EndTime == entry.EndTime
                    && obj.ImageID == entry.ImageID
                    && obj.Message == entry.Message
                    && obj.FeaturedContentIDs == entry.FeaturedContentIDs
                    && obj.Identification == entry.Identification
                    && obj.GlobalMenuMessage == entry.GlobalMenuMessage
                    && obj.IsValidPeriod;
                });

            // If the entry itself is out of its period it is not counted, so two other matching
            // valid rows are then needed.
            if (entryList != null && entryList.Count > 1)
            {
                return true;
            }

            return false;
            
        }

        public string GetButtonMessage(uint gachaClass, ProductLabel productLabel)
        {
            // Returns an empty string when the class has no row for the label.
            GachaProductFluctuationsMasterEntry entry = gachaProductFluctuationsMaster.GetFirstMatchedEntry<GachaProductFluctuationsMasterEntry>(
                delegate(GachaProductFluctuationsMasterEntry obj) { return obj.Class == gachaClass && obj.ProductLabel == productLabel; });

            if (entry == null)
            {
                return string.Empty;
            }

            return entry.ButtonMessage;
        }

        /// <summary>
        /// ガチャ終わり時間の取得
        /// パーミッション・通常ガチャは同じ
        /// </summary>
        /// <param name="bannerEntry">ガチャバナー「GachaPortalBanner」のエントリー。getGachaPortalBannerで取得</param>
        public long GetGachaPeriod(GachaPortalBannerMasterEntry bannerEntry)
        {
            // Returns seconds: EndTime divided by 1000, on the same scale as the
            // DateUtil.DateTimeToUnixTime values compared below.
            if (bannerEntry.Identification == Identification.Normal)
            {
                return bannerEntry.EndTime / 1000;
            }
            

            IdentificationModel identificationModel = ModelFacade.Get<IdentificationModel>();

            if (bannerEntry.Identification == Identification.Beginner)
            {
                // Returns whichever ends first, the player's beginner period or the banner. A
                // beginner end of 1000000 against a banner EndTime of 2000000000, which is 2000000
                // after division, gives 1000000.
                long beginnerTime = DateUtil.DateTimeToUnixTime(identificationModel.BeginnerPeriod);
                if (beginnerTime < (bannerEntry.EndTime / 1000))
                {
                    return beginnerTime;
                }

                return bannerEntry.EndTime / 1000;
            }

            if (bannerEntry.Identification == Identification.Returner)
            {
                // Returner banners follow the same earlier-of rule, using ReturnerPeriod.
                long returnerTime = DateUtil.DateTimeToUnixTime(identificationModel.ReturnerPeriod);
                if (returnerTime < (bannerEntry.EndTime / 1000))
                {
                    return returnerTime;
                }

                return bannerEntry.EndTime / 1000;
            }
            

            // Any other Identification gives 0.
            return 0;
        }


        public int GetBoxGachaProductID(GachaPortalBannerMasterEntry portalBannerEntry)
        {
            // Uses the first fluctuation row of the class regardless of label, then the product
            // with that SakashoProductLabel; returns 0 when either lookup misses.
            GachaProductFluctuationsMasterEntry productEntry = gachaProductFluctuationsMaster.GetFirstMatchedEntry<GachaProductFluctuationsMasterEntry>(
                delegate(GachaProductFluctuationsMasterEntry obj) { return obj.Class == portalBannerEntry.Class; });

            if (productEntry == null)
            {
                return 0;
            }

            GachaProductDao gachaProductMaster = TeldaRel.Transaction.Dao.GetInstance<GachaProductDao>();
            GachaProductDaoEntry gachaProductEntry = gachaProductMaster.GetFirstMatchedEntry<GachaProductDaoEntry>(
                delegate(GachaProductDaoEntry obj) { return (obj.SakashoProductLabel == productEntry.SakashoProductLabel); });

            if (gachaProductEntry == null)
            {
                return 0;
            }

            return gachaProductEntry.ProductID;
        }

        public List<MasterLotBoxDaoEntry> GetMasterLotBoxEntry(int productID)
        {
            MasterLotBoxDao masterLotBoxDao = TeldaRel.Transaction.Dao.GetInstance<MasterLotBoxDao>();
            if (masterLotBoxDao == null)
            {
                // An absent DAO gives an empty list, so callers can iterate without a null check.
                return new List<MasterLotBoxDaoEntry>();
            }

            List<MasterLotBoxDaoEntry> masterLotBoxDaoEntries = masterLotBoxDao.GetAllMatchedEntry<MasterLotBoxDaoEntry>(
                delegate(MasterLotBoxDaoEntry obj) { return (obj.ProductID == productID); });

            return masterLotBoxDaoEntries;
        }

        public List<PlayerLotBoxDaoEntry> GetPlayerLotBoxEntry(int productID)
        {
            PlayerLotBoxDao playerLotBoxDao = TeldaRel.Transaction.Dao.GetInstance<PlayerLotBoxDao>();
            if (playerLotBoxDao == null)
            {
                return new List<PlayerLotBoxDaoEntry>();
            }

            List<PlayerLotBoxDaoEntry> playerLotBoxDaoEntries = playerLotBoxDao.GetAllMatchedEntry<PlayerLotBoxDaoEntry>(
                delegate(PlayerLotBoxDaoEntry obj) { return (obj.ProductID == productID); });

            return playerLotBoxDaoEntries;
        }

        public PlayerLotBoxDaoEntry GetPlayerLotBoxEntry(MasterLotBoxDaoEntry masterLotBoxDaoEntry)
        {
            PlayerLotBoxDao playerLotBoxDao = TeldaRel.Transaction.Dao.GetInstance<PlayerLotBoxDao>();

            // A player row matches a master row on ProductID, BoxMasterID and SegmentMasterID
            // together; returns null when the player has no such row.
            PlayerLotBoxDaoEntry playerLotBoxDaoEntry = playerLotBoxDao.GetFirstMatchedEntry<PlayerLotBoxDaoEntry>(
                delegate(PlayerLotBoxDaoEntry obj) { return (obj.ProductID == masterLotBoxDaoEntry.ProductID && obj.BoxMasterID == masterLotBoxDaoEntry.BoxMasterID && obj.SegmentMasterID == masterLotBoxDaoEntry.SegmentMasterID); });

            return playerLotBoxDaoEntry;
        }

        public void RemovePlayerLotBoxCache()
        {
            PlayerLotBoxDao playerLotBoxDao = TeldaRel.Transaction.Dao.GetInstance<PlayerLotBoxDao>();
            
            if (playerLotBoxDao == null)
            {
                return;
            }
            
            // Drops the stored player box DAO from HeapManager under its DictionaryKey; nothing
            // happens when none is stored.
            TeldaRel.Transaction.HeapManager.Remove(playerLotBoxDao.DictionaryKey);
        }

        public int GetPlayerLotBoxRestCount(int productID)
        {
            int remainingCount = 0;

            List<PlayerLotBoxDaoEntry> playerLotBoxDaoEntries = GetPlayerLotBoxEntry(productID);
            // Sums RestCount across the product's player rows, so segments with 5, 0 and 2 left
            // give 7.
            foreach (PlayerLotBoxDaoEntry entry in playerLotBoxDaoEntries)
            {
                remainingCount += entry.RestCount;
            }

            return remainingCount;
        }

        public bool IsPlayerLotBoxEmpty(GachaPortalBannerMasterEntry portalBannerEntry)
        {
            int productID = GetBoxGachaProductID(portalBannerEntry);

            List<PlayerLotBoxDaoEntry> playerLotBoxDaoEntries = GetPlayerLotBoxEntry(productID);

            // Having no player rows counts as empty, and so does every row having a RestCount of 0
            // or less.
            if (playerLotBoxDaoEntries.Count == 0)
            {
                return true;
            }

            foreach (PlayerLotBoxDaoEntry entry in playerLotBoxDaoEntries)
            {
                if (entry.RestCount > 0)
                {
                    return false;
                }
            }

            return true;
        }

        
        public bool IsExpirationCharacterExist(int productID)
        {
            // True when any character in the box's master contents is a time-limited character
            // outside its period.
            List<MasterLotBoxDaoEntry> masterLotBoxDaoEntries = GetMasterLotBoxEntry(productID);

            foreach (MasterLotBoxDaoEntry masterLotBoxDaoEntry in masterLotBoxDaoEntries)
            {
                if (GachaModel.IsExpirationCharacter(masterLotBoxDaoEntry.CharacterID))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsExpirationCharacter(uint characterID)
        {
            // A character absent from TimeLimitedCharacterMaster, or a missing master, never
            // counts as expired.
            TimeLimitedCharacterMaster timeLimitedCharacterMaster = TeldaRel.Transaction.Dao.GetInstance<TimeLimitedCharacterMaster>();
            if (timeLimitedCharacterMaster == null)
            {
                return false;
            }

            TimeLimitedCharacterMasterEntry	entry = timeLimitedCharacterMaster.GetFirstMatchedEntry<TimeLimitedCharacterMasterEntry>(
                delegate(TimeLimitedCharacterMasterEntry obj) { return (obj.CharacterID == characterID); });
            
            if (entry == null)
            {
                return false;
            }

            // A listed character counts as expired whenever its row is not in its valid period.
            return !entry.IsValidPeriod;
        }

        public bool IsExpirationCharacterExist(string[] itemSetName)
        {
            // Checks every record of every named item set and stops at the first expired
            // character.
            foreach (string name in itemSetName)
            {
                List<GachaItemSetRecordDaoEntry> gachaItemSetRecordEntries = this.GetGachaItemSetRecordByItemSetName(name);
                foreach (GachaItemSetRecordDaoEntry gachaItemSetRecordEntry in gachaItemSetRecordEntries)
                {
                    if (GachaModel.IsExpirationCharacter(gachaItemSetRecordEntry.CharacterID))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public void OpenErrorDialogOnExpirationCharacterExist()
        {
            // One action serves both the OK button and the outside-touch and back-button path, so
            // every way of closing the dialog switches to the City scene.
            Action action = delegate()
            {
                SceneSwitcher.SwitchScene(Scenes.City, null, string.Empty);
            };

            AlertDialog.OpenOk(
                null,
                Text.Get("error.default_error_message"),
                Text.Get("gacha.error_message"),
                action,
                true,
                action, // 外部タッチ、Androidバックボンタン
                null,
                null,
                false);
        }

        public uint GetHighestRarityOfTimeLimitedTickcetGachaProduct(GachaPortalBannerMasterEntry bannerEntry)
        {
            // Banners not paid with TimeLimitedTicket get the fixed value 5, and so do ticket
            // banners with no product rows.
            if (bannerEntry.CurrencyType != CurrencyType.TimeLimitedTicket)
            {
                return 5;
            }


            List<GachaProductFluctuationsMasterEntry> productEntries = this.GetProduct(bannerEntry.Class, bannerEntry.GroupKey);
            if (productEntries == null || productEntries.Count == 0)
            {
                return 5;
            }

            // The largest ProductLabel comes first; its last decimal digit, read through
            // GetTicketRarityByProductLabel, is the rarity returned.
            productEntries.Sort((entryA, entryB) => entryB.ProductLabel.CompareTo(entryA.ProductLabel));  // ProductLabelはレアリティ順になっている。
            uint returnValue = GetTicketRarityByProductLabel(productEntries[0].ProductLabel);

            return returnValue;
        }
    }
}
