using System;
using System.Collections.Generic;

namespace TeldaRel.Transaction
{
    /// <summary>
    /// Settings of the transactions: the server in use, the timeout, and which Dao classes hold the
    /// master data (named as their tables) and the player's data.
    /// </summary>
    public static class TransactionSetting
    {
        /// <summary> True: the game talks to the Sakasho server. </summary>
        public static bool UseSakasho = true;

        /// <summary> Seconds a transaction may wait for its answer. </summary>
        public static float Timeout = 30f;

        /// <summary> The master data's Dao classes: this prefix and the table's name. </summary>
        public static string MasterClassPrefix = "Landetix.Dao.MasterData.";

        public const string PlayerClassPrefix = "Landetix.Dao.PlayerData.";

        /// <summary> True: part of the master data comes in the asset bundles instead of from the server. </summary>
        public static bool EnableAssetMaster = false;

        /// <summary>
        /// Master tables that the title needs before the rest: those that Loading (its characters, their
        /// bust-up, clan mark and description) and its page log (the player's rank, stamina, grade and
        /// inventory) read while the asset download still runs.
        /// </summary>
        public static string[] PriorityMasterClassNames = new string[]
        {
            "AttributeMaster", "BattleActiveSkillMaster", "BattlePassiveSkillMaster", "CapacityMaster", "CharacterExtraFeatureMaster",
            "CharacterLineageMaster", "CharacterMaster", "CharacterTypeEffectMaster", "CharacterTypeMaster", "CityConstMaster",
            "ClanMaster", "ConsumptionItemMaster", "CurrencyMaster", "GradeMaster", "LimitBreakMaster", "LoadingMaster", "RankMaster",
            "TraitBattleParameterMaster",
        };

        private static string[] playerClassFullNames;

        /// <summary> The full names of the player's Dao classes. </summary>
        public static string[] PlayerClassFullNames
        {
            get { return playerClassFullNames ?? (playerClassFullNames = DaoClassFullNames(PlayerClassPrefix)); }
        }

        public static string[] GetMasterClassFullNames()
        {
            return DaoClassFullNames(MasterClassPrefix);
        }

        public static string[] GetPriorityMasterClassFullNames()
        {
            return Array.ConvertAll(PriorityMasterClassNames, name => MasterClassPrefix + name);
        }

        /// <summary> The Daos of the game's assembly whose full names start with prefix (their namespace). </summary>
        private static string[] DaoClassFullNames(string prefix)
        {
            var names = new List<string>();
            foreach (Type type in typeof(TransactionSetting).Assembly.GetTypes())
            {
                if (!type.IsAbstract && typeof(Dao).IsAssignableFrom(type) && type.FullName.StartsWith(prefix, StringComparison.Ordinal)
                    && type.FullName.IndexOf('.', prefix.Length) < 0)
                {
                    names.Add(type.FullName);
                }
            }
            names.Sort(StringComparer.Ordinal);
            return names.ToArray();
        }
    }
}
