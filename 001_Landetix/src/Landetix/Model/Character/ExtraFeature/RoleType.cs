/*
 * Any is 4001, and Limit 5000 comes just before EraType's first value, 5001.
 */
namespace Landetix.Model.Character.ExtraFeature
{
    public enum RoleType : uint
    {
        Any = 4001, // すべて
        
        Limit = 5000,
    }
}
