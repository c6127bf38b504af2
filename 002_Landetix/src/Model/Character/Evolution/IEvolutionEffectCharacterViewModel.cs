/*
 * Read-only evolution effect display data: character id, level and max level, four stat values,
 * and the active skill name.
 */
namespace Landetix.Model.Character.Evolution
{
	public interface IEvolutionEffectCharacterViewModel
	{
		uint CharacterID {get;}
		uint CharacterLevel {get;}
		uint CharacterMaxLevel {get;}
		
		uint Life {get;}
		uint Atk {get;}
		uint Defense {get;}
		uint Wisdom {get;}
		
		string ActiveSkillName {get;}
	}
}
