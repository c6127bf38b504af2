/*
 * Turns a TraitModel's innate traits, or a list of inherited slots, into lists of TraitViewModel,
 * one entry per item in the same order.
 */
namespace Landetix.Model.Character.Trait
{
	using System.Collections.Generic;

	// ITrait, IInheritedTraitSlotから対応しているListを作るクラス.
	public static class TraitViewModelBuilder
	{
		// 基礎特性用ViewModelListを生成
		public static List<ITraitViewModel> BuildInnateTraitsByTraitModel(TraitModel traitModel)
		{
			var viewModels = new List<ITraitViewModel>();
			var innateTraits = traitModel.InnateTraits;

			foreach (var innateTrait in innateTraits)
			{
				viewModels.Add(new TraitViewModel(innateTrait));
			}

			return viewModels;
		}

		// 継承特性用ViewModelListを生成
		public static List<ITraitViewModel> BuildInheritedTraitsByTraitModel(IList<IInheritedTraitSlot> slots)
		{
			var viewModels = new List<ITraitViewModel>();

			// An empty slot list gives an empty list, and empty slots still get an entry that
			// reports Unavailable.
			foreach (var slot in slots)
			{
				viewModels.Add(new TraitViewModel(slot));
			}

			return viewModels;
		}
	}
}
