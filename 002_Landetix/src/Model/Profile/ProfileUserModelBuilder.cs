/*
 * Picks between the two ProfileUserModel constructors. BuildByFrindCharacterModel's result keeps
 * default rank, honor, grade and favorites until its GetInitializer runs.
 */
using Landetix.Model.Friend;

namespace Landetix.Model.Profile
{
    public class ProfileUserModelBuilder
    {
        public ProfileUserModelBuilder()
        {
        }

        public ProfileUserModel BuildByOwnInfo()
        {
            return new ProfileUserModel();
        }

        public ProfileUserModel BuildByFrindCharacterModel(FriendCharacterModel friendCharacterModel)
        {
            return new ProfileUserModel(friendCharacterModel);
        }
    }
}
