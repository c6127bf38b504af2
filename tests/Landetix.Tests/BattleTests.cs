using Landetix.Dao.MasterData;
using Landetix.Model.Battle;
using Xunit;
using ValidType = Landetix.Model.Battle.TraitBattleParamData.ParamTargetValidType;

namespace Landetix.Tests
{
    // The battle's rules in Model/Battle.
    public class BattleTests
    {
        [Fact]
        public void ATraitsTargetCountsOnItsOwnKindOfActionAndAnUnlistedOneOnAny()
        {
            Assert.Equal(ValidType.ValidOnCure, TraitBattleParamData.GetValidType(BattleParameterTarget.HEAL_POW_UP));
            Assert.Equal(ValidType.ValidOnAttack, TraitBattleParamData.GetValidType(BattleParameterTarget.ENEMY_GS_UP));
            // Not in the table: logged, and taken as always valid.
            Assert.Equal(ValidType.ValidAlways, TraitBattleParamData.GetValidType(BattleParameterTarget.CausedDamage));
        }
    }
}
