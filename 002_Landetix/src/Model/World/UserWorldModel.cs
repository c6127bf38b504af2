/*
 * Wraps a player's per-world record, exposing its world ID and whether the unlock dialog has been
 * shown; setting the flag writes straight to the stored entry. The builder fetches the
 * UserWorldData store through HeapManager once, at construction. When a requested world has no
 * record, it creates and inserts one, so every model it returns has a stored record behind it.
 */
using System;
using Landetix.Dao.PlayerData;

namespace Landetix.Model.World
{
	public class UserWorldModel
	{
        private UserWorldDataEntry userWorldDataEntry;

        public UserWorldModel(UserWorldDataEntry userWorldDataEntry)
        {
            this.userWorldDataEntry = userWorldDataEntry;
        }

        public uint WorldID
        {
            get { return userWorldDataEntry.WorldID; }
        }

        public bool IsShownUnlockDialog
        {
            get { return userWorldDataEntry.IsShownUnlockDialog; }
            set { userWorldDataEntry.IsShownUnlockDialog = value; }
        }
	}

    public class UserWorldModelBuilder
    {
        private UserWorldData userWorldDataDao;

        public UserWorldModelBuilder()
        {
            userWorldDataDao = (UserWorldData)TeldaRel.Transaction.HeapManager.Get(typeof(UserWorldData).ToString());
        }

        public UserWorldModel BuildByWorldID(uint worldID)
        {
            // A missing record is created and inserted, so this never returns null.
            var userWorldDataEntry = userWorldDataDao.FindByWorldID(worldID);
            if(userWorldDataEntry == null)
            {
                userWorldDataEntry = new UserWorldDataEntry(worldID);
                userWorldDataDao.InsertEntry(userWorldDataEntry);
            }
            return new UserWorldModel(userWorldDataEntry);
        }

        //小さいWorldIDから順にBuildByWorldIDをして、IsShownUnlockDialogが未処理ならそのUserWorldModelを返す
        //（既存のWorldを未開放にすることはありえないと言う判断の元、各ボタンのロックやLock機能を消した結果）
        public UserWorldModel BuildMinimumIsNotShownUnlockDialog(System.Collections.Generic.List<uint> worldIDs)
        {
            // Sorts the caller's list in place.
            worldIDs.Sort();
            foreach(var worldID in worldIDs)
            {
                var userWorldDataEntry = userWorldDataDao.FindByWorldID(worldID);
                if (userWorldDataEntry == null)
                {
                    // A world without a record gets a new one and is returned at once, without
                    // checking its flag.
                    userWorldDataEntry = new UserWorldDataEntry(worldID);
                    userWorldDataDao.InsertEntry(userWorldDataEntry);
                    return new UserWorldModel(userWorldDataEntry);
                }

                if (!userWorldDataEntry.IsShownUnlockDialog)
                {
                    return new UserWorldModel(userWorldDataEntry);
                }
            }

            // Reached when the list is empty or every listed world's dialog has been shown.
            return null;
        }
    }
}
