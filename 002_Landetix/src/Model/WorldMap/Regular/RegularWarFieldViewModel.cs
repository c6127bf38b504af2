/*
 * Exposes a regular war field's ID, stamina cost, honor points, rewards and cleared, locked and
 * new flags to the world map UI by reading them from the WarFieldModel held by
 * AbstractWarFieldViewModel. Both constructors force IsDisplayed to true. IsNew and ClearWarField
 * write through to the shared model, so changes made here are seen by everything else holding that
 * model.
 */
using Landetix.Model.WarField;

namespace Landetix.Model.WorldMap.Regular
{
    public class RegularWarFieldViewModel : AbstractWarFieldViewModel
    {
        public RegularWarFieldViewModel(WarFieldModel warFieldModel)
            : base(warFieldModel)
        {
            // Displayed by default. The setter stays public so callers can hide the entry later.
            IsDisplayed = true;
        }

        public RegularWarFieldViewModel(WarFieldModel warFieldModel, bool isSelected)
            : base(warFieldModel, isSelected)
        {
            IsDisplayed = true;
        }

        public uint ID
        {
            get
            {
                return model.ID;
            }
        }

        /// <summary>
        /// Exposed under the name Energy, but the value is the model's NeedStamina.
        /// </summary>
        public uint Energy
        {
            get
            {
                return model.NeedStamina;
            }
        }

        public uint HonorPoint1
        {
            get
            {
                return model.HonorPoint1;
            }
        }

        public uint HonorPoint2
        {
            get
            {
                return model.HonorPoint2;
            }
        }

        public uint RewardMoney
        {
            get
            {
                return model.RewardMoney;
            }
        }

        public uint RewardMaterial
        {
            get
            {
                return model.RewardMaterial;
            }
        }

        public bool IsCleared
        {
            get
            {
                return model.IsCleared;
            }
        }

        public bool IsLocked
        {
            get
            {
                return model.IsLocked;
            }
        }

        /// <summary>
        /// Reads and writes the isDisplayed field inherited from the base class, so code that uses
        /// the base type sees the same value.
        /// </summary>
        public override bool IsDisplayed
        {
            get
            {
                return isDisplayed;
            }
            set
            {
                isDisplayed = value;
            }
        }

        public bool IsNew
        {
            get
            {
                return model.IsNew;
            }
            // Writes straight into the shared WarFieldModel and does not keep a copy here.
            set
            {
                model.IsNew = value;
            }
        }

        public void ClearWarField()
        {
            model.ClearWarField();
        }
    }
}
