using Landetix.GameComponent.Common.UI;
using UnityEngine;

namespace Landetix.GameComponent.CharacterEnhancement
{
    /// <summary>
    /// The base-character cell that the enhancement base select scene hands its grid as content
    /// prefab. Nothing tells how the first character is attached, so the cell stays the one the
    /// grid was given.
    /// </summary>
    public static class UIReference
    {
        public static GameObject CharacterBase { get; private set; }

        /// <summary>
        /// Takes the content prefab of the grid on gridObject as CharacterBase; characterID and
        /// the second pass flag are not read.
        /// </summary>
        public static void AttachCharacter(GameObject gridObject, uint characterID, bool secondPass = false)
        {
            CharacterBase = gridObject.GetComponent<UIScrollableGrid>().ContentPrefab;
        }
    }
}
