/*
 * Wraps a war field model for the limited world map, exposing its lock state and reporting the
 * field as displayed only while the model is unlocked.
 */
using System;
using Object = UnityEngine.Object;

namespace Landetix.Model.WorldMap.Limited
{
    public class LimitedWarFieldViewModel : AbstractWarFieldViewModel
    {
		public LimitedWarFieldViewModel(Landetix.Model.WarField.WarFieldModel model) : base(model)
		{
		}

		public LimitedWarFieldViewModel(Landetix.Model.WarField.WarFieldModel model, bool isSelected)
			: base(model, isSelected)
		{
		}

		public bool IsLocked
		{
			get { return model.IsLocked; }
		}

		public override bool IsDisplayed
		{
			// Both this and IsLocked read model.IsLocked, so the two are always opposite.
			get { return !model.IsLocked; }
		}
    }
}
