using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	/// <summary>
	/// The gateway mark on the start or end area of an NPC war field. Initialize puts it on its
	/// area, hidden; Appear shows it, plays its animation to the end and then calls back.
	/// </summary>
	public class RouteGatewayController : GameBehaviour
	{
		public void Initialize(AreaController areaController, WarFieldController warFieldController)
		{
			transform.parent = areaController.transform;
			transform.localPosition = Vector3.zero;
			gameObject.SetActive(false);
		}

		public IEnumerator Appear(Action callback)
		{
			gameObject.SetActive(true);
			Animation anim = GetComponent<Animation>();
			if (anim != null) {
				anim.Play();
				while (anim.isPlaying) {
					yield return null;
				}
			}
			if (callback != null) {
				callback();
			}
		}
	}
}
