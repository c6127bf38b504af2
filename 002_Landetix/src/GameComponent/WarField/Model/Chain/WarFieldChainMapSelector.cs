/*
 * Concrete map selector whose candidate list is every entry of the WarFieldChainMapMaster master
 * data; the weather-aware weighted lottery itself lives in WarFieldChainMapSelectorBase.
 */
using System.Collections.Generic;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.Library;
using UnityEngine;
using Random=UnityEngine.Random;



namespace Landetix.GameComponent.WarField.Model.Chain
{
    using Dao = TeldaRel.Transaction.Dao;
    public class WarFieldChainMapSelector : WarFieldChainMapSelectorBase<WarFieldChainMapMasterEntry>
    {
        public WarFieldChainMapSelector()
        {
        }



        // ========================================================================
        #region WarFieldChainMapSelectorBase<WarFieldChainMapMasterEntry>メソッドのオーバライド

        // --------------------------------------------------------------------
        protected override List<WarFieldChainMapMasterEntry> WarFieldChainMapDataList
        {
            get
            {
                // The list is fetched from the master on each access, so a selection sees the
                // master's entries as they are at that moment.
                var dao = Dao.GetInstance<WarFieldChainMapMaster>();
                return dao.Entries<WarFieldChainMapMasterEntry>();
            }
        }

        #endregion
        // ========================================================================
    }
}
