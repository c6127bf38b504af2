using TeldaRel.Localize;
using Landetix.Dao.MasterData;
using Landetix.Model;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.City
{
	/// <summary>
	/// Fills an NGUI grid with one row for each building stat whose current or next value is not
	/// zero.
	/// </summary>
	public class FacilityParameterGrid : GameBehaviour
	{
		[SerializeField]
		private GameObject parameterPrefab;

		public UIGrid grid;

		public int NumParams
		{
			get;
			private set;
		}

		/// <summary>
		/// Shows three modes. By default it compares this level with the next; thisLevelMaster may
		/// be null for a building that is not built yet, and nextLevelMaster may be null at maximum
		/// level, but not both. isStore shows what is lost when the building is removed, and it
		/// needs thisLevelMaster. isRebuild changes only how the upgrade rows are displayed.
		/// </summary>
		public void GenerateGrid(FacilityMasterEntry facilityMaster, FacilityLevelMasterEntry thisLevelMaster, FacilityLevelMasterEntry nextLevelMaster, bool isStore = false, bool isRebuild = false)
		{
			NumParams = 0;
			UserModel userModel = ModelFacade.Get<UserModel>();
			// The three 24-entry arrays line up by index. The first 8 rows are the player and
			// production stats. Then four stats (HP, ATK, DEF, INT) follow for each unit type in
			// the order bow, spear, horse, gun. The two value lists are built in the same order,
			// so each must end up with exactly 24 entries.
			string[] array = new string[24]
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
			FacilityDetailParameter.EDisplayType[] array2 = new FacilityDetailParameter.EDisplayType[24]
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
			FacilityDetailParameter.EUnitType?[] array3 = new FacilityDetailParameter.EUnitType?[24]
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
			List<float> list = new List<float>();
			List<float> list2 = new List<float>();
			if (!isStore)
			{
				if (thisLevelMaster != null)
				{
					// Player stats show the live total from UserModel, and only when this level
					// grants that stat. Production rows use values from the level data, and only
					// for the matching money or material building type.
					list.Add((thisLevelMaster.AddStamina <= 0) ? 0f : ((float)userModel.StaminaMax));
					list.Add((thisLevelMaster.AddDeckCostMax <= 0) ? 0f : ((float)userModel.DeckCostMax));
					list.Add((thisLevelMaster.AddCharacterNum <= 0) ? 0f : ((float)userModel.CharacterNum));
					list.Add((thisLevelMaster.AddItemMax <= 0) ? 0f : ((float)userModel.ItemNum));
					list.Add((facilityMaster.FacilityType != FacilityMasterEntry.Type.MoneyMaker) ? 0f : ((float)thisLevelMaster.GenerateSpeed));
					list.Add((facilityMaster.FacilityType != FacilityMasterEntry.Type.MoneyMaker) ? 0f : ((float)thisLevelMaster.MaxStock));
					list.Add((facilityMaster.FacilityType != FacilityMasterEntry.Type.MaterialMaker) ? 0f : ((float)thisLevelMaster.GenerateSpeed));
					list.Add((facilityMaster.FacilityType != FacilityMasterEntry.Type.MaterialMaker) ? 0f : ((float)thisLevelMaster.MaxStock));
				}
				else
				{
					list.Add((nextLevelMaster.AddStamina <= 0) ? 0f : ((float)userModel.StaminaMax));
					list.Add((nextLevelMaster.AddDeckCostMax <= 0) ? 0f : ((float)userModel.DeckCostMax));
					list.Add((nextLevelMaster.AddCharacterNum <= 0) ? 0f : ((float)userModel.CharacterNum));
					list.Add((nextLevelMaster.AddItemMax <= 0) ? 0f : ((float)userModel.ItemNum));
					list.Add(0f);
					list.Add(0f);
					list.Add(0f);
					list.Add(0f);
				}
				if (nextLevelMaster != null)
				{
					// The next total is the current total, minus this level's bonus, plus the next
					// level's bonus. For example, 120 max stamina with a +10 bonus now and +15 at
					// the next level gives 125. With no current level, nothing is subtracted.
					int num = (thisLevelMaster != null) ? thisLevelMaster.AddStamina : 0;
					int num2 = (thisLevelMaster != null) ? thisLevelMaster.AddDeckCostMax : 0;
					int num3 = (thisLevelMaster != null) ? thisLevelMaster.AddCharacterNum : 0;
					int num4 = (thisLevelMaster != null) ? thisLevelMaster.AddItemMax : 0;
					list2.Add((nextLevelMaster.AddStamina <= 0) ? 0f : ((float)(userModel.StaminaMax + nextLevelMaster.AddStamina - num)));
					list2.Add((nextLevelMaster.AddDeckCostMax <= 0) ? 0f : ((float)(userModel.DeckCostMax + nextLevelMaster.AddDeckCostMax - num2)));
					list2.Add((nextLevelMaster.AddCharacterNum <= 0) ? 0f : ((float)(userModel.CharacterNum + nextLevelMaster.AddCharacterNum - num3)));
					list2.Add((nextLevelMaster.AddItemMax <= 0) ? 0f : ((float)(userModel.ItemNum + nextLevelMaster.AddItemMax - num4)));
					list2.Add((facilityMaster.FacilityType != FacilityMasterEntry.Type.MoneyMaker) ? 0f : ((float)nextLevelMaster.GenerateSpeed));
					list2.Add((facilityMaster.FacilityType != FacilityMasterEntry.Type.MoneyMaker) ? 0f : ((float)nextLevelMaster.MaxStock));
					list2.Add((facilityMaster.FacilityType != FacilityMasterEntry.Type.MaterialMaker) ? 0f : ((float)nextLevelMaster.GenerateSpeed));
					list2.Add((facilityMaster.FacilityType != FacilityMasterEntry.Type.MaterialMaker) ? 0f : ((float)nextLevelMaster.MaxStock));
					if (isRebuild)
					{
						array2[0] = FacilityDetailParameter.EDisplayType.IncreaseIntegerAddition;
						array2[1] = FacilityDetailParameter.EDisplayType.IncreaseIntegerAddition;
						array2[2] = FacilityDetailParameter.EDisplayType.IncreaseIntegerAddition;
						array2[3] = FacilityDetailParameter.EDisplayType.IncreaseIntegerAddition;
						array2[4] = FacilityDetailParameter.EDisplayType.IncreaseIntegerAddition;
						array2[5] = FacilityDetailParameter.EDisplayType.IncreaseIntegerAddition;
						array2[6] = FacilityDetailParameter.EDisplayType.IncreaseIntegerAddition;
						array2[7] = FacilityDetailParameter.EDisplayType.IncreaseIntegerAddition;
					}
				}
				else
				{
					// At maximum level the second column holds this level's own bonus amounts
					// instead of a future total.
					array2[0] = FacilityDetailParameter.EDisplayType.IntegerAddition;
					array2[1] = FacilityDetailParameter.EDisplayType.IntegerAddition;
					array2[2] = FacilityDetailParameter.EDisplayType.IntegerAddition;
					array2[3] = FacilityDetailParameter.EDisplayType.IntegerAddition;
					list2.Add(thisLevelMaster.AddStamina);
					list2.Add(thisLevelMaster.AddDeckCostMax);
					list2.Add(thisLevelMaster.AddCharacterNum);
					list2.Add(thisLevelMaster.AddItemMax);
					list2.Add(0f);
					list2.Add(0f);
					list2.Add(0f);
					list2.Add(0f);
				}
			}
			else
			{
				array2[0] = FacilityDetailParameter.EDisplayType.DecreaseIntegerAddition;
				array2[1] = FacilityDetailParameter.EDisplayType.DecreaseIntegerAddition;
				array2[2] = FacilityDetailParameter.EDisplayType.DecreaseIntegerAddition;
				array2[3] = FacilityDetailParameter.EDisplayType.DecreaseIntegerAddition;
				array2[4] = FacilityDetailParameter.EDisplayType.DecreaseInteger;
				array2[5] = FacilityDetailParameter.EDisplayType.DecreaseInteger;
				array2[6] = FacilityDetailParameter.EDisplayType.DecreaseInteger;
				array2[7] = FacilityDetailParameter.EDisplayType.DecreaseInteger;
				list.Add((thisLevelMaster.AddStamina <= 0) ? 0f : ((float)userModel.StaminaMax));
				list.Add((thisLevelMaster.AddDeckCostMax <= 0) ? 0f : ((float)userModel.DeckCostMax));
				list.Add((thisLevelMaster.AddCharacterNum <= 0) ? 0f : ((float)userModel.CharacterNum));
				list.Add((thisLevelMaster.AddItemMax <= 0) ? 0f : ((float)userModel.ItemNum));
				list.Add((facilityMaster.FacilityType != FacilityMasterEntry.Type.MoneyMaker) ? 0f : ((float)thisLevelMaster.GenerateSpeed));
				list.Add((facilityMaster.FacilityType != FacilityMasterEntry.Type.MoneyMaker) ? 0f : ((float)thisLevelMaster.MaxStock));
				list.Add((facilityMaster.FacilityType != FacilityMasterEntry.Type.MaterialMaker) ? 0f : ((float)thisLevelMaster.GenerateSpeed));
				list.Add((facilityMaster.FacilityType != FacilityMasterEntry.Type.MaterialMaker) ? 0f : ((float)thisLevelMaster.MaxStock));
				// For removal, the second column is the total after this level's bonus is taken
				// away. For example, 120 stamina with a +10 bonus leaves 110.
				list2.Add((thisLevelMaster.AddStamina <= 0) ? 0f : ((float)(userModel.StaminaMax - thisLevelMaster.AddStamina)));
				list2.Add((thisLevelMaster.AddDeckCostMax <= 0) ? 0f : ((float)(userModel.DeckCostMax - thisLevelMaster.AddDeckCostMax)));
				list2.Add((thisLevelMaster.AddCharacterNum <= 0) ? 0f : ((float)(userModel.CharacterNum - thisLevelMaster.AddCharacterNum)));
				list2.Add((thisLevelMaster.AddItemMax <= 0) ? 0f : ((float)(userModel.ItemNum - thisLevelMaster.AddItemMax)));
				list2.Add(0f);
				list2.Add(0f);
				list2.Add(0f);
				list2.Add(0f);
			}
			// One flag per unit type, in the same order as the label groups. Each pass adds
			// exactly four values to both lists, so the indexes stay aligned.
			List<bool> list3 = new List<bool>();
			list3.Add(facilityMaster.IsPowerUpBow);
			list3.Add(facilityMaster.IsPowerUpSpear);
			list3.Add(facilityMaster.IsPowerUpHorse);
			list3.Add(facilityMaster.IsPowerUpGun);
			foreach (bool item in list3)
			{
				if (item)
				{
					if (!isStore)
					{
						if (isRebuild)
						{
							// count2 is the number of rows filled so far, so this marks the four
							// rows of the current unit type. This works only because list.Count is
							// read before the four values are added.
							int count = list3.Count;
							int count2 = list.Count;
							for (int i = 0; i < count; i++)
							{
								if (array2[count2 + i] == FacilityDetailParameter.EDisplayType.Percent)
								{
									array2[count2 + i] = FacilityDetailParameter.EDisplayType.IncreasePercent;
								}
							}
						}
						if (thisLevelMaster != null)
						{
							list.Add(thisLevelMaster.HP);
							list.Add(thisLevelMaster.Atk);
							list.Add(thisLevelMaster.Def);
							list.Add(thisLevelMaster.Int);
						}
						else
						{
							list.Add(0f);
							list.Add(0f);
							list.Add(0f);
							list.Add(0f);
						}
						if (nextLevelMaster != null)
						{
							list2.Add(nextLevelMaster.HP);
							list2.Add(nextLevelMaster.Atk);
							list2.Add(nextLevelMaster.Def);
							list2.Add(nextLevelMaster.Int);
						}
						else
						{
							list2.Add(0f);
							list2.Add(0f);
							list2.Add(0f);
							list2.Add(0f);
						}
					}
					else
					{
						int count3 = list3.Count;
						int count4 = list.Count;
						for (int j = 0; j < count3; j++)
						{
							if (array2[count4 + j] == FacilityDetailParameter.EDisplayType.Percent)
							{
								array2[count4 + j] = FacilityDetailParameter.EDisplayType.DecreasePercent;
							}
						}
						list.Add(thisLevelMaster.HP);
						list.Add(thisLevelMaster.Atk);
						list.Add(thisLevelMaster.Def);
						list.Add(thisLevelMaster.Int);
						list2.Add(0f);
						list2.Add(0f);
						list2.Add(0f);
						list2.Add(0f);
					}
				}
				else
				{
					list.Add(0f);
					list.Add(0f);
					list.Add(0f);
					list.Add(0f);
					list2.Add(0f);
					list2.Add(0f);
					list2.Add(0f);
					list2.Add(0f);
				}
			}
			for (int k = 0; k < array.Length; k++)
			{
				// A row whose values are both zero is skipped. NumParams counts the rows shown,
				// and the popup uses it to pick its layout.
				if (list[k] != 0f || list2[k] != 0f)
				{
					GameObject gameObject = CityUITools.SpawnPrefab(parameterPrefab, Vector3.zero, grid.gameObject.transform);
					FacilityDetailParameter component = gameObject.GetComponent<FacilityDetailParameter>();
					component.SetParameter(array2[k], array[k], list[k], list2[k], array3[k]);
					NumParams++;
				}
			}
			grid.Reposition();
		}
	}
}
