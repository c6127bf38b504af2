/*
 * Fills and reveals one reward slot: the caller sets the name and amount labels on its child
 * objects, parents an icon under the object returned by GetIconOffset, and then Show starts the
 * fade-in on all three children at once without waiting for it.
 */
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.BattleResult
{
    /// <summary>
    /// アイテム表示ベースプレファブ用
    /// </summary>
    public class ItemBaseController : GameBehaviour
    {
        [SerializeField]
        private GameObject iconObject;

        [SerializeField]
        private GameObject nameObject;

        [SerializeField]
        private GameObject amountObject;
        
        public GameObject GetIconOffset() { return iconObject; }

        /// <summary>
        /// A null overflow leaves the label's current overflow mode untouched; only an explicit
        /// value replaces it.
        /// </summary>
        public void SetName(string name, UILabel.Overflow? overflow = null)
        {
            var label = nameObject.GetComponent<UILabel>();

            if(overflow != null)
                label.overflowMethod = overflow.Value;

            label.text = name;
        }

        public void SetAmount(uint amount, string prefix = null)
        {
            // Counts of 0 or 1 blank the label; for example, amount 3 with prefix "×" gives "×3",
            // and a null prefix gives just "3".
            if(amount > 1)
                amountObject.GetComponent<UILabel>().text = string.Format("{0}{1}", prefix == null ? string.Empty : prefix, amount.ToString());
            else
                amountObject.GetComponent<UILabel>().text = string.Empty;
        }

        public void Show()
        {
            nameObject.GetComponent<Animation>().Play("Fadein");
            amountObject.GetComponent<Animation>().Play("Fadein");
            iconObject.GetComponent<Animation>().Play("Fadein");            
        }
    }
}
