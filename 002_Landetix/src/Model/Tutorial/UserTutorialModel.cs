/*
 * Wraps a user's tutorial data entry, using Count as a clear counter and Process as the current
 * step number.
 */
using Landetix.Dao.PlayerData;

namespace Landetix.Model.Tutorial
{
    /// <summary>
    /// Tutorial progress model for user.
    /// </summary>
    public class UserTutorialModel
    {
		private UserTutorialDataEntry userTutorialDataEntry;
		
        public UserTutorialModel(UserTutorialDataEntry userTutorialDataEntry)
        {
			this.userTutorialDataEntry = userTutorialDataEntry;
        }
        
        public bool IsCleared()
		{
			// Counts as cleared once Clear has run at least once; each later Clear adds one more.
			return userTutorialDataEntry.Count != 0;
		}
		
		public void Clear()
		{
			userTutorialDataEntry.Count++;
		}
		
		public uint Process {
			get {
				return (uint)userTutorialDataEntry.Process;
			}
			set {
                userTutorialDataEntry.Process = value;
            }
		}
    }
}
