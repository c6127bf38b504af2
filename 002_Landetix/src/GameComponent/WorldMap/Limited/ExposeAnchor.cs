/*
 * Keeps a UIWidget's four anchor offsets equal to the values in its serialized fields. Start
 * copies each anchor's current absolute offset into the fields, replacing any inspector values.
 * From then on, Update writes the fields back every frame and keeps each anchor's relative factor.
 * For example, changing left to 10 makes the next frame call leftAnchor.Set(relative, 10).
 */
using UnityEngine;

namespace Landetix.GameComponent.WorldMap.Limited
{
    [RequireComponent(typeof(UIWidget))]
    public class ExposeAnchor : GameBehaviour
    {
        [SerializeField] float left;
        [SerializeField] float right;
        [SerializeField] float bottom;
        [SerializeField] float top;

        private UIWidget widget;

        /* unity callback */
        private void Start()
        {
            this.widget = GetComponent<UIWidget>();

            this.left = this.widget.leftAnchor.absolute;
            this.right = this.widget.rightAnchor.absolute;
            this.bottom = this.widget.bottomAnchor.absolute;
            this.top = this.widget.topAnchor.absolute;
        }

        private void Update()
        {
            float a;
            // Only the absolute part comes from the fields; the relative factor is read back each
            // frame so it is never changed here.
            a = this.widget.leftAnchor.relative;
            this.widget.leftAnchor.Set(a, this.left);

            a = this.widget.rightAnchor.relative;
            this.widget.rightAnchor.Set(a, this.right);

            a = this.widget.topAnchor.relative;
            this.widget.topAnchor.Set(a, this.top);

            a = this.widget.bottomAnchor.relative;
            this.widget.bottomAnchor.Set(a, this.bottom);
        }
    } 
}
