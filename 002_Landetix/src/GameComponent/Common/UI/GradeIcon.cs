using Landetix.Library.Resource;
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	/// <summary>
	/// A grade badge: the icon texture and its mask for the grade ID on a copy of the icon's
	/// material, and the grade's name beside it. Grade 0 shows the icon of no grade.
	/// </summary>
	public class GradeIcon : GameBehaviour
	{
		[SerializeField]
		private UITexture icon;

		[SerializeField]
		private UILabel nameLabel;

		public void Initialize(uint gradeID, string gradeName)
		{
			if (nameLabel != null)
			{
				nameLabel.text = gradeName ?? string.Empty;
			}
			if (icon == null || icon.material == null)
			{
				return;
			}
			Texture2D main = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>(Path.Grade.IconPath(gradeID));
			Texture2D mask = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>(Path.Grade.IconMaskPath(gradeID));
			if (main != null && mask != null)
			{
				Material material = new Material(icon.material);
				material.SetTexture("_MainTex", main);
				material.SetTexture("_MaskTex", mask);
				icon.material = material;
			}
		}
	}
}
