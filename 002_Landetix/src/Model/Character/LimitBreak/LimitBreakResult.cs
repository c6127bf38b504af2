/*
 * Carries the outcome of LimitBreakFacade.Exec: the materials used, the character's IDs and its
 * max level before and after. Its level, stats and active skill name are read after the max level
 * was raised.
 */
using System.Collections.Generic;
using Landetix.Model.Character.Evolution;

namespace Landetix.Model.Character.LimitBreak
{
	public class LimitBreakResult
	{
		public LimitBreakResult()
		{
		}

		public IList<IRequiredItem> MaterialItems { get; set; }

		public uint CharacterID { get; set; }

		public uint CharacterInstanceID { get; set; }

		public uint BeforeCharacterMaxLevel { get; set; }

		public uint AfterCharacterMaxLevel { get; set; }

		public uint CharacterLevel { get; set; }

		public uint CharacterLife { get; set; }

		public uint CharacterAttack { get; set; }

		public uint CharacterDefense { get; set; }

		public uint CharacterWisdom { get; set; }

		public string ActiveSkillName { get; set; }
	}
}
