/*
 * Holds the rarity display constants: how many star slots there are and the spacing between stars.
 */
namespace Landetix.GameComponent.Character
{
    /// <summary>
    /// レアリティ関連の定数をまとめています
    /// </summary>
    public static class Rarity
    {
        public static readonly byte MaxRarity = 7;

        public static readonly int RarityStarInterval = 14;

        public static readonly int RarityStarBigInterval = 24;
    }
}
