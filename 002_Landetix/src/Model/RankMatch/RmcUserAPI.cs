namespace Landetix.Model.RankMatch
{
	public static class RmcUserAPI
	{
		/// <summary>
		/// 自分自身のグレードを取得・設定する。
		/// 
		/// NOTICE: この値の更新は RmcTransactionAPI.UpdateUserGrade() で行われる。
		/// </summary>
		public static uint MyGrade {
			get { return RmcDaoAPI.UserSaveData.Grade; }
			set { RmcDaoAPI.UserSaveData.Grade = value; }
		}

		/// <summary>
		/// 指定ユニットのキャラクターたちのHPを、規定回復率のHPを回復する。
		/// 
		/// 効果量は RmcParams.HPRecoveryRateForOneTurn で0～1.0f。
		/// 死亡キャラクター（HP=0）は本関数では生き返らない!
		/// </summary>
		public static void RecoverUnitLifeForOneTurn(IRmcUnitModel unit)
		{
			if (unit == null) { return; }

			foreach (var character in unit.Characters.Values)
			{
				// Characters at zero HP stay dead. Recovery never revives them.
				if (character.CurrentLife == 0) { continue; }
				RmcUserCharacterModel userCharacter = character as RmcUserCharacterModel;

				// Heals a share of the missing HP. For example, at 40/100 HP with rate 0.5 the
				// character goes to 40 + 60*0.5 = 70. The cast truncates toward zero.
				uint nextHP = (uint)(userCharacter.CurrentLife + (userCharacter.EffectiveLife - userCharacter.CurrentLife) * RmcParams.HPRecoveryRateForOneTurn);

				userCharacter.UpdateStatus(nextHP, userCharacter.CurrentBattleSkillGauge);
			}
		}

		/// <summary>
		/// ユニットの各キャラクターの基本スキル効果を適用し直し、キャラクターたちのステータスを計算し直す。
		/// </summary>
		public static void BoostUnit(IRmcUnitModel unit)
		{
			// Rebuilds the shared effect list from scratch so that repeated calls do not stack the
			// same effects.
			if (unit == null) { return; }

			unit.CharacterTypeEffectApplicationModel.CharacterTypeEffects.Clear();
			foreach (var character in unit.Characters.Values)
			{
				if (character == null) { continue; }

				// 基本スキル
				foreach(var basicEffect in character.CurrentCharacterTypeModel.BasicEffects) {
					unit.CharacterTypeEffectApplicationModel.CharacterTypeEffects.Add(basicEffect);
				}
			}

			// The second pass runs after every effect has been collected, so each character sees
			// the full set. It resets HP to EffectiveLife, which is a full heal. Null characters
			// skipped above are skipped here as well.
			foreach (var character in unit.Characters.Values)
			{
				if (character == null) { continue; }
				RmcUserCharacterModel userCharacter = character as RmcUserCharacterModel;

				userCharacter.UpdateStatus(userCharacter.EffectiveLife, userCharacter.CurrentBattleSkillGauge);
			}
		}
	}
}
