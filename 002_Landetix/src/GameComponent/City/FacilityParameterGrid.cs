/*
 * Builds the rows of a facility's parameter comparison grid. GenerateGrid fills three 24-entry
 * tables (label, display type, unit type) and two value lists whose indexes line up with them. The
 * first eight rows are general: stamina, deck cost, character and item caps, and money and
 * material production and storage. Four stat rows follow for each of bow, spear, horse and gun.
 * The isStore and isRebuild flags, together with whether next-level data exists, decide how the
 * current and next values are computed and how each row is displayed. A row is spawned only when
 * one of its two values is nonzero, and NumParams counts the spawned rows, which
 * FacilityLevelUpPopup reads to choose its layout.
 */
using TeldaRel.Localize;
using Landetix.Dao.MasterData;
using Landetix.Model;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.City
{
	public class FacilityParameterGrid : GameBehaviour
	{
		[SerializeField]
		private GameObject parameterPrefab;

		/// <summary>
		/// GenerateGrid spawns rows under this grid and lays them out with Reposition at the end.
		/// </summary>
		public UIGrid grid;

		/// <summary>
		/// Number of rows spawned by the latest GenerateGrid call; it is reset to zero when the
		/// call begins.
		/// </summary>
		public int NumParams
		{
			get;
			private set;
		}

		/// <summary>
		/// There are three modes. The upgrade preview (isStore false, next level known) compares
		/// current and next values. The top-level view (nextLevelMaster null) shows the current
		/// level's own bonuses as additions. Store mode (isStore true) shows values after the
		/// facility's bonus is removed. isRebuild only switches rows to the Increase display
		/// variants.
		/// </summary>
		public void GenerateGrid(FacilityMasterEntry facilityMaster, FacilityLevelMasterEntry thisLevelMaster, FacilityLevelMasterEntry nextLevelMaster, bool isStore = false, bool isRebuild = false)
		{
			NumParams = 0;
			UserModel userModel = ModelFacade.Get<UserModel>();
			// Index k of labels, displayTypes and unitTypes describes the same row. Indexes 0 to 7
			// are general rows; 8 to 23 are four stat rows per unit type, in bow, spear, horse,
			// gun order. Both value lists must reach 24 entries in this order, because the final
			// loop reads them by these indexes.
			string[] labels = new string[24]
			{
				Text.Get("stamina"),
				Text.Get("organization_cost"),
				Text.Get("generals_max"),
				Text.Get("item_max"),
				Text.Get("money_production"),
				Text.Get("money_storage"),
				Text.Get("meterial_production"),
				Text.Get("meterial_storage"),
				Text.Get("type_bow") + Text.Get("hp"),
				Text.Get("type_bow") + Text.Get("atk"),
				Text.Get("type_bow") + Text.Get("def"),
				Text.Get("type_bow") + Text.Get("int"),
				Text.Get("type_spear") + Text.Get("hp"),
				Text.Get("type_spear") + Text.Get("atk"),
				Text.Get("type_spear") + Text.Get("def"),
				Text.Get("type_spear") + Text.Get("int"),
				Text.Get("type_horse") + Text.Get("hp"),
				Text.Get("type_horse") + Text.Get("atk"),
				Text.Get("type_horse") + Text.Get("def"),
				Text.Get("type_horse") + Text.Get("int"),
				Text.Get("type_gun") + Text.Get("hp"),
				Text.Get("type_gun") + Text.Get("atk"),
				Text.Get("type_gun") + Text.Get("def"),
				Text.Get("type_gun") + Text.Get("int")
			};
			// General rows default to Integer and stat rows to Percent; the mode branches below
			// overwrite entries as needed.
			FacilityDetailParameter.EDisplayType[] displayTypes = new FacilityDetailParameter.EDisplayType[24]
			{
				FacilityDetailParameter.EDisplayType.Integer,
				FacilityDetailParameter.EDisplayType.Integer,
				FacilityDetailParameter.EDisplayType.Integer,
				FacilityDetailParameter.EDisplayType.Integer,
				FacilityDetailParameter.EDisplayType.Integer,
				FacilityDetailParameter.EDisplayType.Integer,
				FacilityDetailParameter.EDisplayType.Integer,
				FacilityDetailParameter.EDisplayType.Integer,
				FacilityDetailParameter.EDisplayType.Percent,
				FacilityDetailParameter.EDisplayType.Percent,
				FacilityDetailParameter.EDisplayType.Percent,
				FacilityDetailParameter.EDisplayType.Percent,
				FacilityDetailParameter.EDisplayType.Percent,
				FacilityDetailParameter.EDisplayType.Percent,
				FacilityDetailParameter.EDisplayType.Percent,
				FacilityDetailParameter.EDisplayType.Percent,
				FacilityDetailParameter.EDisplayType.Percent,
				FacilityDetailParameter.EDisplayType.Percent,
				FacilityDetailParameter.EDisplayType.Percent,
				FacilityDetailParameter.EDisplayType.Percent,
				FacilityDetailParameter.EDisplayType.Percent,
				FacilityDetailParameter.EDisplayType.Percent,
				FacilityDetailParameter.EDisplayType.Percent,
				FacilityDetailParameter.EDisplayType.Percent
			};
			// General rows have no unit type; each stat row names the unit type whose label prefix
			// it carries.
			FacilityDetailParameter.EUnitType?[] unitTypes = new FacilityDetailParameter.EUnitType?[24]
			{
				null,
				null,
				null,
				null,
				null,
				null,
				null,
				null,
				FacilityDetailParameter.EUnitType.Bow,
				FacilityDetailParameter.EUnitType.Bow,
				FacilityDetailParameter.EUnitType.Bow,
				FacilityDetailParameter.EUnitType.Bow,
				FacilityDetailParameter.EUnitType.Spear,
				FacilityDetailParameter.EUnitType.Spear,
				FacilityDetailParameter.EUnitType.Spear,
				FacilityDetailParameter.EUnitType.Spear,
				FacilityDetailParameter.EUnitType.Horse,
				FacilityDetailParameter.EUnitType.Horse,
				FacilityDetailParameter.EUnitType.Horse,
				FacilityDetailParameter.EUnitType.Horse,
				FacilityDetailParameter.EUnitType.Gun,
				FacilityDetailParameter.EUnitType.Gun,
				FacilityDetailParameter.EUnitType.Gun,
				FacilityDetailParameter.EUnitType.Gun
			};
			List<float> currentValues = new List<float>();
			List<float> nextValues = new List<float>();
			if (!isStore)
			{
				// Current general values are the player's present totals, shown only where this
				// level grants that bonus. The production and storage rows apply only to money
				// makers or material makers respectively.
				if (thisLevelMaster != null)
				{
					currentValues.Add((thisLevelMaster.AddStamina <= 0) ? 0f : ((float)userModel.StaminaMax));
					currentValues.Add((thisLevelMaster.AddDeckCostMax <= 0) ? 0f : ((float)userModel.DeckCostMax));
					currentValues.Add((thisLevelMaster.AddCharacterNum <= 0) ? 0f : ((float)userModel.CharacterNum));
					currentValues.Add((thisLevelMaster.AddItemMax <= 0) ? 0f : ((float)userModel.ItemNum));
					currentValues.Add((facilityMaster.FacilityType != FacilityMasterEntry.Type.MoneyMaker) ? 0f : ((float)thisLevelMaster.GenerateSpeed));
					currentValues.Add((facilityMaster.FacilityType != FacilityMasterEntry.Type.MoneyMaker) ? 0f : ((float)thisLevelMaster.MaxStock));
					currentValues.Add((facilityMaster.FacilityType != FacilityMasterEntry.Type.MaterialMaker) ? 0f : ((float)thisLevelMaster.GenerateSpeed));
					currentValues.Add((facilityMaster.FacilityType != FacilityMasterEntry.Type.MaterialMaker) ? 0f : ((float)thisLevelMaster.MaxStock));
				}
				else
				{
					// With no current level, the next level's bonus flags decide which player
					// totals appear, and the production and storage rows start at zero.
					currentValues.Add((nextLevelMaster.AddStamina <= 0) ? 0f : ((float)userModel.StaminaMax));
					currentValues.Add((nextLevelMaster.AddDeckCostMax <= 0) ? 0f : ((float)userModel.DeckCostMax));
					currentValues.Add((nextLevelMaster.AddCharacterNum <= 0) ? 0f : ((float)userModel.CharacterNum));
					currentValues.Add((nextLevelMaster.AddItemMax <= 0) ? 0f : ((float)userModel.ItemNum));
					currentValues.Add(0f);
					currentValues.Add(0f);
					currentValues.Add(0f);
					currentValues.Add(0f);
				}
				if (nextLevelMaster != null)
				{
					// A missing current level counts as a bonus of zero in the subtraction below.
					int currentStaminaBonus = (thisLevelMaster != null) ? thisLevelMaster.AddStamina : 0;
					int currentDeckCostBonus = (thisLevelMaster != null) ? thisLevelMaster.AddDeckCostMax : 0;
					int currentCharacterNumBonus = (thisLevelMaster != null) ? thisLevelMaster.AddCharacterNum : 0;
					int currentItemMaxBonus = (thisLevelMaster != null) ? thisLevelMaster.AddItemMax : 0;
					// The next total swaps the current level's bonus for the next level's. For
					// example, StaminaMax 100 that includes a current bonus of 10, with a next
					// bonus of 15, gives 100 + 15 - 10 = 105.
					nextValues.Add((nextLevelMaster.AddStamina <= 0) ? 0f : ((float)(userModel.StaminaMax + nextLevelMaster.AddStamina - currentStaminaBonus)));
					nextValues.Add((nextLevelMaster.AddDeckCostMax <= 0) ? 0f : ((float)(userModel.DeckCostMax + nextLevelMaster.AddDeckCostMax - currentDeckCostBonus)));
					nextValues.Add((nextLevelMaster.AddCharacterNum <= 0) ? 0f : ((float)(userModel.CharacterNum + nextLevelMaster.AddCharacterNum - currentCharacterNumBonus)));
					nextValues.Add((nextLevelMaster.AddItemMax <= 0) ? 0f : ((float)(userModel.ItemNum + nextLevelMaster.AddItemMax - currentItemMaxBonus)));
					nextValues.Add((facilityMaster.FacilityType != FacilityMasterEntry.Type.MoneyMaker) ? 0f : ((float)nextLevelMaster.GenerateSpeed));
					nextValues.Add((facilityMaster.FacilityType != FacilityMasterEntry.Type.MoneyMaker) ? 0f : ((float)nextLevelMaster.MaxStock));
					nextValues.Add((facilityMaster.FacilityType != FacilityMasterEntry.Type.MaterialMaker) ? 0f : ((float)nextLevelMaster.GenerateSpeed));
					nextValues.Add((facilityMaster.FacilityType != FacilityMasterEntry.Type.MaterialMaker) ? 0f : ((float)nextLevelMaster.MaxStock));
					// A rebuild shows the eight general rows with the increase-addition style
					// instead of plain integers.
					if (isRebuild)
					{
						displayTypes[0] = FacilityDetailParameter.EDisplayType.IncreaseIntegerAddition;
						displayTypes[1] = FacilityDetailParameter.EDisplayType.IncreaseIntegerAddition;
						displayTypes[2] = FacilityDetailParameter.EDisplayType.IncreaseIntegerAddition;
						displayTypes[3] = FacilityDetailParameter.EDisplayType.IncreaseIntegerAddition;
						displayTypes[4] = FacilityDetailParameter.EDisplayType.IncreaseIntegerAddition;
						displayTypes[5] = FacilityDetailParameter.EDisplayType.IncreaseIntegerAddition;
						displayTypes[6] = FacilityDetailParameter.EDisplayType.IncreaseIntegerAddition;
						displayTypes[7] = FacilityDetailParameter.EDisplayType.IncreaseIntegerAddition;
					}
				}
				else
				{
					// With no next level, the first four rows use IntegerAddition and show the
					// current level's own bonuses as the second value; the production and storage
					// rows get zero.
					displayTypes[0] = FacilityDetailParameter.EDisplayType.IntegerAddition;
					displayTypes[1] = FacilityDetailParameter.EDisplayType.IntegerAddition;
					displayTypes[2] = FacilityDetailParameter.EDisplayType.IntegerAddition;
					displayTypes[3] = FacilityDetailParameter.EDisplayType.IntegerAddition;
					nextValues.Add(thisLevelMaster.AddStamina);
					nextValues.Add(thisLevelMaster.AddDeckCostMax);
					nextValues.Add(thisLevelMaster.AddCharacterNum);
					nextValues.Add(thisLevelMaster.AddItemMax);
					nextValues.Add(0f);
					nextValues.Add(0f);
					nextValues.Add(0f);
					nextValues.Add(0f);
				}
			}
			else
			{
				// Store mode previews removal. For example, StaminaMax 100 with a bonus of 10
				// shows 100 falling to 90, while the production and storage rows show their
				// current value falling to zero.
				displayTypes[0] = FacilityDetailParameter.EDisplayType.DecreaseIntegerAddition;
				displayTypes[1] = FacilityDetailParameter.EDisplayType.DecreaseIntegerAddition;
				displayTypes[2] = FacilityDetailParameter.EDisplayType.DecreaseIntegerAddition;
				displayTypes[3] = FacilityDetailParameter.EDisplayType.DecreaseIntegerAddition;
				displayTypes[4] = FacilityDetailParameter.EDisplayType.DecreaseInteger;
				displayTypes[5] = FacilityDetailParameter.EDisplayType.DecreaseInteger;
				displayTypes[6] = FacilityDetailParameter.EDisplayType.DecreaseInteger;
				displayTypes[7] = FacilityDetailParameter.EDisplayType.DecreaseInteger;
				currentValues.Add((thisLevelMaster.AddStamina <= 0) ? 0f : ((float)userModel.StaminaMax));
				currentValues.Add((thisLevelMaster.AddDeckCostMax <= 0) ? 0f : ((float)userModel.DeckCostMax));
				currentValues.Add((thisLevelMaster.AddCharacterNum <= 0) ? 0f : ((float)userModel.CharacterNum));
				currentValues.Add((thisLevelMaster.AddItemMax <= 0) ? 0f : ((float)userModel.ItemNum));
				currentValues.Add((facilityMaster.FacilityType != FacilityMasterEntry.Type.MoneyMaker) ? 0f : ((float)thisLevelMaster.GenerateSpeed));
				currentValues.Add((facilityMaster.FacilityType != FacilityMasterEntry.Type.MoneyMaker) ? 0f : ((float)thisLevelMaster.MaxStock));
				currentValues.Add((facilityMaster.FacilityType != FacilityMasterEntry.Type.MaterialMaker) ? 0f : ((float)thisLevelMaster.GenerateSpeed));
				currentValues.Add((facilityMaster.FacilityType != FacilityMasterEntry.Type.MaterialMaker) ? 0f : ((float)thisLevelMaster.MaxStock));
				nextValues.Add((thisLevelMaster.AddStamina <= 0) ? 0f : ((float)(userModel.StaminaMax - thisLevelMaster.AddStamina)));
				nextValues.Add((thisLevelMaster.AddDeckCostMax <= 0) ? 0f : ((float)(userModel.DeckCostMax - thisLevelMaster.AddDeckCostMax)));
				nextValues.Add((thisLevelMaster.AddCharacterNum <= 0) ? 0f : ((float)(userModel.CharacterNum - thisLevelMaster.AddCharacterNum)));
				nextValues.Add((thisLevelMaster.AddItemMax <= 0) ? 0f : ((float)(userModel.ItemNum - thisLevelMaster.AddItemMax)));
				nextValues.Add(0f);
				nextValues.Add(0f);
				nextValues.Add(0f);
				nextValues.Add(0f);
			}
			// This order must match the stat blocks in labels: bow, spear, horse, gun.
			List<bool> unitTypePowerUps = new List<bool>();
			unitTypePowerUps.Add(facilityMaster.IsPowerUpBow);
			unitTypePowerUps.Add(facilityMaster.IsPowerUpSpear);
			unitTypePowerUps.Add(facilityMaster.IsPowerUpHorse);
			unitTypePowerUps.Add(facilityMaster.IsPowerUpGun);
			// Each iteration appends exactly four entries to both lists, so after the loop each
			// list holds 24 and lines up with labels.
			foreach (bool isPoweredUp in unitTypePowerUps)
			{
				if (isPoweredUp)
				{
					if (!isStore)
					{
						if (isRebuild)
						{
							// count2 is the number of rows filled so far, so this marks the four
							// rows of the current unit type. This works only because currentValues.Count is
							// read before the four values are added.
							int count = unitTypePowerUps.Count;
							int count2 = currentValues.Count;
							for (int i = 0; i < count; i++)
							{
								if (displayTypes[count2 + i] == FacilityDetailParameter.EDisplayType.Percent)
								{
									displayTypes[count2 + i] = FacilityDetailParameter.EDisplayType.IncreasePercent;
								}
							}
						}
						// A missing level on either side contributes zero for all four stats.
						if (thisLevelMaster != null)
						{
							currentValues.Add(thisLevelMaster.HP);
							currentValues.Add(thisLevelMaster.Atk);
							currentValues.Add(thisLevelMaster.Def);
							currentValues.Add(thisLevelMaster.Int);
						}
						else
						{
							currentValues.Add(0f);
							currentValues.Add(0f);
							currentValues.Add(0f);
							currentValues.Add(0f);
						}
						if (nextLevelMaster != null)
						{
							nextValues.Add(nextLevelMaster.HP);
							nextValues.Add(nextLevelMaster.Atk);
							nextValues.Add(nextLevelMaster.Def);
							nextValues.Add(nextLevelMaster.Int);
						}
						else
						{
							nextValues.Add(0f);
							nextValues.Add(0f);
							nextValues.Add(0f);
							nextValues.Add(0f);
						}
					}
					else
					{
						// In store mode, the current unit type's Percent rows become
						// DecreasePercent and show the current stats falling to zero.
						int count3 = unitTypePowerUps.Count;
						int count4 = currentValues.Count;
						for (int j = 0; j < count3; j++)
						{
							if (displayTypes[count4 + j] == FacilityDetailParameter.EDisplayType.Percent)
							{
								displayTypes[count4 + j] = FacilityDetailParameter.EDisplayType.DecreasePercent;
							}
						}
						currentValues.Add(thisLevelMaster.HP);
						currentValues.Add(thisLevelMaster.Atk);
						currentValues.Add(thisLevelMaster.Def);
						currentValues.Add(thisLevelMaster.Int);
						nextValues.Add(0f);
						nextValues.Add(0f);
						nextValues.Add(0f);
						nextValues.Add(0f);
					}
				}
				else
				{
					// Unit types this facility does not boost get all-zero rows, which the final
					// loop skips.
					currentValues.Add(0f);
					currentValues.Add(0f);
					currentValues.Add(0f);
					currentValues.Add(0f);
					nextValues.Add(0f);
					nextValues.Add(0f);
					nextValues.Add(0f);
					nextValues.Add(0f);
				}
			}
			// A row appears only if either value is nonzero, so a facility that changes nothing
			// spawns no rows and NumParams stays at 0.
			for (int k = 0; k < labels.Length; k++)
			{
				if (currentValues[k] != 0f || nextValues[k] != 0f)
				{
					GameObject parameterObject = CityUITools.SpawnPrefab(parameterPrefab, Vector3.zero, grid.gameObject.transform);
					FacilityDetailParameter parameter = parameterObject.GetComponent<FacilityDetailParameter>();
					parameter.SetParameter(displayTypes[k], labels[k], currentValues[k], nextValues[k], unitTypes[k]);
					NumParams++;
				}
			}
			// Lays out the rows spawned above in the grid.
			grid.Reposition();
		}
	}
}
