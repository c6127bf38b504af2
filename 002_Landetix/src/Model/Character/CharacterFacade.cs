/*
 * Clears the new flag on user characters and maps character experience to levels, including levels
 * gained past the normal cap by limit break. CharacterLevelModel holds one level-experience table
 * up to the normal max level. It hands anything beyond that level to
 * CharacterLimitBreakLevelModel, whose table starts at the normal max. Experience above the normal
 * cap's threshold is passed on as the excess over that threshold, and the returned count of limit
 * break levels is added to the base level.
 */
namespace Landetix.Model.Character
{
	using System;
	using System.Collections.Generic;
	using Landetix.Dao.MasterData;
	using Landetix.Dao.PlayerData;
	using Landetix.Library;
	using Landetix.Model.Item;
	using Landetix.Model.Level;

	public class CharacterFacade
	{
		/// <summary>
		/// The filter passed to BuildAll, so only characters flagged new are loaded and cleared.
		/// </summary>
		static Predicate<UserCharacterModel> IS_NEW = item => item.IsNew;

		public CharacterFacade ()
		{
		}

		public void UnmarkNewAllCharacter()
		{
			UserCharacterBuilder builder = new UserCharacterBuilder ();
			IList<UserCharacterModel> characters = builder.BuildAll (IS_NEW);
			foreach (UserCharacterModel character in characters) {
				character.IsNew = false;
			}
		}
	}

	public class CharacterLevelModel
	{
		private readonly uint maxLevel;
		private readonly LevelExpModel levelExp;
		private readonly CharacterLimitBreakLevelModel limitBreakLevelModel;
		private readonly uint beforeLimitBreakMaxExp;

		/// <summary>
		/// This value is static and writable. The base table is built from it at construction, so a
		/// change affects only models created afterwards.
		/// </summary>
		public static uint MinLevel = 1;

		#region constructor
		public CharacterLevelModel (Landetix.Model.Curve.CurveBase curve, uint minExpDelta, uint maxExpDelta, uint maxLevel, CharacterLimitBreakModel limitBreakModel)
		{
			this.maxLevel = maxLevel;
			this.levelExp = new LevelExpModel (curve, minExpDelta, maxExpDelta, MinLevel, maxLevel);
			this.limitBreakLevelModel = new CharacterLimitBreakLevelModel (curve, limitBreakModel.ExpByLimitBreakLevelMin, limitBreakModel.ExpByLimitBreakLevelMax,
				maxLevel, limitBreakModel.LimitBreakMaxLevel);
			// The experience paired with the normal max level; experience above it is counted
			// against the limit break table.
			this.beforeLimitBreakMaxExp = this.levelExp.GetMinimumPairOf (LevelExpModel.LevelExpMapKey.LEVEL, this.maxLevel) [LevelExpModel.LevelExpMapKey.EXP];
		}
		#endregion

		public List<Dictionary<LevelExpModel.LevelExpMapKey, uint>> LevelExpMap {
			get {
				return this.levelExp.LevelExpMap;
			}
		}

		/// <summary>
		/// 限界突破後の最大値を取得
		/// </summary>
		public uint MaxLevel {
			get {
				return this.limitBreakLevelModel.MaxLevel;
			}
		}

		/// <summary>
		/// 現在の経験値から取得できるレベルを取得する.
		/// </summary>
		/// <returns>The level of exp.</returns>
		/// <param name="exp">Exp.</param>
		public uint GetLevelOfExp(uint exp)
		{
			Dictionary<LevelExpModel.LevelExpMapKey, uint> pair = this.levelExp.GetMinimumPairOf(LevelExpModel.LevelExpMapKey.EXP, exp);

			uint level = pair[LevelExpModel.LevelExpMapKey.LEVEL];

			// For example, if the normal max is reached at 10000 exp and the character has 10500,
			// the limit break table is asked about the 500 excess, and the levels it returns are
			// added to the base level.
			if (exp > this.beforeLimitBreakMaxExp) {
				level = level + this.limitBreakLevelModel.GetLevelAfterLimitBreakOfExp(exp - this.beforeLimitBreakMaxExp);
			}

			return level;
		}

