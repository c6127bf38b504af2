/*
 * Converts between the signboard's transform position and a game position that sits half the
 * sprite's height lower, with a depth taken from CityController.
 */
using UnityEngine;


namespace Landetix.GameComponent.City {
    public class SignboardPlacer : GameBehaviour {
        [SerializeField] public float BottomOffset;
        [SerializeField] private SpriteRenderer spriteRenderer;

        /// <summary>
        /// For example, a transform y of 5 with a sprite half-height of 1 gives a game y of 4, and
        /// setting a game y of 4 puts the transform back at 5. The getter's z comes from
        /// GetFixedPosZ of y plus BottomOffset, while the setter always writes z 0.
        /// </summary>
        public Vector3 GamePosition {
            get {
                Vector3 currentPosition = this.transform.position;
                return new Vector3(currentPosition.x,
                                   currentPosition.y - spriteRenderer.bounds.extents.y,
                                   CityController.GetFixedPosZ(currentPosition.y + this.BottomOffset));
            }
            set {
                this.transform.position = new Vector3(value.x,
                                                      value.y + spriteRenderer.bounds.extents.y,
                                                      0);
            }
        }
    }
}
