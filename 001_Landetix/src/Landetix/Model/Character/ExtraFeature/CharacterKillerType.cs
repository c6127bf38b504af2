/*
 * Any is 2001, and Limit 3000 lies just below CharacterHairType's 3001.
 */
namespace Landetix.Model.Character.ExtraFeature
{
    public enum CharacterKillerType : uint
    {
        Any = 2001,

        Limit = 3000,
    }
}
