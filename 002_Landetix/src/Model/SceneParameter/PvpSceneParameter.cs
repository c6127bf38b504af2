/*
 * Chooses the PvP scene's inner state, opponent selection or battle preparation, together with an
 * optional opponent index that stays null when not given.
 */
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent;

namespace Landetix.Model.SceneParameter
{
    public class PvpSceneParameter : SceneParameterBase
    {
        public enum InnerStateType
        {
            OpponentSelection,
            BattlePreparation,
        }

        public PvpSceneParameter(InnerStateType innerState, int? opponentIndex = null)
        {
            this.InnerState = innerState;
            this.OpponentIndex = opponentIndex;
        }

        public InnerStateType InnerState { get; private set; }
        public int? OpponentIndex { get; private set; }
    }
}
