/*
 * Adapts either an innate ITrait or an inherited slot to ITraitViewModel; for a slot, the trait is
 * built from its TraitID. Each getter falls back to a default when the trait or the slot is null.
 */
namespace Landetix.Model.Character.Trait
{
	// ITrait, IInheritedTraitSlotから対応しているTraitのViewModelを作るクラス.
	public class TraitViewModel : ITraitViewModel
	{
		private IInheritedTraitSlot slot;
		private ITrait trait;

		// 基礎特性用ViewModel生成
		public TraitViewModel(ITrait trait)
		{
			this.slot = null;
			this.trait = trait;
		}

		// 継承特性用ViewModel生成
		public TraitViewModel(IInheritedTraitSlot slot)
		{
			// The slot is dereferenced at once, so passing null throws NullReferenceException.
			this.slot = slot;
			this.trait = null;

			if (slot.TraitID != null)
			{
				// An open slot with no trait keeps trait null, so the getters below return Unavailable
				// or empty strings.
				this.trait = TraitModelBuilder.BuildTraitByTraitID(slot.TraitID.Value);
			}
		}

		public TraitType TraitType { get { return this.trait == null ? TraitType.Unavailable : this.trait.TraitType; } }

		public string Name { get { return this.trait == null ? string.Empty : this.trait.Name; } }

		public string Description { get { return this.trait == null ? string.Empty : this.trait.Description; } }

		/// <summary>
		/// Innate traits have no slot, so they always report opened and have an empty
		/// OpenCondition.
		/// </summary>
		public bool IsOpened { get { return this.slot == null ? true : this.slot.IsOpened; } }

		public bool IsInheritable { get { return this.trait == null ? false : this.trait.IsInheritable; } }

		public string OpenCondition { get { return this.slot == null ? string.Empty : this.slot.OpenCondition; } }
	}
}
