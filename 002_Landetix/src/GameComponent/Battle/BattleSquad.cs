/*
 * Runs one battle squad as a group of pawns: a general plus ordinary pawns, each bound to a spawn
 * point, where the number of ordinary pawns follows the squad's remaining life. Deployment spawns
 * the general and then ordinary pawns over several frames, reusing instances from the scene's pawn
 * cache, and many public operations refuse to act while it runs. An attack first lowers life on
 * each target squad and marks the pawns that must die, then shares those marked pawns and the
 * remaining targets among this squad's living attackers. Per-instigator damage entries and
 * per-target effect counters are shared with the scene-wide event callbacks subscribed in Start,
 * and CleanUp clears them. Visual states such as rear position, skill aura, blinking and fading
 * are pushed to the general and every pawn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Model.Battle;
using UnityEngine;


namespace Landetix.GameComponent.Battle
{
	public class BattleSquad : GameBehaviour
	{
		public const int trimPawnCount = 3;

		/// <summary>
		/// Position of this squad within its side; GetThisBattleChara uses it with the side to look
		/// up the squad's character interface.
		/// </summary>
		[SerializeField] int squadIndex = 0;
		[SerializeField] bool isFriend = false;
		/// <summary>
		/// Backing field for Rear; it also decides whether a newly spawned pawn plays its appear
		/// move or goes straight to staying behind.
		/// </summary>
		[SerializeField] bool rear = false; 
		/// <summary>
		/// Life pool of the whole squad; the ratio unitLife / unitLifeMax decides through
		/// GetPawnCountToBeSet how many ordinary pawns should stand.
		/// </summary>
		[SerializeField] int unitLifeMax = 10000;
		[SerializeField] int unitLife = 10000;
		[SerializeField] BattlePawn generalPawnTemplate;
		[SerializeField] BattlePawn pawnTemplate;
		[SerializeField] GameObject spawnPointForGeneral;
		/// <summary>
		/// One slot per ordinary pawn; Start may trim entries from the end, and the remaining count
		/// is PawnCountMax.
		/// </summary>
		[SerializeField] List<GameObject> spawnPoints;
		readonly List<BattlePawn> pawns = new List<BattlePawn>();
		BattlePawn generalPawn = null;
		/// <summary>
		/// Maps each occupied spawn point to its pawn; a missing key and a null value both mean the
		/// slot is free for SpawnBattlePawn.
		/// </summary>
		readonly Dictionary<GameObject, BattlePawn> deploymentMap = new Dictionary<GameObject, BattlePawn>();
		/// <summary>
		/// When set, Start deploys with the serialized templates and life values.
		/// </summary>
		[SerializeField] bool isAutoDeploy = false;
		[SerializeField] Vector3 hudPositionOffsetOnDeploy = new Vector3();
		[SerializeField] Vector3 hudPositionOffsetOnBattle = new Vector3();
		bool isDeploying = false;
		/// <summary>
		/// Starts true, is cleared by DeployInternal and is set again by Undeploy.
		/// </summary>
		bool isUndeploied = true;
		/// <summary>
		/// Increments on every spawn, so instance names stay distinct across redeployments, e.g.
		/// Template_0, Template_1.
		/// </summary>
		int pawnSuffixIndex = 0;
		public AttackSEParam AttackSE = null;
		/// <summary>
		/// The down SE flag is cleared by TakeDamageAndMarkupPawns, and the normal attack SE flag
		/// and skill SE count are cleared by AttackAction, so each attack or damage exchange starts
		/// its sound bookkeeping afresh.
		/// </summary>
		bool isPlaiedDownSE = false;
		bool isPlaiedNormalAttackSE = false;
		int attackSkillSEPlayTimes = 0;
		/// <summary>
		/// Counts how many attack effects this squad has played against one target squad;
		/// CountAttackEffect reads it and the target's TakeDamageAndMarkupPawns resets it to 0.
		/// </summary>
		class SquadAttackEffectTimes
		{
			public BattleSquad TargetSquad;
			public int PlaiedCount;
		}
		List<SquadAttackEffectTimes> squadAttackEffectTimesInfos = new List<SquadAttackEffectTimes>();
		ShowHideParam showHideParam = null;

		/// <summary>
		/// Cleared in every LateUpdate, so it stays true at most until the end of the frame in
		/// which it was set.
		/// </summary>
		public bool isPlaiedNormalDamageEffect = false;
		float attackSpeed = 1.0f;
		[SerializeField] bool skillAura = false;
		/// <summary>
		/// One entry per instigating squad (a null instigator gets its own entry), created lazily
		/// by GetSquadDamageInfoEntry and cleared by CleanUp.
		/// </summary>
		readonly List<SquadDamageInfo> squadDamageInfos = new List<SquadDamageInfo>();

		/// <summary>
		/// Damage holds the last amount applied by the instigator, Count is reset to 0 on each hit
		/// and read by IsWaitingForTakenDamage and TimesThisGotDamageFromSquads, and
		/// TargettingCount counts the instigator's pawns currently targeting this squad.
		/// </summary>
		public class SquadDamageInfo
		{
			public BattleSquad Instigator;
			public int Damage;
			public int Count;
			public int TargettingCount;

			public SquadDamageInfo(BattleSquad inInstigator, int inDamage)
			{
				Instigator		= inInstigator;
				Damage			= inDamage;
				Count			= 0;
				TargettingCount	= 0;
			}
		}

		public int SquadIndex
		{
			get { return squadIndex; }
		}
		
		public bool IsFriend
		{
			get { return isFriend; }
		}

		public bool Rear
		{
			get { return rear; }
			// Only a real change calls GoRear or GoFront, so assigning the current value does not
			// restart the pawns' states.
			set
			{
				if (rear != value)
				{
					rear = value;
					if (rear)	GoRear();
					else		GoFront();
				}
			}
		}

		public int UnitLifeMax
		{
			get { return unitLifeMax; }
		}

		public int UnitLife
		{
			get { return unitLife; }
		}

		public float UnitLifePercentage
		{
			// Float division, so 2500 of 10000 gives 0.25.
			get { return (float)unitLife / (float)unitLifeMax; }
		}

		public GameObject SpawnPointForGeneral
		{
			get { return spawnPointForGeneral; }
		}

		public BattlePawn GeneralPawn
		{
			get { return generalPawn; }
		}

		public List<BattlePawn> Pawns
		{
			get { return pawns; }
		}

		public int PawnCountMax
		{
			// Reflects the spawn-point list after Start's trimming.
			get { return spawnPoints.Count; }
		}
		
		public int PawnCount
		{
			get { return pawns.Count; }
		}
		
		public int PawnCountAlive
		{
			// Excludes pawns that are dead or already marked to die by a pending attack.
			get
			{
				int count = 0;
				foreach (BattlePawn pawn in pawns)
				{
					if (!pawn.IsDeadOrWillBeDead())
					{
						++count;
					}
				}
				return count;
			}
		}

		public int WillBeDeadPawnCount
		{
			get
			{
				int count = 0;
				foreach (BattlePawn pawn in Pawns)
				{
					if (pawn.WillBeDead) ++count;
				}
				return count;
			}
		}
		
		public bool WillBeCompletelyDestroyed
		{
			// True when already destroyed, or when every ordinary pawn is dead or marked; the
			// general is considered only through IsCompletelyDestroyed, so an empty pawn list
			// returns true from the loop even while the general lives.
			get
			{
				if (IsCompletelyDestroyed())
				{
					return true;
				}
				bool result = true;
				foreach (BattlePawn pawn in Pawns)
				{
					if (!pawn.IsDeadOrWillBeDead())
					{
						result = false;
						break;
					}
				}
				return result;
			}
		}

		public Vector3 HudPositionOffsetOnDeploy
		{
			get { return hudPositionOffsetOnDeploy; }
		}
		
		public Vector3 HudPositionOffsetOnBattle
		{
			get { return hudPositionOffsetOnBattle; }
		}

		public bool IsDeploying
		{
			get { return isDeploying; }
		}

		public bool IsUndeploied
		{
			get { return isUndeploied; }
		}

		public BattleUnit BelongUnit
		{
			// Picks the friend or enemy unit of the scene's BattleGameInfo by IsFriend; null when
			// that singleton is absent.
			get
			{
				if (BattleSceneSingletonBase<BattleGameInfo>.Instance != null)
				{
					return IsFriend ? BattleSceneSingletonBase<BattleGameInfo>.Instance.FriendUnit
									: BattleSceneSingletonBase<BattleGameInfo>.Instance.EnemyUnit;
				}
				return null;
			}
		}

		public bool IsPlaiedDownSE
		{
			get { return isPlaiedDownSE; }
			set { isPlaiedDownSE = value; }
		}

		public bool IsPlaiedNormalAttackSE
		{
			get { return isPlaiedNormalAttackSE; }
			set { isPlaiedNormalAttackSE = value; }
		}

		public int AttackSkillSEPlayTimes
		{
			get { return attackSkillSEPlayTimes; }
			set { attackSkillSEPlayTimes = value; }
		}

		private SquadAttackEffectTimes GetSquadAttackEffectTimeData(BattleSquad targetSquad)
		{
			// Find-or-create: a null target yields null, otherwise an entry is added on first use
			// so callers can change its count directly.
			if (targetSquad == null) return null;

			SquadAttackEffectTimes entry = squadAttackEffectTimesInfos.Find(x => x.TargetSquad == targetSquad);

			if (entry == null)
			{
				entry = new SquadAttackEffectTimes();
				entry.TargetSquad = targetSquad;
				squadAttackEffectTimesInfos.Add(entry);
			}

			return entry;
		}

		public bool CountAttackEffect(int maxPlayCount, BattleSquad targetSquad)
		{
			// Returns whether another attack effect may play against targetSquad and counts it
			// when allowed. A negative maxPlayCount means no limit, and a null target is allowed
			// without counting. With maxPlayCount 2, the first two calls return true and the third
			// false, until the target's TakeDamageAndMarkupPawns sets PlaiedCount back to 0.
			SquadAttackEffectTimes data = GetSquadAttackEffectTimeData(targetSquad);
			if (data == null) return true;

			if (maxPlayCount < 0)
			{
				data.PlaiedCount++;
				return true;
			}

			if (data.PlaiedCount < maxPlayCount)
			{
				data.PlaiedCount++;
				return true;
			}

			return false;
		}

		public bool IsPlaiedNormalDamageEffect
		{
			get { return isPlaiedNormalDamageEffect; }
			set { isPlaiedNormalDamageEffect = value; }
		}

		public float AttackSpeed
		{
			get { return attackSpeed; }
		}

		public bool IsAttackSpeedupped
		{
			get
			{
				return 1.0f < AttackSpeed;
			}
		}

		/// <summary>
		/// Set only by ResetAttackSpeed, as a snapshot of whether the reset speed is above 1.
		/// </summary>
		public bool IsFastAttack { get; private set; }

		public void ResetAttackSpeed()
		{
			// Loads the scene-wide pawn attack speed and records whether it counts as fast.
			attackSpeed = BattleMainSceneRoot.PawnAttackSpeed;
			IsFastAttack = IsAttackSpeedupped;
		}

		public void UpdateAttackSpeedup()
		{
			// Refreshes the speed from the scene value only while it is not above 1, so a raised
			// speed is kept until ResetAttackSpeed.
			if (!IsAttackSpeedupped)
			{
				attackSpeed = BattleMainSceneRoot.PawnAttackSpeed;
			}
		}
	
		private SquadDamageInfo GetSquadDamageInfoEntry(BattleSquad instigator)
		{
			// Find-or-create keyed by instigator, so the result is never null.
			SquadDamageInfo entry = squadDamageInfos.Find(n => n.Instigator == instigator);
			if (entry == null)
			{
				entry = new SquadDamageInfo(instigator, 0);
				squadDamageInfos.Add(entry);
			}
			return entry;
		}

		public int TimesThisGotDamageFromSquads
		{
			get
			{
				// Counts instigating squads whose entry shows at least one counted hit, not the
				// total number of hits.
				int count = 0;
				foreach (var damageInfo in squadDamageInfos)
				{
					if (damageInfo.Count > 0)
						++count;
				}
				return count;
			}
		}

		public int TimesGotDamageFromSquadPawn(BattleSquad instigator)
		{
			// Goes through GetSquadDamageInfoEntry, so asking about an unknown instigator adds a
			// zero-count entry, which IsWaitingForTakenDamage then reports as waiting.
			SquadDamageInfo entry = GetSquadDamageInfoEntry(instigator);
			if (entry == null)
				return 0;
			return entry.Count;
		}

		public bool SkillAura
		{
			get {return skillAura;}
			set
			{
				// A change shows or hides the aura on current pawns; while deploying the show call
				// is refused, and SetupAllStatusEffect applies the aura once deployment ends.
				if (skillAura != value)
				{
					skillAura = value;
					if (skillAura)	ShowSkillAura();
					else			HideSkillAura();
				}
			}
		}

		private void LateUpdate()
		{
			// LateUpdate runs after all Update calls, so the normal damage effect flag permits at
			// most one such effect per squad per frame.
			isPlaiedNormalDamageEffect = false;
		}

		int GetTrimPawnCount()
		{
			// Read from the graphics config singleton on each call.
			return BattleGraphicsConfig.Instance.Config.PawnTrimCount;
		}

		void Start()
		{
			int trimCount = GetTrimPawnCount();
			// Drops trimCount slots from the end only if at least one slot remains: 10 points with
			// a trim of 3 leave 7, while a trim of 10 removes nothing.
			if (trimCount > 0 && spawnPoints.Count - trimCount >= 1) 
			{
				spawnPoints.RemoveRange(spawnPoints.Count - trimCount, trimCount);	// remove end of spawnpoints
			}

			// Auto deployment runs after trimming, so the pawn count uses the reduced
			// PawnCountMax.
			if (isAutoDeploy)
			{
				DeployInternal();
			}


			// Every squad subscribes to the same scene-wide events; each handler ignores pawns
			// owned by other squads.
			BattleSceneSingletonBase<BattleEventHandler>.Instance.EventPawnTakenDamageListener	+= EventPawnTakenDamage;
			BattleSceneSingletonBase<BattleEventHandler>.Instance.EventPawnKilledListener		+= EventPawnKilled;
			BattleSceneSingletonBase<BattleEventHandler>.Instance.EventPawnTargettedListener	+= EventPawnTargetted;
			BattleSceneSingletonBase<BattleEventHandler>.Instance.EventPawnUntargettedListener	+= EventPawnUntargetted;
		}

		BattlePawn SpawnBattlePawn(BattlePawn inTemplate, bool bGeneral = false)
		{
			// Places one pawn in a free slot: the general slot when bGeneral, otherwise the first
			// free ordinary spawn point in list order. Returns null with a warning when the
			// template is missing, no slot is free, or the instance has no BattlePawn.
			if (inTemplate == null)
			{
				Debug.LogWarning("battle pawn template is null.");
				return null;
			}

			GameObject spawnPoint = null;
			if (bGeneral)
			{
				if (!deploymentMap.ContainsKey(spawnPointForGeneral) ||
					deploymentMap[spawnPointForGeneral] == null)
				{
					spawnPoint = spawnPointForGeneral;
				}
			}
			else
			{
				spawnPoint = spawnPoints.Find(n => 
					(!deploymentMap.ContainsKey(n) || deploymentMap[n] == null));
			}
			if (spawnPoint == null)
			{
				Debug.LogWarning(name + " has no empty spawn point is in this squad. bGeneral=" + bGeneral);
				return null;
			}

			// Only a fresh instantiation is registered with the cache and run through Initialize
			// below; a reused instance skips both.
			bool bCache = true;
			GameObject prefabInstance = LoadBattlePawnFromCache(inTemplate);
			if (prefabInstance == null)
			{
				prefabInstance = GameObject.Instantiate(inTemplate.gameObject) as GameObject;
				RegistToCache(inTemplate, prefabInstance);
				bCache = false;
			}
				
			if (prefabInstance == null)
			{
				Debug.LogWarning(name + " failed to instantiate template pawn.");
				return null;
			}

			prefabInstance.name = inTemplate.gameObject.name + "_" + pawnSuffixIndex++;
			// Parenting under the squad means deactivating this object in Hide also deactivates
			// its pawns.
			prefabInstance.transform.parent = gameObject.transform;

			BattlePawn newPawn = prefabInstance.GetComponent<BattlePawn>();
			if (newPawn == null)
			{
				Debug.LogWarning(name + " failed to find BattlePawn component in the instantiated gameobject.");
				return null;
			}

			newPawn.OwnerSquad		= this;
			newPawn.BasePointObject	= spawnPoint;
			newPawn.IsGeneral		= bGeneral;

			newPawn.transform.position	= spawnPoint.transform.position;
			newPawn.transform.rotation	= spawnPoint.transform.rotation;
			newPawn.transform.localScale= spawnPoint.transform.localScale;

			// A reused pawn can carry earlier state, so visibility and the death mark are reset
			// before it is placed.
			newPawn.ResetVisible();

			newPawn.WillBeDead = false;

			if (!bCache)
			{
				newPawn.Initialize(false);
			}

			// Front squads play an appear move that starts 2 units behind the spawn point along
			// its forward direction and ends on the point; rear squads put the pawn straight into
			// staying behind.
			if (!rear)
			{
				newPawn.Appear(spawnPoint.transform.position,
							   spawnPoint.transform.rotation * Vector3.forward,
							   spawnPoint.transform.position - spawnPoint.transform.rotation * Vector3.forward*2.0f);
			}
			else
			{
				newPawn.StayBehind();
			}

			if (skillAura)
			{
				newPawn.ShowAuraEffect();
			}

			// The general is kept apart and never enters pawns, so pawn counts and life-based
			// counts concern ordinary pawns only.
			if (bGeneral)
			{
				generalPawn = newPawn;
			}
			else
			{
				pawns.Add(newPawn);
			}
			
			// Recording the slot here is what makes the next spawn skip it.
			deploymentMap[spawnPoint] = newPawn;

			return newPawn;
		}

		void StoreBattlePawnToCache(BattlePawn pawnToDestroy)
		{
			// Returns the instance to the scene's pawn cache; does nothing without a
			// BattleMainSceneRoot.
			if (pawnToDestroy != null &&
				BattleSceneSingletonBase<BattleMainSceneRoot>.Instance != null)
			{
				BattleSceneSingletonBase<BattleMainSceneRoot>.Instance.PawnCache.StoreToCache(pawnToDestroy.gameObject);
			}
		}

		GameObject LoadBattlePawnFromCache(BattlePawn template)
		{
			if (BattleSceneSingletonBase<BattleMainSceneRoot>.Instance != null)
			{
				// Lookup is by template name, so templates with the same name share cached
				// instances.
				PawnInstance pawnInstance = BattleSceneSingletonBase<BattleMainSceneRoot>.Instance.PawnCache.LoadFromCache(template.name, Vector3.zero, Quaternion.identity);
				if (pawnInstance != null)
				{
					return pawnInstance.instance;
				}
			}
			return null;
		}

		void RegistToCache(BattlePawn template, GameObject pawn)
		{
			if (BattleSceneSingletonBase<BattleMainSceneRoot>.Instance != null)
			{
				BattleSceneSingletonBase<BattleMainSceneRoot>.Instance.PawnCache.RegistUsingList(pawn, template.name);
			}
		}

		void DestroyBattlePawn(BattlePawn pawnToDestroy)
		{
			// Detaches the pawn from the squad: clears the general reference or removes it from
			// pawns, frees its spawn-point slot, then hands it to the cache.
			if (pawnToDestroy == null)
			{
				return;
			}

			if (pawnToDestroy.IsGeneral)
			{
				generalPawn = null;
			}
			else
			{
				pawns.Remove(pawnToDestroy);
			}

			deploymentMap[pawnToDestroy.BasePointObject] = null;

			StoreBattlePawnToCache(pawnToDestroy);
		}


		void ClearPawns(Predicate<BattlePawn> cond)
		{
			// Matches are gathered into a separate list first, because DestroyBattlePawn removes
			// from pawns and removing during enumeration of pawns would throw.
			List<BattlePawn> needToBeClear = pawns.FindAll(cond);

			if (generalPawn != null &&
				cond(generalPawn))
			{
				needToBeClear.Add(generalPawn);
			}

			foreach (BattlePawn pawn in needToBeClear)
			{
				DestroyBattlePawn(pawn);
			}
		}
		
		void ClearAllPawns()
		{
			// The warnings report a general or pawns that survived clearing.
			ClearPawns(p => true);
			
			if (generalPawn != null)
			{
				Debug.LogWarning("general pawn is still alive.");
			}
			if (pawns.Count > 0)
			{
				Debug.LogWarning("some pawns are still alive.");
			}
		}


		void DeployInternal()
		{
			// Full redeploy. Zero or negative life deploys nothing; otherwise any running
			// deployment is stopped and current pawns are cleared before the coroutine starts, and
			// AttackSE and attack speed are reset for the new squad.
			if (unitLife <= 0) return;
			
			if (generalPawnTemplate == null || spawnPointForGeneral == null)
			{
				Debug.LogWarning("general pawn or spawn point for general isn't specified. you must specify both.");
				return;
			}
			if (pawnTemplate == null || spawnPoints.Count == 0)
			{
				Debug.LogWarning("pawn template isn't specified or spawn point counts is zero. you must specify them.");
				return;
			}
			
			StopDeployment();
			ClearAllPawns();
			
			isUndeploied = false;
			// Started by name so that StopCoroutine with the same string in StopDeployment can
			// stop it.
			StartCoroutine("DeployInternalCoroutine");
			AttackSE = null;
			attackSpeed = 1.0f;
		}
		
		bool CheckDeploying()
		{
			// Guard used by many public operations: returns true with a warning while the
			// deployment coroutine runs, and callers then do nothing.
			if (isDeploying)
			{
				Debug.LogWarning("the squad " + name + " is now deploying pawns. so can't do nothing.");
				return true;
			}
			
			return false;
		}

		void StopDeployment()
		{
			StopCoroutine("DeployInternalCoroutine");
			isDeploying = false;
		}
		
		IEnumerator DeployInternalCoroutine()
		{
			// The general appears on the first frame, then ordinary pawns two per frame; with 7
			// pawns required the frames spawn 2, 2, 2 and 1. isDeploying stays true throughout.
			isDeploying = true;
			
			ClearAllPawns();
			SpawnBattlePawn(generalPawnTemplate, true);
			
			yield return null;
			
			// spawn during several frames
			int spawnNumPerFrame = 2;
			int spawndInAFrame = 0;
			// Taken from current life: 10 spawn points at 45% life give ceil(4.5) = 5.
			int spawnCount = GetPawnCountToBeSet(UnitLifePercentage);

			for (int i = 0; i < spawnCount; ++i)
			{				

				SpawnBattlePawn(pawnTemplate);

				++spawndInAFrame;

				// display a next frame with paused spawning during this frame
				if (spawndInAFrame >= spawnNumPerFrame)
				{
					spawndInAFrame = 0;
					yield return null;
				}
			}
			
			// Cleared before SetupAllStatusEffect because ShowSkillAura refuses to run while
			// deploying.
			isDeploying = false;
			SetupAllStatusEffect ();

			BattleSoundUtil.PlaySquadAppear(this);
		}
		
		// ---------------
		// public functions
		// ---------------
		public void Deploy()
		{
			// Deploys with the templates and life already held, so after Undeploy has set life to
			// 0 it spawns nothing.
			DeployInternal();
		}
		// ---------------
		public void Deploy(BattlePawn inGeneralPawnTemplate, BattlePawn inPawnTemplate, int inLifeMax, int inLife)
		{
			// Overwrites templates and life before deploying; an inLife of 0 or less makes
			// DeployInternal return without spawning.
			generalPawnTemplate	= inGeneralPawnTemplate;
			pawnTemplate			= inPawnTemplate;
			unitLifeMax				= inLifeMax;
			unitLife				= inLife;
			DeployInternal();
		}
		// ---------------
		public void Undeploy()
		{
			// Deployment is stopped first so the coroutine cannot spawn pawns after the squad has
			// left, and so HideAllStatusEffect below is not refused.
			StopDeployment();
			BattleSoundUtil.PlaySquadDisapper(this);

			HideAllStatusEffect();

			// Front squads walk each pawn 10 units back along its base look direction, and
			// OnPawnDisappered hands it to the cache afterwards; pawns and deploymentMap are
			// emptied at once without waiting for the walk.
			if (!rear)
			{
				if (generalPawn != null)
				{
					generalPawn.Disappear(generalPawn.transform.position-generalPawn.BaseLookAtDir*10.0f, true, OnPawnDisappered);
				}
				foreach (BattlePawn pawn in pawns)
				{
					pawn.Disappear(pawn.transform.position-pawn.BaseLookAtDir*10.0f, true, OnPawnDisappered);
				}
				
				pawns.Clear();
				deploymentMap.Clear();
			}
			else
			{
				// Rear pawns go to the cache immediately with no exit move.
				ClearAllPawns();
			}

			isUndeploied = true;
			// Zero life makes a later argument-less Deploy spawn nothing; redeploying needs the
			// overload that sets life.
			unitLife = 0;
			generalPawn = null;
		}

		void OnPawnDisappered(BattlePawn pawn, bool isDestroy)
		{
			// Callback from Disappear; only a destroying disappearance returns the pawn to the
			// cache.
			if (pawn == null)
			{
				return;
			}

			if (isDestroy)
			{
				StoreBattlePawnToCache(pawn);
			}
		}
		
		// ---------------
		public void CleanUpDeadPawn()
		{
			// Removes dead and death-marked pawns, the general included, then checks that the
			// survivors match the count current life calls for; a mismatch is only logged.
			if (CheckDeploying()) { Debug.LogWarning(name + "failed to do CleanUpDeadPawn()"); return; }
			
			ClearPawns(p => p.IsDeadOrWillBeDead());
			
			if (unitLife == 0 &&
				generalPawn != null)
			{
				Debug.LogWarning("the general in squad of " + name + " is alive even though the life is zero.");
			}
			
			int necessaryPawnCount = GetPawnCountToBeSet(UnitLifePercentage);
			if (pawns.Count != necessaryPawnCount)
			{
				Debug.LogWarning("the pawn count mismatch is detected in " + name + ". actual pawn count=" + pawns.Count + " necessary pawn count=" + necessaryPawnCount);
			}
		}
		// ---------------
		// ---------------
		public void CleanUp(bool isClearEffect = true)
		{
			// Besides removing dead pawns, forgets per-instigator damage entries and per-target
			// effect counters, which ends pending waits seen by IsWaitingForTakenDamage and
			// restarts attack-effect limits.
			if (CheckDeploying()) { Debug.LogWarning(name + "failed to do CleanUp()"); return; }
			
			CleanUpDeadPawn();

			squadDamageInfos.Clear();
			squadAttackEffectTimesInfos.Clear();
		}
		
		// ---------------
		public void Relocation()
		{
			if (CheckDeploying()) { Debug.LogWarning(name + "failed to do Relocation()"); return; }
			
			// Pawn i moves to spawn point i, so the order of pawns decides each pawn's slot;
			// deploymentMap is not updated here.
			for (int i=0; i<pawns.Count; ++i)
			{
				BattlePawn pawn = pawns[i];
				pawn.Relocation(spawnPoints[i].transform.position, spawnPoints[i].transform.forward);
			}
		}
		
		// ---------------
		public void NormalAttack(BattleDamageInfo damageInfo)
		{
			if (damageInfo == null)
			{
				Debug.LogWarning("damage info is null.");
				return;
			}
			
			// Wraps a single damage info so both overloads share the list path.
			List<BattleDamageInfo> damageInfoList = new List<BattleDamageInfo>();
			damageInfoList.Add(damageInfo);
			
			NormalAttack(damageInfoList);
		}
		// ---------------
		public void NormalAttack(List<BattleDamageInfo> damageInfoList)
		{
			// Attacks through the attribute attack state, then plays the squad attack-move sound
			// with 0.2 as its argument.
			AttackAction<BattlePawnStateAttack_Attribute>(damageInfoList);

			BattleSoundUtil.PlaySquadAttackMove(this, 0.2f);
		}
		// ---------------
		// Projectileが存在しない時、パラメータの指定方法
		//	isEnableForceHitOnShootIfNoProjectile = false，+forceHitTargetの時、Projectileありきの演出になってしまいます
		//	isEnableForceHitOnShootIfNoProjectile = true，+forceHitTargetの時、即座に弾着します
		//	isEnableForceHitOnShootIfNoProjectile = true，+forceHitTargetが指定されていないの時、Projectileありきの演出になってしまいます
		public void ProjectileAttack(List<BattleDamageInfo> damageInfoList, string projectilePrefabName, bool isEnableForceHitOnShootIfNoProjectile = false)
		{
			// Each pawn's throw state is configured before the attack, and ForceHitProjectile is
			// cleared so it applies only after a later ForceHitProjectile call.
			foreach (BattlePawn pawn in pawns)
			{
				BattlePawnStateThrowProjectile state = pawn.StateMachine.GetState<BattlePawnStateThrowProjectile>();
				if (state != null)
				{
					state.ProjectilePrefabName							= projectilePrefabName;
					state.ForceHitProjectile 							= false;
					state.IsEnableForceHitOnShootIfNoProjectile			= isEnableForceHitOnShootIfNoProjectile;
				}
			}
			
			AttackAction<BattlePawnStateThrowProjectile>(damageInfoList);
		}
		
		// ---------------
		public void ForceHitProjectile()
		{
			// Sets the force-hit flag on every pawn's throw state; the next ProjectileAttack
			// clears it again.
			foreach (BattlePawn pawn in pawns)
			{
				BattlePawnStateThrowProjectile state = pawn.StateMachine.GetState<BattlePawnStateThrowProjectile>() as BattlePawnStateThrowProjectile;
				if (state != null)
				{
					state.ForceHitProjectile = true;
				}
			}
		}

		// ---------------
		public void AttackAction<AttackActionState>(List<BattleDamageInfo> damageInfoList) where AttackActionState : BattlePawnStateAttack
		{
			// Order of work: filter targets, reset attacker targets, apply damage to each target
			// squad (lowering its life now and marking doomed pawns), share doomed pawns and other
			// targets among attackers, then start each attacker with the damage infos of the
			// squads it targets.
			if (damageInfoList == null || damageInfoList.Count == 0)
			{
				Debug.LogWarning("damage info is null.");
				return;
			}
			
			List<BattleDamageInfo> validDamageInfoList = new List<BattleDamageInfo>();
			foreach (BattleDamageInfo damageInfo in damageInfoList)
			{
				// Self-targeting is skipped unless it is a cure reaction, while a completely
				// destroyed target ends the whole call before any damage is applied.
				if (damageInfo.TargetSquad == this && !damageInfo.IsCureReaction)
				{
					Debug.LogWarning("specified target is myself.");
					continue;
				}
				if (damageInfo.TargetSquad.IsCompletelyDestroyed())
				{
					Debug.LogWarning("target squad " + damageInfo.TargetSquad.name + " has already been destroyed completely.");
					return;
				}
				validDamageInfoList.Add(damageInfo);
			}
			
			
			// The deployment check follows filtering, so the warnings above can appear even when
			// the attack is refused.
			if (CheckDeploying()) { Debug.LogWarning(name + "failed to do Attack()"); return; }
			
			if (validDamageInfoList == null || validDamageInfoList.Count == 0)
			{
				Debug.LogWarning("target squad is null.");
				return;
			}
			
			
			// Only living, unmarked pawns attack; their earlier targets and notification flags are
			// reset before assignment.
			List<BattlePawn> attackerPawnList = pawns.FindAll(n => !n.IsDeadOrWillBeDead());
			foreach (BattlePawn pawn in attackerPawnList)
			{
				pawn.Targets.Clear();
				pawn.TargetNotified = false;
			}

			if (attackerPawnList.Count == 0)
			{
				Debug.LogWarning("this unit don't have pawns that can attack enemies.");
				return;
			}
			
			List<BattlePawn> markedBattlePawns = new List<BattlePawn>();
			List<BattlePawn> targetPawns = new List<BattlePawn>();
			foreach (BattleDamageInfo damageInfo in validDamageInfoList)
			{
				// Damage is applied per info in list order, so a squad listed twice loses life and
				// has pawns marked for each entry.
				damageInfo.TargetSquad.TakeDamageAndMarkupPawns(this, damageInfo.DamageAmount, damageInfo.IsDeath, markedBattlePawns, targetPawns);
			}
						
			
			// attackers attack targets
			if (markedBattlePawns.Count == 0 && targetPawns.Count == 0)
			{
				Debug.LogWarning("target lists are all empty.");
				return;
			}

			// With enough attackers, assignment cycles through marked pawns first and then the
			// others, so every target gets at least one attacker; 5 attackers, 2 marked and 1
			// other give m0, m1, t0, m0, m1.
			if (attackerPawnList.Count >= markedBattlePawns.Count + targetPawns.Count)
			{
				int markedIndex = 0;
				int totalCount = markedBattlePawns.Count + targetPawns.Count;				
				foreach (BattlePawn pawn in attackerPawnList)
				{
					
					if (markedIndex < markedBattlePawns.Count)
					{
						pawn.Targets.Add(markedBattlePawns[markedIndex]);
					}
					else
					{
						pawn.Targets.Add(targetPawns[markedIndex - markedBattlePawns.Count]);
					}
					
					markedIndex = (markedIndex + 1) % totalCount;
				}
			}
			else
			{
				// With fewer attackers, targets are dealt round-robin and the attacker index
				// carries over between lists; 2 attackers, 3 marked and 1 other give a0 m0 and m2,
				// a1 m1 and t0.
				int attackerIndex = 0;
				foreach (BattlePawn markedBattlePawn in markedBattlePawns)
				{
					BattlePawn pawn = attackerPawnList[attackerIndex];
					pawn.Targets.Add(markedBattlePawn);
					attackerIndex = (attackerIndex + 1) % attackerPawnList.Count;
				}
				foreach (BattlePawn targetPawn in targetPawns)
				{
					BattlePawn pawn = attackerPawnList[attackerIndex];
					pawn.Targets.Add(targetPawn);
					attackerIndex = (attackerIndex + 1) % attackerPawnList.Count;
				}
			}

			IsPlaiedNormalAttackSE = false;
			AttackSkillSEPlayTimes = 0;

			foreach (BattlePawn pawn in attackerPawnList)
			{
				if (pawn.Targets.Count == 0)
				{
					Debug.LogWarning ("pawn attack target is zero");
					continue;
				}

				// One assigned target is chosen at random to aim at; the damage infos passed on
				// are those whose target squad owns any of this pawn's targets.
				pawn.TargetsAiming = pawn.Targets[UnityEngine.Random.Range(0, pawn.Targets.Count)];
				List<BattleDamageInfo> damageInfos = validDamageInfoList.FindAll(x => {
					foreach (var target in pawn.Targets)
					{
						if (x.TargetSquad == target.OwnerSquad)
							return true;
					}
					return false;
				});

				if (damageInfos == null || damageInfos.Count == 0) {
					Debug.LogWarning ("pawn attack target damage info is null");
					continue;
				}
				pawn.AttackPawn<AttackActionState>(damageInfos);

			}

		}
		
		// ---------------
		public void InvokeSkill(BattleSkill skillActionObject)
		{
			// skillActionObject.Play runs before the pawns enter the skill; dead or marked
			// ordinary pawns are skipped, while the general is used whenever present.
			if (CheckDeploying()) { Debug.LogWarning(name+"failed to do InvokeDamageSkill()"); return; }
			
			if (IsCompletelyDestroyed())
			{
				Debug.LogWarning(name + " can't invoke a skill " + skillActionObject.name + " because this is completely destroyed.");
				return;
			}

			skillActionObject.Play();
						
			if (generalPawn != null)
			{
				generalPawn.InvokeSkill(skillActionObject);
			}
			foreach (BattlePawn pawn in pawns)
			{
				if (!pawn.IsDeadOrWillBeDead())
				{
					pawn.InvokeSkill(skillActionObject);
				}
			}
		}
		
		// ---------------
		public void TakeDamageImmediatly(BattleDamageInfo damageInfo)
		{
			Debug.Log (damageInfo.ToString ());
			// Life drops and pawns are marked without collecting lists, then each pawn receives
			// the damage directly; the general receives it only when alive and marked to die.
			if (CheckDeploying()) { Debug.LogWarning(name+"failed to do TakeDamageImmediatly()"); return; }
			
			if (IsCompletelyDestroyed())
			{
				Debug.LogWarning("this squad is already destroyed.");
				return;
			}
			
			TakeDamageAndMarkupPawns(damageInfo.FromSquad, damageInfo.DamageAmount, damageInfo.IsDeath);
			
			// A copy is iterated so changes to pawns during TakeDamage cannot break the loop.
			List<BattlePawn> pawnListTemp = new List<BattlePawn>(pawns);
			foreach (BattlePawn pawn in pawnListTemp)
			{
				pawn.TakeDamage(damageInfo);
			}
			
			if (generalPawn != null && !generalPawn.IsDead() && generalPawn.WillBeDead)
			{
				generalPawn.TakeDamage(damageInfo);
			}
		}
		
		/// <summary>
		/// Negative damage leaves life unchanged, isDeath sets it to 0, and otherwise damage is
		/// subtracted with a floor of 0. The drop in required pawns becomes the number to mark:
		/// with 10 slots and 10000 of 10000 life, damage 2500 lowers the requirement from 10 to
		/// ceil(7.5) = 8, so 2 pawns are marked.
		/// </summary>
		void TakeDamageAndMarkupPawns(BattleSquad instigator, int damage, bool isDeath, List<BattlePawn> out_killMarked = null, List<BattlePawn> out_targets = null)
		{
			// 変更前使用量を保持
			float lastUnitLifePct = UnitLifePercentage;

			// 残り寿命を算出
			if (damage < 0) {	// マイナスのダメージはありえない
			} else if (isDeath) {
				unitLife = 0;
			} else {
				unitLife -= damage;
				if (unitLife < 0) unitLife = 0;
			}
			
			// 即死しない場合、死亡ダメージを算出
			int deadPawnCount = GetPawnCountToBeSet(lastUnitLifePct) - GetPawnCountToBeSet(UnitLifePercentage);
			// While life remains, one living pawn stays unmarked: with 3 alive and 3 to kill, only
			// 2 are marked.
			if (unitLife > 0 && deadPawnCount >= PawnCountAlive)
			{
				deadPawnCount = PawnCountAlive - 1;
			}		

			// ターゲットにsquadを割り当てる
			foreach (BattlePawn pawn in pawns)
			{
				// The first living pawns in list order are marked; the rest become plain targets.
				if (pawn.IsDeadOrWillBeDead()){
				} else {
					if (deadPawnCount > 0)
					{
						pawn.WillBeDead = true;
						--deadPawnCount;
						if (out_killMarked != null)	out_killMarked.Add(pawn);
					}						
					else
					{
						if (out_targets != null)	out_targets.Add(pawn);
					}

				}
			}
			
			// ライフが0だったら将軍を奥Fのマーカにする
			if (unitLife == 0 && generalPawn != null && !generalPawn.IsDeadOrWillBeDead())
			{
				generalPawn.WillBeDead = true;
				if (out_killMarked != null)	out_killMarked.Add(generalPawn);
			}
			
			// A Count of 0 puts this instigator's entry into the waiting state seen by
			// IsWaitingForTakenDamage, and the instigator's effect counter for this squad
			// restarts.
			SquadDamageInfo entry = GetSquadDamageInfoEntry(instigator);
			entry.Damage = damage;
			entry.Count = 0;

			if (instigator != null)
			{
				SquadAttackEffectTimes timeEntry = instigator.GetSquadAttackEffectTimeData(this);
				timeEntry.PlaiedCount = 0;
			}

			IsPlaiedDownSE = false;
		}
		
		// ---------------
		public void Refill(int healLifeAmount = -1)
		{
			// Removes dead pawns, then raises life by healLifeAmount, or to full when it is
			// negative, clamped to the max, and spawns the rise in required pawns. With 10 slots
			// and 3000 of 10000, a heal of 4000 gives 7000, raising the requirement from 3 to 7,
			// so 4 spawn; a squad that had no life also gets its general back.
			if (CheckDeploying()) { Debug.LogWarning(name+"failed to do Refill()"); return; }
			
			// 足りない分を補充する
			CleanUpDeadPawn();
			
			float prevUnitLifePct = UnitLifePercentage;
			
			unitLife = healLifeAmount >= 0 ? unitLife+healLifeAmount : unitLifeMax;
			unitLife = Mathf.Clamp(unitLife, 0, unitLifeMax);
			
			int prevPawnCount = GetPawnCountToBeSet(prevUnitLifePct);
			int curPawnCount = GetPawnCountToBeSet(UnitLifePercentage);
			
			int spawnCount = curPawnCount - prevPawnCount;
			for (int i = spawnCount; i > 0; --i)
			{
				SpawnBattlePawn(pawnTemplate);
			}
			
			if (prevUnitLifePct <= 0)
			{
				SpawnBattlePawn(generalPawnTemplate, true);
			}
			
		}
		
		// -----------------
		// 非表示、表示
		public void SetVisible(bool bVisible)
		{
			// Applies Visibility to the general and every pawn; refused while deploying.
			if (CheckDeploying()) { Debug.LogWarning(name + "failed to do SetVisible()"); return; }
			
			if (generalPawn != null)
			{
				generalPawn.Visibility = bVisible;
			}
			foreach (BattlePawn pawn in pawns)
			{
				pawn.Visibility = bVisible;
			}
		}
		
		// -----------------
		// go rear
		public void GoRear()
		{
			// Calling this directly leaves the rear field unchanged, so pawns spawned later still
			// follow Rear.
			if (CheckDeploying()) { Debug.LogWarning(name + "failed to do GoRear()"); return; }
			
			if (generalPawn != null)
			{
				generalPawn.StayBehind();
			}
			foreach (BattlePawn pawn in pawns)
			{
				pawn.StayBehind();
			}
		}
		
		// -----------------
		// go front
		public void GoFront()
		{
			// Puts the general and every pawn into the wait state; refused while deploying.
			if (CheckDeploying()) { Debug.LogWarning(name + "failed to do GoFront()"); return; }
			
			if (generalPawn != null)
			{
				generalPawn.Wait();
			}
			foreach (BattlePawn pawn in pawns)
			{
				pawn.Wait();
			}
		}

		// -----------------
		// ---------------
		public void Hide(float duration = 0.2f, bool setNoneActive = true)
		{
			// A running fade stops first. A duration of 0 or less sets opacity 0 at once and
			// optionally deactivates; otherwise the fade starts from the general's opacity, or 1
			// without a general.
			if (showHideParam != null)
			{
				StopCoroutine("UpdateShowHide");
				showHideParam = null;
			}
		
			if (duration <= 0.0f)
			{
				SetPawnMeshOpacity(0.0f);
				
				if (setNoneActive)
				{
					gameObject.SetActive(false);
				}
			}
			else
			{
				showHideParam				= new ShowHideParam();
				showHideParam.duration		= duration;
				showHideParam.isHide		= true;
				showHideParam.setNoneActive	= setNoneActive;
				showHideParam.startAlpha	= generalPawn != null ? generalPawn.MeshOpacity : 1.0f;
				
				StartCoroutine("UpdateShowHide");
			}
		}
		
		public void Show(float duration = 0.2f)
		{
			// The object is activated before fading because Unity cannot start a coroutine on an
			// inactive GameObject; the fade starts from the general's opacity, or 0 without a
			// general.
			if (showHideParam != null)
			{
				StopCoroutine("UpdateShowHide");
				showHideParam = null;
			}
			
			if (duration <= 0.0f)
			{
				gameObject.SetActive(true);
				SetPawnMeshOpacity(1.0f);
			}
			else
			{
				showHideParam				= new ShowHideParam();
				showHideParam.duration		= duration;
				showHideParam.isHide		= false;
				showHideParam.setNoneActive	= false;
				showHideParam.startAlpha	= generalPawn != null ? generalPawn.MeshOpacity : 0.0f;
				
				gameObject.SetActive(true);
				StartCoroutine("UpdateShowHide");
			}
		}
		
		/// <summary>
		/// Deactivation applies only to hiding, and the target alpha is 0 for hiding and 1 for
		/// showing.
		/// </summary>
		class ShowHideParam
		{
			public float startAlpha;
			public float duration	= 0.2f;
			public bool isHide		= false;
			public bool setNoneActive=true;
			public bool SetNoneActive	{ get { return setNoneActive && isHide; }}
			public float dstAlpha		{ get { return isHide ? 0.0f : 1.0f; }}
		}
		
		void SetPawnMeshOpacity(float alpha)
		{
			if (generalPawn != null)
			{
				generalPawn.MeshOpacity = alpha;
			}
			foreach (BattlePawn pawn in pawns)
			{
				pawn.MeshOpacity = alpha;
			}
		}

		IEnumerator UpdateShowHide()
		{
			// Linear fade stepped each frame: starting at 1 with duration 0.2, an elapsed 0.1
			// gives factor 0.5 and alpha 0.5. Reaching the duration sets the exact target alpha,
			// then a hide that asked for it deactivates the object; clearing showHideParam
			// elsewhere ends the loop without deactivation.
			float elapsedTime = 0.0f;
			while (true)
			{
				if (showHideParam == null)
				{
					break;
				}
				
				if (elapsedTime >= showHideParam.duration)
				{
					SetPawnMeshOpacity(showHideParam.dstAlpha);
					break;
				}
				
				float nowFactor = elapsedTime / showHideParam.duration;
				nowFactor = Mathf.Clamp01(nowFactor);
				
				float nowAlpha = Mathf.Lerp(showHideParam.startAlpha, showHideParam.dstAlpha, nowFactor);
				SetPawnMeshOpacity(nowAlpha);
				
				elapsedTime += Time.deltaTime;
				
				yield return null;
			}
			
			if (showHideParam != null && showHideParam.SetNoneActive)
			{
				gameObject.SetActive(false);
			}
			
			showHideParam = null;
		}

		// ---------------
		// 攻撃力バフ表現
		private void SetupAllStatusEffect()
		{
			// Called when deployment finishes, showing the aura when the squad holds it.
			if (skillAura) ShowSkillAura();
		}

		private void HideAllStatusEffect()
		{
			HideSkillAura();
		}

		private void ShowSkillAura()
		{
			// Refused while deploying; null entries in pawns are skipped.
			if (CheckDeploying())
				{ Debug.LogWarning(name + "failed to do ShowSkillAura()"); return; }

			if (GeneralPawn != null) GeneralPawn.ShowAuraEffect();

			for (int i = 0; i < pawns.Count; ++i)
			{
				BattlePawn pawn = pawns[i];
				if (pawn != null) pawn.ShowAuraEffect();
			}
		}

		private void HideSkillAura()
		{
			// Refused while deploying, so Undeploy stops deployment before calling it; null
			// entries are skipped.
			if (CheckDeploying())
				{ Debug.LogWarning(name + "failed to do HideSkillAura()"); return; }
			
			if (GeneralPawn != null) GeneralPawn.HideAuraEffect();

			for (int i = 0; i < pawns.Count; ++i)
			{
				BattlePawn pawn = pawns[i];
				if (pawn != null) pawn.HideAuraEffect();
			}
		}

		// -----------------
		public void ShowSpecialActionBlink()
		{
			// Refused while deploying; Hide counterpart below works the same way.
			if (CheckDeploying()) { Debug.LogWarning(name + "failed to do ShowSpecialActionBlink()"); return; }
			
			if (generalPawn != null)
			{
				generalPawn.ShowSpecialActionBlink();
			}
			foreach (BattlePawn pawn in pawns)
			{
				if (pawn != null) pawn.ShowSpecialActionBlink();
			}
		}
		
		// -----------------
		public void HideSpecialActionBlink()
		{
			if (CheckDeploying()) { Debug.LogWarning(name + "failed to do HideSpecialActionBlink()"); return; }
			
			if (generalPawn != null)
			{
				generalPawn.HideSpecialActionBlink();
			}
			foreach (BattlePawn pawn in pawns)
			{
				if (pawn != null) pawn.HideSpecialActionBlink();
			}
		}
		
		// -----------------
		// 被ダメージ時に呼ばれるコールバック
		public void EventPawnTakenDamage(BattlePawn victim, BattleDamageInfo damageInfo)
		{
			// Handlers receive every pawn's events, so only this squad's pawns are processed; the
			// entry for the attacking squad is handed to BattleSquadDamageDirection.
			if (victim.OwnerSquad != this)
				return;

			SquadDamageInfo damage = GetSquadDamageInfoEntry(damageInfo.FromSquad);

			BattleSquadDamageDirection.EventPawnTakenDamage (this, victim, damageInfo, damage);
		}
		
		// -----------------
		// 死亡時に呼ばれるコールバック
		public void EventPawnKilled(BattlePawn killed)
		{
			if (killed == null)
			{
				return;
			}
			
			if (killed.OwnerSquad != this)
			{
				return;
			}
			
			// Once the general and every pawn are dead, the aura is removed and the scene event
			// handler is told the squad is destroyed.
			if (IsCompletelyDestroyed())
			{
				HideAllStatusEffect();
				BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadCompletelyDestroyed(this);
			}
		}
		
		// -----------------
		// 標的になった際に呼ばれるコールバック
		public void EventPawnTargetted(BattlePawn targetted, BattlePawn instigator)
		{
			if (targetted.OwnerSquad != this)
			{
				return;
			}
			
			// Reference count per attacking squad: only the first targeting pawn raises
			// EventSquadTargetted, later ones just increment.
			SquadDamageInfo entry = GetSquadDamageInfoEntry(instigator.OwnerSquad);
			
			if (entry.TargettingCount == 0)
			{
				BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadTargetted(this, entry.Instigator);
			}
			++entry.TargettingCount;
		}
		// -----------------
		// 標的解除の際に呼ばれるコールバック
		public void EventPawnUntargetted(BattlePawn untargetted, BattlePawn instigator)
		{
			if (untargetted.OwnerSquad != this)
			{
				return;
			}
			
			SquadDamageInfo entry = GetSquadDamageInfoEntry(instigator.OwnerSquad);
			
			// Mirrors EventPawnTargetted; reaching 0 raises EventSquadUntargetted for that
			// attacking squad.
			--entry.TargettingCount;
			if (entry.TargettingCount == 0)
			{
				BattleSceneSingletonBase<BattleEventHandler>.Instance.EventSquadUntargetted(this, entry.Instigator);
			}
		}
		
		
		// -----------------
		// 	IBattleCharaインターフェイスを取得
		public IBattleChara GetThisBattleChara ()
		{
			// Null without BattleGameInfo; otherwise looks the interface up by SquadIndex and
			// side.
			if (null == BattleSceneSingletonBase<BattleGameInfo>.Instance) {
				return null;
			}
			var side = this.GetThisSide ();
			return BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.GetCharaIF (this.SquadIndex, side);
		}

		// -----------------
		// 敵が味方かを取得
		public Side GetThisSide()
		{
			// Friends map to side A, enemies to side B.
			Side side = this.IsFriend ? global::Landetix.Model.Battle.Side.A 
									  : global::Landetix.Model.Battle.Side.B;
			return side;
		}

		// -----------------
		// 職種を取得
		public PawnAttribute GetPawnAttribute()
		{
			// The first ordinary pawn's attribute stands for the squad; INVALID when there are no
			// pawns.
			if (Pawns.Count > 0)
			{
				return Pawns[0].GetPawnAttribute();
			}
			return PawnAttribute.INVALID;
		}

		// -----------------
		// 職種によって移動しながら攻撃するかを取得
		public bool IsMoveAttackingPawnAttribute
		{
			get
			{
				bool bMovable = false;
				PawnAttribute pawnAttr = GetPawnAttribute();
				// Lancer and Rider move while attacking; any other value, INVALID included, gives
				// false.
				switch (pawnAttr)
				{
				case PawnAttribute.Lancer:
				case PawnAttribute.Rider:
					bMovable = true;
					break;
				}
				return bMovable;
			}
		}


		// ------------------------------------
		// 情報を取得
		
		public bool IsSquadDoingSomething()
		{
			// Busy while deploying or while the general or any pawn reports doing something.
			if (isDeploying) return true;
			if (generalPawn != null && generalPawn.IsDoingSomething()) return true;
			if (IsPawnsDoingSomething()) return true;
			return false;
		}
		
		public bool IsPawnsDoingSomething()
		{
			foreach (BattlePawn pawn in pawns)
			{
				if (pawn.IsDoingSomething()) return true;
			}
			return false;
		}
		
		public bool IsAttacking()
		{
			if (generalPawn != null && generalPawn.IsAttacking()) return true;
			
			foreach (BattlePawn pawn in pawns)
			{
				if (pawn.IsAttacking()) return true;
			}
			return false;
		}
		
		public bool IsWaitingForTakenDamage()
		{
			// True while any instigator's entry has Count 0, a state TakeDamageAndMarkupPawns sets
			// and CleanUp clears.
			foreach (SquadDamageInfo damageInfo in squadDamageInfos)
			{
				if (damageInfo.Count == 0) return true;
			}
			return false;
		}
		
		public bool IsCompletelyDestroyed()
		{
			// Uses actual death only, so marked pawns still count as alive; a squad with no
			// general and no pawns counts as destroyed.
			if (generalPawn != null && !generalPawn.IsDead()) return false;
			
			foreach (BattlePawn pawn in pawns)
			{
				if (!pawn.IsDead()) return false;
			}
			return true;
		}

		public bool TargetNortified
		{
			get
			{
				// True unless some pawn with targets has not yet notified; pawns without targets
				// are ignored.
				bool bNotified = true;
				if (generalPawn != null && generalPawn.Targets.Count > 0 && !generalPawn.TargetNotified)
				{
					bNotified = false;
				}
				foreach (BattlePawn pawn in pawns)
				{
					if (pawn.Targets.Count > 0 && !pawn.TargetNotified)
					{
						bNotified = false;
						break;
					}
				}
				return bNotified;
			}

		}

		public bool HasHates()
		{
			if (generalPawn != null && generalPawn.Hates.Count > 0) return true;
			foreach (BattlePawn pawn in pawns)
			{
				if (pawn.Hates.Count > 0) return true;
			}
			return false;
		}
		
		public bool IsInvokingSkill()
		{
			// Only the general's current state is checked.
			return (generalPawn != null && generalPawn.StateMachine.CurrentState.IsA<BattlePawnStateInvokeSkill>());
		}
		
		public bool IsInvokingSuperSkill()
		{
			// False without a general, outside the skill state or without a skill action instance;
			// otherwise the super-skill flag of that instance's squad action info.
			if (generalPawn == null)
			{
				return false;
			}
			BattlePawnStateInvokeSkill state = generalPawn.StateMachine.CurrentState as BattlePawnStateInvokeSkill;
			if (state == null)
			{
				return false;
			}
			if (state.SkillActionInstance == null)
			{
				Debug.LogInfo("skill action instance is null");
				return false;
			}
			return state.SkillActionInstance.squadActionInfo.IsSuperSkill;
		}
		
		public bool IsAttackingTargetMultipleSquad()
		{
			// Gathers distinct owner squads over the targets of the general and every pawn; true
			// when more than one.
			List<BattleSquad> squeadList = new List<BattleSquad>();
			if (generalPawn != null && generalPawn.Targets.Count > 0)
			{
				foreach (BattlePawn pawn in generalPawn.Targets)
				{
					if (!squeadList.Contains(pawn.OwnerSquad))
						squeadList.Add (pawn.OwnerSquad);
				}
			}
			foreach (BattlePawn pawn in pawns)
			{
				foreach (BattlePawn targetPawn in pawn.Targets)
				{
					if (!squeadList.Contains(targetPawn.OwnerSquad))
						squeadList.Add (targetPawn.OwnerSquad);
				}
			}

			return squeadList.Count > 1;
		}
		
		public Vector3 BaryCenter
		{
			get
			{
				// Mean of the spawn-point positions, or the squad's own position when there are
				// none.
				Vector3 pos	= new Vector3();
				int count	= 0;
				foreach (GameObject spawnPoint in spawnPoints)
				{
					pos += spawnPoint.transform.position;
					++count;
				}
				if (count > 0)
				{
					pos /= count;
				}
				else
				{
					pos = transform.position;
				}
				return pos;
			}
		}
		
		public Vector3 BaryCenterInPawns
		{
			get
			{
				// Mean position of the living general and pawns, marked ones included, or the
				// squad's own position when none live.
				Vector3 pos	= new Vector3();
				int count	= 0;
				if (generalPawn != null && !generalPawn.IsDead())
				{
					pos += generalPawn.transform.position;
					++count;
				}
				foreach (BattlePawn pawn in pawns)
				{
					if (!pawn.IsDead())
					{
						pos += pawn.transform.position;
						++count;
					}
				}
				if (count > 0)
				{
					pos /= count;
				}
				else
				{
					pos = transform.position;
				}
				return pos;
			}
		}
		
		// -----------------
		// 残兵力％からそれに合うpawnの数を算出
		public int GetPawnCountToBeSet(float inUnitLifePct)
		{
			// Clamps to 0..1 and rounds up, so any positive life keeps at least one pawn: 10 slots
			// at 1% give ceil(0.1) = 1, and 0 gives 0.
			inUnitLifePct = Mathf.Clamp(inUnitLifePct, 0f, 1f);
			return (int)Mathf.Ceil(PawnCountMax * inUnitLifePct);
		}
		
		// -----------------
		// 配列をシャッフル
		private void Shuffle(ref int[] suffled)
		{
			// Swaps in place for each index from 1 upward with an index from Random.Range(0,
			// numLen-1), whose integer form excludes the upper bound; arrays of 0 or 1 element are
			// left unchanged.
			int numLen = suffled.Length;
			for (int i = 1; i < numLen; i++)
			{
				int rndidx = UnityEngine.Random.Range(0, numLen-1);

				int tmp = suffled[i];
				suffled[i] = suffled[rndidx];
				suffled[rndidx] = tmp;
			}
		}
	}
}
