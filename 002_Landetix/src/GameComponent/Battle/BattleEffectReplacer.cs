/*
 * Maps effect names to substitutes, chosen once from the weather and battle type given to the
 * constructor. The constructor reduces that pair to a ReplaceType and copies the matching rows of
 * the static table into a dictionary. Replace then answers lookups from that dictionary. When no
 * rows match, the dictionary is empty and every lookup misses.
 */
using UnityEngine;
using System.Collections.Generic;
using Landetix.Model.Battle;

namespace Landetix.GameComponent.Battle
{
    public class BattleEffectReplacer
    {
        private enum ReplaceType
        {
            None,
            RankMatchStormy
        }

        private class ReplaceData
        {
            public ReplaceType type { get; private set; }

            public string defaultEffectName { get; private set; }

            public string replaceEffectName { get; private set; }

            public ReplaceData(ReplaceType _type, string _defaultEffectName, string _replaceEffectName)
            {
                type = _type;
                defaultEffectName = _defaultEffectName;
                replaceEffectName = _replaceEffectName;

            }
        }

        /// <summary>
        /// Rows are filtered by type; two rows of one type with the same default name would make
        /// Dictionary.Add throw.
        /// </summary>
        private static readonly ReplaceData[] _replaceEffectTable = new ReplaceData[]
        {
            new ReplaceData(ReplaceType.RankMatchStormy, "fx_uma_smoke01", "fx_uma_mud_splash01"),
        };

        private Dictionary<string, string> replaceEffectDict;

        public BattleEffectReplacer( WeatherType weatherType, BattleType battleType)
        {
            CreateReplaceDictionary(weatherType, battleType);
        }

        /// <summary>
        /// Example: in a rank match with Croudy weather, "fx_uma_smoke01" yields
        /// "fx_uma_mud_splash01" and true; any name not in the dictionary yields an empty string
        /// and false.
        /// </summary>
        public bool Replace(string srcEffect, out string dstEffect)
        {
            if (replaceEffectDict == null)
            {
                dstEffect = string.Empty;
                return false;
            }

            if (!replaceEffectDict.ContainsKey(srcEffect))
            {
                dstEffect = string.Empty;
                return false;
            }

            dstEffect = replaceEffectDict[srcEffect];
            return true;
        }

        /// <summary>
        /// Only the RankMatch and Croudy pair selects a replacement; every other pair returns None,
        /// which no table row carries.
        /// </summary>
        private ReplaceType GetReplaceType(WeatherType weatherType, BattleType battleType)
        {
            if (battleType == BattleType.RankMatch)
            {
                if (weatherType == WeatherType.Croudy)
                {
                    return ReplaceType.RankMatchStormy;
                }
            }

            return ReplaceType.None;
        }

        private void CreateReplaceDictionary(WeatherType weatherType, BattleType battleType)
        {
            ReplaceType replaceType = GetReplaceType(weatherType, battleType);
            Dictionary<string, string> dict = new Dictionary<string, string>();
            foreach (var data in _replaceEffectTable)
            {
                if (data.type != replaceType)
                {
                    continue;
                }
                dict.Add(data.defaultEffectName, data.replaceEffectName);
            }

            replaceEffectDict = dict;
        }
    }
}
