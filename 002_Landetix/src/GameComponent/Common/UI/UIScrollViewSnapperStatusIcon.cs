/*
 * A page indicator that labels itself with its page number and shows the "CurrentPage" sprite when
 * active, or the "Page" sprite otherwise.
 */
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	public class UIScrollViewSnapperStatusIcon : GameBehaviour
    {
		[SerializeField]
		UISprite icon;

		[SerializeField]
		UILabel label;

		public void SetPage(int page)
		{
			label.text = string.Format("{0}", page);
		}
		
		public void SetActive(bool isActive)
		{
			if (isActive)
			{
				icon.spriteName = "CurrentPage";
			}
			else
			{
				icon.spriteName = "Page";
			}
		}
    }
}
