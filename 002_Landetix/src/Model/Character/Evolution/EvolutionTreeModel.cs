using System.Collections.Generic;

namespace Landetix.Model.Character.Evolution
{
    /// <summary>
    /// 進化系統樹
    /// </summary>
    public class EvolutionTreeModel
    {
        /// <summary>
        /// Every character in the lineage maps to its node; destinations reached during building
        /// are included too.
        /// </summary>
        private IDictionary<uint, EvolutionTreeNodeModel> characterIDMap;

        /// <summary>
        /// Initializes a new instance of the <see cref="Landetix.Model.Character.Evolution.EvolutionTreeModel"/> class.
        /// </summary>
        /// <param name='topNode'>
        /// Top node.
        /// </param>
        /// <param name='characterIDMap'>
        /// Character I.
        /// </param>
        public EvolutionTreeModel(EvolutionTreeNodeModel topNode, IDictionary<uint, EvolutionTreeNodeModel> characterIDMap)
        {
            TopNode = topNode;
            this.characterIDMap = characterIDMap;
        }

        public EvolutionTreeNodeModel TopNode { get; private set; }

        public EvolutionTreeNodeModel GetTreeNodeByCharacterID(uint characterID)
        {
            // Unknown IDs give null instead of a KeyNotFoundException.
            if (!characterIDMap.ContainsKey(characterID))
            {
                return null;
            }

            return characterIDMap[characterID];
        }
    }
}
