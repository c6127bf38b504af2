/*
 * Relays a status icon's collider: it raises TriggerEnter for every trigger contact and exposes
 * the owning UnitController's unit, icon and positions to receivers. Initialize must run before
 * any property or method is used.
 */
using System;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller {
public class UnitStatusCollisionController : GameBehaviour {
	/// <summary>
	/// Starts with an empty handler so it can be raised with no subscribers.
	/// </summary>
	public event Action<Collider> TriggerEnter = (a) => {};

	private UnitController unitController;

	public Model.IUnit Unit {
		get {
			return unitController.Unit;
		}
	}

	public GameObject StatusIcon {
		get {
			return unitController.StatusIcon;
		}
	}

	public float StatusIconFrameWidth {
		get {
			return unitController.StatusIconFrameWidth;
		}
	}

	public Vector3 BodyPosition {
		get {
			return unitController.transform.position;
		}
	}

	public Vector3 BodyScreenPosition {
		get {
			return unitController.ScreenPosition;
		}
	}

	public void UpdatePosition() {
		unitController.UpdatePosition();
	}

	public void StopStatusIconFollowingBody(Func<Vector3> calcStatusIconPosition) {
		unitController.StopStatusIconFollowingBody(calcStatusIconPosition);
	}

	public Vector3 GetRegularStatusLocalPosition() {
		return unitController.GetRegularStatusLocalPosition();
	}

	public void Initialize(UnitController unitController) {
		this.unitController = unitController;
	}

	private void OnTriggerEnter(Collider other) {
		TriggerEnter(other);
	}
}
}
