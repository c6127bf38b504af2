/*
 * Stores pairs of starting skill-gauge rate and integer weight, and draws one rate per call in
 * proportion to the weights. BattlePlayerBase builds it from two parallel arrays and calls Lot
 * once per character.
 */
using System.Collections.Generic;

namespace Landetix.Model.Battle
{
    public class InitialSkillGaugeProbData
    {
        List<WeightedSkillGaugeRate> gaugeList = new List<WeightedSkillGaugeRate>();

        public InitialSkillGaugeProbData(uint[] _gaugeRateArray, uint[] _weightedProbArray)
        {
            SetArrayData(_gaugeRateArray, _weightedProbArray);
        }

        private InitialSkillGaugeProbData() { }

        /// <summary>
        /// Returns a new list filled with the Clone of each entry rather than the stored list
        /// itself.
        /// </summary>
        public List<WeightedSkillGaugeRate> GaugeList
        {
            get
            {
                List<WeightedSkillGaugeRate> gaugePairList = new List<WeightedSkillGaugeRate>();
                foreach (var pair in gaugeList)
                {
                    gaugePairList.Add(pair.Clone());
                }
                return gaugePairList;
            }
        }

        public InitialSkillGaugeProbData Clone()
        {
            InitialSkillGaugeProbData dataClone = new InitialSkillGaugeProbData()
            {
                gaugeList = GaugeList,
            };
            return dataClone;
        }

        void AddData(uint _GaugeRate, uint _WeightedProb)
        {
            gaugeList.Add(new WeightedSkillGaugeRate(_GaugeRate, _WeightedProb));
        }

        void SetArrayData(uint[] _gaugeRateArray, uint[] _weightedProbArray)
        {
            // If either array is null or their lengths differ, an error is logged and the list
            // stays empty.
            if (_gaugeRateArray == null || _weightedProbArray == null)
            {
                Debug.LogError("either _gaugeRateArray or _weightedProbArray is null");
                return;
            }
            if (_gaugeRateArray.Length != _weightedProbArray.Length)
            {
                Debug.LogError(
                    string.Format("length of _gaugeRateArray [{0}] != length of _weightedProbArray [{1}]",
                    _gaugeRateArray.Length,
                    _weightedProbArray.Length)
                    );
                return;
            }
            int rateCount = _gaugeRateArray.Length;
            for (int i = 0; i < rateCount; ++i)
            {
                AddData(_gaugeRateArray[i], _weightedProbArray[i]);
            }
        }

        /// <summary>
        /// Turns the weights into running totals and picks the first entry whose total is greater
        /// than the draw. For example, rates {50, 100} with weights {30, 70} become totals {30,
        /// 100}: a draw below 30 returns 0.5, and a draw from 30 up to 99 returns 1.0.
        /// </summary>
        public float Lot(BattleRandom random)
        {
            var _list = GaugeList;
            uint sumWeightedProb = 0;
            for (int i=0;i<_list.Count;++i)
            {
                uint xWeightedProb = _list[i].WeightedProb;
                // The running totals are written to the entries returned by GaugeList, not to
                // gaugeList's own entries.
                _list[i].WeightedProb += sumWeightedProb; //SUMされたものに
                sumWeightedProb += xWeightedProb;
            }
            uint draw = (uint)random.Range(0, (int)sumWeightedProb);

            uint target = 0;
            for (int i = 0; i < _list.Count; ++i)
            {
                if (draw < _list[i].WeightedProb) {
                    target = _list[i].GaugeRate;
                    break;
                }
            }
            // If no total exceeds the draw, as with an empty list, target stays 0 and the result
            // is 0.
            float retRate = (float)target / 100.0f;
            return retRate;
        }
    }
}
