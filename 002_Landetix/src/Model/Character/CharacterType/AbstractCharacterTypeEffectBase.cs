/*
 * Base for character type effects. It keeps the effect's master entry and reads the ID, name,
 * condition ID and battle message from that entry on every access, so subclasses only add their
 * own detail data.
 */
using Landetix.Dao.MasterData;

namespace Landetix.Model.Character.CharacterType
{
    public abstract class AbstractCharacterTypeEffectBase : ICharacterTypeEffect 
    {
        public AbstractCharacterTypeEffectBase(CharacterTypeEffectMasterEntry master){
            this.master = master;
        }

        CharacterTypeEffectMasterEntry master { get; set; }
        public uint ID { get { return this.master.ID; } }
        public string Name { get { return this.master.Name; } }
        public byte ConditionID { get { return this.master.ConditionID; } }
        public string BattleMessage { get { return this.master.BattleMessage; } }

        public override string ToString()
        {
            return string.Format ("[AbstractCharacterTypeEffectBase: ID={0}, Name={1}, ConditionID={2}, BattleMessage={3}]", ID, Name, ConditionID, BattleMessage);
        }

    }
}
