/*
 * Combines a login bonus definition with the player's progress on it. The constructor builds one
 * prize model per defined prize, each given the same current count and maximum count, and the
 * today and next-day lookups search those prize models. The sort order is parsed once from the
 * leading digits of the API name and cached.
 */
namespace Landetix.Model.LoginBonus
{
    using TeldaRel;
    using Landetix.Dao.ImmutableDao;
    using Landetix.Dao.MutableDao;
    using Landetix.GameComponent;
    using Landetix.GameComponent.LoginBonus;
    using Landetix.Model.Inventory;
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;

    public class LoginBonusModel
    {
        private UserLoginBonusStatusEntry userLoginBonusStatusEntry;
        private LoginBonusEntry loginBonusEntry;
        /// <summary>
        /// Stays null until SortOrder is first read, then holds the parsed value.
        /// </summary>
        private int? sortOrder;
        private List<LoginBonusPrizeModel> loginBonusPrizeModels;

        public LoginBonusModel(UserLoginBonusStatusEntry userLoginBonusStatusEntry, LoginBonusEntry loginBonusEntry)
        {
            this.userLoginBonusStatusEntry = userLoginBonusStatusEntry;
            this.loginBonusEntry = loginBonusEntry;
            
            // Must run after both entries are stored, because the prize models read the count and
            // MaxCount.
            InitializePrizeItemList();
        }

        public string Name
        {
            get
            {
                return loginBonusEntry.Name;
            }
        }

        public string NameForApis
        {
            get
            {
                return loginBonusEntry.NameForApis;
            }
        }

        public int SortOrder
        {
            get
            {
                if (sortOrder != null)
                {
                    return (int)sortOrder;
                }

                if (string.IsNullOrEmpty(NameForApis))
                {
                    sortOrder = 0;
                    return (int)sortOrder;
                }

                // Leading digits form the sort order: "03daily" gives 3, while "daily" matches an
                // empty digit group and gives 0. A digit run too long for int makes int.Parse
                // throw.
                Regex reg = new Regex(@"^(?<sort_order>\d*)\D*");
                Match match = reg.Match(NameForApis);

                if (string.IsNullOrEmpty(match.Groups["sort_order"].Value))
                {
                    sortOrder = 0;
                }
                else
                {
                    sortOrder = int.Parse(match.Groups["sort_order"].Value);
                }

                global::Debug.Log("SortOrder: " + (int)sortOrder);

                return (int)sortOrder;
            }
        }

        public bool RepeatWithCount
        {
            get
            {
                return loginBonusEntry.RepeatWithCount;
            }
        }

        public uint MaxCount
        {
            get
            {
                global::Debug.Log("loginBonusEntry" + loginBonusEntry);
                return loginBonusEntry.MaxCount;
            }
        }

        public List<LoginBonusPrizeModel> LoginBonusPirizeModels
        {
            get
            {
                return loginBonusPrizeModels;
            }
        }

        public bool IsTodaysReceived()
        {
            //not yet
            if (userLoginBonusStatusEntry.Count == 0 && userLoginBonusStatusEntry.LastReceivedAt == 0)
            {
                // A status with zero count and zero last-received time has never received
                // anything.
                return false;
            }
            global::Debug.Log("LastReceivedAt:" + userLoginBonusStatusEntry.LastReceivedAt);

            // Otherwise the last-received time is compared with the current Unix time in seconds
            // by LoginBonusUtil.IsShownToday.
            return LoginBonusUtil.IsShownToday(userLoginBonusStatusEntry.LastReceivedAt, global::DateUtil.UnixTimeAsSecs());
        }

        public override string ToString()
        {
            return string.Format("[LoginBonusModel: UserLoginBonusStatusEntry={0}, LoginBonusEntry={1}]", userLoginBonusStatusEntry, loginBonusEntry);
        }

        private void InitializePrizeItemList()
        {
            // The guard keeps the list from being rebuilt if this runs again.
            if (loginBonusPrizeModels != null)
            {
                return;
            }

            loginBonusPrizeModels = new List<LoginBonusPrizeModel>();
            foreach (LoginBonusPrize loginBonusPrize in loginBonusEntry.Prizes)
            {
                global::Debug.Log("Current Count:" + userLoginBonusStatusEntry.Count + " / " + MaxCount);
                // Every prize model is given the same count and maximum, and each one decides its
                // own state from its RequiredCount.
                loginBonusPrizeModels.Add(new LoginBonusPrizeModel(userLoginBonusStatusEntry.Count, (int)MaxCount, loginBonusPrize));
            }            
        }

        public LoginBonusPrizeModel GetTodayPrizeModel()
        {
            // Returns the first prize whose state is JustReceived, or null when there is none, as
            // List.Find does.
            return LoginBonusPirizeModels.Find((LoginBonusPrizeModel prize) => {
                return prize.GetReceivedType() == ReceivedType.JustReceived;
            });
        }

        public LoginBonusPrizeModel GetNextDayPrizeModel()
        {
            // Returns the first prize needing exactly one more than the current count, or null.
            return LoginBonusPirizeModels.Find((LoginBonusPrizeModel prize) =>
            {
                return prize.IsNextReceivePrize();
            });
        }
    }
}
