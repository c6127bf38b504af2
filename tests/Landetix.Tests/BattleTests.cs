using Landetix.Dao.MasterData;
using Landetix.Model.Battle;
using Landetix.Model.Character.Trait;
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

        [Fact]
        public void TheAilmentPlaceholdersAreNoAilmentsAndHaveNoName()
        {
            // The status icons and logs pass none/InvalidID where no ailment applies.
            Assert.False(AbnormalStateIDUtil.IsValidAbnormalStateID(AbnormalStateID.none));
            Assert.False(AbnormalStateIDUtil.IsValidAbnormalStateID(AbnormalStateID.InvalidID));
            Assert.Equal(string.Empty, AbnormalStateIDUtil.GetAbnormalStateName(AbnormalStateID.none));
        }
    }
}
