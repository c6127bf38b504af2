using Landetix.Dao.MasterData;
using UnityEngine;

namespace Landetix.GameComponent.Character.Controller
{
    /// <summary>
    /// The rank icon of one parameter (attack, defense, wisdom) of a character status: the sprite
    /// "ParameterRankIcon" followed by the name of the rank in the parameter rank master.
    /// </summary>
    public class CharacterParameterRankIconController : GameBehaviour
    {
        [SerializeField]
        private UISprite rankSprite;

        public void SetRankIcon(uint rankID)
        {
            var master = TeldaRel.Transaction.Dao.GetInstance<CharacterParameterRankMaster>();
            var entry = master.GetFirstMatchedEntry<CharacterParameterRankMasterEntry>(e => e.ID == rankID);
            // An unknown rank hides the icon.
            this.rankSprite.enabled = entry != null;
            if (entry != null)
            {
                this.rankSprite.spriteName = string.Format("ParameterRankIcon{0}", entry.Name);
                this.rankSprite.MakePixelPerfect();
            }
        }
    }
}
