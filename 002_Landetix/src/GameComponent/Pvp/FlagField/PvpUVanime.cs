/*
 * Scrolls bg1's main texture to the left each frame at scrollSpeed1 units per second, keeping the
 * offset near -1..1 and the Y offset at 0. For example, -0.98 minus 0.05 gives -1.03, which wraps
 * to -0.03.
 */
using UnityEngine;

namespace Landetix.GameComponent.Pvp.FlagField
{
    public class PvpUVanime : MonoBehaviour
    {
        [SerializeField]
        private GameObject bg1;

        [SerializeField]
        private float scrollSpeed1 = 0.1f;

        public GameObject TargetObject { get { return bg1; } }
        public float ScrollSpeed { get { return scrollSpeed1; } }

        private void Update()
        {
            float moveValue1 = bg1.GetComponent<Renderer>().material.mainTextureOffset.x - Time.deltaTime * scrollSpeed1;
            if (moveValue1 > 1.0f) moveValue1 -= 1.0f;
            else if (moveValue1 < -1.0f) moveValue1 += 1.0f;

            bg1.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(moveValue1, 0);
        }
    }
}
