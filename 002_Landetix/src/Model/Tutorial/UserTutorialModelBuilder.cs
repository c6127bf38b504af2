/*
 * Builds a UserTutorialModel for a tutorial ID from the user tutorial data held in HeapManager.
 */
using Landetix.Dao.PlayerData;

namespace Landetix.Model.Tutorial
{
	public class UserTutorialModelBuilder
    {
        public UserTutorialModelBuilder()
        {
        }
        
        public UserTutorialModel BuildByTutorialID(uint tutorialID)
        {
            UserTutorialData userTutorialData = (UserTutorialData)TeldaRel.Transaction.HeapManager.Get(typeof(UserTutorialData).ToString());
			UserTutorialDataEntry userTutorialDataEntry = userTutorialData.FindByTutorialID(tutorialID);
            
            // 見つからなければ初期化
            if(null == userTutorialDataEntry)
            {
                // When no entry exists, a new one is created and inserted, so later calls for the
                // same ID find it instead of creating another.
                userTutorialDataEntry = new UserTutorialDataEntry(tutorialID);
                userTutorialData.InsertEntry(userTutorialDataEntry);
            }
			
            return new UserTutorialModel(userTutorialDataEntry);
        }
    }
}
