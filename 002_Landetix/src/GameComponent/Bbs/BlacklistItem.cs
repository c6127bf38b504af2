/*
 * Controls one blacklist row. Initialize(playerID, playerName) fills the labels, builds the three
 * states once and enters In, which plays the row animation forward. Awake sets alpha to zero so
 * the row stays hidden until that animation runs. Close enters Out, which plays every clip
 * backward from its end and destroys the row once playback stops. The release button only forwards
 * to OnReleaseButtonClickAction, which the owning scroll view sets.
 */
using UnityEngine;
using System;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.Bbs {
public class BlacklistItem : BbsStatefulObject<BlacklistItem, BlacklistItem.State> {
	
	public enum State {
		In,
		Wait,
		Out,
	}
	
	[SerializeField] Animation itemAnimation;
	[SerializeField] UILabel playerIDLabel;
	[SerializeField] UILabel playerNameLabel;
	
	public Action OnReleaseButtonClickAction = () => {};
	
	public override void Initialize() {
		// Guards keep repeated Initialize calls from adding duplicate states or replacing the
		// machine; states are added in State enum order.
		if (stateList.Count == 0) {
			stateList.Add(new StateIn());
			stateList.Add(new StateWait());
			stateList.Add(new StateOut());
		}
		if (stateMachine == null) {
			stateMachine = new StateMachine<BlacklistItem>(this);
		}
		
		ChangeState(State.In);
	}
	
	public void Initialize(int playerID, string playerName) {
		// D9 pads to nine digits, so 1234 shows as "ID:000001234".
		playerIDLabel.text = "ID:" + playerID.ToString("D9");
		playerNameLabel.text = playerName;
		
		Initialize();
	}
	
	public override void Close() {
		ChangeState(State.Out);
	}
	
	public void OnReleaseButtonClick() {
		if (OnReleaseButtonClickAction != null) {
			OnReleaseButtonClickAction();
		}
	}
	
	void Awake() {
		this.GetComponent<AnimatedAlpha>().alpha = 0;
	}
	
	class StateIn : State<BlacklistItem> {
		public override void Enter(BlacklistItem owner) {
			owner.itemAnimation.Play();
		}
		public override void Execute(BlacklistItem owner) {
		}
		public override void Exit(BlacklistItem owner) {
		}
	}
	
	class StateWait : State<BlacklistItem> {
		public override void Enter(BlacklistItem owner) {
		}
		public override void Execute(BlacklistItem owner) {
		}
		public override void Exit(BlacklistItem owner) {
		}
	}
	
	class StateOut : State<BlacklistItem> {
		public override void Enter(BlacklistItem owner) {			
			// Speed -1 with time at the clip's end plays the In animation in reverse, undoing the
			// fade-in.
			foreach (AnimationState aS in owner.itemAnimation) {
				aS.speed = -1;
				aS.time = aS.length;
			}
			owner.itemAnimation.Play();
		}
		public override void Execute(BlacklistItem owner) {
			// Once playback stops, the row destroys itself; BlacklistScrollView's Out state waits
			// for every row to reach this point.
			if (!owner.itemAnimation.isPlaying) {
				UnityEngine.Object.Destroy(owner.gameObject);
			}
		}
		public override void Exit(BlacklistItem owner) {
		}
	}
}

}
