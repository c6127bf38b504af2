using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Model;
using Landetix.Model.ChallengeWarField;
using Landetix.Model.Deck;
using Landetix.Model.DeckUnit;
using Xunit;
using Status = Landetix.Model.ChallengeWarField.ChallengeWarFieldGateKeeperModel.Status;

namespace Landetix.Tests
{
    // The events' main jobs: the challenge war field's gate.
    [Collection("Engine loop")]
    public class EventsJobTests
    {
        [Fact]
        public void ChallengeGateWantsTodaysPowerAUnitAndAnOpenFieldAndWaitsWhileTheScoresAreCounted()
        {
            using (new ModelJobTests.Heap(ModelJobTests.Player(), new RankMaster(new ArrayList()), ModelJobTests.StaminaInterval(300)))
            {
                var user = new UserModel();
                long now = DateUtil.UnixTimeAsSecs();
                var emptyDeck = new UserDeckModel(new UserDeckDataEntry(1), 1, 0, new List<UserDeckUnitModel>());
                List<Status> Check(long powerSpentAt, long countedAt)
                {
                    var power = new UserChallengeWarFieldModel(new UserChallengeWarFieldDataEntry(ModelJobTests.Row(
                        "id", 1, "challenge_power_reference_point_time", powerSpentAt, "last_visted_at", 0, "remain_challenge_power", 0)));
                    var field = new ChallengeWarFieldMasterEntry(ModelJobTests.Row("id", 1, "opened_at", now - 86400, "closed_at", now - 3600, "counted_at", countedAt));
                    return new ChallengeWarFieldGateKeeperModel(user, power, emptyDeck, null, field, null).CheckIfEnterable();
                }

                Assert.Equal(new[] { Status.LackOfCurrentPower, Status.NoCharacterInDeck, Status.OutOfTime }, Check(now, now - 60));
                // The power spent two days ago is back.
                Assert.Equal(new[] { Status.NoCharacterInDeck, Status.DuringCounting }, Check(now - 2 * 86400, now + 3600));
            }
        }
    }
}
