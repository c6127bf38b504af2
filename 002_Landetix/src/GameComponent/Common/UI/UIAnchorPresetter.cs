/*
 * Applies one of several serialized anchor presets to the widget on the same GameObject. Each
 * Vector4 maps x, y, z and w to the absolute offsets of the left, right, bottom and top anchors,
 * truncated to int.
 */
using System;
using Landetix;
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
/// <summary>
/// UIAnchorPresetter.
/// 事前に入力しておいた値を使用して適応する
/// </summary>
public class UIAnchorPresetter : GameBehaviour
{
	#region Preset field.
	
	[SerializeField]
	private Vector4[] presets;
	
	#endregion
	
	#region Stack field.
	
	private UIWidget anchoredWidget;
	
	/// <summary>
	/// Looks the widget up on first use and caches it.
	/// </summary>
	private UIWidget AnchoredWidget
	{
		get
		{
			if (this.anchoredWidget == null)
			{
				this.anchoredWidget = this.gameObject.GetComponent<UIWidget>();
			}
			return this.anchoredWidget;
		}
	}
	
	#endregion
	
	#region Public interface.
	/// <summary>
	/// 指定されたindexの値を使用してアンカー位置を調整する
	/// </summary>
	public void ApplyPreset(int index)
	{
		if (index < 0)
		{
			throw new Exception(String.Format("index should be more than or equal to 0"));
		}
		// Valid indexes run from 0 to presets.Length-1; anything else throws before any anchor
		// changes.
		if (this.presets.Length - 1 < index)
		{
			throw new Exception(String.Format("index should be less than: {0}, index: {1}",
						this.presets.Length - 1, index));
		}
		
		Vector4 value = this.presets[index];
		// Each anchor is read, changed and assigned back to the widget.
		var leftAnchor = this.AnchoredWidget.leftAnchor;
		leftAnchor.absolute = (int)value.x;
		this.AnchoredWidget.leftAnchor = leftAnchor;
		var rightAnchor = this.AnchoredWidget.rightAnchor;
		rightAnchor.absolute = (int)value.y;
		this.AnchoredWidget.rightAnchor = rightAnchor;
		var bottomAnchor = this.AnchoredWidget.bottomAnchor;
		bottomAnchor.absolute = (int)value.z;
		this.AnchoredWidget.bottomAnchor = bottomAnchor;
		
		var topAnchor = this.AnchoredWidget.topAnchor;
		topAnchor.absolute = (int)value.w;
		this.AnchoredWidget.topAnchor = topAnchor;
	}
	
	#endregion
}
}
