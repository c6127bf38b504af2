/*
 * Draws the next weather for a chain map from transition weights in master data. LotWeather finds
 * the WarFieldChainWeatherMaster row matching the weather group, map group and current weather. It
 * turns that row's TransitionWeightMap into cumulative bounds and picks one weather by a uniform
 * integer draw. When no row matches or every weight is zero, it logs a warning and keeps the
 * current weather.
 */
using System.Collections.Generic;
using System.Linq;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Library;
using UnityEngine;
using Random=UnityEngine.Random;



namespace Landetix.GameComponent.WarField.Model.Chain
{
    using Dao = TeldaRel.Transaction.Dao;
    public class WarFieldChainWeatherSelector
    {
        public WarFieldChainWeatherSelector()
        {
        }



        // ========================================================================
        #region 公開メソッド

        // --------------------------------------------------------------------
        public byte LotWeather(uint weatherGroup, uint mapGroup, byte currentWeather)
        {
            var weatherMaster = Dao.GetInstance<WarFieldChainWeatherMaster>();
            // The first row matching all three keys wins; any later duplicate is ignored.
            var weatherMasterEntry = weatherMaster.Entries<WarFieldChainWeatherMasterEntry>().FirstOrDefault(entry =>
                    entry.WeatherGroup == weatherGroup && entry.MapGroup == mapGroup && entry.Weather == currentWeather);
            if (weatherMasterEntry == null)
            {
                Debug.LogWarning(string.Format("WarFieldChainWeatherSelector.LotWeather weatherMasterEntry not found: weatherGroup={0}, mapGroup={1}, currentWeather={2}",
                    weatherGroup, mapGroup, currentWeather));
                // Keeping the current weather lets map selection continue with maps of the same
                // weather.
                return currentWeather;
            }

            uint valueSum = 0;
            var lotDataList = new List<WeatherLotData>();
            // Keys are candidate weathers and values their weights; with weights 2, 0 and 6 the
            // bounds become 2 and 8, and the zero-weight weather can never be drawn.
            foreach (var pair in weatherMasterEntry.TransitionWeightMap)
            {
                var weight = pair.Value;
                if (weight == 0)
                {
                    continue;
                }

                valueSum += weight;
                // The map's enumeration order decides which range each weather occupies, but not
                // its share.
                lotDataList.Add(new WeatherLotData(pair.Key, valueSum));
            }

            if (lotDataList.Count == 0)
            {
                Debug.LogWarning(string.Format("WarFieldChainWeatherSelector.LotWeather TransitionWeightMap is empty: weatherGroup={0}, mapGroup={1}, currentWeather={2}, weatherMasterEntry={3}",
                    weatherGroup, mapGroup, currentWeather, weatherMasterEntry));
                return currentWeather;
            }

            // The integer draw excludes valueSum, so some bound always exceeds the drawn value.
            var randomValue = (uint)Random.Range(0, (int)valueSum);
            // For bounds 2 and 8, draws 0 and 1 give the first weather and 2 to 7 the second,
            // matching the 2:6 weight ratio.
            var selectedLotData = lotDataList.First(lotData => randomValue < lotData.Value);
            return selectedLotData.Weather;
        }

        #endregion
        // ========================================================================



        // ========================================================================
        #region WeatherLotData クラス

        // --------------------------------------------------------------------
        private class WeatherLotData
        {

            // ========================================================================
            // コンストラクタ

            // --------------------------------------------------------------------
            public WeatherLotData(byte weather, uint value)
                : base()
            {
                // Value is the running weight total through this weather, the exclusive upper
                // bound of its draw range.
                Weather = weather;
                Value = value;
            }



            // ========================================================================
            // WeatherLotData プロパティ

            // --------------------------------------------------------------------
            public byte Weather
            {
                get;
                private set;
            }

            // --------------------------------------------------------------------
            public uint Value
            {
                get;
                private set;
            }



            // ========================================================================
            #region Object メソッドのオーバーライド

            public override string ToString()
            {
                // Debug text listing the weather and its bound.
                return string.Format("[WeatherLotData: Weather={0}, Value={1}]", Weather, Value);
            }

            #endregion
            // ========================================================================
        }

        #endregion
        // ========================================================================
    }
}
