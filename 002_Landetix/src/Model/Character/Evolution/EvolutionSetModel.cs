using System.Collections.Generic;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Character.Evolution
{
    /// <summary>
    /// 進化スットのモデル
    /// </summary>
    public class EvolutionSetModel
    {
        /// <summary>
        /// Thin read-only wrapper; every property reads straight through to the master entry.
        /// </summary>
        private EvolutionSetMasterEntry evolutionSetMaster;
        /// <summary>
        /// Initializes a new instance of the <see cref="EvolutionSetModel"/> class.
        /// </summary>
        /// <param name="evolutionSetMaster">Evolution set master.</param>
        public EvolutionSetModel(EvolutionSetMasterEntry evolutionSetMaster)
        {
            // Stored as given, so the entry must be non-null before any property is read.
            this.evolutionSetMaster = evolutionSetMaster;
        }

        /// <summary>
        /// 進化前のキャラ
        /// </summary>
        /// <value>From character.</value>
        public uint FromCharacter
        {
            get
            {
                return this.evolutionSetMaster.FromCharacter;
            }
        }

        /// <summary>
        /// 進化後のキャラ
        /// </summary>
        /// <value>To character.</value>
        public uint ToCharacter
        {
            get
            {
                return this.evolutionSetMaster.ToCharacter;
            }
        }

        /// <summary>
        /// 進化に必要なアイテム群
        /// </summary>
        /// <value>The required items.</value>
        public IList<RequiredItem> RequiredItems
        {
            get
            {
                // Returns the master's own list, so changes made through it reach the master
                // entry.
                return this.evolutionSetMaster.RequiredItems;
            }
        }
    }
}
