/*
 * Sets the text of one serialized label, laid over a deck unit by LimitedDeckSelectController.
 */
using UnityEngine;

namespace Landetix.GameComponent.Deck.Controller
{
    public class DeckUnitDescriptionController : GameBehaviour
    {
        [SerializeField]
        private UILabel descriptionLabel;

        public void SetDescription(string description)
        {
            this.descriptionLabel.text = description;
        }
    }
}
