using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.NPCWarField.Model.Graph;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Score;
using UnityEngine;
using Xunit;
using WarFieldUser = Landetix.GameComponent.WarField.Model.Player.User;

namespace Landetix.Tests
{
    // The war field's main jobs: the chained war field's score.
    [Collection("Engine loop")]
    public class WarFieldJobTests
    {
        private static Area NewArea(uint id, uint areaType)
        {
            var node = new GameObject("Node").AddComponent<Node>();
            node.Initialize(new WarFieldRouteNodeMasterEntry(ModelJobTests.Row("id", id, "column", 1, "row", 1)));
            var area = new GameObject("Area" + id).AddComponent<Area>();
            area.Initialize(new WarFieldAreaMasterEntry(ModelJobTests.Row("id", id, "area_type", areaType)), node);
            return area;
        }

        [Fact]
        public void TakingAScoredAreaScoresItOnceAndWinningWithEveryOneTakenAddsThePerfectBonus()
        {
            PlayerLoop.Reset();
            var config = new WarFieldChainConfigMasterEntry(ModelJobTests.Row("id", 1, "score_setting",
                ModelJobTests.Row("area_score_map", ModelJobTests.Row(3, 500), "area_perfect_score", 1000, "unit_perfect_score", 200)));
            var user = new GameObject("User").AddComponent<WarFieldUser>();
            user.Initialize(1, new List<WarFieldEventMasterEntry>(), null, null);
            Area fort = NewArea(1, 3), castle = NewArea(2, 2);
            var areas = new List<IArea> { fort, castle };
            var score = new GameObject("Score").AddComponent<WarFieldScore>();
            score.Initialize(config.ScoreSetting, null, new UserWarFieldChainScoreDataEntry { HighScore = 400 }, 1, new List<uint> { 2 });
            score.SetupTargetArea(areas);
            var got = new List<string>();
            score.GotScore += data => got.Add(data.ScoreType + " " + data.ScoreAdded + " " + data.Score + (data.IsHighScoreUpdated ? " high" : ""));

            score.OccupyArea(fort);
            fort.ChangeOwnerPlayer(user);
            castle.ChangeOwnerPlayer(user);
            score.OccupyArea(fort);
            score.OccupyArea(fort);
            score.OccupyArea(castle);
            score.WinWarField(1, new List<IPlayer>(), areas);

            Assert.Equal(new[] { "OccupyAreaFort 500 500 high", "DefeatUnitPerfect 200 700", "OccupyAreaPerfect 1000 1700" }, got);
        }
    }
}
