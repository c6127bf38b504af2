/*
 * Gives a special-feature character with its life values and its effective stats.
 */
using Landetix.Model.Character;
using Landetix.Model.City;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpSpecialFeature
    {
        SpecialFeatureCharacterModel SpecialFeatureCharacter { get; }
        uint MaxLife { get; }
        uint EffectiveMaxLife { get; }
        /// <summary>
        /// The city power-up parameters are nullable and the character-type effect is a flag, so a
        /// caller can compute the stat with or without either bonus. Def and Wis take the same
        /// arguments.
        /// </summary>
        uint GetEffectiveAtk(CityModel.PowerUpParams? cityPowerUpParams, bool applyCharacterTypeEffect);
        uint GetEffectiveDef(CityModel.PowerUpParams? cityPowerUpParams, bool applyCharacterTypeEffect);
        uint GetEffectiveWis(CityModel.PowerUpParams? cityPowerUpParams, bool applyCharacterTypeEffect);
    }
}
