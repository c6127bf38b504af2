/*
 * Sets the title label's text once from the given IPvpTitle.
 */
using Landetix.GameComponent.Pvp.Model;
using Landetix.Library.Resource;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpTitleController : GameBehaviour
    {
        [SerializeField]
        private UILabel titleLabel;

        public void Initialize(IPvpTitle title)
        {
            titleLabel.text = title.Title;
        }
    }
}