		/// <summary>
		/// 現在のレベルから次のレベルに上がるために必要な経験値を取得する
		/// 限界突破範囲内の経験値設定になっているのかどうかで参照するマスターが変わる
		/// </summary>
		/// <returns>The required exp of level.</returns>
		/// <param name="level">Level.</param>
		public uint GetRequiredExpOfLevel(uint level)
		{
			// Levels up to the normal max read the base table directly. Higher levels read the
			// limit break table and add the normal cap's threshold, because that table counts
			// experience from the cap.
			if (this.maxLevel < level) {
				return limitBreakLevelModel.GetRequiredLimitBreakExpOfLevel (level) + this.beforeLimitBreakMaxExp;
			} else {
				return levelExp.GetMinimumPairOf (LevelExpModel.LevelExpMapKey.LEVEL, level) [LevelExpModel.LevelExpMapKey.EXP];
			}
		}
	}

	/// <summary>
	/// キャラを限界突破した場合のレベルと経験値を管理するモデル
	/// </summary>
	public class CharacterLimitBreakLevelModel
	{
		private readonly LevelExpModel levelExp;
		private readonly uint maxLevelBeforeLimitBreak;
		private readonly uint maxLevelAfterLimitBreak;

		#region constructor
		public CharacterLimitBreakLevelModel (Landetix.Model.Curve.CurveBase curve, uint minExpDeltaAfterLimitBreak, uint maxExpDeltaAfterLimitBreak, uint maxLevelBeforeLimitBreak, uint maxLevelAfterLimitBreak)
		{
			// A limit break table exists only when the after-break max exceeds the normal max.
			// Otherwise levelExp stays null, MaxLevel equals the normal max, and both lookups
			// return 0.
			if (maxLevelBeforeLimitBreak < maxLevelAfterLimitBreak) {
				this.levelExp = new LevelExpModel (curve, minExpDeltaAfterLimitBreak, maxExpDeltaAfterLimitBreak, maxLevelBeforeLimitBreak, maxLevelAfterLimitBreak);
				this.maxLevelBeforeLimitBreak = maxLevelBeforeLimitBreak;
				this.maxLevelAfterLimitBreak  = maxLevelAfterLimitBreak;
			} else {
				this.maxLevelBeforeLimitBreak = maxLevelBeforeLimitBreak;
				this.maxLevelAfterLimitBreak  = maxLevelBeforeLimitBreak;
			}
		}
		#endregion

		public uint MaxLevel {
			get {
				return this.maxLevelAfterLimitBreak;
			}
		}


		/// <summary>
		/// 限界突破範囲内で貯めた経験値から、限界突破後のレベルを取得する
		/// </summary>
		/// <returns>The level after limit break of exp.</returns>
		/// <param name="expAfterLimitBreak">Exp after limit break.</param>
		public uint GetLevelAfterLimitBreakOfExp(uint expAfterLimitBreak)
		{

			if (this.levelExp == null) {
				return 0;
			}
			uint levelAfterLimitBreak = this.levelExp.GetMinimumPairOf(LevelExpModel.LevelExpMapKey.EXP, expAfterLimitBreak) [LevelExpModel.LevelExpMapKey.LEVEL];

			// The table's levels start at the normal max, so subtracting it gives the levels
			// gained by limit break; for example, table level 53 with a normal max of 50 gives 3.
			return levelAfterLimitBreak - this.maxLevelBeforeLimitBreak;

		}

		/// <summary>
		/// 現在のレベルから次のレベルに上がるために必要な経験値を取得する
		/// </summary>
		/// <returns>The required limit break exp of level.</returns>
		/// <param name="level">Level.</param>
		public uint GetRequiredLimitBreakExpOfLevel(uint level)
		{
			// Gives 0 when no table exists or the level is below the normal max.
			if (this.levelExp == null || this.maxLevelBeforeLimitBreak > level) {
				return 0;
			}

			if (this.MaxLevel < level) {
				// A level above the after-break max throws rather than being clamped.
				throw new ArgumentOutOfRangeException (level + " is more than the max level(" + this.MaxLevel + ")!");
			}

			return levelExp.GetMinimumPairOf (LevelExpModel.LevelExpMapKey.LEVEL, level) [LevelExpModel.LevelExpMapKey.EXP];

		}



	}
}
