/*
 * Computes the extra attack, defence, wisdom or life that a character gets from the player's war
 * field boost settings. UpdateCharacterBoostModel stores the settings list, and until it holds
 * items each GetBoostAmountOf method returns 0. Each method adds up the excess over 1.0 of every
 * setting that has a value for that stat, then scales the base stat by that sum.
 */
using System.Collections.Generic;
using Landetix.Dao.PlayerData;
using Landetix.Library;

namespace Landetix.Model.Character.CharacterBoost
{
	public class CharacterBoostModel
	{
		public CharacterBoostModel ()
		{
		}

		public List<IUserWarFieldParameterBoostSettingData> UserWarFieldParameterBoostSettingData { get; private set; }

		public void UpdateCharacterBoostModel(List<IUserWarFieldParameterBoostSettingData> userWarFieldParameterBoostSettingData){

			UserWarFieldParameterBoostSettingData = userWarFieldParameterBoostSettingData;
		}


		private bool EmptyBoostModel(){

			return this.UserWarFieldParameterBoostSettingData.IsNullOrEmpty();
		}

		public int GetBoostAmountOfAtk(uint attack)
		{
			if (EmptyBoostModel ()) {
				return 0;
			}

			decimal boostedRate = 0;

			foreach (IUserWarFieldParameterBoostSettingData data in UserWarFieldParameterBoostSettingData) {

				if (!data.Atk.HasValue) {

					continue;
				}

				// Rates add rather than multiply: settings of 1.2 and 1.1 give 0.2 + 0.1 = 0.3. A
				// rate below 1.0 lowers the sum.
				boostedRate = boostedRate + ((decimal)data.Atk.Value - 1.0m);
			}

			// The result is the added amount, not the boosted total. For attack 1000 and a rate of
			// 0.3 it is 300; the int cast truncates, so attack 1001 at 0.35 gives 350 from 350.35.
			int boostedAttack = (int)(((decimal)attack) * boostedRate);

	
			return boostedAttack;
		}


		public int GetBoostAmountOfDef(uint defence)
		{
			if (EmptyBoostModel ()) {
				return 0;
			}

			decimal boostedRate = 0;

			foreach (IUserWarFieldParameterBoostSettingData data in UserWarFieldParameterBoostSettingData) {

				if (!data.Def.HasValue) {

					continue;
				}

				// Defence uses the same additive scheme as attack, read from each setting's Def
				// rate.
				boostedRate = boostedRate + ((decimal)data.Def.Value - 1.0m);
			}

			int boostedDefence = (int)(((decimal)defence) * boostedRate);


			return boostedDefence;
		}


		public int GetBoostAmountOfWis(uint wisdom)
		{
			if (EmptyBoostModel ()) {
				return 0;
			}

			decimal boostedRate = 0;

			foreach (IUserWarFieldParameterBoostSettingData data in UserWarFieldParameterBoostSettingData) {

				if (!data.Wis.HasValue) {

					continue;
				}

				boostedRate = boostedRate + ((decimal)data.Wis.Value - 1.0m);
			}

			int boostedWisdom = (int)(((decimal)wisdom) * boostedRate);


			return boostedWisdom;
		}


		public int GetBoostAmountOfLife(uint life)
		{
			if (EmptyBoostModel ()) {
				return 0;
			}

			decimal boostedRate = 0;

			foreach (IUserWarFieldParameterBoostSettingData data in UserWarFieldParameterBoostSettingData) {

				if (!data.Life.HasValue) {

					continue;
				}

				boostedRate = boostedRate + ((decimal)data.Life.Value - 1.0m);
			}

			int boostedLife = (int)(((decimal)life) * boostedRate);


			return boostedLife;
		}




	}
}
