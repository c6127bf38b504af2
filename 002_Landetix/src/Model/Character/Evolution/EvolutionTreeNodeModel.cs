using System;
using System.Collections.Generic;

namespace Landetix.Model.Character.Evolution
{
    /// <summary>
    /// One character plus direct links to the nodes it can evolve into.
    /// </summary>
    public class EvolutionTreeNodeModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EvolutionTreeNodeModel"/> class.
        /// </summary>
        /// <param name="characterModel">キャラクターモデル</param>
        /// <param name="destinations">進化先のEvolutionTreeNodeModel</param>
        public EvolutionTreeNodeModel(CharacterModel characterModel, IList<EvolutionTreeNodeModel> destinations)
        {
            // Both arguments are required, so CharacterModel and Destinations are never null on a
            // built node.
            if (characterModel == null)
            {
                throw new ArgumentNullException("characterModel");
            }

            if (destinations == null)
            {
                throw new ArgumentNullException("destinations");
            }

            this.CharacterModel = characterModel;
            // The list is stored, not copied, so later changes to it show through HasDestination.
            this.Destinations = destinations;
        }

        /// <summary>
        /// キャラクターモデル
        /// </summary>
        /// <value>キャラクターモデル</value>
        public CharacterModel CharacterModel { get; private set; }

        /// <summary>
        /// 進化先のEvolutionTreeNodeModel
        /// </summary>
        /// <value>進化先のEvolutionTreeNodeModel</value>
        public IList<EvolutionTreeNodeModel> Destinations { get; private set; }

        /// <summary>
        /// 進化先があるかどうか
        /// </summary>
        /// <value><c>true</c> if this instance has destination; otherwise, <c>false</c>.</value>
        public bool HasDestination { get { return 1 <= Destinations.Count; } }
    }
}
