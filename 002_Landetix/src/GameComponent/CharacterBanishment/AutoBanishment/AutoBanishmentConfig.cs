/*
 * Wraps the user-setting entry's nullable auto-banishment fields as typed settings. MaxRarity is
 * stored directly, and the five switches share one int bit field. The constructor fills any
 * missing value with a default, so the getters can read .Value afterwards. Setters only change the
 * entry and save nothing themselves; AutoBanishment.SaveConfig writes dirty data through
 * HeapManager.
 */
using System;
using Landetix.Dao.PlayerData;
using Landetix.Model.UserSetting;

namespace Landetix.GameComponent.CharacterBanishment.AutoBanishment
{
	public class AutoBanishmentConfig
	{
		/// <summary>
		/// Each switch is one bit of AutoBanishmentFlag. For example, a stored value of 5 (binary
		/// 00101) means EnableAutoBanishment and IncludeEvolvedCharacters are on.
		/// </summary>
		[Flags]
		private enum FlagType
		{
			EnableAutoBanishment         = 1 << 0,  // 周回中にキャラを消滅する
			IncludeEnhancedCharacters    = 1 << 1,  // 強化済みキャラを消滅する
			IncludeEvolvedCharacters     = 1 << 2,  // 再錬済みキャラを消滅する
			IncludeHavingTraitsCharacters= 1 << 3,  // 継承持ちでも消滅する
			IncludeEnhancementCharacters = 1 << 4,  // 追記済みでも消滅する
		}

		private const uint defaultMaxRarity = 1;
		private const bool defaultEnableAutoBanishment = false;
		private const bool defaultIncludeEnhancedCharacters = false;
		private const bool defaultIncludeEvolvedCharacters = false;
		private const bool defaultIncludeHavingTraitsCharacters = false;
		private const bool defaultIncludeEnhancementCharacters = false;

		private UserSettingDataEntry userSetting;

		/// <summary>
		/// The flag is set to 0 before the setters run because SetFlag and ClearFlag read
		/// AutoBanishmentFlag.Value. With all defaults false, every setter call here clears a bit
		/// that is already clear.
		/// </summary>
		public AutoBanishmentConfig()
		{
			this.userSetting = UserSetting.GetOrCreateUserSettingDaoEntry();

			if (!this.userSetting.AutoBanishmentMaxRarity.HasValue)
			{
				this.userSetting.AutoBanishmentMaxRarity = defaultMaxRarity;
			}

			if (!this.userSetting.AutoBanishmentFlag.HasValue)
			{
				this.userSetting.AutoBanishmentFlag = 0;

				this.EnableAutoBanishment = defaultEnableAutoBanishment;
				this.IncludeEnhancedCharacters = defaultIncludeEnhancedCharacters;
				this.IncludeEvolvedCharacters = defaultIncludeEvolvedCharacters;
				this.IncludeHavingTraitsCharacters = defaultIncludeHavingTraitsCharacters;
				this.IncludeEnhancementCharacters = defaultIncludeEnhancementCharacters;
			}
		}

		public uint MaxRarity
		{
			// After the constructor has run, the entry holds a value here, so .Value does not
			// throw on a fresh entry.
			get { return this.userSetting.AutoBanishmentMaxRarity.Value; }
			set { this.userSetting.AutoBanishmentMaxRarity = value; }
		}

		public bool EnableAutoBanishment
		{
			get { return this.IsFlagSet(FlagType.EnableAutoBanishment); }
			set { this.ChangeFlag(FlagType.EnableAutoBanishment, value); }
		}

		public bool IncludeEnhancedCharacters
		{
			get { return this.IsFlagSet(FlagType.IncludeEnhancedCharacters); }
			set { this.ChangeFlag(FlagType.IncludeEnhancedCharacters, value); }
		}

		public bool IncludeEvolvedCharacters
		{
			get { return this.IsFlagSet(FlagType.IncludeEvolvedCharacters); }
			set { this.ChangeFlag(FlagType.IncludeEvolvedCharacters, value); }
		}

		public bool IncludeHavingTraitsCharacters
		{
			get { return this.IsFlagSet(FlagType.IncludeHavingTraitsCharacters); }
			set { this.ChangeFlag(FlagType.IncludeHavingTraitsCharacters, value); }
		}

		public bool IncludeEnhancementCharacters
		{
			get { return this.IsFlagSet(FlagType.IncludeEnhancementCharacters); }
			set { this.ChangeFlag(FlagType.IncludeEnhancementCharacters, value); }
		}


		private void ChangeFlag(FlagType flag, bool value)
		{
			if (value)
			{
				this.SetFlag(flag);
			}
			else
			{
				this.ClearFlag(flag);
			}
		}

		private void SetFlag(FlagType flag)
		{
			// Only the given bit is turned on and the others are kept. For example, setting
			// IncludeEnhancedCharacters (2) on 5 gives 7.
			this.userSetting.AutoBanishmentFlag = this.userSetting.AutoBanishmentFlag.Value | (int)flag;
		}

		private void ClearFlag(FlagType flag)
		{
			// Only the given bit is turned off. For example, clearing EnableAutoBanishment (1) on
			// 7 gives 6.
			this.userSetting.AutoBanishmentFlag = this.userSetting.AutoBanishmentFlag.Value & ~(int)flag;
		}

		private bool IsFlagSet(FlagType flag)
		{
			// Every flag is a single bit below the sign bit, so the masked value is positive
			// exactly when that bit is set.
			return (this.userSetting.AutoBanishmentFlag.Value & (int)flag) > 0;
		}


		public override string ToString()
		{
			return string.Format("[AutoBanishmentConfig: MaxRarity={0}, EnableAutoBanishment={1}, IncludeEnhancedCharacters={2}, IncludeEvolvedCharacters={3}, IncludeHavingTraitsCharacters={4}, IncludeEnhancementCharacters={5}]", this.MaxRarity, this.EnableAutoBanishment, this.IncludeEnhancedCharacters, this.IncludeEvolvedCharacters, this.IncludeHavingTraitsCharacters, this.IncludeEnhancementCharacters);
		}
	}
}
