/*
 * Relays the status icon's trigger hits through the TriggerEnter event. It also exposes the owning
 * unit controller's unit, icon and positions to whatever handles the collision.
 */
using System;
using UnityEngine;

using Landetix.Library;
using Landetix.GameComponent.NPCWarField.Model;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	/// <summary>
	/// 棋の当たり判定を制御するクラス
	/// </summary>
	public class UnitStatusCollisionController : GameBehaviour
	{
		/// <summary>
		/// Starts with an empty handler so raising it never meets a null delegate.
		/// </summary>
		public event Action<Collider> TriggerEnter = (a) => { };

		UnitController unitController;

		public IUnit Unit
		{
			get
			{
				return unitController.Unit;
			}
		}

		public GameObject StatusIcon
		{
			get
			{
				return unitController.StatusIcon;
			}
		}

		public float StatusIconFrameWidth
		{
			get
			{
				return unitController.StatusIconFrameWidth;
			}
		}

		public Vector3 BodyPosition
		{
			get
			{
				return unitController.transform.position;
			}
		}

		public Vector3 BodyScreenPosition
		{
			get
			{
				return unitController.ScreenPosition;
			}
		}

		public void UpdatePosition()
		{
			unitController.UpdatePosition();
		}

		public void StopStatusIconFollowingBody(Func<Vector3> calcStatusIconPosition)
		{
			unitController.StopStatusIconFollowingBody(calcStatusIconPosition);
		}

		public Vector3 GetRegularStatusLocalPosition()
		{
			return unitController.GetRegularStatusLocalPosition();
		}

		/// <summary>
		/// Must run before any member that reads unitController.
		/// </summary>
		public void Initialize(UnitController unitController)
		{
			this.unitController = unitController;
		}

		void OnTriggerEnter(Collider other) {
			TriggerEnter(other);
		}
	}
}
