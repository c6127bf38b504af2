/*
 * Creates WarFieldPreparationModel instances either from an existing war field model or from a war
 * field ID, which is first looked up in the war field master and turned into a WarFieldModel.
 * Without an enemy unit set, the preparation model builds its enemy units from the war field's ID;
 * with one, the given set is used.
 */
using Landetix.Dao.MasterData;
using TeldaRel.Transaction;

namespace Landetix.Model.WarField.Preparation
{
    public class WarFieldPreparationModelBuilder
    {
        public WarFieldPreparationModelBuilder()
        {
        }
		
        /// <summary>
        /// 戦場IDから戦場準備モデルを構築します。
        /// </summary>
        /// <returns>
        /// 構築した戦場準備モデルが返却されます。
        /// </returns>
        /// <param name='warFieldID'>構築する戦場準備モデルの戦場ID</param>
        public WarFieldPreparationModel BuildByWarFieldID(uint warFieldID)
        {
            WarFieldMaster dao = (WarFieldMaster)HeapManager.Get(typeof(WarFieldMaster).ToString());
            // The master is keyed by the ID's decimal string, e.g. ID 12 is looked up as "12".
            WarFieldMasterEntry warFieldMasterEntry = (WarFieldMasterEntry)dao.GetEntry(warFieldID.ToString());
			
            return this.BuildByWarFieldModel((new WarFieldModelBuilder()).BuildByWarFieldMaster(warFieldMasterEntry));
        }
		
        /// <summary>
        /// 戦場モデルから戦場準備モデルを構築します。
        /// </summary>
        /// <returns>
        /// 構築した戦場準備モデルが返却されます。
        /// </returns>
        /// <param name='warFieldModel'>構築する戦場準備モデルの戦場モデル</param>
        public WarFieldPreparationModel BuildByWarFieldModel(WarFieldModel warFieldModel)
        {	
            return new WarFieldPreparationModel(warFieldModel);
        }
		
        /// <summary>
        /// 戦場IDと戦場敵ユニットセットから戦場準備モデルを構築します。
        /// </summary>
        /// <returns>
        /// 構築した戦場準備モデルが返却されます。
        /// </returns>
        /// <param name='warFieldID'>構築する戦場準備モデルの戦場ID</param>
        /// <param name='enemyUnitSet'>構築する戦場準備モデルの戦場敵ユニットセット</param>
        public WarFieldPreparationModel BuildByWarFieldIDAndEnemyUnitSet(uint warFieldID, Landetix.Model.WarField.WarFieldEnemyUnitSet enemyUnitSet)
        {
            WarFieldMaster dao = (WarFieldMaster)HeapManager.Get(typeof(WarFieldMaster).ToString());
            WarFieldMasterEntry warFieldMasterEntry = (WarFieldMasterEntry)dao.GetEntry(warFieldID.ToString());
			
            WarFieldModel warFieldModel = (new WarFieldModelBuilder()).BuildByWarFieldMaster(warFieldMasterEntry);
            // Bypasses BuildByWarFieldModel so the given unit set, not one built from the war
            // field's ID, supplies the enemies.
            return new WarFieldPreparationModel(warFieldModel, enemyUnitSet);
        }
    }
}
