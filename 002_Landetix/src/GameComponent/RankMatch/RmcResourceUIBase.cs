/*
 * Base for rank-match UI created at runtime: subclasses anchor their UIRect to the parent and can
 * destroy their own object.
 */
using Landetix.Library;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	// ランクマッチで動的生成するリソース(ベース)
	public abstract class RmcResourceUIBase : GameBehaviour
	{
		protected void InitializeAnchors()
		{
			Transform parentTransform = transform.parent;
			GetComponent<UIRect>().SetAnchor(parentTransform);
			parentTransform.GetComponent<UIRect>().ResetAnchors();
		}
		
		public virtual void ClearAndDestroySelf()
		{
			Destroy(gameObject);
		}
	}
}
