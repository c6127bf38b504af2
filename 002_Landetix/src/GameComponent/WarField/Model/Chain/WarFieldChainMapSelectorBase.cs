/*
 * Picks the next map in a chain of war fields by two weighted lotteries. SelectMap finds the chain
 * entry for the current war field and asks WarFieldChainWeatherSelector for the next weather,
 * using the weather group and that entry's map group. It keeps only candidates whose
 * WarFieldMaster weather matches, then draws one candidate by weight. Subclasses supply only the
 * candidate list, through WarFieldChainMapDataList. When there is no current map to start from,
 * candidates are filtered by weather value 1 instead, and when no weighted candidate remains, the
 * current map's entry is returned.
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
    public abstract class WarFieldChainMapSelectorBase<TWarFieldChainMapData> : IWarFieldChainMapSelector
        where TWarFieldChainMapData : IWarFieldChainMapData
    {

        // ========================================================================
        // 抽象プロパティ

        // --------------------------------------------------------------------
        protected abstract List<TWarFieldChainMapData> WarFieldChainMapDataList
        {
            // Read once per selection; the same list feeds the current-entry lookup, both filters
            // and the lottery.
            get;
        }



        // ========================================================================
        // コンストラクタ

        // --------------------------------------------------------------------
        protected WarFieldChainMapSelectorBase()
        {
        }



        // ========================================================================
        #region IWarFieldChainMapSelectorメソッドの実装

        // --------------------------------------------------------------------
        public IWarFieldChainMapData SelectMap(uint currentWarFieldID, uint weatherGroup)
        {
            // Public entry point of IWarFieldChainMapSelector; a currentWarFieldID of 0 skips the
            // current-map lookup entirely.
            return SelectRandomMap(currentWarFieldID, weatherGroup);
        }

        #endregion
        // ========================================================================



        // ========================================================================
        #region private メソッド

        // ========================================================================
        // プライベートメソッド

        // --------------------------------------------------------------------
        private IWarFieldChainMapData SelectRandomMap(uint currentWarFieldID, uint weatherGroup)
        {
            var chainMapDataList = WarFieldChainMapDataList;

            // Stays null unless the current war field appears in the chain list; it is also the
            // last-resort result.
            var currentChainMapData = default(IWarFieldChainMapData);
            var mapDataList = default(IEnumerable<TWarFieldChainMapData>);
            if (currentWarFieldID != 0)
            {
                currentChainMapData = chainMapDataList.FirstOrDefault(entry => entry.WarFieldID == currentWarFieldID);
                if (currentChainMapData != null)
                {
                    var mapGroup = currentChainMapData.MapGroup;
                    // The current weather comes from the war field master, not from the chain
                    // entry, and together with the map group it keys the weather transition
                    // lookup.
                    var warFieldMasterEntry = Dao.GetInstance<WarFieldMaster>().GetEntry<WarFieldMasterEntry>(currentWarFieldID);
                    var currentWeather = warFieldMasterEntry.Weather;
                    var chainWeatherSelector = new WarFieldChainWeatherSelector();
                    // LotWeather returns the current weather unchanged when no transition row or
                    // no positive weight exists, so candidates are then filtered by the current
                    // weather.
                    var weather = chainWeatherSelector.LotWeather(weatherGroup, mapGroup, currentWeather);
                    // The filtered sequence can include the current map itself; nothing here
                    // excludes it.
                    mapDataList = FilterMapData(chainMapDataList, weather);
                }
            }

            // Null here means the current war field was 0 or absent from the chain list; an empty
            // filtered result is not null and does not trigger this fallback.
            if (mapDataList == null)
            {
                const byte FINE_WEATHER = 1;
                mapDataList = FilterMapData(chainMapDataList, FINE_WEATHER);
            }

            IWarFieldChainMapData selectedMapData = LotMapData(mapDataList);
            // No candidate has a positive weight, so the result falls back to the current entry,
            // which is still null when no current map was found; the caller can therefore receive
            // null.
            if (selectedMapData == null)
            {
                selectedMapData = currentChainMapData;
            }
            return selectedMapData;
        }

        // --------------------------------------------------------------------
        private IEnumerable<TWarFieldChainMapData> FilterMapData(List<TWarFieldChainMapData> chainMapDataList, uint weather)
        {
            var warFieldMaster = Dao.GetInstance<WarFieldMaster>();

            // Where is lazy: the master lookups below run only when LotMapData enumerates the
            // result.
            var mapDataList = chainMapDataList.Where(chainMapData =>
            {
                var warFieldMasterEntry = warFieldMaster.GetEntry<WarFieldMasterEntry>(chainMapData.WarFieldID);
                // Chain entries with no war field master row are dropped rather than failing.
                if (warFieldMasterEntry == null)
                {
                    return false;
                }

                return warFieldMasterEntry.Weather == weather;
            });

            return mapDataList;
        }

        // --------------------------------------------------------------------
        private TWarFieldChainMapData LotMapData(IEnumerable<TWarFieldChainMapData> chainMapDataList)
        {
            // Builds cumulative upper bounds: with weights 3, 0 and 5 the lot list holds bounds 3
            // and 8, and zero-weight entries get no slot.
            uint valueSum = 0;
            var lotDataList = new List<MapLotData>();
            foreach (var chainMapData in chainMapDataList)
            {
                if (chainMapData.Weight == 0)
                {
                    continue;
                }
                valueSum += chainMapData.Weight;
                lotDataList.Add(new MapLotData(chainMapData, valueSum));
            }

            if (lotDataList.Count == 0)
            {
                // No positive weight at all; SelectRandomMap treats this default as no selection.
                return default(TWarFieldChainMapData);
            }

            // Random.Range with float arguments may return valueSum itself; the cast truncates,
            // and a result at or above valueSum is clamped into the last bound.
            var randomValue = (uint)Random.Range(0, (float)valueSum);
            if (randomValue >= valueSum)
            {
                randomValue = valueSum - 1;
            }
            // Takes the first bound above the draw: for bounds 3 and 8, draws 0 to 2 pick the
            // first entry and 3 to 7 the second, so each entry wins in proportion to its weight.
            var selectedLotData = lotDataList.First(lotData => randomValue < lotData.Value);
            return selectedLotData.ChainMapData;
        }

        #endregion
        // ========================================================================



        // ========================================================================
        #region 内部クラス

        // ========================================================================
        // MapLotData クラス

        // --------------------------------------------------------------------
        private class MapLotData
        {

            // ========================================================================
            // コンストラクタ

            // --------------------------------------------------------------------
            public MapLotData(TWarFieldChainMapData chainMapData, uint value)
                : base()
            {
                // Value is the running weight total up to and including this entry, used as the
                // exclusive upper bound of its range.
                ChainMapData = chainMapData;
                Value = value;
            }



            // ========================================================================
            // MapLotData プロパティ

            // --------------------------------------------------------------------
            public TWarFieldChainMapData ChainMapData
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
            #region Object Members

            public override string ToString()
            {
                // Debug text with the entry's key fields and its bound.
                var mapDataString = string.Format("{{ WarFieldID={0}, MapGroup={1}, Weight={2} }}",
                    ChainMapData.WarFieldID, ChainMapData.MapGroup, ChainMapData.Weight);
                return string.Format("[MapLotData: ChainMapData={0}, Value={1}]", mapDataString, Value);
            }

            #endregion
            // ========================================================================
        }

        #endregion
        // ========================================================================
    }
}
