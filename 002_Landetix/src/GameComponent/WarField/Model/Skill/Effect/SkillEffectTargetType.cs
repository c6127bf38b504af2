/*
 * Target modes numbered from 1: automatic, one unit, or the units on an area.
 */
namespace Landetix.GameComponent.WarField.Model.Skill.Effect
{
    public enum SkillEffectTargetType
    {
        Auto = 1,
        Unit = 2,
        UnitsOnArea = 3,
    }
}
