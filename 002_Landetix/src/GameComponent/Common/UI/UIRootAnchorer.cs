/*
 * At Start, anchors the configured widget to the nearest UIRoot found on this object or its
 * parents.
 */
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	public class UIRootAnchorer : GameBehaviour
    {   
		[SerializeField]
		UIWidget anchorWidget;

        public void Start()
        {       
			anchorWidget.SetAnchor(GetComponentInParent<UIRoot>().gameObject);
        }
	}
}
