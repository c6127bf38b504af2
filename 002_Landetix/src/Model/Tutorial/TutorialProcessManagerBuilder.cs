/*
 * Builds a TutorialProcessManager for one tutorial ID from the tutorial master held in HeapManager
 * and the user's progress entry for that tutorial.
 */
using Landetix.Dao.MasterData;

namespace Landetix.Model.Tutorial
{
    public class TutorialProcessManagerBuilder
    {
        // チュートリアルマネージャを生成して返す
        public TutorialProcessManager BuildByTutorialID( uint tutorialID )
        {
            // マスターの取得
            TutorialMaster masterData = (TutorialMaster)TeldaRel.Transaction.HeapManager.Get( typeof(TutorialMaster).ToString() );
            TutorialMasterEntry tutorialMaster = (TutorialMasterEntry)masterData.GetEntry( tutorialID.ToString() );
            // An unknown tutorial ID throws. The user entry is created on demand by
            // UserTutorialModelBuilder, so only the master entry has to exist.
            if(tutorialMaster == null) throw new System.Exception("Tutorial master for tutorial id: " + tutorialID + " was not found!");

            // ユーザーチュートリアルの取得
            UserTutorialModel userTutorialModel = new UserTutorialModelBuilder().BuildByTutorialID(tutorialID);
            
            return new TutorialProcessManager(tutorialMaster, userTutorialModel);
        }
    }
}
