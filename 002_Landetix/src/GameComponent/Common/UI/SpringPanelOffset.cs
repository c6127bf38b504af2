/*
 * Springs a UIPanel's clip offset toward target each frame, then disables itself and calls
 * onFinished. Begin reuses or adds the component on a GameObject and sets the target, strength and
 * callback.
 */
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
[RequireComponent(typeof(UIPanel))]
public class SpringPanelOffset : GameBehaviour
{
	public delegate void OnFinished();

	public static SpringPanelOffset current;
	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	private UIPanel mPanel;
	/// <summary>
	/// Spring position tracked apart from the panel; it starts at the clip offset read in Start.
	/// </summary>
	private Vector3 prevPos;

	// Use this for initialization
	void Start ()
	{
		mPanel = GetComponent<UIPanel> ();
		prevPos = new Vector3 (mPanel.clipOffset.x, mPanel.clipOffset.y);
	}

	// Update is called once per frame
	void Update ()
	{
		AdvanceTowardsPosition ();
	}

	protected virtual void AdvanceTowardsPosition ()
	{
		float delta = RealTime.deltaTime;

		bool trigger = false;
		Vector3 before = prevPos;
		Vector3 after = NGUIMath.SpringLerp (prevPos, target, strength, delta);

		// Finish the spring interpolation if close enough
		if ((after - target).sqrMagnitude < 0.01f) {
			// Snaps once within 0.1 units, i.e. a squared distance under 0.01.
			after = target;
			enabled = false;
			trigger = true;
		}

		prevPos = after;

		// Calculate the delta
		Vector3 offset = after - before;

		Vector2 co = mPanel.clipOffset;
		// Only this frame's step is subtracted, so the clip offset moves opposite to the spring
		// value.
		co.x -= offset.x;
		co.y -= offset.y;
		mPanel.clipOffset = co;
		
		if (trigger && onFinished != null) {
			// current points at this component only while onFinished runs.
			current = this;
			onFinished ();
			current = null;
		}
	}

	/// <summary>
	/// Start the tweening operation.
	/// </summary>

	static public SpringPanelOffset Begin (GameObject go, Vector3 pos, float strength = 15f, OnFinished onFinished = null)
	{
		SpringPanelOffset sp = go.GetComponent<SpringPanelOffset> ();
		if (sp == null) {
			sp = go.AddComponent<SpringPanelOffset> ();
		}

		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = onFinished;

		if (!sp.enabled) {
			sp.enabled = true;
		}
		return sp;
	}
}
}
