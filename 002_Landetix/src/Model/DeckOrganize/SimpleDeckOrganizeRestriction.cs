/*
 * Holds the limits used when organizing a deck: a per-character predicate, unit cost and
 * rarity-cost caps, per-unit restrictions, limited war-field permission and extra-feature
 * parameters. Every value is set once in the constructor and is read-only afterwards through
 * private setters. The constructor takes the concrete UnitRestrictions, but it is exposed only
 * through IUnitRestrictions.
 */
using System;
using Landetix.Model.Character;

namespace Landetix.Model.DeckOrganize
{
	/// <summary>
	/// 指定した基準を満たすかどうかを返却する<see cref="IDeckOrganizeRestriction"/>モデル。
	/// 
	/// <param name="allowedUnitCost">最大編成可能コスト。nullの場合は無制限</param>
	/// <param name="allowedLimitedWarField">制限戦場を使用できるかどうか。trueの場合は使用可能。falseの場合は不可能。nullの場合はデッキの戦場による判定を行わない</param>
	/// </summary>
	public class SimpleDeckOrganizeRestriction : IDeckOrganizeRestriction
	{
		/// <summary>
		/// No argument is checked; any of them, including the predicate and restrictions, may be
		/// stored as null.
		/// </summary>
		public SimpleDeckOrganizeRestriction(Predicate<IUserCharacter> isCharacterOrganizable, uint? allowedUnitCost, UnitRestrictions unitRestrictions , uint? allowedUnitRarityCost , bool? allowedLimitedWarField, IExtraFeatureParam extraFeatureParam)
		{
			IsCharacterOrganizable = isCharacterOrganizable;
			AllowedUnitCost = allowedUnitCost;
			UnitRestrictions = unitRestrictions;
			AllowedUnitRarityCost = allowedUnitRarityCost;
			AllowedLimitedWarField = allowedLimitedWarField;
			ExtraFeatureParam = extraFeatureParam;
		}
		
		public uint? AllowedUnitCost {
			get;
			private set;
		}
		
		/// <summary>
		/// Nullable like AllowedUnitCost; this class puts no meaning on null and leaves that to
		/// whoever reads it.
		/// </summary>
		public uint? AllowedUnitRarityCost {
			get;
			private set;
		}

		public Predicate<IUserCharacter> IsCharacterOrganizable {
			get;
			private set;
		}

		public IUnitRestrictions UnitRestrictions {
			get;
			private set;
		}

		public bool? AllowedLimitedWarField {
			get;
			private set;
		}
		
		public IExtraFeatureParam ExtraFeatureParam {
			get;
			private set;
		}
	}
}
