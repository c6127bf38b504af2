/*
 * Any is 3001, its only value, and Limit 4000 lies just below RoleType's 4001.
 */
namespace Landetix.Model.Character.ExtraFeature
{
    public enum CharacterHairType : uint
    {
        Any = 3001, // すべて

        Limit = 4000,
    }
}
