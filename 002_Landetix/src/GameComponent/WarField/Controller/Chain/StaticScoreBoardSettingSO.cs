/*
 * Holds, in an asset, a list of score tiers that each pair a minimum score with a number font and
 * a background sprite name, and looks up the tier for a given score.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.Chain
{
    /// <summary>
    /// Score board setting
    /// </summary>
    [Serializable]
    public class StaticScoreBoardSettingSO : ScriptableObject
    {
        [Serializable]
        public class ScoreThreshold
        {
            public int MinScore;

            public UIFont NumberFont;

            public string BackgroundSpriteName;
        }

        [SerializeField]
        private List<ScoreThreshold> scoreThresholds;

        public ScoreThreshold GetThresholdSetting(int score)
        {
            // Uses the same range rule as the board's tier lookup: with MinScores in ascending
            // order, a score belongs to the last tier whose MinScore it reaches, and the result is
            // null below the first MinScore or for an empty list. Example with 0 and 500: score
            // 499 picks the first tier and 500 picks the second.
            ScoreThreshold result = null;
            int end = this.scoreThresholds.Count - 1;
            for (int i = 0; i <= end; i++)
            {
                var scoreThreshold = this.scoreThresholds[i];
                if (scoreThreshold.MinScore <= score)
                {
                    int nextIndex = i + 1;
                    if (nextIndex <= end)
                    {
                        var nextScoreThreshold = this.scoreThresholds[nextIndex];
                        if (score < nextScoreThreshold.MinScore)
                        {
                            result = this.scoreThresholds[i];
                            break;
                        }
                    }
                    else
                    {
                        result = scoreThreshold;
                    }
                }
            }

            return result;
        }
    }
}
