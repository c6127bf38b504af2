/*
 * Builds the evolution tree for a lineage. It turns the lineage's entries into character IDs and
 * then character models, and creates one node per character by recursively following evolution
 * sets. All nodes go into one dictionary keyed by character ID, shared through the recursion. This
 * lets a character reached from several places keep a single node, and it is handed to the
 * finished EvolutionTreeModel for lookups. BuildByCharacterID first resolves the character's
 * lineage and then delegates. The two builders are created once in the constructor and reused for
 * every call.
 */
using System.Collections.Generic;
using Landetix.Dao;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Character.Evolution
{
    /// <summary>
    /// 進化系統樹を構築する
    /// </summary>
    public class EvolutionTreeBuilder
    {
        private EvolutionSetBuilder evolutionSetBuilder;
        private CharacterBuilder characterBuilder;

        /// <summary>
        /// Initializes a new instance of the <see cref="Landetix.Model.Character.Evolution.EvolutionTreeBuilder"/> class.
        /// </summary>
        public EvolutionTreeBuilder()
        {
            evolutionSetBuilder = new EvolutionSetBuilder();
            characterBuilder = new CharacterBuilder();
        }

        /// <summary>
        /// Builds the by lineage ID.
        /// </summary>
        /// <returns>The by lineage ID.</returns>
        /// <param name='lineageID'>
        /// Lineage I.
        /// </param>
        public EvolutionTreeModel BuildByLineageID(uint lineageID)
        {
            var lineageBuilder = new CharacterLineageBuilder();

            IList<CharacterLineageModel> lineageModels = lineageBuilder.BuildByLineageID(lineageID);

            IList<uint> characterIDs = new List<uint>();
            foreach (var lineageModel in lineageModels)
            {
                characterIDs.Add(lineageModel.CharacterID);
            }

            // The character models, not the lineage entries, drive node creation, so only
            // characters this builder can load get starting nodes.
            IList<CharacterModel> characterModels = characterBuilder.BuildByCharacterIDs(characterIDs);

            var characterIDMap = new Dictionary<uint, EvolutionTreeNodeModel>();

            foreach (var character in characterModels)
            {
                // An earlier character's recursion may already have created this node as one of
                // its destinations, so building it again would replace the node that other nodes
                // already point to.
                if (characterIDMap.ContainsKey(character.CharacterID))
                {
                    // 既に作成済みのノード
                    continue;
                }

                AddEvolutionTreeNode(character, characterIDMap);
            }

            // キャラクターIDがEvolutionTreeNodeModelの配置先かどうかを判定するデータ
            var characterIDIsDestination = new Dictionary<uint, bool>();

            foreach (var characterNode in characterIDMap.Values)
            {
                foreach (var destinationNode in characterNode.Destinations)
                {
                    // 進化先に該当するキャラクターIDを、配置先ありに設定
                    characterIDIsDestination[destinationNode.CharacterModel.CharacterID] = true;
                }

                // 現在のキャラクターは、配置先無しに設定
                characterIDIsDestination[characterNode.CharacterModel.CharacterID] = false;
            }

            // If the lineage yields no characters, the map is empty and the tree is returned with
            // a null top node.
            EvolutionTreeNodeModel topTreeNode = null;

            // 配置先の無いキャラクターを一番上とする
            foreach (EvolutionTreeNodeModel node in characterIDMap.Values)
            {
                if (!characterIDIsDestination[node.CharacterModel.CharacterID])
                {
                    topTreeNode = node;
                    break;
                }
            }

            return new EvolutionTreeModel(topTreeNode, characterIDMap);
        }

        /// <summary>
        /// Builds the by character ID.
        /// </summary>
        /// <returns>The by character ID.</returns>
        /// <param name='characterID'>
        /// Character I.
        /// </param>
        public EvolutionTreeModel BuildByCharacterID(uint characterID)
        {
            var lineageBuilder = new CharacterLineageBuilder();
            CharacterLineageModel characterLineageModel = lineageBuilder.BuildByCharacterID(characterID);

            // A character that belongs to no lineage gives a null tree rather than an empty one.
            if (characterLineageModel == null)
            {
                return null;
            }

            return BuildByLineageID(characterLineageModel.LineageID);
        }

        /// <summary>
        /// Adds the evolution tree node.
        /// </summary>
        /// <param name='character'>
        /// Character.
        /// </param>
        /// <param name='characterIDMap'>
        /// Character I.
        /// </param>
        private void AddEvolutionTreeNode(CharacterModel character, IDictionary<uint, EvolutionTreeNodeModel> characterIDMap)
        {
            // Nodes are created depth-first. For example, if A evolves to B and C and B evolves to
            // D, then adding A recurses into B, which recurses into D. D is stored first, then B,
            // then C, and finally A with destinations [B, C].
            IList<EvolutionTreeNodeModel> destinationEvolutionTreeNodes = new List<EvolutionTreeNodeModel>();

            IList<EvolutionSetModel> evolutionSetModels = evolutionSetBuilder.BuildByFromCharacterID(character.CharacterID);

            foreach (var evolutionSetModel in evolutionSetModels)
            {
                if (!characterIDMap.ContainsKey(evolutionSetModel.ToCharacter))
                {
                    // A destination that is not yet in the map is built directly from its ID, so
                    // it gets a node even if it was absent from the lineage list.
                    AddEvolutionTreeNode(characterBuilder.BuildByCharacterID(evolutionSetModel.ToCharacter), characterIDMap);
                }

                // By this point the key exists, either from before or from the recursive call just
                // made, so the indexer finds it.
                destinationEvolutionTreeNodes.Add(characterIDMap[evolutionSetModel.ToCharacter]);
            }

            var newNode = new EvolutionTreeNodeModel(character, destinationEvolutionTreeNodes);
            // A node is stored only after all its destinations exist, so a parent always links to
            // finished child nodes.
            characterIDMap[character.CharacterID] = newNode;
        }
    }
}
