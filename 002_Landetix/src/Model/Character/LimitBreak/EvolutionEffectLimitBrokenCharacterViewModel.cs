/*
 * Holds a fixed set of values for showing a limit-broken character in the evolution effect: ID,
 * level, max level, four stats and the active skill name. Every setter is private, so the values
 * are the ones passed to the constructor; the attack argument is stored as Atk.
 */
using Landetix.Model.Character.Evolution;

namespace Landetix.Model.Character.LimitBreak
{
	public class EvolutionEffectLimitBrokenCharacterViewModel : IEvolutionEffectCharacterViewModel
	{
		public EvolutionEffectLimitBrokenCharacterViewModel(uint characterID, uint characterLevel, uint characterMaxLevel, uint life, uint attack, uint defense, uint wisdom, string activeSkillName)
		{
			this.CharacterID = characterID;
			this.CharacterLevel = characterLevel;
			this.CharacterMaxLevel = characterMaxLevel;
			this.Life = life;
			this.Atk = attack;
			this.Defense = defense;
			this.Wisdom = wisdom;
			this.ActiveSkillName = activeSkillName;
		}

		public uint CharacterID { get; private set; }

		public uint CharacterLevel { get; private set; }

		public uint CharacterMaxLevel { get; private set; }

		public uint Life { get; private set; }

		public uint Atk { get; private set; }

		public uint Defense { get; private set; }

		public uint Wisdom { get; private set; }

		public string ActiveSkillName { get; private set; }
	}
}
