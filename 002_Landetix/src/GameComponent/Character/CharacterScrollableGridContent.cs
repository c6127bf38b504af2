/*
 * Abstract base for grid cells that wrap a user character of type T and expose its sort values
 * through ICharacterSortable. It also provides the IScrollableGridContent hooks. Subclasses must
 * supply every abstract stat getter. Initialize and BeforeDetach do nothing by default, and the
 * original-content pair reports none until overridden.
 */
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Character;
using UnityEngine;

namespace Landetix.GameComponent.Character
{
	public abstract class CharacterScrollableGridContent<T> : ICharacterSortable, IScrollableGridContent where T : IUserCharacter
	{
		public virtual T Character { get; protected set; }

		public virtual void Initialize(GameObject gameObject) {}

		public virtual void BeforeDetach(GameObject gameObject) {}

		public abstract uint CharacterID { get; }
		/// <summary>
		/// UnitID is the only sort value that can be set, and it is nullable, so a character can
		/// have no unit.
		/// </summary>
		public abstract byte? UnitID { get; set; }
		public abstract long Date { get; }
		public abstract uint Rarity { get; }
		public abstract uint Life { get; }
		public abstract uint Defense { get; }
		public abstract uint Cost { get; }
		public abstract string ClanName { get; }
		public abstract uint CharacterLevel { get; }
		public abstract uint AttributeID { get; }
		public abstract uint Attack { get; }
		public abstract uint Wisdom { get; }
		public abstract string Kana { get; }
		public abstract uint Luck { get; }
		public abstract uint CharacterTypeID { get; }
		public abstract bool IsProtected { get; }
		public abstract uint EnhancementMaturity { get; }

		/// <summary>
		/// By default no original content exists, with OriginalContent returning null to match.
		/// </summary>
		public virtual bool HasOriginalContent { get { return false; } }
		public virtual GameObject OriginalContent { get { return null; } }
	}
}
