/*
 * Drives the gacha portal backdrop through a small state machine. Initialize(Transform) anchors
 * the widgets, loads the gold top background texture, then builds the states and enters In. In
 * plays the background animation and moves to Wait once it stops. Close moves to ReadyForOut,
 * which polls the portal frame held by GachaPortalCtrl each update. Once that frame reports
 * closed, Out plays the same animation backward, and when it finishes it sets the inherited
 * isClosed flag and rests in Wait.
 */
using UnityEngine;
using Landetix.Model;
using Landetix.Model.Gacha;
using Landetix.Library.Resource;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.Gacha
{
	public class GachaPortalBackground : GachaStateMachineObjectBase<GachaPortalBackground, GachaPortalBackground.State>, IGachaPortalObject
	{
		public enum State
		{
			In,
			Wait,
			ReadyForOut,
			Out
		}

		[SerializeField] UIWidget[] anchorWidget;
		[SerializeField] UITexture backgroundTexture;
		[SerializeField] Animation backgroundAnimation;
		
		public GachaPortalController GachaPortalCtrl { get; set; }
		public GachaModel GachaModel { get; set; }
		
		public override void Initialize()
		{
			// States are added in the same order as the State enum members, and the machine enters
			// In at once, so the intro animation starts as soon as this runs.
			stateList.Add(new StateIn());
			stateList.Add(new StateWait());
			stateList.Add(new StateReadyForOut());
			stateList.Add(new StateOut());
			stateMachine = new StateMachine<GachaPortalBackground>(this);
			ChangeState(State.In);
		}
		
		public void Initialize(Transform anchorTransform)
		{
			if (anchorTransform != null)
			{
				foreach(var widget in this.anchorWidget) {
					widget.SetAnchor(anchorTransform);
				}
			}
			
			// The texture is the gold-currency top background whatever gacha is being shown.
			backgroundTexture.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>( Path.Gacha.TopBackground( Dao.MasterData.CurrencyType.Gold ) );
			Initialize();
		}
		
		public override void Close()
		{
			// GachaPortalCtrl must be assigned by the next update, since ReadyForOut reads its
			// PortalFrame every frame.
			ChangeState(State.ReadyForOut);
		}
		
		private class StateIn : State<GachaPortalBackground>
		{
			public override void Enter(GachaPortalBackground owner)
			{
				owner.backgroundAnimation.Play();
			}
			
			public override void Execute(GachaPortalBackground owner)
			{
				if (!owner.backgroundAnimation.isPlaying)
				{
					owner.ChangeState(State.Wait);
				}
			}
			
			public override void Exit(GachaPortalBackground owner)
			{
			}
		}
		
		private class StateWait : State<GachaPortalBackground>
		{
			public override void Enter(GachaPortalBackground owner)
			{
			}
			
			public override void Execute(GachaPortalBackground owner)
			{
			}
			
			public override void Exit(GachaPortalBackground owner)
			{
			}
		}
		
		private class StateReadyForOut : State<GachaPortalBackground>
		{
			public override void Enter(GachaPortalBackground owner)
			{
			}
			
			public override void Execute(GachaPortalBackground owner)
			{
				if (owner.GachaPortalCtrl.PortalFrame.IsClosed)
				{
					owner.ChangeState(State.Out);
				}
			}
			
			public override void Exit(GachaPortalBackground owner)
			{
			}
		}
		
		private class StateOut : State<GachaPortalBackground>
		{
			public override void Enter(GachaPortalBackground owner)
			{
				foreach (AnimationState animation in owner.backgroundAnimation)
				{
					// A speed of -1 with time set to the clip length plays each clip from its end
					// back to zero, so a 1.5 s clip starts at 1.5 and runs down.
					animation.speed = -1;
					animation.time = animation.length;
				}
				owner.backgroundAnimation.Play();
			}
			
			public override void Execute(GachaPortalBackground owner)
			{
				if (!owner.backgroundAnimation.isPlaying)
				{
					owner.isClosed = true;
					owner.ChangeState(State.Wait);
				}
			}
			
			public override void Exit(GachaPortalBackground owner)
			{
			}
		}
	}
}
