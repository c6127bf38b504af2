/*
 * Holds an enemy's capture rate, copied from the EnemyCharacter when Initialize is called; Rate is
 * 0 until then and cannot be changed from outside.
 */
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Library;
using Landetix.Model.Character;
using Landetix.Model.Clan;
using Landetix.Model.WarField;
using Landetix.Model.WarField.Loot;
using Landetix.GameComponent.WarField.Model;



namespace Landetix.GameComponent.WarField.Model.Character
{
    public class CaptureRate : ModelBase
    {
        public CaptureRate()
        {
        }



        public uint Rate
        {
            get;
            private set;
        }

        public void Initialize(EnemyCharacter enemyCharacter)
        {
            Rate = enemyCharacter.CaptureRate;
        }
    }
}
