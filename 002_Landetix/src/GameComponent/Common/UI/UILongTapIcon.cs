using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An icon that reacts to a long tap: holding a press on it for longTapTime seconds runs
/// onLongTap once (e.g. to show the character's details). Disabling it stops that.
/// </summary>
public class UILongTapIcon : MonoBehaviour
{
	public float longTapTime = 0.5f;

	public List<EventDelegate> onLongTap = new List<EventDelegate>();

	private float pressedTime = -1f;

	private void OnPress(bool isPressed)
	{
		pressedTime = isPressed && enabled ? 0f : -1f;
	}

	private void OnDisable()
	{
		pressedTime = -1f;
	}

	private void Update()
	{
		if (pressedTime < 0f)
		{
			return;
		}
		pressedTime += Time.deltaTime;
		if (pressedTime >= longTapTime)
		{
			pressedTime = -1f;
			EventDelegate.Execute(onLongTap);
		}
	}
}
