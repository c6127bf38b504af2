using System;
using UnityEngine;

/// <summary>
/// UICenterOnChild that centres only on the children that TargetFiliter lets through (all of
/// them when it is not set), e.g. no hidden page.
/// </summary>
public class UICenterOnChildExtended : UICenterOnChild
{
	public Func<GameObject, bool> TargetFiliter;

	/// <summary> Centres on the allowed child nearest to the window's centre. </summary>
	public new void Recenter()
	{
		UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (scrollView == null)
		{
			return;
		}
		Vector3[] corners = scrollView.panel.worldCorners;
		Vector3 center = (corners[0] + corners[2]) * 0.5f;
		Transform closest = null;
		float best = float.MaxValue;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform child = transform.GetChild(i);
			if (!child.gameObject.activeInHierarchy || (TargetFiliter != null && !TargetFiliter(child.gameObject)))
			{
				continue;
			}
			float distance = (child.position - center).sqrMagnitude;
			if (distance < best)
			{
				best = distance;
				closest = child;
			}
		}
		CenterOn(closest);
	}
}
