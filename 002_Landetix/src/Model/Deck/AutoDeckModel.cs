using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Landetix.Model.ChallengeWarField;
using Landetix.Model.Character;
using Landetix.Model.DeckUnit;

namespace Landetix.Model.Deck
{
	/// <summary>
	/// Organizes a theme's deck automatically, as the deck organize screen's auto-organizer does:
	/// each unit that fights in turn takes the character with the most life that fits, one
	/// character a job. Only characters that meet the theme's enter condition are taken; a unit
	/// stays within the theme's cost limit (else the player's deck cost) and the deck within the
	/// theme's total rarity.
	/// </summary>
	public class AutoDeckModel
	{
		private readonly UserDeckModel deck;
		private readonly List<IUserCharacter> userCharacters;
		private readonly WarFieldThemeModelBase themeModel;
		private readonly uint deckCostMax;

		public AutoDeckModel(UserDeckModel deck, IEnumerable<IUserCharacter> userCharacters, WarFieldThemeModelBase themeModel, int deckCostMax)
		{
			this.deck = deck;
			this.userCharacters = userCharacters.ToList();
			this.themeModel = themeModel;
			this.deckCostMax = (uint)deckCostMax;
		}

		/// <summary>
		/// The challenge war field's deck, which fights with its challenge unit only.
		/// </summary>
		public IEnumerator autoOrganize()
		{
			return Organize(new[] { DeckConst.ChallengeWarFieldUnitId });
		}

		/// <summary>
		/// The limited war field's deck, which fights with its limited units only.
		/// </summary>
		public IEnumerator limitedAutoOrganize()
		{
			return Organize(DeckConst.LimitedWarFieldUnitIds);
		}

		/// <summary>
		/// Organizes the units before the first step, so the deck is ready once started.
		/// </summary>
		private IEnumerator Organize(IList<byte> unitIds)
		{
			var units = deck.DeckUnits.Where(unit => unitIds.Contains(unit.UnitID)).ToList();
			uint costLimit = themeModel.GetDeckCostLimit() ?? deckCostMax;
			uint? rarityLimit = themeModel.GetDeckRarityCostLimit();
			var candidates = userCharacters.Where(themeModel.IsClearedEnterCondition).OrderByDescending(character => character.Life).ToList();
			foreach (UserDeckUnitModel unit in units)
			{
				foreach (byte slotID in unit.SlotIds)
				{
					deck.SetCharacter(unit.UnitID, slotID, (IUserCharacter)null);
				}
			}

			var usedJobs = new HashSet<uint>();
			var finished = new HashSet<byte>();
			while (finished.Count < units.Count)
			{
				foreach (UserDeckUnitModel unit in units)
				{
					if (finished.Contains(unit.UnitID))
					{
						continue;
					}
					IUserCharacter next = candidates.FirstOrDefault(character => !usedJobs.Contains(character.JobID)
						&& unit.TotalCost + character.Cost <= costLimit
						&& (!rarityLimit.HasValue || deck.TotalRarity + character.Rarity <= rarityLimit.Value));
					if (next == null || unit.IsFullyFilled())
					{
						finished.Add(unit.UnitID);
						continue;
					}
					deck.SetCharacter(unit.UnitID, unit.SlotIds.First(slotID => !unit.IsSlotFilled(slotID)), next);
					usedJobs.Add(next.JobID);
				}
			}
			UpdateBoostParams(deck.AllCharacters.Select(character => character.UserCharacter).ToList());
			yield break;
		}

		/// <summary>
		/// Gives each character the theme's parameter boosts that match its clan and attribute.
		/// </summary>
		public void UpdateBoostParams<T>(IList<T> characters) where T : IUserCharacter
		{
			var boostSettings = themeModel.CreateParameterBoostSettings();
			foreach (T character in characters)
			{
				character.UpdateCharacterBoostModel(themeModel.FilterParameterBoostSettings(boostSettings, character));
			}
		}
	}
}
