/*
 * Computes a special-feature character's PvP stats at one level, the larger of the owning
 * character's max level and the feature's own enhancement cap. Attack, defence and wisdom each add
 * a city power-up percentage and the owner's character-type bonus to the base value, then can pass
 * the sum through the owner's shared effect model. Life replaces the city rate with the owner's
 * luck life bonus. Initialize must run first, because every member reads the owner and the feature
 * model it stores.
 */
using System;
using Landetix.Model.Character;
using Landetix.Model.City;

namespace Landetix.GameComponent.Pvp.Model
{
	public class PvpSpecialFeature : GameBehaviour, IPvpSpecialFeature
	{
		private IPvpCharacter pvpCharacter;

		public SpecialFeatureCharacterModel SpecialFeatureCharacter { get; private set; }

		public uint MaxLife
		{
			get { return this.GetMaxLife(false); }
		}

		public uint EffectiveMaxLife
		{
			get { return this.GetMaxLife(true); }
		}

		public uint MaxLv
		{
			// With an owner max level of 50 and an enhancement cap of 60, stats are read at level
			// 60.
			get { return Math.Max(this.pvpCharacter.MaxLv, this.SpecialFeatureCharacter.EnhancementLevelMax); }
		}

		public void Initialize(IPvpCharacter pvpCharacter, SpecialFeatureCharacterModel specialFeatureCharacter)
		{
			this.pvpCharacter = pvpCharacter;
			this.SpecialFeatureCharacter = specialFeatureCharacter;
		}

		public uint GetEffectiveAtk(CityModel.PowerUpParams? cityPowerUpParams, bool applyCharacterTypeEffect)
		{
			uint baseAtk = this.SpecialFeatureCharacter.GetAtkOfLevel(this.MaxLv);
			// The city value is a percentage, so 15 becomes a rate of 0.15, and a null params
			// value adds nothing.
			float cityRate = !cityPowerUpParams.HasValue ? 0 : cityPowerUpParams.Value.Atk * 0.01f;
			float cityEffect = baseAtk * cityRate;
			uint characterTypeEffect = this.pvpCharacter.GetCharacterTypeEffect(CharacterModel.Properties.Attack);

			// The cast drops any fraction of the city part. For example, base 101 at 15% gives
			// 15.15, and with a type bonus of 10 the result is 126, not 126.15.
			uint effectiveAtk = (uint)(baseAtk + cityEffect + characterTypeEffect);

			// When the flag is false, the raw sum is returned, so callers can show stats before or
			// after the shared character-type effects.
			return applyCharacterTypeEffect
				? this.pvpCharacter.CharacterTypeEffectApplicationModel.ApplyParameterEffect(effectiveAtk, CharacterModel.Properties.Attack)
				: effectiveAtk;
		}

		public uint GetEffectiveDef(CityModel.PowerUpParams? cityPowerUpParams, bool applyCharacterTypeEffect)
		{
			uint baseDef = this.SpecialFeatureCharacter.GetDefenseOfLevel(this.MaxLv);
			float cityRate = !cityPowerUpParams.HasValue ? 0 : cityPowerUpParams.Value.Def * 0.01f;
			float cityEffect = baseDef * cityRate;
			uint characterTypeEffect = this.pvpCharacter.GetCharacterTypeEffect(CharacterModel.Properties.Defence);

			uint effectiveDef = (uint)(baseDef + cityEffect + characterTypeEffect);

			return applyCharacterTypeEffect
				? this.pvpCharacter.CharacterTypeEffectApplicationModel.ApplyParameterEffect(effectiveDef, CharacterModel.Properties.Defence)
				: effectiveDef;
		}

		public uint GetEffectiveWis(CityModel.PowerUpParams? cityPowerUpParams, bool applyCharacterTypeEffect)
		{
			uint baseWis = this.SpecialFeatureCharacter.GetWisdomOfLevel(this.MaxLv);
			float cityRate = !cityPowerUpParams.HasValue ? 0 : cityPowerUpParams.Value.Int * 0.01f;
			float cityEffect = baseWis * cityRate;
			uint characterTypeEffect = this.pvpCharacter.GetCharacterTypeEffect(CharacterModel.Properties.Wisdom);

			uint effectiveWis = (uint)(baseWis + cityEffect + characterTypeEffect);

			return applyCharacterTypeEffect
				? this.pvpCharacter.CharacterTypeEffectApplicationModel.ApplyParameterEffect(effectiveWis, CharacterModel.Properties.Wisdom)
				: effectiveWis;
		}

		private uint GetMaxLife(bool applyCharacterTypeEffect)
		{
			uint baseMaxLife = this.SpecialFeatureCharacter.GetLifeOfLevel(this.MaxLv);
			uint characterTypeEffect = this.pvpCharacter.GetCharacterTypeEffect(CharacterModel.Properties.Life);

			// Luck bonus and type bonus are added before the optional effect pass, so that pass
			// sees the full total.
			uint totalMaxLife = baseMaxLife + this.pvpCharacter.LuckLifeBonus + characterTypeEffect;
			return applyCharacterTypeEffect
				? this.pvpCharacter.CharacterTypeEffectApplicationModel.ApplyParameterEffect(totalMaxLife, CharacterModel.Properties.Life)
				: totalMaxLife;
		}
	}
}
