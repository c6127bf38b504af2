/*
 * Unknown is 9999, its only value, above the feature blocks, whose highest Limit is 8000.
 */
namespace Landetix.Model.Character.ExtraFeature
{
    public enum Warning: uint
    {
        Unknown = 9999,
    }
}
