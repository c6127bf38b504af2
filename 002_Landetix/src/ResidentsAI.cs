/*
 * Drives one resident or carpenter through a state machine keyed by string names. ChangeState runs
 * each state's Begin method once, and Update calls its update function every frame; that function
 * returns the next state's name, or an empty string to stay. Residents alternate between walking
 * to a random nearby point on the path network and idling through a wait animation. Carpenters,
 * set up by the controller's ChangeTo calls, walk to a site, build until told to go home, then
 * walk back and destroy themselves.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetix
{
	namespace GameComponent
	{
		namespace City
		{
public class ResidentsAI : GameBehaviour {
	public enum Type
	{
		Resident,
		Carpenter
	}

	[SerializeField]
	Type type;

	[SerializeField]
	float nextDestinationDistanceHint = 2.0f;

	[SerializeField]
	NavigationPathSystem navSystem;
	public NavigationPathSystem NavSystem { get { return navSystem; } set { navSystem = value; } }

	[SerializeField]
	float moveSpeed = 1.0f;

	public float MoveSpeed
	{
		// Reports zero while a one-shot action plays, which holds the path mover in place.
		get { return isPlayingOneShotAnimation ? 0 : moveSpeed; }
		set { moveSpeed = value; }
	}
	
	[SerializeField]
	ResidentAnimation residentAnimation;
	
	private delegate string UpdateFunc(float deltaTime);
	
	UpdateFunc currentUpdateFunc;
	string currentState;
	bool isPlayingOneShotAnimation;
	
	void Update()
	{
		// A state set by ChangeToBuild or ChangeToMoveForBuliding before the first Update is kept;
		// only an object with no state yet starts wandering.
		if (currentState == null)
		{
			ChangeState("moveAroundPath");
		}
		if (currentUpdateFunc != null)
		{
			string nextState = currentUpdateFunc(Time.deltaTime);
			// Any non-empty result switches state; a name missing from ChangeState's switch keeps
			// the old update function but is still recorded.
			if (nextState != string.Empty)
			{
				ChangeState(nextState);
			}
		}
	}
	
	void ChangeState(string state)
	{
		switch (state)
		{
		case "moveAroundPath":
			BeginMoveAroundPath();
			currentUpdateFunc = MoveAroundPath;
			break;
		case "moveForBuilding":
			BeginMoveForBuilding();
			currentUpdateFunc = MoveForBuilding;
			break;
		case "building":
			BeginBuilding();
			currentUpdateFunc = Building;
			break;
		case "waitForGoHome":
			BeginWaitForGoHome();
			currentUpdateFunc = WaitForGoHome;
			break;
		case "goHomeAfterBuilding":
			BeginGoHomeAfterBuilding();
			currentUpdateFunc = GoHomeAfterBuilding;
			break;
		case "doNothing":
			BeginDoNothing();
			currentUpdateFunc = DoNothing;
			break;
		case "moveRandom":
			BeginMoveRandom();
			currentUpdateFunc = MoveRandom;
			break;
		}
		currentState = state;
	}
	
	#region building

	public void ChangeToBuild(PathNode startNode, PathNode endNode)
	{
		buildingAppearNode = startNode;
		buildingDestinationNode = endNode;
		ChangeState("building");
	}
	
	public void ChangeToMoveForBuliding(PathNode startNode, PathNode endNode)
	{
		buildingAppearNode = startNode;
		buildingDestinationNode = endNode;
		if (navSystem != null)
		{
			// Without a navigation system the previous mover is kept, possibly null, and
			// MoveForBuilding then drops to doNothing.
			routePathList = navSystem.GetShortestPath(buildingAppearNode, buildingDestinationNode, NavigationPathSystem.SearchNodeType.All);
			mover = new NavigationPathMover(routePathList);
		}
		ChangeState("moveForBuilding");
	}
	
	public void ChangeToGoHome()
	{
		// 移動中なら、目的地に着いてから帰る
		if (currentState == "moveForBuilding")
		{
			ChangeState("waitForGoHome");
		}
		else
		{
			ChangeState("goHomeAfterBuilding");
		}
	}
	#endregion
	
	#region moveAroundPath

	void BeginMoveAroundPath()
	{
		residentAnimation.CurrentAnimType = residentAnimation.DefaultAnimationType;

		if (navSystem != null)
		{
			// Residents wander with NormalOnly and carpenters with BuildingOnly; the target is
			// offset up to nextDestinationDistanceHint on each axis, e.g. a hint of 2 gives
			// offsets within [-2, 2].
			NavigationPathSystem.SearchNodeType searchType = type == Type.Resident ? NavigationPathSystem.SearchNodeType.NormalOnly : NavigationPathSystem.SearchNodeType.BuildingOnly;
			routePathList = navSystem.GetShortestPath(gameObject.transform.position
				, gameObject.transform.position + new Vector3(Random.Range(-nextDestinationDistanceHint, nextDestinationDistanceHint), Random.Range(-nextDestinationDistanceHint, nextDestinationDistanceHint), Random.Range(-nextDestinationDistanceHint, nextDestinationDistanceHint))
				, searchType);
			mover = new NavigationPathMover(routePathList);
		}
	}
	
	string MoveAroundPath(float deltaTime)
	{
		if (mover == null || IsReachDestination(deltaTime))
		{
			return "doNothing";
		}
		return string.Empty;
	}
	
	#endregion
	
	#region moveForBuilding
	
	void BeginMoveForBuilding()
	{
		residentAnimation.CurrentAnimType = residentAnimation.DefaultAnimationType;
	}
	
	string MoveForBuilding(float deltaTime)
	{
		if (mover == null)
		{
			return "doNothing";
		}
		if (IsReachDestination(deltaTime))
		{
			return "building";
		}
		return string.Empty;
	}
	
	bool IsReachDestination(float deltaTime)
	{
		Vector3 prevPos = gameObject.transform.position;
		// Move advances the object along the route and returns true on arrival; the frame's
		// displacement then chooses the walk direction or the idle pose.
		bool isReachDestination = mover.Move(gameObject, deltaTime, MoveSpeed);
		Vector3 diffPos = gameObject.transform.position - prevPos;
		UpdateAnimationState(diffPos);
		return isReachDestination;
	}
	
	#endregion
	
	#region building
	
	void BeginBuilding()
	{
		residentAnimation.CurrentAnimType = ResidentAnimation.AnimationType.build;
	}
	
	string Building(float deltaTime)
	{
		return string.Empty;
	}
	
	#endregion
	
	#region waitForGoHome
	
	void BeginWaitForGoHome()
	{
	}
	
	/// <summary>
	/// Keeps following the route to the site; on arrival the carpenter turns straight round for
	/// home.
	/// </summary>
	string WaitForGoHome(float deltaTime)
	{
		if (IsReachDestination(deltaTime))
		{
			return "goHomeAfterBuilding";
		}
		return string.Empty;
	}
	
	#endregion
	
	#region goHomeAfterBuilding
	
	void BeginGoHomeAfterBuilding()
	{
		residentAnimation.CurrentAnimType = residentAnimation.DefaultAnimationType;
	
		if (navSystem != null)
		{
			// The route home reverses the trip, from the building node back to the node the
			// carpenter appeared at; both are cleared afterwards, so the path must be computed
			// first.
			routePathList = navSystem.GetShortestPath(buildingDestinationNode, buildingAppearNode, NavigationPathSystem.SearchNodeType.All);
			mover = new NavigationPathMover(routePathList);
		}
	
		buildingAppearNode = null;
		buildingDestinationNode = null;
	}
	
	string GoHomeAfterBuilding(float deltaTime)
	{
		if (IsReachDestination(deltaTime))
		{
			Object.Destroy(gameObject);
			return "doNothing";
		}
		return string.Empty;
	}
	
	#endregion
	
	#region doNothing
	
	void BeginDoNothing()
	{
		// The wait animation is requested as a one-time action; when it ends or is cancelled, the
		// callback queues moveAroundPath. With no one-time actions configured, the callback never
		// fires and the object stays idle.
		residentAnimation.PlayOneTimeAction((bool isFinish) =>
		{
			stateAfterDoNothing = "moveAroundPath";
		}, true);
		residentAnimation.CurrentAnimType = residentAnimation.WaitAnimationType;
		// Cleared after the call because cancelling an earlier one-time action inside
		// PlayOneTimeAction can run that action's callback, which would otherwise leave
		// moveAroundPath queued at once.
		stateAfterDoNothing = string.Empty;
	
		UpdateAnimationState(new Vector3(0.0f, 0.0f, 0.0f));
	}
	
	string DoNothing(float deltaTime)
	{
		return stateAfterDoNothing;
	}
	
	#endregion

	#region moveRandom
	
	
	
	
	System.Collections.Generic.List<PathNode> routePathList;
	NavigationPathMover mover;
	
	string stateAfterDoNothing;
	
	// MoveRandom用
	Vector3 moveVelocity;
	float timeToChangeDirection;
	float timeToChangeState;

	// 建設用
	PathNode buildingAppearNode;
	PathNode buildingDestinationNode;

	
	void BeginMoveRandom()
	{
		moveVelocity = GetRandomVelocity(MoveSpeed);
		timeToChangeDirection = 1.0f;
		timeToChangeState = 5.0f;
	}
	
	// ランダムに移動する
	string MoveRandom(float deltaTime)
	{
		timeToChangeState -= deltaTime;
		if (timeToChangeState <= 0.0f)
		{
			return "moveAroundPath";
		}

		// 一定の間隔ごとに、移動先を再計算
		timeToChangeDirection -= deltaTime;
		if (timeToChangeDirection <= 0.0f)
		{
			timeToChangeDirection = 1.0f;
			moveVelocity = GetRandomVelocity(MoveSpeed);
		}
		gameObject.transform.localPosition += moveVelocity * deltaTime;
		UpdateAnimationState(moveVelocity);
		return string.Empty;
	}

		
	void UpdateAnimationState(Vector3 moveVector)
	{
		if (residentAnimation != null)
		{
			// A still frame turns the default loop into the wait loop facing direction 0; movement
			// turns the wait loop back into the default one. Neither change is made while a
			// one-time action plays.
			if (moveVector.magnitude == 0)
			{
				// 止まっている状態を表示
				if (!residentAnimation.IsPlayingOneTimeAction && residentAnimation.CurrentAnimType == residentAnimation.DefaultAnimationType)
				{
					residentAnimation.CurrentAnimType = residentAnimation.WaitAnimationType;
					residentAnimation.SwitchDireciton(0);
				}
			}
			else
			{
				// 移動中
				if (!residentAnimation.IsPlayingOneTimeAction)
				{
					if (residentAnimation.CurrentAnimType == residentAnimation.WaitAnimationType)
					{
						residentAnimation.CurrentAnimType = residentAnimation.DefaultAnimationType; 
					}
					if (residentAnimation.CurrentAnimType == residentAnimation.DefaultAnimationType)
					{
						int directionIndex = GetDirectionIndex(moveVector.normalized);
						residentAnimation.SwitchDireciton(directionIndex);
					}
				}
			}
		}
	}

	int GetDirectionIndex(Vector3 dir3D)
	{
		//Z-対称のため、方向はY軸で代用する。
		Vector3 southVector = new Vector3(0.0f, -1.0f, 0.0f);

		Vector3 dir = new Vector3(dir3D.x, dir3D.y, 0.0f);
		dir.Normalize();

		// The angle in radians from south, 0 to π.
		float angle = Mathf.Acos(Vector3.Dot(southVector, dir));
		
		if (dir3D.x > 0.0f)
		{
			// なす角が0～180度(0～π)の範囲で出てしまうので、
			// 180～360度の時は0～180度で出した結果の対称点にプロットする。
			angle = 2 * Mathf.PI - angle;
		}
		
		// Scales the angle to eighths of a turn: (0,-1) gives 0; (-1,0) gives π/2 and so 2; (0,1)
		// gives 4; (1,0) gives 3π/2 and so 6. A heading just right of (0,-1) rounds to 8, which
		// SwitchDireciton wraps to 0.
		int directionIndex = Mathf.RoundToInt((angle / (2 * Mathf.PI)) * 8.0f);
		return directionIndex;
	}

	Vector3 GetRandomVelocity(float speed)
	{
		return new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), 0.0f).normalized * speed;
	}
	
	#endregion
	
	#region Public API
	
	public void PlayOneShotAction()
	{
		// Cleared when the action finishes or is cancelled (by the next one-time action, such as
		// the wait animation of doNothing); set after the call, as cancelling a running one-shot
		// clears it.
		residentAnimation.PlayOneTimeAction((bool isFinished) =>
		{
			isPlayingOneShotAnimation = false;
		}, false);
		isPlayingOneShotAnimation = true;
	}

	#endregion
	}
}
}
}
