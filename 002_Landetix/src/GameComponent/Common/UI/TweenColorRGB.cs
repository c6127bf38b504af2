using UnityEngine;

/// <summary>
/// Tweens the colour of the widget on the same object, red, green and blue only: the widget keeps
/// its own alpha, so a fade running beside it is not overridden.
/// </summary>
public class TweenColorRGB : UITweener
{
	public Color from = Color.white;

	public Color to = Color.white;

	private UIWidget widget;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (widget == null)
		{
			widget = GetComponent<UIWidget>();
		}
		if (widget == null)
		{
			return;
		}
		Color color = Color.Lerp(from, to, factor);
		color.a = widget.color.a;
		widget.color = color;
	}
}
