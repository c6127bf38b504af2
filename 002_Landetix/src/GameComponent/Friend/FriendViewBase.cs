/*
 * Base for the friend window's views. Initialize stores the window and its FriendAgent, anchors
 * this view's rect to its parent, resets the parent's anchors and leaves the view inactive until
 * PrepareOpen activates it.
 */
using Landetix.GameComponent.Common.UI;
using UnityEngine;

namespace Landetix.GameComponent.Friend
{
    public abstract class FriendViewBase : GameDialogBase
    {
        protected FriendWindow friendWindow;
        protected FriendAgent friendAgent;

        public virtual void Initialize(FriendWindow friendWindow)
        {
            this.friendWindow = friendWindow;
            friendAgent = this.friendWindow.FriendAgent;

            var parentTransform = transform.parent;
            GetComponent<UIRect>().SetAnchor(parentTransform);
            parentTransform.GetComponent<UIRect>().ResetAnchors();

            gameObject.SetActive(false);
        }

        public virtual void Refresh()
        {
        }

        protected override void PrepareOpen()
        {
            base.PrepareOpen();
            gameObject.SetActive(true);
        }
    }
}
