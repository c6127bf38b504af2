/*
 * Builds and runs the scene view for a war field model. The Initialize coroutine sets up the UI
 * root, works out the camera, terrain and stage layout from fixed proportions, and creates the
 * background, cut scene player and character talk. It then adds an AreaController per area and a
 * UnitController per placed unit, registers a command builder for each dispatched CommandType, and
 * starts periodic unit alignment. Lookups, the ForEach helpers and the appear routines need
 * Initialize to have finished. The appear routines start child coroutines and count their
 * callbacks, yielding each frame until every pending count has settled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TeldaRel;
using static TeldaRel.CameraController;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.CutScene.Controller;
using Landetix.GameComponent.Tutorial;
using Landetix.GameComponent.WarField.Command;
using Landetix.GameComponent.WarField.Command.AreaCommand;
using Landetix.GameComponent.WarField.Command.CutSceneQueueCommand;
using Landetix.GameComponent.WarField.Command.PlayerCommand;
using Landetix.GameComponent.WarField.Command.UnitCommand;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Character;
using Landetix.GameComponent.WarField.Model.Command;
using Landetix.Library.Resource;
using Landetix.Model.CutScene;
using AreaSetController = Landetix.GameComponent.NPCWarField.Controller.AreaSetController;

namespace Landetix.GameComponent.WarField.Controller
{
	/// <summary>
	/// Initialize must finish before any lookup, ForEach or appear method is called, because the
	/// controller maps are only created while the stage is set up.
	/// </summary>
	public class WarFieldController : GameBehaviour
	{
		/// <summary>
		/// Loaded on first use in InitializeCutScene and reused after that.
		/// </summary>
		private GameObject cutScenePrefab;
		
		private Camera projectionTextureCamera;
		
		private GameObject stage;
		
		private GameObject uiRoot;
		
		private GameObject areaTypeIconRoot;
		
		private GameObject unitStatusRoot;
		
		private UICamera uiCamera;
		
		private GameObject areaPrefab;
		
		private GameObject projectionAreaPrefab;
		
		/// <summary>
		/// Maps area types 1 and 2 to the Castle prefab and type 3 to the Fort prefab. Areas of any
		/// other type get no model and no type icon.
		/// </summary>
		private Dictionary<uint, GameObject> areaTypePrefabByAreaType;
		
		private GameObject areaTypeIconPrefab;
		
		private GameObject unitStatusIconPrefab;
		
		private BackgroundMeshController backgroundMeshController;
		
		/// <summary>
		/// Keyed by area ID. Add throws on a repeated ID, so every area ID must be unique.
		/// </summary>
		private Dictionary<uint, AreaController> areaControllerMap;
		
		private Dictionary<IUnit, UnitController> unitControllerMap;
		
		/// <summary>
		/// Keyed first by side and then by unit ID, so the same unit ID may appear on different
		/// sides but not twice on one side.
		/// </summary>
		private Dictionary<uint, Dictionary<byte, UnitController>> unitControllerBySideAndUnitID;
		
		private CutSceneController cutSceneController;
		
		private SkipCutSceneButtonController skipCutSceneButtonController;
		
		/// <summary>
		/// True while an alignment loop is running. Only UpdateUnitAlignment sets it to true.
		/// </summary>
		private bool aligningUnits;
		
		private Vector3 cameraPosition;
		
		private Quaternion cameraRotation;
		
		/// <summary>
		/// Size of the stage plane that stage UVs are scaled by. Set to the 10 x 18 stage size.
		/// </summary>
		private Vector2 objectPlaneSize;
		
		private Vector3 stagePosition;
		
		private Vector3 terrainPosition;
		
		private Vector2 terrainTextureSize;
		
		private Vector2 validTerrainTextureSize;
		
		/// <summary>
		/// Used to enlarge both InitialCameraSize and the terrain scale, so the terrain still
		/// covers the view when the camera is zoomed out to the initial size.
		/// </summary>
		private float initialCameraSizeRate = 1.2f;
		
		/// <summary>
		/// Starts with an empty delegate, so OnDestroy can invoke it even when nothing has
		/// subscribed.
		/// </summary>
		private event System.Action destroy = delegate
		{
		};
		
		/// <summary>
		/// The main camera's orthographic size, read back after the base size is handed to the
		/// camera controllers.
		/// </summary>
		public float CameraSize
		{
			get;
			private set;
		}
		
		public float InitialCameraSize
		{
			get;
			private set;
		}
		
		public BoxCollider TerrainCollider
		{
			get;
			private set;
		}
		
		public IWarField WarField
		{
			get;
			private set;
		}
		
		public UIRootController UIRootController
		{
			get;
			private set;
		}
		
		public AreaSetController AreaSetController
		{
			get;
			private set;
		}
		
		public UnitSetController UnitSetController
		{
			get;
			private set;
		}
		
		public IResourceCache ResourceCache
		{
			get;
			private set;
		}
		
		public Vector3 TerrainScale
		{
			get;
			private set;
		}
		
		/// <summary>
		/// Stage width times the valid region rate divided by the most areas in a row: 10 x 0.8 / 5
		/// = 1.6.
		/// </summary>
		public float DiagonalSizeOfArea
		{
			get;
			private set;
		}
		
		public bool IsAligningUnits
		{
			get
			{
				return this.aligningUnits;
			}
		}
		
		private void OnDestroy()
		{
			this.destroy();
		}
		
		/// <summary>
		/// A second call while a loop is running returns at once, because of the guard in
		/// UpdateUnitAlignment.
		/// </summary>
		public void StartUnitAlignment()
		{
			base.StartCoroutine(this.UpdateUnitAlignment());
		}
		
		/// <summary>
		/// Clearing the flag does not interrupt the current wait. The loop ends only after its 2
		/// second wait, once it sees the flag is false.
		/// </summary>
		public void StopUnitAlignment()
		{
			this.aligningUnits = false;
		}
		
		/// <summary>
		/// Asks the model to update its unit alignment index every 2 seconds for as long as
		/// aligningUnits stays true.
		/// </summary>
		private IEnumerator UpdateUnitAlignment()
		{
			if (this.aligningUnits)
			{
				yield break;
			}
			this.aligningUnits = true;
			while (this.aligningUnits)
			{
				this.WarField.UpdateUnitAlignmentIndex();
				yield return new WaitForSeconds(2f);
			}
			yield break;
		}
		
		/// <summary>
		/// The order of setup matters. The screen comes first so UIRootController exists, the
		/// geometry comes before the background that uses it, and the background comes before the
		/// areas, which need its collision. Areas come before units, and commands are registered
		/// last so they only ever see a finished stage.
		/// </summary>
		public IEnumerator Initialize(IWarField warField, IResourceCache resourceCache, Scenes sceneAfterBattle = Scenes.WarField)
		{
			this.WarField = warField;
			this.ResourceCache = resourceCache;
			this.stage = base.GetComponentInChildren<StageController>().gameObject;
			this.uiRoot = base.GetComponentInChildren<UIRoot>().gameObject;
			this.uiCamera = this.uiRoot.GetComponentInChildren<UICamera>();
			// Wait for the UI root and back key handling before touching the cameras.
			yield return base.StartCoroutine(this.InitializeScreen());
			Vector3 eulerCameraRotation = new Vector3(35f, 0f, 0f);
			this.cameraPosition = new Vector3(0f, 20f, 0f);
			this.cameraRotation = Quaternion.Euler(eulerCameraRotation);
			this.initialCameraSizeRate = 1.2f;
			Vector2 stageSize = new Vector2(10f, 18f);
			Vector2 validStageRegionRate = new Vector2(0.8f, 0.8f);
			int maxHorizontalAreaNum = 5;
			float terrainWidthRate = 0.867f;
			float stageDepthAdjustmentRate = 1.02f;
			this.terrainTextureSize = new Vector2(1024f, 1024f);
			this.validTerrainTextureSize = new Vector2(1024f, 1024f);
			Vector2 baseTerreinScreenSize = new Vector2(640f, 1136f);
			float terrainWidth = stageSize.x * terrainWidthRate;
			// Converts 35 degrees to radians, giving sin(35°) ≈ 0.574. The ground depth is
			// shortened by this factor on screen, so the terrain depth is divided by it to fill
			// the screen.
			float depthCompressionRate = Mathf.Sin(0.0174532924f * eulerCameraRotation.x);
			// Terrain depth comes from the width and the base screen aspect. Traced: 10 x 0.867 =
			// 8.67 wide, times 1136/640 = 15.39, divided by 0.574 gives about 26.8.
			float terrainDepth = terrainWidth * (baseTerreinScreenSize.y / baseTerreinScreenSize.x) * (1f / depthCompressionRate);
			// Distance along Z at which the camera's centre ray meets the ground: 20 / tan(35°) ≈
			// 28.6. The stage is then placed 2% further, at about 29.1.
			float terrainPosZ = this.cameraPosition.y / Mathf.Tan(0.0174532924f * eulerCameraRotation.x);
			float stagePosZ = terrainPosZ * stageDepthAdjustmentRate;
			float cameraSizeAdjustment = ScreenSetting.BaseHeight / baseTerreinScreenSize.y;
			// Half of the on-screen terrain height (15.39 x 0.5 ≈ 7.69), scaled by the ratio of
			// ScreenSetting.BaseHeight to 1136. If BaseHeight were 1136, the size would be about
			// 7.69.
			float cameraSize = terrainDepth * depthCompressionRate * 0.5f * cameraSizeAdjustment;
			CameraController cameraController = Camera.main.GetComponent<CameraController>();
			Camera terrainCamera = base.transform.FindChild("TerrainCamera").GetComponent<Camera>();
			CameraController terrainCameraController = terrainCamera.GetComponent<CameraController>();
			// Both cameras get the same base size so the terrain camera's view lines up with the
			// main camera.
			cameraController.BaseOrthoGraphicSize = cameraSize;
			terrainCameraController.BaseOrthoGraphicSize = cameraSize;
			this.CameraSize = Camera.main.orthographicSize;
			this.InitialCameraSize = this.CameraSize * this.initialCameraSizeRate;
			this.stagePosition = new Vector3(0f, 0f, stagePosZ);
			this.objectPlaneSize = new Vector2(stageSize.x, stageSize.y);
			this.terrainPosition = new Vector3(0f, 0f, terrainPosZ);
			// Traced: (8.67 x 1.2, 0.1, 26.8 x 1.2) ≈ (10.4, 0.1, 32.2). The Y scale is kept thin
			// because the terrain is a flat plane.
			this.TerrainScale = new Vector3(terrainWidth * this.initialCameraSizeRate, 0.1f, terrainDepth * this.initialCameraSizeRate);
			this.DiagonalSizeOfArea = stageSize.x * validStageRegionRate.x / (float)maxHorizontalAreaNum;
			Camera.main.transform.position = this.cameraPosition;
			Camera.main.transform.rotation = this.cameraRotation;
			Camera.main.orthographicSize = this.CameraSize;
			terrainCamera.transform.position = this.cameraPosition;
			terrainCamera.transform.rotation = this.cameraRotation;
			terrainCamera.orthographicSize = this.CameraSize;
			this.stage.transform.rotation = Quaternion.identity;
			this.stage.transform.position = this.stagePosition;
			this.InitializeBackground();
			this.InitializeCutScene();
			this.InitializeCharacterTalk();
			yield return base.StartCoroutine(this.InitializeStage());
			this.InitializeCommand(sceneAfterBattle);
			this.StartUnitAlignment();
			yield break;
		}
		
		/// <summary>
		/// Each builder runs when the dispatcher raises its CommandType. Battle uses its own
		/// builder so the scene to load after the battle reaches the command.
		/// </summary>
		private void InitializeCommand(Scenes sceneAfterBattle)
		{
			CommandDispatcher commandDispatcher = this.WarField.CommandDispatcher;
			commandDispatcher.RegisterCommand(CommandType.FatalError, this.MakeCommandBuilder(typeof(FatalErrorCommand)));
			commandDispatcher.RegisterCommand(CommandType.BeginMain, this.MakeCommandBuilder(typeof(BeginMainCommand)));
			commandDispatcher.RegisterCommand(CommandType.Finalized, this.MakeCommandBuilder(typeof(FinalizedCommand)));
			commandDispatcher.RegisterCommand(CommandType.BeginRound, this.MakeCommandBuilder(typeof(BeginRoundCommand)));
			commandDispatcher.RegisterCommand(CommandType.EndRound, this.MakeCommandBuilder(typeof(EndRoundCommand)));
			commandDispatcher.RegisterCommand(CommandType.BeginTurn, this.MakeCommandBuilder(typeof(BeginTurnCommand)));
			commandDispatcher.RegisterCommand(CommandType.BeginUnitAction, this.MakeCommandBuilder(typeof(BeginUnitActionCommand)));
			commandDispatcher.RegisterCommand(CommandType.EndUnitAction, this.MakeCommandBuilder(typeof(EndUnitActionCommand)));
			commandDispatcher.RegisterCommand(CommandType.BeginBattle, this.MakeCommandBuilder(typeof(BeginBattleCommand)));
			commandDispatcher.RegisterCommand(CommandType.Battle, this.MakeBattleCommandBuilder(sceneAfterBattle));
			commandDispatcher.RegisterCommand(CommandType.EndBattle, this.MakeCommandBuilder(typeof(EndBattleCommand)));
			commandDispatcher.RegisterCommand(CommandType.UnitMovingStarted, this.MakeCommandBuilder(typeof(UnitMovingStartedCommand)));
			commandDispatcher.RegisterCommand(CommandType.SerialBattleChoiceRaised, this.MakeCommandBuilder(typeof(SerialBattleChoiceRaisedCommand)));
			commandDispatcher.RegisterCommand(CommandType.ChangingCurrentUnit, this.MakeCommandBuilder(typeof(ChangingCurrentUnitCommand)));
			commandDispatcher.RegisterCommand(CommandType.RestartUnitAction, this.MakeCommandBuilder(typeof(RestartUnitActionCommand)));
			commandDispatcher.RegisterCommand(CommandType.AlignUnits, this.MakeCommandBuilder(typeof(AlignUnitsCommand)));
			commandDispatcher.RegisterCommand(CommandType.WinOrLoseBattle, this.MakeCommandBuilder(typeof(WinOrLoseBattleCommand)));
			commandDispatcher.RegisterCommand(CommandType.SpawningReinforcementUnit, this.MakeCommandBuilder(typeof(SpawningReinforcementUnitCommand)));
			commandDispatcher.RegisterCommand(CommandType.SelectSkill, this.MakeCommandBuilder(typeof(SelectSkillCommand)));
			commandDispatcher.RegisterCommand(CommandType.CancelSkill, this.MakeCommandBuilder(typeof(CancelSkillCommand)));
			commandDispatcher.RegisterCommand(CommandType.InvokeSkill, this.MakeCommandBuilder(typeof(InvokeSkillCommand)));
			commandDispatcher.RegisterCommand(CommandType.StartAuto, this.MakeCommandBuilder(typeof(StartAutoCommand)));
			commandDispatcher.RegisterCommand(CommandType.StopAuto, this.MakeCommandBuilder(typeof(StopAutoCommand)));
			commandDispatcher.RegisterCommand(CommandType.EndLastRound, this.MakeCommandBuilder(typeof(EndLastRoundCommand)));
			commandDispatcher.RegisterCommand(CommandType.ExtendRound, this.MakeCommandBuilder(typeof(ExtendRoundCommand)));
			commandDispatcher.RegisterCommand(CommandType.ArriveArea, this.MakeCommandBuilder(typeof(ArriveAreaCommand)));
			commandDispatcher.RegisterCommand(CommandType.OccupyArea, this.MakeCommandBuilder(typeof(OccupyAreaCommand)));
			commandDispatcher.RegisterCommand(CommandType.RecoverLife, this.MakeCommandBuilder(typeof(RecoverLifeCommand)));
			commandDispatcher.RegisterCommand(CommandType.RecoverEmptyLife, this.MakeCommandBuilder(typeof(RecoverEmptyLifeCommand)));
			commandDispatcher.RegisterCommand(CommandType.SkillEffectExpired, this.MakeCommandBuilder(typeof(SkillEffectExpiredCommand)));
			commandDispatcher.RegisterCommand(CommandType.UnitDisappeared, this.MakeCommandBuilder(typeof(UnitDisappearedCommand)));
			commandDispatcher.RegisterCommand(CommandType.TurnOnSpecialArea, this.MakeCommandBuilder(typeof(TurnOnSpecialAreaCommand)));
			commandDispatcher.RegisterCommand(CommandType.TurnOffSpecialArea, this.MakeCommandBuilder(typeof(TurnOffSpecialAreaCommand)));
			commandDispatcher.RegisterCommand(CommandType.StaySpecialArea, this.MakeCommandBuilder(typeof(StaySpecialAreaCommand)));
			commandDispatcher.RegisterCommand(CommandType.PlayCutScene, this.MakeCommandBuilder(typeof(PlayCutSceneCommand)));
		}
		
		/// <summary>
		/// Each call creates a new GameObject named after the type, places it under the dispatcher,
		/// and adds the type as a component. The type must implement IControllerCommand, or the
		/// cast gives null and Initialize throws.
		/// </summary>
		private Func<ModelBase, ICommand> MakeCommandBuilder(Type type)
		{
			return (ModelBase subject) =>
			{
				GameObject commandGameObject = new GameObject(type.Name);
				commandGameObject.transform.parent = this.WarField.CommandDispatcher.gameObject.transform;
				IControllerCommand controllerCommand = commandGameObject.AddComponent(type) as IControllerCommand;
				controllerCommand.Initialize(this, subject);
				return controllerCommand;
			};
		}
		
		/// <summary>
		/// Captures sceneAfterBattle and sets it before Initialize, so the command has it from the
		/// start.
		/// </summary>
		private Func<ModelBase, ICommand> MakeBattleCommandBuilder(Scenes sceneAfterBattle)
		{
			return (ModelBase subject) =>
			{
				GameObject gameObject = new GameObject(typeof(BattleCommand).Name);
				gameObject.transform.parent = this.WarField.CommandDispatcher.gameObject.transform;
				BattleCommand battleCommand = gameObject.AddComponent<BattleCommand>();
				battleCommand.SceneAfterBattle = sceneAfterBattle;
				battleCommand.Initialize(this, subject);
				return battleCommand;
			};
		}
		
		/// <summary>
		/// The fade is set up first. The back key acceptor is given the UIRootController only after
		/// the root's own initialization has finished.
		/// </summary>
		private IEnumerator InitializeScreen()
		{
			SceneFadeController sceneFadeContoller = base.GetComponentInChildren<SceneFadeController>();
			sceneFadeContoller.Initialize(1f);
			this.UIRootController = this.uiRoot.GetComponent<UIRootController>();
			yield return base.StartCoroutine(this.UIRootController.Initialize(this));
			WarFieldBackKeyAcceptor warFieldBackKeyAcceptor = base.GetComponent<WarFieldBackKeyAcceptor>();
			warFieldBackKeyAcceptor.Initialize(this.WarField, this.UIRootController);
			yield break;
		}
		
		/// <summary>
		/// Gives the cloud animation a texture loader. It reads from the shared
		/// CachedResourceManager cache, not from this controller's ResourceCache.
		/// </summary>
		private Texture GetCloudTexture(string path)
		{
			return CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(path);
		}
		
		/// <summary>
		/// The weather prefab is picked by the name of the Weather value. It is parented to the
		/// main camera with zero local offset, so it follows the camera.
		/// </summary>
		private void InitializeBackground()
		{
			string weatherPrefabPath = string.Format("Prefabs/WarField/Weather/Weather{0}", this.WarField.Weather.ToString());
			GameObject weatherPrefab = ParticlePrefabManager.LoadPrefab(weatherPrefabPath);
			GameObject weatherObj = UnityEngine.Object.Instantiate<GameObject>(weatherPrefab);
			weatherObj.transform.parent = Camera.main.transform;
			weatherObj.transform.localPosition = Vector3.zero;
			weatherObj.transform.localRotation = Quaternion.identity;
			weatherObj.GetComponentInChildren<ParticleWarFieldCloudAnimation>().Initialize(new Func<string, Texture>(this.GetCloudTexture));
			long startTime = DateUtil.UnixTime();
			long elapsedTime = DateUtil.UnixTime() - startTime;
			this.WarField.AppendDebugString(elapsedTime.ToString());
			elapsedTime = DateUtil.UnixTime() - startTime - elapsedTime;
			this.WarField.AppendDebugString(elapsedTime.ToString());
			// Textures are loaded through the cache given to Initialize. Their path is built from
			// the terrain ID.
			Texture texture = this.ResourceCache.GetResource<Texture>(this.GetTerrainTexturePath(this.WarField.TerrainID));
			this.backgroundMeshController = base.GetComponentInChildren<BackgroundMeshController>();
			// Relies on terrainPosition and TerrainScale, so it must run after the geometry in
			// Initialize.
			this.backgroundMeshController.Initialize(this.terrainPosition, this.TerrainScale, texture, this.terrainTextureSize, this.validTerrainTextureSize);
		}
		
		private string GetTerrainTexturePath(uint terrainID)
		{
			return string.Format("Textures/WarField/Map/{0}.png", terrainID.ToString());
		}
		
		/// <summary>
		/// Areas are created before units.
		/// </summary>
		private IEnumerator InitializeStage()
		{
			yield return base.StartCoroutine(this.InitializeAreas());
			yield return base.StartCoroutine(this.InitializeUnits());
			yield break;
		}
		
		/// <summary>
		/// Collision is created here, before any area is placed. The resulting collider is exposed
		/// as TerrainCollider.
		/// </summary>
		private IEnumerator InitializeAreas()
		{
			this.AreaSetController = this.stage.GetComponent<AreaSetController>();
			this.areaControllerMap = new Dictionary<uint, AreaController>();
			List<IArea> areas = this.WarField.Areas;
			this.areaTypeIconRoot = this.uiRoot.transform.Find("AreaTypeIconRoot").gameObject;
			this.projectionAreaPrefab = Resources.Load<GameObject>("Prefabs/WarField/AreaBody");
			this.areaTypeIconPrefab = Resources.Load<GameObject>("Prefabs/WarField/AreaTypeIcon");
			this.areaTypePrefabByAreaType = new Dictionary<uint, GameObject>
			{
				{
					1u,
					Resources.Load<GameObject>("Prefabs/WarField/AreaTypeModel/Castle")
				},
				{
					2u,
					Resources.Load<GameObject>("Prefabs/WarField/AreaTypeModel/Castle")
				},
				{
					3u,
					Resources.Load<GameObject>("Prefabs/WarField/AreaTypeModel/Fort")
				}
			};
			long start = DateUtil.UnixTime();
			this.backgroundMeshController.InitializeCollision();
			long elapsed = DateUtil.UnixTime() - start;
			this.WarField.AppendDebugString(elapsed.ToString());
			this.TerrainCollider = this.backgroundMeshController.TerrainCollider;
			int areaDepth = 0;
			// Depth follows list order: the first area gets 0, the next 1, and so on.
			areas.ForEach(delegate(IArea area)
			{
				this.InitializeArea(area, areaDepth);
				areaDepth++;
			});
			// Routes are set up in a second pass, so every area controller is already in the map
			// when any route is built.
			this.ForEachAreaController(delegate(AreaController ac)
			{
				ac.InitializeRoutes(this);
			});
			yield break;
		}
		
		/// <summary>
		/// Places the model's area object at its stage UV and adds a projection body turned 45°
		/// about Y. It adds a type model and an icon only when the area type has a prefab. The icon
		/// sits under the UI icon root, not under the area.
		/// </summary>
		private AreaController InitializeArea(IArea area, int areaDepth)
		{
			var areaObj = area.GetGameObject();
			areaObj.transform.position = CalcAreaWorldPosition(area);
			areaObj.transform.localScale = Vector3.one;
			areaObj.transform.localRotation = Quaternion.identity;

			var projectionAreaObj = UnityEngine.Object.Instantiate<GameObject>(this.projectionAreaPrefab);
			projectionAreaObj.name = string.Format("Area_{0}", area.ID.ToString());
			projectionAreaObj.transform.parent = areaObj.transform;
			projectionAreaObj.transform.localPosition = Vector3.zero;
			projectionAreaObj.transform.localRotation = Quaternion.Euler(0f, 45f, 0f);

			GameObject areaTypeIconObj = null;

			// For types without a prefab, areaTypeIconObj stays null and the AreaController
			// receives null.
			var areaTypePrefab = this.areaTypePrefabByAreaType.ContainsKey(area.AreaType) ? this.areaTypePrefabByAreaType[area.AreaType] : null;
			if (areaTypePrefab != null)
			{
				var areaTypeObj = UnityEngine.Object.Instantiate<GameObject>(areaTypePrefab);
				areaTypeObj.name = string.Format("AreaTypeModel");
				areaTypeObj.transform.parent = areaObj.transform;
				areaTypeObj.transform.localPosition = Vector3.zero;
				areaTypeObj.transform.localScale = Vector3.one;
				areaTypeObj.transform.localRotation = Quaternion.identity;

				areaTypeIconObj = UnityEngine.Object.Instantiate<GameObject>(this.areaTypeIconPrefab);
				areaTypeIconObj.name = string.Format("AreaType_{0}", area.ID.ToString());
				areaTypeIconObj.transform.parent = this.areaTypeIconRoot.transform;
			}

			AreaController areaController = areaObj.AddComponent<AreaController>();
			areaController.Initialize(area, areaTypeIconObj, projectionAreaObj, areaDepth, this);
			this.areaControllerMap.Add(area.ID, areaController);
			return areaController;
		}
		
		/// <summary>
		/// Only units that already have a current area are spawned. Spawning only initializes, so
		/// each callback runs during StartCoroutine and the count is normally zero before the wait
		/// loop. With no such units the loop is skipped.
		/// </summary>
		private IEnumerator InitializeUnits()
		{
			this.UnitSetController = this.stage.GetComponent<UnitSetController>();
			this.unitStatusRoot = this.uiRoot.transform.Find("UnitStatusRoot").gameObject;
			this.unitControllerMap = new Dictionary<IUnit, UnitController>();
			this.unitControllerBySideAndUnitID = new Dictionary<uint, Dictionary<byte, UnitController>>();
			this.unitStatusIconPrefab = Resources.Load<GameObject>("Prefabs/WarField/UnitStatusIcon");
			int spawnCount = 0;
			foreach (IPlayer player in this.WarField.Players)
			{
				foreach (IUnit unit in player.Deck.Units)
				{
					if (unit.CurrentArea != null)
					{
						spawnCount++;
						base.StartCoroutine(this.SpawnUnit(unit, true, delegate
						{
							spawnCount--;
						}));
					}
				}
			}
			while (spawnCount > 0)
			{
				yield return null;
			}
			yield break;
		}
		
		private void InitializeCharacterTalk()
		{
			CharacterTalk characterTalk = base.gameObject.GetComponent<CharacterTalk>();
			BackgroundCharacterTalkController backgroundCharacterTalkController = base.gameObject.AddComponent<BackgroundCharacterTalkController>();
			backgroundCharacterTalkController.Initialize(characterTalk);
		}
		
		/// <summary>
		/// Shows the map in waves starting from one area. Each wave starts Appear on its areas,
		/// waits 0.05 s, then shows the routes found in that wave, waits 0.1 s, and moves on to the
		/// areas those routes lead to. Only areas reachable through routes from the start are shown
		/// this way. After all appear callbacks arrive, ApplySideRoutine runs on every area at
		/// once, and the callback fires when all are done.
		/// </summary>
		public IEnumerator AppearAreas(System.Action callback)
		{
			uint minAreaID = uint.MaxValue;
			uint homeAreaID = 0u;
			this.ForEachAreaController(delegate(AreaController ac)
			{
				if (minAreaID > ac.Area.ID)
				{
					minAreaID = ac.Area.ID;
				}
				if (ac.Area.AreaType == 1u)
				{
					homeAreaID = ac.Area.ID;
				}
			});
			// Starts from the last area of type 1 met in the map. If there is none, it starts from
			// the smallest area ID. With no areas at all, looking up uint.MaxValue throws.
			uint currentAreaID = (homeAreaID <= 0u) ? minAreaID : homeAreaID;
			List<AreaController> currentAreaControllers = new List<AreaController>
			{
				this.GetAreaControllerByAreaID(currentAreaID)
			};
			HashSet<AreaController> areaControllerSet = new HashSet<AreaController>();
			HashSet<RouteController> routeControllerSet = new HashSet<RouteController>();
			int appearingAreaCount = 0;
			int appearedAreaCount = 0;
			int appearingRouteCount = 0;
			int appearedRouteCount = 0;
			while (currentAreaControllers.Count > 0)
			{
				List<AreaController> nextAreaControllers = new List<AreaController>();
				List<RouteController> appearRouteControllers = new List<RouteController>();
				foreach (AreaController ac in currentAreaControllers)
				{
					areaControllerSet.Add(ac);
					appearingAreaCount++;
					base.StartCoroutine(ac.Appear(delegate
					{
						appearedAreaCount++;
					}));
					List<RouteController> routeControllers = ac.GetConnectedRouteControllers();
					foreach (RouteController rc in routeControllers)
					{
						// A route shared by two areas is handled once, so its Appear starts only
						// once.
						if (!routeControllerSet.Contains(rc))
						{
							routeControllerSet.Add(rc);
							appearRouteControllers.Add(rc);
							if (!areaControllerSet.Contains(rc.SourceAreaController))
							{
								nextAreaControllers.Add(rc.SourceAreaController);
							}
							if (!areaControllerSet.Contains(rc.DestinationAreaController))
							{
								nextAreaControllers.Add(rc.DestinationAreaController);
							}
						}
					}
				}
				yield return new WaitForSeconds(0.05f);
				if (appearRouteControllers.Count > 0)
				{
					foreach (RouteController rc2 in appearRouteControllers)
					{
						appearingRouteCount++;
						base.StartCoroutine(rc2.Appear(delegate
						{
							appearedRouteCount++;
						}));
					}
					yield return new WaitForSeconds(0.1f);
				}
				currentAreaControllers = nextAreaControllers;
			}
			// Waits until every started appear callback has arrived before the side effects begin.
			while (appearedAreaCount < appearingAreaCount || appearedRouteCount < appearingRouteCount)
			{
				yield return null;
			}
			int playingOccupationEffectCount = 0;
			foreach (KeyValuePair<uint, AreaController> areaIDAndController in this.areaControllerMap)
			{
				playingOccupationEffectCount++;
				base.StartCoroutine(areaIDAndController.Value.ApplySideRoutine(delegate
				{
					playingOccupationEffectCount--;
				}));
			}
			while (playingOccupationEffectCount > 0)
			{
				yield return null;
			}
			if (callback != null)
			{
				callback();
			}
			yield break;
		}
		
		/// <summary>
		/// Does the same work as AppearAreas without waves or delays. Every area in the map appears
		/// together with its side routine, including areas no route connects, and every route
		/// appears right after. The callback fires once all counts settle.
		/// </summary>
		public IEnumerator AppearAreasQuickly(System.Action callback)
		{
			HashSet<RouteController> routeControllerSet = new HashSet<RouteController>();
			int appearingAreaCount = 0;
			int appearedAreaCount = 0;
			int playingOccupationEffectCount = 0;
			foreach (KeyValuePair<uint, AreaController> areaIDAndController in this.areaControllerMap)
			{
				AreaController ac = areaIDAndController.Value;
				List<RouteController> routeControllers = ac.GetConnectedRouteControllers();
				foreach (RouteController rc in routeControllers)
				{
					if (!routeControllerSet.Contains(rc))
					{
						routeControllerSet.Add(rc);
					}
				}
				appearingAreaCount++;
				base.StartCoroutine(ac.Appear(delegate
				{
					appearedAreaCount++;
				}));
				playingOccupationEffectCount++;
				base.StartCoroutine(ac.ApplySideRoutine(delegate
				{
					playingOccupationEffectCount--;
				}));
			}
			int appearingRouteCount = 0;
			int appearedRouteCount = 0;
			foreach (RouteController rc2 in routeControllerSet)
			{
				appearingRouteCount++;
				base.StartCoroutine(rc2.Appear(delegate
				{
					appearedRouteCount++;
				}));
			}
			while (appearedAreaCount < appearingAreaCount || appearedRouteCount < appearingRouteCount || playingOccupationEffectCount > 0)
			{
				yield return null;
			}
			if (callback != null)
			{
				callback();
			}
			yield break;
		}
		
		public IEnumerator AppearUnits(System.Action callback)
		{
			return this.AppearUnits(0.1f, callback);
		}
		
		/// <summary>
		/// During the main or ending part of a battle, units in the defending unit's area are left
		/// out. The remaining alive aligned units are grouped per area, and empty groups are
		/// dropped. Each group starts its own chain, with intervalPerArea seconds between groups,
		/// and the callback waits for every group to finish.
		/// </summary>
		public IEnumerator AppearUnits(float intervalPerArea, System.Action callback)
		{
			IArea battleArea = null;
			if (this.WarField.IsMainOfBattle || this.WarField.IsEndingOfBattle)
			{
				battleArea = this.WarField.DefendingUnit.CurrentArea;
			}
			List<List<UnitController>> unitControllersForEachAreas = new List<List<UnitController>>();
			this.ForEachAreaController(delegate(AreaController ac)
			{
				List<UnitController> unitControllersForArea = new List<UnitController>();
				List<IUnit> alignedUnitsAlive = ac.Area.GetAlignedUnitsAlive();
				if (alignedUnitsAlive.Count > 0)
				{
					alignedUnitsAlive.ForEach(delegate(IUnit unit)
					{
						if (unit.CurrentArea != battleArea)
						{
							UnitController unitController = this.GetUnitControllerByUnit(unit);
							unitControllersForArea.Add(unitController);
						}
					});
				}
				if (unitControllersForArea.Count > 0)
				{
					unitControllersForEachAreas.Add(unitControllersForArea);
				}
			});
			int unitsAppearingAreaCount = unitControllersForEachAreas.Count;
			foreach (List<UnitController> unitControllersForArea in unitControllersForEachAreas)
			{
				this.AppearUnits(unitControllersForArea, 0, delegate
				{
					unitsAppearingAreaCount--;
				});
				if (intervalPerArea > 0f)
				{
					yield return new WaitForSeconds(intervalPerArea);
				}
			}
			while (unitsAppearingAreaCount > 0)
			{
				yield return null;
			}
			if (callback != null)
			{
				callback();
			}
			yield break;
		}
		
		/// <summary>
		/// Shows units one after another. After each Appear, status icons are aligned over the
		/// units shown so far. With three units, index 0 aligns [u0], index 1 aligns [u0, u1], and
		/// index 2 aligns [u0, u1, u2]. Index 3 is past the end, so the callback runs. An empty
		/// list calls back at once.
		/// </summary>
		public void AppearUnits(List<UnitController> unitControllers, int appearIndex, System.Action callback)
		{
			if (appearIndex >= unitControllers.Count)
			{
				if (callback != null)
				{
					callback();
				}
				return;
			}
			UnitController uc = unitControllers[appearIndex];
			List<UnitController> appearedUnitControllers = unitControllers.GetRange(0, appearIndex + 1);
			base.StartCoroutine(uc.Appear(delegate
			{
				base.StartCoroutine(uc.AlignStatusIcons(appearedUnitControllers, delegate
				{
					this.AppearUnits(unitControllers, appearIndex + 1, callback);
				}));
			}));
		}
		
		/// <summary>
		/// Throws for an unknown ID, unlike the unit lookups, which return null.
		/// </summary>
		public AreaController GetAreaControllerByAreaID(uint areaID)
		{
			return this.areaControllerMap[areaID];
		}
		
		public UnitController GetUnitControllerByUnit(IUnit unit)
		{
			if (this.unitControllerMap.ContainsKey(unit))
			{
				return this.unitControllerMap[unit];
			}
			return null;
		}
		
		/// <summary>
		/// Returns null if either the side or the unit ID is not registered.
		/// </summary>
		private UnitController GetUnitControllerBySideAndUnitID(uint side, byte unitID)
		{
			if (this.unitControllerBySideAndUnitID.ContainsKey(side))
			{
				Dictionary<byte, UnitController> unitControllerByUnitID = this.unitControllerBySideAndUnitID[side];
				if (unitControllerByUnitID.ContainsKey(unitID))
				{
					return unitControllerByUnitID[unitID];
				}
			}
			return null;
		}
		
		/// <summary>
		/// Registers the controller in both unit maps. Add throws if the same unit, or the same
		/// side and unit ID, is spawned twice. With initializeOnly, the callback runs at once with
		/// no appear animation. Otherwise the callback is handed to Appear.
		/// </summary>
		public IEnumerator SpawnUnit(IUnit unit, bool initializeOnly, System.Action callback)
		{
			GameObject unitObj = unit.GetGameObject();
			GameObject unitStatusIconObj = UnityEngine.Object.Instantiate<GameObject>(this.unitStatusIconPrefab);
			unitStatusIconObj.name = string.Format("Unit_{0}_{1}", unit.Side.ToString(), unit.UnitID.ToString());
			unitStatusIconObj.transform.parent = this.unitStatusRoot.transform;
			UnitController uc = unitObj.AddComponent<UnitController>();
			uc.Initialize(unit, unitStatusIconObj, this);
			if (!this.unitControllerBySideAndUnitID.ContainsKey(unit.Side))
			{
				this.unitControllerBySideAndUnitID.Add(unit.Side, new Dictionary<byte, UnitController>());
			}
			this.unitControllerBySideAndUnitID[unit.Side].Add(unit.UnitID, uc);
			this.unitControllerMap.Add(unit, uc);
			if (initializeOnly)
			{
				if (callback != null)
				{
					callback();
				}
			}
			else
			{
				yield return base.StartCoroutine(uc.Appear(callback));
			}
			yield break;
		}
		
		public void ForEachUnitController(System.Action<UnitController> action)
		{
			this.ForEachUnitController(action, true);
		}
		
		/// <summary>
		/// Copies the controllers into a list first, so an action can add or remove units without
		/// breaking the dictionary enumeration. The active filter is applied once, before any
		/// action runs.
		/// </summary>
		private void ForEachUnitController(System.Action<UnitController> action, bool isActiveOnly)
		{
			List<UnitController> unitControllers = new List<UnitController>();
			foreach (KeyValuePair<IUnit, UnitController> unitAndController in this.unitControllerMap)
			{
				unitControllers.Add(unitAndController.Value);
			}
			if (isActiveOnly)
			{
				unitControllers = unitControllers.FindAll((UnitController uc) => uc.gameObject.activeInHierarchy);
			}
			unitControllers.ForEach(delegate(UnitController uc)
			{
				action(uc);
			});
		}
		
		/// <summary>
		/// Enumerates the map directly, so the action must not add or remove areas.
		/// </summary>
		public void ForEachAreaController(System.Action<AreaController> action)
		{
			foreach (KeyValuePair<uint, AreaController> areaIDAndController in this.areaControllerMap)
			{
				action(areaIDAndController.Value);
			}
		}
		
		/// <summary>
		/// The skip button is parented and anchored to the cut scene, so it shows and hides with
		/// it. The cut scene stays inactive until PlayCutScene turns it on.
		/// </summary>
		private void InitializeCutScene()
		{
			if (this.cutScenePrefab == null)
			{
				this.cutScenePrefab = Resources.Load<GameObject>("Prefabs/CutScene/CutScene");
			}
			GameObject cutSceneObj = UnityEngine.Object.Instantiate<GameObject>(this.cutScenePrefab);
			cutSceneObj.transform.parent = base.transform;
			CutSceneController cutSceneController = cutSceneObj.GetComponent<CutSceneController>();
			cutSceneController.Initialize();
			GameObject skipCutSceneButtonPrefab = Resources.Load<GameObject>("Prefabs/WarField/SkipCutSceneButton");
			GameObject skipCutSceneButtonObj = UnityEngine.Object.Instantiate<GameObject>(skipCutSceneButtonPrefab);
			skipCutSceneButtonObj.transform.parent = cutSceneController.transform;
			skipCutSceneButtonObj.transform.localScale = Vector3.one;
			UIWidget skipCutSceneButtonWidget = skipCutSceneButtonObj.GetComponent<UIWidget>();
			skipCutSceneButtonWidget.SetAnchor(cutSceneController.transform);
			skipCutSceneButtonWidget.ResetAnchors();
			skipCutSceneButtonWidget.UpdateAnchors();
			this.skipCutSceneButtonController = skipCutSceneButtonObj.GetComponent<SkipCutSceneButtonController>();
			this.skipCutSceneButtonController.Initialize(cutSceneController);
			cutSceneController.gameObject.SetActive(false);
			this.cutSceneController = cutSceneController;
		}
		
		/// <summary>
		/// Hides the footer buttons only if they were visible, and shows the cut scene at full
		/// alpha at once. Disabling the UI camera stops the NGUI battle UI from taking input. The
		/// completion delegate undoes these steps, then calls the callback.
		/// </summary>
		public void PlayCutScene(ICutScene cutScene, System.Action callback)
		{
			bool isFooterVisible = this.UIRootController.IsFooterVisible;
			if (isFooterVisible)
			{
				this.UIRootController.HideButtons(null);
			}
			this.cutSceneController.gameObject.SetActive(true);
			TweenAlpha.Begin(this.cutSceneController.gameObject, 0f, 1f);
			this.uiCamera.enabled = false;
			this.skipCutSceneButtonController.AcceptBackKey = true;
			this.skipCutSceneButtonController.Reset();
			this.cutSceneController.PlayCutScene(cutScene, delegate
			{
				this.skipCutSceneButtonController.AcceptBackKey = false;
				this.cutSceneController.gameObject.SetActive(false);
				this.uiCamera.enabled = true;
				if (isFooterVisible)
				{
					this.UIRootController.ShowButtons(null);
				}
				if (callback != null)
				{
					callback();
				}
			});
		}
		
		/// <summary>
		/// Returns at once. The cut scenes play in a coroutine, and the callback runs after the
		/// last one.
		/// </summary>
		public void PlayCutScene(List<ICutScene> cutScenes, System.Action callback)
		{
			base.StartCoroutine(this.GetCutSceneIterator(cutScenes, callback));
		}
		
		/// <summary>
		/// Plays the cut scenes one at a time. Before each one it waits until no alert dialog or
		/// tutorial cut scene exists and the auto menu is closed. Displacement input is locked for
		/// the whole run. If input was already locked, it is unlocked so the skip button can be
		/// used, then locked again at the end. An empty list still locks and unlocks, then calls
		/// back.
		/// </summary>
		private IEnumerator GetCutSceneIterator(List<ICutScene> cutScenes, System.Action callback)
		{
			while (this.UIRootController.WarFieldAutoMenuController.IsOpen)
			{
				yield return null;
			}
			this.UIRootController.LockDisplacementInput();
			bool guardingTouch = false;
			if (this.UIRootController.IsInputLocked)
			{
				guardingTouch = true;
				this.UIRootController.UnlockInput();
			}
			bool isDone = true;
			foreach (ICutScene cutScene in cutScenes)
			{
				while (UnityEngine.Object.FindObjectOfType(typeof(AlertDialog)) != null)
				{
					yield return null;
				}
				while (UnityEngine.Object.FindObjectOfType(typeof(TutorialCutSceneController)) != null)
				{
					yield return null;
				}
				while (this.UIRootController.WarFieldAutoMenuController.IsOpen)
				{
					yield return null;
				}
				isDone = false;
				this.PlayCutScene(cutScene, delegate
				{
					isDone = true;
				});
				while (!isDone)
				{
					yield return null;
				}
			}
			this.UIRootController.UnlockDisplacementInput();
			if (guardingTouch)
			{
				this.UIRootController.LockInput();
			}
			if (callback != null)
			{
				callback();
			}
			yield break;
		}
		
		/// <summary>
		/// Maps stage UV (0..1 on each axis) onto the plane centred at the stage. With a 10 x 18
		/// plane, UV (0.5, 0.5) is the stage origin and UV (0, 0) is local (-5, 0, -9) before the
		/// stage transform.
		/// </summary>
		public Vector3 GetWorldPositionOfStageUV(Vector2 uv)
		{
			Vector3 position = this.stage.transform.TransformPoint(new Vector3((uv.x - 0.5f) * this.objectPlaneSize.x, 0f, (uv.y - 0.5f) * this.objectPlaneSize.y));
			return position;
		}
		
		/// <summary>
		/// Inverse of GetWorldPositionOfStageUV. The height of the position is ignored.
		/// </summary>
		public Vector2 GetStageUVOfWorldPosition(Vector3 position)
		{
			Vector3 worldPoint = this.stage.transform.InverseTransformPoint(position);
			Vector2 uv = new Vector2(worldPoint.x / this.objectPlaneSize.x + 0.5f, worldPoint.z / this.objectPlaneSize.y + 0.5f);
			return uv;
		}
		
		public Vector3 CalcAreaWorldPosition(IArea area)
		{
			Vector2 uvOnStage = area.Position;
			Vector3 worldPosition = this.GetWorldPositionOfStageUV(uvOnStage);
			return worldPosition;
		}
		
		/// <summary>
		/// Tries to show a confirmation dialog. If showing it throws, the error is logged as a
		/// warning. If no dialog comes back, whether from an exception or a null result, the abort
		/// runs at once without asking.
		/// </summary>
		public void Abort()
		{
			WarFieldAbortionController abortionController = base.GetComponent<WarFieldAbortionController>();
			AlertDialog confirmDialog = null;
			try
			{
				confirmDialog = abortionController.ShowAbortDialog();
			}
			catch (Exception ex)
			{
				Debug.LogWarning(ex.Message);
			}
			if (confirmDialog == null)
			{
				abortionController.Abort();
			}
		}
	}
}
