/*
 * A player's war field skill. It carries IDs, type and target type, an image, display text, a
 * required rank and a lock flag, a capacity with its remaining count, and its master entry. CanUse
 * and Consume each report their outcome as a bool, and save data uses string-keyed dictionaries.
 */
using System.Collections.Generic;
using Landetix.Dao.MasterData;

namespace Landetix.GameComponent.WarField.Model
{
    public interface ISkill
    {
        uint ID { get; }
        uint SkillID { get; }
        uint Type { get; }
        uint TargetType { get; }
        uint ImageID { get; }
        string Name { get; }
        string Description { get; }
        int RequiredRank { get; }
        bool IsLocked { get; }
        uint Capacity { get; }
        uint RemainingCapacity { get; }
        WarFieldSkillMasterEntry WarFieldSkillMaster { get; }

        void PostInitialize(IWarField warField);

        bool CanUse();
        bool Consume();

        void LoadSaveData(Dictionary<string, object> saveData);
        Dictionary<string, object> ToSaveData();
    }
}
