/*
 * Holds the player's decks keyed by byte, with the war field view model that led to deck
 * selection, and remembers which deck is chosen. War field details are read through that view
 * model. WarFieldModel gives null when no view model was given; the other members that read it
 * need one.
 */
using Landetix.Model.Deck;
using System.Collections.Generic;
using Landetix.Model.WarField;
using Landetix.Model.ChallengeWarField;

namespace Landetix.Model.WorldMap
{
	public class DeckSelectionViewModel
	{
        private IDictionary<byte, UserDeckModel> deckMap;

			
		/// <summary>
		/// 武将一覧に遷移する際に選択された焦点となっているAbstractWarFieldViewModel
		/// </summary>
		private AbstractWarFieldViewModel viewModel;

		/// <summary>
		/// 編成画面に遷移する際に選択される予定の出陣順
		/// </summary>
		private byte currentSelectedDeck;

        public DeckSelectionViewModel(IDictionary<byte, UserDeckModel> deckMap, AbstractWarFieldViewModel viewModel)
        {
            this.deckMap = deckMap;
            this.viewModel = viewModel;
        }

        public IDictionary<byte, UserDeckModel> DeckMap 
        {
            get { return this.deckMap; }
        }

        public WarFieldModel WarFieldModel
        {
            get {
                // Null view model gives null.
                if(viewModel != null)
                {
                    return this.viewModel.Model;
                }
                return null;
            }
        }

		public string Title
        {
            // Needs a view model; unlike WarFieldModel, there is no null check.
            get { return this.viewModel.Title; }
        }

		public string WinConditionText
        {
            get { return this.viewModel.WinConditionText; }
        }

        /// <summary>
        /// Stays 0 until SetCurrentDeck is called.
        /// </summary>
        public byte CurrentSelectedDeck
        {
            get{ return this.currentSelectedDeck; }
        }

        public LimitedWarFieldThemeModel LimitedWarFieldThemeModel
        {
            // Goes through WarFieldModel, so it needs a non-null view model.
            get { return this.WarFieldModel.LimitedWarFieldThemeModel; }
        }

        public void SetCurrentDeck(byte currentSelectedDeck)
        {
            this.currentSelectedDeck = currentSelectedDeck;
        }

        public bool HasLimitedMaster()
        {
            // Delegates to the war field's limited theme, so the same view model requirement
            // applies.
            return this.LimitedWarFieldThemeModel.HasLimitedMaster();
        }
        
	}
}
