using Landetix.Model.Battle;
using Xunit;

namespace Landetix.Tests
{
    // The battle's main jobs: an attack's damage.
    public class BattleJobTests
    {
        private static DamageSpec Hit(uint battlePower, PawnAttribute defender, Side side, int life = 100)
        {
            return Damage.Build(new BattleRandom(7), battlePower).GetDamageValue(1000, 1000, life, 100, PawnAttribute.Lancer, defender, side);
        }

        [Fact]
        public void AnAttackHitsHarderOnAStrongMatchAtFullLifeAndWithTheAttackersBattlePower()
        {
            DamageSpec strong = Hit(0, PawnAttribute.Rifle, Side.A), weak = Hit(0, PawnAttribute.Archer, Side.A);
            Assert.Equal(PawnAttributeMatchType.Strong, strong.matchType);
            Assert.Equal(PawnAttributeMatchType.Weak, weak.matchType);
            // The same roll lands the strong scale (1.26 to 1.54) at twice the weak one (0.63 to 0.77).
            Assert.InRange(strong.damage, 2 * weak.damage, 2 * weak.damage + 2);
            Assert.True(Hit(0, PawnAttribute.Rifle, Side.A, 50).damage < strong.damage);

            // Three battle power or more boost the attacking side, by half.
            Assert.InRange(Hit(3, PawnAttribute.Rifle, Side.A).damage, strong.damage * 3 / 2 - 1, strong.damage * 3 / 2 + 2);
            Assert.Equal(strong.damage, Hit(3, PawnAttribute.Rifle, Side.B).damage);
        }
    }
}
