/*
 * Play starts a coroutine that waits one frame and then invokes the optional callback; Initialize
 * does nothing.
 */
namespace Landetix.GameComponent.NPCWarField.Controller
{
	using System;
	using System.Collections;
	using UnityEngine;

	public class UnitAttackAnimationController : GameBehaviour
	{
		public UnitAttackAnimationController ()
		{
			
		}
		
		public void Initialize(UnitController unitController, WarFieldController warFieldController)
		{
		}
		
		public void Play(bool withZoom, Action callback)
		{
			base.StartCoroutine(this.PlayRoutine(withZoom, callback));
		}
		
		private IEnumerator PlayRoutine(bool withZoom, Action callback)
		{
			yield return null;
			
			if(callback != null)
			{
				callback();
			}
		}
	}
}
