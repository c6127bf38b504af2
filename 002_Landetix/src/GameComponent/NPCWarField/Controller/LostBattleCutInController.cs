/*
 * Plays the cut-in shown when a battle is lost. It adds no setup of its own, and on Play it runs
 * the base cut-in and then starts the "Withdraw" sound from the "WarField3DSE" group.
 */
using System;
using TeldaRel;
using Landetix.GameComponent.Common.Sound;
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	public class LostBattleCutInController : CutInControllerBase
	{
		public LostBattleCutInController()
		{
		}
		
		public override void Initialize()
		{
			base.Initialize();
		}
		
		public override void Play(Action callback)
		{
			base.Play(callback);
			DeALAudio.Instance.Play("WarField3DSE", "Withdraw", null);
		}
	}
}
