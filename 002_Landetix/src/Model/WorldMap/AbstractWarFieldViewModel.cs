/*
 * Base for views of a single war field. Title, win condition, stamina, ticket count, opening ID
 * and evaluation are forwarded to the wrapped WarFieldModel. A selection flag is kept, starting
 * false unless given.
 */
using Landetix.Dao.PlayerData;
using Landetix.Model.WarField;

namespace Landetix.Model.WorldMap
{
    public abstract class AbstractWarFieldViewModel
	{

		protected WarFieldModel model;
        private bool isSelected;
        protected bool isDisplayed;

        public AbstractWarFieldViewModel(WarFieldModel model)
        {
            this.model = model;
            this.isSelected = false;
        }

        /// <summary>
        /// Lets a caller start the view already selected.
        /// </summary>
        public AbstractWarFieldViewModel(WarFieldModel model, bool isSelected)
        {
            this.model = model;
            this.isSelected = isSelected;
        }
        
        public WarFieldModel Model
        {
            get { return model; }
        }

        public bool IsSelected
        {
            get { return isSelected; }
        }
        
        public string Title
        {
            get { return model.Title; }
        }

        public string WinConditionText
        {
            get { return model.WinConditionText; }
        }

        public uint Stamina
        {
            get { return model.NeedStamina; }
        }        

        public uint WarFieldTicketNum
        {
            get { return model.WarFieldTicketNum; }
        }

        public virtual bool IsDisplayed { get; set; }

        public uint ScenarioOpeningID{
            get { return model.ScenarioOpeningID; }
        }

        public WarFieldEvaluation GetCurrentEvaluation()
		{
            return model.GetCurrentEvaluation();
		}

		/// <summary>
		/// Selection changes only through this method and SetToBeDeselected.
		/// </summary>
		public void SetToBeSelected()
		{
			this.isSelected = true;
		}

        public void SetToBeDeselected()
		{
			this.isSelected = false;
		}

	}
}
