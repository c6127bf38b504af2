/*
 * Fills a reward item's name and amount labels and fades them in together with its icon object.
 * The icon object is handed to callers through GetIconOffset.
 */
using UnityEngine;

namespace Landetix.GameComponent.Pvp.BattleResult
{
    public class ItemBaseController : GameBehaviour 
    {
        [SerializeField]
        private GameObject iconObject;

        [SerializeField]
        private GameObject nameObject;

        [SerializeField]
        private GameObject amountObject;

        public GameObject GetIconOffset()
        {
            return iconObject;
        }

        public void SetName(string name, UILabel.Overflow? overflow = null)
        {
            var label = nameObject.GetComponent<UILabel>();
            // The label's overflow method changes only when a value is given; with null, the label
            // keeps its current setting.
            if(overflow != null)
            {
                label.overflowMethod = overflow.Value;
            }
            label.text = name;
        }

        public void SetAmount(uint amount, string prefix = null)
        {
            // Amounts 0 and 1 leave the label empty. An amount of 5 with prefix "x" reads "x5",
            // and a null prefix adds nothing.
            if (amount>1)
            {
                amountObject.GetComponent<UILabel>().text = string.Format(
                     "{0}{1}", prefix == null ? string.Empty : prefix, amount.ToString());
            }
            else
            {
                amountObject.GetComponent<UILabel>().text = string.Empty;
            }
        }

        public void Show()
        {
                // Each of the three objects needs an Animation with a Fadein clip.
                this.nameObject.GetComponent<Animation>().Play("Fadein");
                this.amountObject.GetComponent<Animation>().Play("Fadein");
                this.iconObject.GetComponent<Animation>().Play("Fadein");
        }
    }
}
