/*
 * Builds and runs the visible side of an NPC war field scene in Unity. Initialize is a coroutine
 * with a fixed order. It sets up the screen and UI, derives camera and terrain geometry, then
 * creates the weather, background, cut scene and character talk. Next it builds area and unit
 * controllers, registers command builders with the model's dispatcher, starts periodic unit
 * alignment, numbers areas along the shortest path, and pushes itself onto the back-key history.
 * The controller dictionaries filled during stage setup are what the later appear animations,
 * lookups and ForEach helpers read. Those animations start child coroutines, count their
 * completions, and invoke the caller's callback once the counters settle.
 */
using TeldaRel;
using TeldaRel.Scene;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.Dao.MasterData;
using Landetix.Library.Resource;
using Landetix.Model;
using Landetix.Model.User;
using Landetix.SceneRoot;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.CutScene.Controller;
using Landetix.GameComponent.NPCWarField.Command;
using Landetix.GameComponent.NPCWarField.Command.PlayerCommand;
using Landetix.GameComponent.NPCWarField.Command.UnitCommand;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.NPCWarField.Model.Command;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.NPCWarField.Model.Character;
using Landetix.GameComponent.Hud;
using TeldaRel.Transaction;
using IArea = Landetix.GameComponent.NPCWarField.Model.IArea;
using IUnit = Landetix.GameComponent.NPCWarField.Model.IUnit;
using IPlayer = Landetix.GameComponent.NPCWarField.Model.IPlayer;
using AreaType = Landetix.Model.WarField.AreaType;
using StageController = Landetix.GameComponent.WarField.Controller.StageController;
using static TeldaRel.CameraController;
using BackgroundMeshController = Landetix.GameComponent.WarField.Controller.BackgroundMeshController;

namespace Landetix.GameComponent.NPCWarField.Controller
{
    ///// <summary>
    ///// WarFieldのControllerの親クラス
    ///// </summary>
	public class WarFieldController : GameBehaviour, TeldaRel.Scene.IBackKeyAcceptable
	{
        /// <summary>
        /// CameraSize is whatever orthographic size Camera.main has right after Initialize assigns
        /// the CameraController base size. InitialCameraSize is that value multiplied by
        /// initialCameraSizeRate.
        /// </summary>
        public float CameraSize { get; private set; }
        public float InitialCameraSize { get; private set; }

        /// <summary>
        /// Copied from backgroundMeshController in InitializeAreas, so it stays null until both
        /// InitializeBackground and InitializeAreas have run.
        /// </summary>
        public BoxCollider TerrainCollider { get; private set; }

		/// <summary>
		/// Assigned once at the start of Initialize. Everything built afterwards (areas, units,
		/// commands, weather, terrain ID) is read from it.
		/// </summary>
		public Landetix.GameComponent.NPCWarField.Model.IWarField WarField { get; private set; }
		public INPCWarField NPCWarField { get; set; }

		public UIRootController UIRootController { get; private set; }

		/// <summary>
		/// Both are fetched from the stage GameObject: AreaSetController in InitializeAreas and
		/// UnitSetController in InitializeUnits.
		/// </summary>
		public AreaSetController AreaSetController { get; private set; }
		public UnitSetController UnitSetController { get; private set; }

		/// <summary>
		/// Resourceをキャッシュから参照する
		/// 戦場シーンではResourceCacheは戦場シーン用にキャッシュを確保してそれを参照する
		/// (開発用のダイレクト戦場シーンを可能にするために一応シーンに個別にキャッシュを用意しているが、
		/// メモリを節約するためスクリプトレベルで参照するなどの工夫が必要)
		/// </summary>
		public IResourceCache ResourceCache { get; private set; }

		/// <summary>
		/// Loaded lazily from Resources the first time InitializeCutScene runs, and reused on later
		/// calls.
		/// </summary>
		private UnityEngine.GameObject cutScenePrefab;

		/// <summary>
		/// Side - Unit の2次元連想配列構造を採用している
		/// WarFieldControllerでは UnitIDを参照渡しで受け取る仕組みなので SideやUnitIDをFindする処理をクラス横断的に書かなくてよくなる
		/// </summary>
		private Dictionary<UInt32, Dictionary<Byte, UnitController>> unitControllerBySideAndUnitID;

		private UnityEngine.Camera projectionTextureCamera;

		//背景用ステージ
		private GameObject stage;

		/// <summary>
		/// GameObject of the UIRoot found under this controller. InitializeAreas and
		/// InitializeUnits look up the "AreaTypeIconRoot" and "UnitStatusRoot" children beneath it
		/// by name.
		/// </summary>
		private GameObject uiRoot;

		/// <summary>
		/// エリアタイプのアイコン用のルートGameObject
		/// </summary>
        private GameObject areaTypeIconRoot;
        /// <summary>
        /// Parent for unit status icons and enemy markers. InitializeArea and InitializeUnits both
        /// assign it from the same child path, and SpawnUnit parents icons under it.
        /// </summary>
        private GameObject unitStatusRoot;
        /// <summary>
        /// Disabled while a cut scene plays and re-enabled in the cut scene's completion callback.
        /// </summary>
        private global::UICamera uiCamera;

        private GameObject areaPrefab;
        /// <summary>
        /// These prefabs are loaded in InitializeAreas before any area is built, and InitializeArea
        /// instantiates them, so they must be set first.
        /// </summary>
        private GameObject projectionAreaPrefab;
        private GameObject areaClearedFlagPrefab;
        private GameObject enemyMarkerPrefab;
		/// <summary>
		/// Keys are AreaType values cast to uint. Only user castle, enemy castle and fort have
		/// entries. Any other area type gets neither a 3D model nor a type icon.
		/// </summary>
		private Dictionary<uint, GameObject> areaTypePrefabByAreaType;
        private GameObject areaTypeIconPrefab;

        /// <summary>
        /// Loaded in InitializeUnits and instantiated by SpawnUnit for each unit, so SpawnUnit
        /// relies on InitializeUnits having run.
        /// </summary>
        private GameObject unitStatusIconPrefab;

		/// <summary>
		/// 背景のMesh
		/// </summary>
		private BackgroundMeshController backgroundMeshController;

		/// <summary>
		/// Areaのcontrollerを保持するMap
		/// </summary>
		private Dictionary<uint, AreaController> areaControllerMap;
		/// <summary>
		/// Only areas that are not the user castle get an entry here.
		/// GetEnemyMarkerControllerByAreaID therefore returns null for the castle.
		/// </summary>
		private Dictionary<uint, NPCEnemyMarkerController> enemyMarkerControllerMap;

		/// <summary>
		/// UnitのControllerを保持するMap
		/// </summary>
		private Dictionary<IUnit, UnitController> unitControllerMap;

		/// <summary>
		/// 予告の掛け合いとかそういうの
		/// </summary>
		CutSceneController cutSceneController;

        /// <summary>
        /// True while an UpdateUnitAlignment loop runs. It both blocks a second loop from starting
        /// and acts as the stop signal for the running one.
        /// </summary>
        private bool aligningUnits = false;

        /// <summary>
        /// Factor applied to both the initial camera size and the terrain scale. Initialize
        /// reassigns the same value.
        /// </summary>
        private float initialCameraSizeRate = 1.2f;

		/// <summary>
		/// Width of the stage's valid region divided by the areas per row: (10 × 0.8) / 5 = 1.6
		/// world units.
		/// </summary>
		public float DiagonalSizeOfArea { get; private set; }

		/// <summary>
		/// Initialize sets it to false. Back then ignores the key while it is false, except for
		/// skipping a cut scene that is still playing.
		/// </summary>
		public bool IsBackKeyAcceptable { get; set; }

		/// <summary>
		/// Raises the destroy event. The event starts with an empty handler, so raising it never
		/// hits a null delegate.
		/// </summary>
		private void OnDestroy()
		{
			destroy();
		}
		private event Action destroy = () => {};

		/// <summary>
		/// Starts a fresh loop coroutine. If a loop is already running, aligningUnits is already
		/// true and the new coroutine exits on its first check.
		/// </summary>
		public void StartUnitAlignment () 
		{
			this.StartCoroutine (UpdateUnitAlignment ());
		}

		/// <summary>
		/// Only clears the flag. The running loop sees it after its current two-second wait, so it
		/// may keep going for up to two seconds.
		/// </summary>
		public void StopUnitAlignment () 
		{
			this.aligningUnits = false;
		}

		public bool IsAligningUnits
		{
			get
			{
				return this.aligningUnits;
			}
		}

		/// <summary>
		/// The flag is checked before it is set, and the body runs synchronously up to the first
		/// yield. So two quick StartUnitAlignment calls still produce one loop, which asks the
		/// model to recompute alignment indices every two seconds.
		/// </summary>
		private IEnumerator UpdateUnitAlignment ()
		{
			if (this.aligningUnits) { 
				yield break; 
			} 

			this.aligningUnits = true;

			while (this.aligningUnits) {	
				this.WarField.UpdateUnitAlignmentIndex ();
				yield return new WaitForSeconds (2);
			}

			yield break;
		}
		
		public bool IsFirstTime { get; set; }
		public bool FromDeckOrganize { get; set; }
		
		/// <summary>
		/// Order matters. The camera fields computed here feed InitializeBackground
		/// (terrainPosition, TerrainScale, texture sizes). InitializeAreas reads TerrainCollider
		/// from the background. Area placement uses stagePosition and objectPlaneSize.
		/// NumberingAreas needs areaControllerMap filled by InitializeStage.
		/// </summary>
		public IEnumerator Initialize(Model.IWarField warField, IResourceCache resourceCache)
		{

            this.WarField = warField;
            this.ResourceCache = resourceCache;

			// Stage, UI root and UI camera are all located as children. The code assumes each one
			// exists and dereferences the result directly.
			this.stage = this.GetComponentInChildren<StageController> ().gameObject;
			this.uiRoot = this.GetComponentInChildren<global::UIRoot> ().gameObject;
            this.uiCamera = this.uiRoot.GetComponentInChildren<global::UICamera>();
            
            // Screen Initialize
			yield return this.StartCoroutine(this.InitializeScreen());

            // The camera sits 20 units above the origin, pitched 35° down around X.
            Vector3 eulerCameraRotation = new Vector3(35.0f, 0.0f, 0.0f);
            this.cameraPosition = new Vector3(0.0f, 20.0f, 0.0f);
            this.cameraRotation = Quaternion.Euler(eulerCameraRotation);
            this.initialCameraSizeRate = 1.2f; // 戦場開始時のカメラサイズ調整倍率
            
            // 横方向が基準となるベースステージサイズ
            Vector2 stageSize = new Vector2(10.0f, 18.0f);
            // ステージの仮想リージョンサイズ
            Vector2 validStageRegionRate = new Vector2(0.8f, 0.8f);
            // 横方向のマス目数
            const int maxHorizontalAreaNum = 5;
            // 地形画像は箱状に整形されているが、X軸最大頂点とX軸最小頂点の中心点から X軸最小頂点までの距離は画像サイズの約44.4%になった
            // 中心点からの距離だと約87.79% (Y軸,Z軸でも同じくらいの値になった
            // 幅を調整する場合はこちらの値を調整してもいいし、terrainTextureSizeの値を調整してもいいかもしれない
            float terrainWidthRate = 0.867f;
            // Places the stage 2% further along Z than the terrain plane.
            float stageDepthAdjustmentRate = 1.02f;

            // Both sizes are handed to BackgroundMeshController.Initialize together with the
            // terrain texture.
            this.terrainTextureSize = new Vector2(1024.0f, 1024.0f);
            this.validTerrainTextureSize = new Vector2(1024.0f, 1024.0f);

            // The 640×1136 reference screen supplies the aspect ratio that turns terrain width
            // into terrain depth.
            Vector2 baseTerreinScreenSize = new Vector2(640.0f, 1136.0f);

            // Worked numbers: terrainWidth = 10 × 0.867 = 8.67. With sin 35° ≈ 0.574, depth = 8.67
            // × (1136 / 640) / 0.574 ≈ 26.8. A tilted orthographic camera foreshortens ground
            // depth by the sine of its pitch, and dividing by it stretches the terrain to make up
            // for that.
            float terrainWidth = stageSize.x * terrainWidthRate;
            float depthCompressionRate = Mathf.Sin(Mathf.Deg2Rad * eulerCameraRotation.x);
            float terrainDepth = terrainWidth * (baseTerreinScreenSize.y / baseTerreinScreenSize.x) * (1.0f / depthCompressionRate);
            // Z where the camera's central ray meets the ground plane: 20 / tan 35° ≈ 20 / 0.700 ≈
            // 28.6. The stage then goes to 28.6 × 1.02 ≈ 29.2.
            float terrainPosZ = cameraPosition.y / Mathf.Tan(Mathf.Deg2Rad * eulerCameraRotation.x);
            float stagePosZ = terrainPosZ * stageDepthAdjustmentRate;
            // Half the projected terrain depth becomes the orthographic half-height. For example,
            // (26.8 × 0.574) × 0.5 ≈ 7.7, which is then scaled by ScreenSetting.BaseHeight / 1136.
            float cameraSizeAdjustment = ScreenSetting.BaseHeight / baseTerreinScreenSize.y;
            float cameraSize = (terrainDepth * depthCompressionRate) * 0.5f * cameraSizeAdjustment;

            // Both cameras get the same base size, position and rotation so the terrain layer
            // lines up with the scene. TerrainCamera is looked up as a direct child by name.
            CameraController cameraController = Camera.main.GetComponent<CameraController>();
            Camera terrainCamera = this.transform.FindChild("TerrainCamera").GetComponent<Camera>();
            CameraController terrainCameraController = terrainCamera.GetComponent<CameraController>();

            cameraController.BaseOrthoGraphicSize = cameraSize;
            terrainCameraController.BaseOrthoGraphicSize = cameraSize;
            // Reads the size from Camera.main after setting the controller's base size, rather
            // than using the local cameraSize directly.
            CameraSize = Camera.main.orthographicSize;
            InitialCameraSize = this.CameraSize * this.initialCameraSizeRate;

            // objectPlaneSize (10 × 18) is the extent that GetWorldPositionOfStageUV maps UV 0..1
            // onto.
            this.stagePosition = new Vector3(0.0f, 0.0f, stagePosZ);
            this.objectPlaneSize = new Vector2(stageSize.x, stageSize.y);
            this.terrainPosition = new Vector3(0.0f, 0.0f, terrainPosZ);
            // The terrain footprint is enlarged by the same 1.2 factor as InitialCameraSize, e.g.
            // X = 8.67 × 1.2 ≈ 10.4. Its Y thickness is fixed at 0.1.
            this.TerrainScale = new Vector3(terrainWidth * this.initialCameraSizeRate, 0.1f, terrainDepth * this.initialCameraSizeRate);
            this.DiagonalSizeOfArea = (stageSize.x * validStageRegionRate.x) / maxHorizontalAreaNum;

            // The main camera receives the pose and size computed above. The terrain camera gets
            // identical values right after.
            Camera.main.transform.position = cameraPosition;
            Camera.main.transform.rotation = cameraRotation;
            Camera.main.orthographicSize = this.CameraSize;
            
            terrainCamera.transform.position = cameraPosition;
            terrainCamera.transform.rotation = cameraRotation;
            terrainCamera.orthographicSize = this.CameraSize;

            // 回転がないと地形との相性がよくない、陸地の多い地形も存在してしまう(前ポジはこんな感じになっていた)
            this.stage.transform.rotation = Quaternion.identity;
            // Areas are later placed through the stage transform, so this position must be set
            // before InitializeStage runs.
            this.stage.transform.position = this.stagePosition;
            
            // Uses terrainPosition, TerrainScale and the texture sizes assigned just above.
            this.InitializeBackground();

			// The cut scene object is created here but left inactive until PlayCutScene.
			this.InitializeCutScene();
			this.InitializeCharacterTalk();
			
			////////////////////////////////////////////////////////////////////////
			// Warfield Initialize
			////////////////////////////////////////////////////////////////////////
			yield return this.StartCoroutine(this.InitializeStage());

			// Commands are registered only after areas and units exist. Alignment then starts its
			// two-second loop.
			this.InitializeCommand ();
			this.StartUnitAlignment ();

			// Needs areaControllerMap to be populated, since it looks up the controller of the
			// current area.
			NumberingAreas ();

			// Registered with the history manager so that Back is called on the back key.
			// Acceptance stays off until IsBackKeyAcceptable is set from outside.
			IsBackKeyAcceptable = false;
			TeldaRel.Scene.HistoryManager.PushBackableElem(this);
			
			yield break;
		}

		/// <summary>
		/// Assigns AreaNumber along the shortest path from the current area to the end area,
		/// continuing from the saved clear count. For example, with TotalClearArea 2 and path
		/// [current, A, B, End], A gets 3, B gets 4 and End gets 5. The starting area keeps its
		/// number. Without saved data, counting starts at 0 from StartArea.
		/// </summary>
		private void NumberingAreas ()
		{

			// Master data is fetched from HeapManager under the WarFieldMaster type name, and the
			// entry is looked up by the war field ID converted to a string.
			Landetix.Dao.MasterData.WarFieldMaster warFieldMaster = TeldaRel.Transaction.HeapManager.Get (typeof(Landetix.Dao.MasterData.WarFieldMaster).ToString ()) as WarFieldMaster;
			Landetix.Dao.MasterData.WarFieldMasterEntry warFieldMasterEntry = warFieldMaster.GetEntry (this.WarField.ID.ToString ()) as WarFieldMasterEntry;

			Landetix.Model.NPCWarField.UserNPCWarFieldBuilder userNPCWarFieldBuilder = new Landetix.Model.NPCWarField.UserNPCWarFieldBuilder ();
			Landetix.Model.NPCWarField.UserNPCWarFieldModel userNPCWarFieldModel = userNPCWarFieldBuilder.BuildByScenarioID (warFieldMasterEntry.ScenarioID, warFieldMasterEntry.ID);

			UInt32 currentAreaID = 0;
			UInt32 idx = 0;
			if (userNPCWarFieldModel != null) {
				currentAreaID = userNPCWarFieldModel.userNPCWarFieldDataEntry.AreaID;
				idx = userNPCWarFieldModel.userNPCWarFieldDataEntry.TotalClearArea;
			} 
			
			// Without both a start and an end area there is nothing to path between, so numbering
			// is skipped.
			if (this.WarField.StartArea == null || this.WarField.EndArea == null) {
				return;
			}
			
			// A saved area ID of 0 means no saved position, so numbering starts from the start
			// area.
			if(currentAreaID == 0) {
				currentAreaID = this.WarField.StartArea.ID;
			}
			
			// GetAreaControllerByAreaID uses the dictionary indexer, so an area ID missing from
			// the map throws KeyNotFoundException.
			AreaController startAreaController = GetAreaControllerByAreaID (currentAreaID);
			List<IArea> path = this.WarField.AreaPathFinder.FindShortestPath (startAreaController.Area, this.WarField.EndArea);

			path.ForEach (delegate (IArea area) {
				if (area != startAreaController.Area) {
					idx++;
					area.AreaNumber = idx;
				}
			});
		}

		/// <summary>
		/// An empty area, or one whose only living unit is a user unit, counts as Neutral.
		/// Otherwise CurrentOwnerSide decides, and any owner other than User is reported as Enemy.
		/// Example: two user units in a User-owned area give User; one enemy unit in any non-User
		/// area gives Enemy.
		/// </summary>
		public UInt32 GetOwnerSideByArea(IArea area)
		{
			List<IUnit> unitsAlive = area.GetUnitsAlive ();
			
			if (unitsAlive.Count == 0) {
				return WarFieldSide.Neutral;
			} else if (unitsAlive.Count == 1 && unitsAlive [0].Side == WarFieldSide.User) {
				return WarFieldSide.Neutral;
			}
			
			if (area.CurrentOwnerSide == WarFieldSide.User) {
				return WarFieldSide.User;
			}
			
			return WarFieldSide.Enemy;

		}
		
		/// <summary>
		/// Binds each CommandType to a builder for its command component class. The dispatcher
		/// receives only the builder, not an instance.
		/// </summary>
		private void InitializeCommand ()
		{
			CommandDispatcher dispatcher = this.WarField.CommandDispatcher;

			dispatcher.RegisterCommand(CommandType.FatalError, this.MakeCommandBuilder(typeof(FatalErrorCommand)));
			dispatcher.RegisterCommand (CommandType.BeginMain, this.MakeCommandBuilder (typeof(BeginMainCommand)));
			dispatcher.RegisterCommand (CommandType.Finalized, this.MakeCommandBuilder (typeof(FinalizedCommand)));
			dispatcher.RegisterCommand (CommandType.BeginTurn, this.MakeCommandBuilder (typeof(BeginTurnCommand)));
			dispatcher.RegisterCommand (CommandType.BeginUnitAction, this.MakeCommandBuilder (typeof(BeginUnitActionCommand)));
			dispatcher.RegisterCommand (CommandType.EndUnitAction, this.MakeCommandBuilder (typeof(EndUnitActionCommand)));
			dispatcher.RegisterCommand (CommandType.BeginBattle, this.MakeCommandBuilder (typeof(BeginBattleCommand)));
			dispatcher.RegisterCommand (CommandType.Battle, this.MakeCommandBuilder (typeof(BattleCommand)));
			dispatcher.RegisterCommand (CommandType.EndBattle, this.MakeCommandBuilder (typeof(EndBattleCommand)));

			dispatcher.RegisterCommand (CommandType.UnitMovingStarted, this.MakeCommandBuilder (typeof(UnitMovingStartedCommand)));
			dispatcher.RegisterCommand (CommandType.ChangingCurrentUnit, this.MakeCommandBuilder (typeof(ChangingCurrentUnitCommand)));
			dispatcher.RegisterCommand (CommandType.RestartUnitAction, this.MakeCommandBuilder (typeof(RestartUnitActionCommand)));
			dispatcher.RegisterCommand (CommandType.AlignUnits, this.MakeCommandBuilder (typeof(AlignUnitsCommand)));

			dispatcher.RegisterCommand (CommandType.RetireBattle, this.MakeCommandBuilder (typeof(RetireBattleCommand)));
			
			dispatcher.RegisterCommand (CommandType.EnterIntoBattle, this.MakeCommandBuilder (typeof(EnterIntoBattleCommand)));
            dispatcher.RegisterCommand(CommandType.ExecuteBattle, this.MakeCommandBuilder(typeof(ExecuteBattleCommand)));
            dispatcher.RegisterCommand(CommandType.SaveBattleResult, this.MakeCommandBuilder(typeof(SaveBattleResultCommand)));
            dispatcher.RegisterCommand (CommandType.WinOrLoseBattle, this.MakeCommandBuilder (typeof(WinOrLoseBattleCommand)));
			dispatcher.RegisterCommand (CommandType.GetLootEvent, this.MakeCommandBuilder (typeof(GetLootEventCommand)));

			dispatcher.RegisterCommand (CommandType.ArriveArea, this.MakeCommandBuilder (typeof(ArriveAreaCommand)));
			dispatcher.RegisterCommand (CommandType.OccupyArea, this.MakeCommandBuilder (typeof(OccupyAreaCommand)));
			dispatcher.RegisterCommand (CommandType.RecoverEmptyLife, this.MakeCommandBuilder (typeof(RecoverEmptyLifeCommand)));
		}

		/// <summary>
		/// Each call of the returned closure creates a new GameObject named after the type under
		/// the dispatcher's object. It adds the type as a component and initializes it with this
		/// controller and the subject. The type must be a component implementing
		/// IControllerCommand, because the cast result is used without a check.
		/// </summary>
		private Func<IModelBase, ICommand> MakeCommandBuilder(Type type)
		{
			return delegate (IModelBase subject) {

				GameObject commandObj = new GameObject (type.Name);
				commandObj.transform.parent = this.WarField.CommandDispatcher.gameObject.transform;

				IControllerCommand command = commandObj.AddComponent(type) as IControllerCommand;
				command.Initialize (this, subject);
				return command;
			};
		}

		/// <summary>
		/// The fade controller is initialized with 1.0. UIRootController.Initialize is started but
		/// not awaited, so this coroutine ends in the same frame.
		/// </summary>
		private IEnumerator InitializeScreen()
        {
			// シーンの遷移に使うもの
			SceneFadeController sceneFadeContoller;
			
			sceneFadeContoller = this.GetComponentInChildren<SceneFadeController>();
			sceneFadeContoller.Initialize(1.0f);
			
			this.UIRootController = this.uiRoot.GetComponent<UIRootController>();
			this.StartCoroutine(UIRootController.Initialize(this));

			yield break;
		}

		/// <summary>
		/// Passed as a delegate to the cloud animation. It loads from the global
		/// CachedResourceManager cache, not from this scene's ResourceCache.
		/// </summary>
		private Texture GetCloudTexture(String path)
		{
			return Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>(path);
		}

		/// <summary>
		/// 背景の初期化および起伏あるメッシュの作成
		/// </summary>
        private void InitializeBackground()
        {   
            // The prefab path is built from the weather value's name. The instance is parented to
            // the main camera at zero local offset and rotation, so it moves with the camera.
            string PrefabPath = string.Format("Prefabs/WarField/Weather/Weather{0}", this.WarField.Weather.ToString());
            var weatherPrefab = ParticlePrefabManager.LoadPrefab(PrefabPath);
            var weatherObject = UnityEngine.Object.Instantiate(weatherPrefab) as GameObject;
            weatherObject.transform.parent = Camera.main.transform;
            weatherObject.transform.localPosition = Vector3.zero;
            weatherObject.transform.localRotation = Quaternion.identity;

			weatherObject.GetComponentInChildren<ParticleWarFieldCloudAnimation>().Initialize(GetCloudTexture);

			// The terrain texture comes from the scene's ResourceCache. It is passed to the
			// background mesh together with the geometry computed in Initialize.
			Texture terrainTexture = ResourceCache.GetResource<Texture>(GetTerrainTexturePath(this.WarField.TerrainID));
			backgroundMeshController = this.GetComponentInChildren<BackgroundMeshController>();
			backgroundMeshController.Initialize(terrainPosition, TerrainScale, terrainTexture, this.terrainTextureSize, this.validTerrainTextureSize);
		}

		/// <summary>
		/// The terrain ID is zero-padded to five digits, so ID 42 maps to
		/// "Textures/NPCWarField/Map/npc00042.png".
		/// </summary>
		private string GetTerrainTexturePath(UInt32 terrainID)
		{
			return string.Format("Textures/NPCWarField/Map/npc{0}.png", terrainID.ToString().PadLeft(5, '0'));
		}
		
		/// <summary>
		/// Areas are fully built before any unit is spawned.
		/// </summary>
		private IEnumerator InitializeStage()
		{
			yield return this.StartCoroutine (this.InitializeAreas ());

			yield return this.StartCoroutine (this.InitializeUnits ());
		}
		
		/// <summary>
		/// Loads the prefabs, then creates one AreaController per area in list order, passing its
		/// index as depth. Routes are initialized in a second pass, once every area controller is
		/// already in the map.
		/// </summary>
		private IEnumerator InitializeAreas()
		{

			this.AreaSetController = this.stage.GetComponent<AreaSetController>();
			this.areaControllerMap = new Dictionary<UInt32, AreaController>();
			this.enemyMarkerControllerMap = new Dictionary<UInt32, NPCEnemyMarkerController>();
			
			List<IArea> areas = this.WarField.Areas;
			this.areaTypeIconRoot = this.uiRoot.transform.Find ("AreaTypeIconRoot").gameObject;
            this.projectionAreaPrefab = Resources.Load<GameObject>("Prefabs/NPCWarField/AreaBody");
            this.areaTypeIconPrefab = Resources.Load<GameObject>("Prefabs/WarField/AreaTypeIcon");
			this.areaClearedFlagPrefab = Resources.Load<GameObject>("Prefabs/NPCWarField/AreaClearedFlag");
			this.enemyMarkerPrefab = Resources.Load<GameObject>("Prefabs/NPCWarField/NPCEnemyMarker");
			// The castle tent models come from ResourceCache with a .prefab path. The fort model
			// and the other prefabs come from Resources.Load.
			this.areaTypePrefabByAreaType = new Dictionary<UInt32, GameObject>()
			{
				{ (uint)AreaType.UserCastle, ResourceCache.GetResource<GameObject>("Prefabs/NPCWarField/AreaTypeModel/Tent1.prefab") },
				{ (uint)AreaType.EnemyCastle, ResourceCache.GetResource<GameObject>("Prefabs/NPCWarField/AreaTypeModel/Tent2.prefab") },
				{ (uint)AreaType.Fort, Resources.Load<GameObject>("Prefabs/NPCWarField/AreaTypeModel/Fort") },
			};

			this.TerrainCollider = this.backgroundMeshController.TerrainCollider;

            // Depth is the area's position in WarField.Areas: the first area gets 0, the second 1,
            // and so on.
            int areaDepth = 0;
			areas.ForEach (delegate (IArea area) {
				this.InitializeArea(area, areaDepth);
                areaDepth++;
			});

			this.ForEachAreaController (delegate (AreaController ac)
			{
				ac.InitializeRoutes(this);
			});
			
			yield break;
		}

		/// <summary>
		/// エリアModelからエリアGameObjectを生成
		/// </summary>
		/// <returns>The area.</returns>
		/// <param name="area">Area.</param>
		/// <param name="areaDepth">Area depth.</param>
		private AreaController InitializeArea(IArea area, int areaDepth)
		{
			
			this.unitStatusRoot = this.uiRoot.transform.Find ("UnitStatusRoot").gameObject;

			// The area model's own GameObject is moved to the world position of its UV, with scale
			// and local rotation reset.
			GameObject areaObj = area.gameObject;
			areaObj.transform.position = this.CalcAreaWorldPosition (area);
			areaObj.transform.localScale = Vector3.one;
			areaObj.transform.localRotation = Quaternion.identity;

            // The body is named after the area ID and tilted −45° around X relative to the area.
            GameObject projectionAreaObj = GameObject.Instantiate(this.projectionAreaPrefab) as GameObject;
            projectionAreaObj.name = string.Format("Area_{0}", area.ID.ToString());
            projectionAreaObj.transform.parent = areaObj.transform;
			projectionAreaObj.transform.localPosition = Vector3.zero;
			projectionAreaObj.transform.localRotation = Quaternion.Euler(-45, 0, 0);

            GameObject areaClearFlagObj = null;
            GameObject enemyMarkerObj = null;
            // The user castle gets no cleared flag and no enemy marker. For other areas both go
            // under UI roots on the "2DUI" layer, and the marker is registered by area ID.
            // Dictionary.Add throws if the ID is already present.
            if (area.AreaType != (UInt32)AreaType.UserCastle) {
                areaClearFlagObj = GameObject.Instantiate(this.areaClearedFlagPrefab);
                areaClearFlagObj.name = string.Format("AreaClearedFlag_{0}", area.ID.ToString());
                areaClearFlagObj.layer = LayerMask.NameToLayer("2DUI");
                areaClearFlagObj.transform.parent = this.areaTypeIconRoot.transform;
                areaClearFlagObj.transform.localPosition = Vector3.zero;
                areaClearFlagObj.transform.localScale = Vector3.one;
                areaClearFlagObj.transform.localRotation = Quaternion.identity;

                enemyMarkerObj = GameObject.Instantiate(this.enemyMarkerPrefab);
				enemyMarkerObj.name = string.Format("Marker_{0}", area.ID.ToString());
				enemyMarkerObj.layer = LayerMask.NameToLayer("2DUI");
				enemyMarkerObj.transform.parent = this.unitStatusRoot.transform;
				enemyMarkerObj.transform.localPosition = Vector3.zero;
				enemyMarkerObj.transform.localScale = Vector3.one;
				enemyMarkerObj.transform.localRotation = Quaternion.identity;
				this.enemyMarkerControllerMap.Add (area.ID, enemyMarkerObj.GetComponent<NPCEnemyMarkerController> ());
			}

            GameObject areaTypeIconObj = null;
			// Only area types present in the prefab map get a model and an icon. For others,
			// areaTypeIconObj stays null and is passed to AreaController.Initialize as null.
			GameObject areaTypePrefab = this.areaTypePrefabByAreaType.ContainsKey (area.AreaType) ? this.areaTypePrefabByAreaType [area.AreaType] : null;
			if (areaTypePrefab != null) {
                GameObject areaTypeModelObj = GameObject.Instantiate(areaTypePrefab) as GameObject;
                areaTypeModelObj.name = string.Format("AreaTypeModel");
                areaTypeModelObj.transform.parent = areaObj.transform;
                areaTypeModelObj.transform.localPosition = Vector3.zero;
                areaTypeModelObj.transform.localScale = Vector3.one;
                areaTypeModelObj.transform.localRotation = Quaternion.identity;

                areaTypeIconObj = GameObject.Instantiate(this.areaTypeIconPrefab);
                areaTypeIconObj.name = string.Format("AreaType_{0}", area.ID.ToString());
                areaTypeIconObj.transform.parent = this.areaTypeIconRoot.transform;
			}
			
			// Registering the controller with Add throws ArgumentException if two areas share an
			// ID.
			AreaController areaController = areaObj.AddComponent<AreaController> ();
            
			areaController.Initialize(area, areaTypeIconObj, projectionAreaObj, areaClearFlagObj, enemyMarkerObj, areaDepth, this);
			this.areaControllerMap.Add (area.ID, areaController);

			return areaController;
        }

		/// <summary>
		/// ユニット初期化 
		/// Prefab読み込み → インスタンス化 → 初期化 → ユニットマップへ登録
		/// </summary>
		/// <returns>The units.</returns>
		private IEnumerator InitializeUnits()
		{
			
			// Every deck unit of every player that has a current area is spawned without an appear
			// animation. Units with no area get no controller at all.
			this.UnitSetController = this.stage.GetComponent<UnitSetController>();
			
			unitStatusRoot = uiRoot.transform.Find ("UnitStatusRoot").gameObject;

			this.unitControllerMap = new Dictionary<IUnit, UnitController>();
            this.unitControllerBySideAndUnitID = new Dictionary<uint, Dictionary<Byte, UnitController>>();

            this.unitStatusIconPrefab = Resources.Load<GameObject>("Prefabs/NPCWarField/UnitStatusIcon");

            // The counter rises before each spawn and falls in its callback. With initializeOnly
            // true, SpawnUnit reaches the callback without yielding, so the wait loop normally
            // ends at once.
            int spawnCount = 0;

            foreach (IPlayer player in this.WarField.Players)
			{
                foreach (IUnit unit in player.Deck.Units)
				{

					if (unit.CurrentArea == null) {
						continue;
					}

                    spawnCount++;
                    StartCoroutine(SpawnUnit(unit, true, () => spawnCount--));

                }
            }

            while (spawnCount > 0)
                yield return null;
		}

		private void InitializeCharacterTalk()
		{
			// The CharacterTalk component is read from the war field's GameObject and handed to a
			// new BackgroundCharacterTalkController added to this object.
			CharacterTalk talk = this.WarField.gameObject.GetComponent<CharacterTalk> ();
			BackgroundCharacterTalkController talkCon = this.gameObject.AddComponent<BackgroundCharacterTalkController> ();
			talkCon.Initialize (talk);
		}

		/// <summary>
		/// Reveals areas breadth-first from the user castle, or from the lowest area ID when there
		/// is no castle. Each wave starts Appear on its areas, collects routes not yet seen and
		/// their endpoint areas for the next wave, waits 0.05 s, then starts route appearances and
		/// waits 0.1 s. It then waits for all counters, plays side effects on every area, and
		/// finally invokes the callback.
		/// </summary>
		public IEnumerator AppearAreas(Action callback)
		{
			UInt32 minAreaID = UInt32.MaxValue;
			UInt32 homeAreaID = 0;
			this.ForEachAreaController (delegate (AreaController ac) {
				if (minAreaID > ac.Area.ID) {
					minAreaID = ac.Area.ID;
				}
				if (ac.Area.AreaType == (UInt32)AreaType.UserCastle) {
					homeAreaID = ac.Area.ID;
				}
			});

            // homeAreaID 0 serves as "no user castle found".
            UInt32 currentAreaID = (homeAreaID > 0) ? homeAreaID : minAreaID;

            List<AreaController> currentAreaControllers = new List<AreaController>() { this.GetAreaControllerByAreaID(currentAreaID) };

            var areaControllerSet = new HashSet<AreaController>();
            var routeControllerSet = new HashSet<RouteController>();

			int appearingAreaCount = 0;
			int appearedAreaCount = 0;

			int appearingRouteCount = 0;
			int appearedRouteCount = 0;

            while (currentAreaControllers.Count > 0)
            {
                var nextAreaControllers = new List<AreaController>();
                var appearRouteControllers = new List<RouteController>();

                foreach (AreaController ac in currentAreaControllers)
                {
                    areaControllerSet.Add(ac);
                    
                    appearingAreaCount++;
					StartCoroutine(ac.Appear(() => appearedAreaCount++));

                    var routeControllers = ac.GetConnectedRouteControllers();

                    foreach (RouteController rc in routeControllers)
                    {
                        // routeControllerSet lets each route appear once. areaControllerSet keeps
                        // already revealed areas out of the next wave.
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

				if (appearRouteControllers.Count > 0) {
					foreach (RouteController rc in appearRouteControllers) {
						appearingRouteCount++;

						StartCoroutine(rc.Appear(() => appearedRouteCount++));
					}

					yield return new WaitForSeconds(0.1f);
				}

                currentAreaControllers = nextAreaControllers;
            }

			// Both counters are incremented by Appear callbacks. The loop checks them once per
			// frame until every started animation has reported.
			while (appearedAreaCount < appearingAreaCount || appearedRouteCount < appearingRouteCount) {
				yield return null;
			}

            // Side effects run for every area in the map, not only those reached through routes
            // above.
            Int32 playingOccupationEffectCount = 0;
            foreach(var areaIDAndController in this.areaControllerMap)
            {
                playingOccupationEffectCount++;
                StartCoroutine(areaIDAndController.Value.ApplySideRoutine(() => playingOccupationEffectCount--));
            }

            while (playingOccupationEffectCount > 0)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }
        
		/// <summary>
		/// Starts every area's Appear and ApplySideRoutine at once, then each distinct route's
		/// Appear once. It waits until all three counters are done before invoking the callback,
		/// with no wave ordering.
		/// </summary>
		public IEnumerator AppearAreasQuickly(Action callback)
        {
            var routeControllerSet = new HashSet<RouteController>();

			int appearingAreaCount = 0;
			int appearedAreaCount = 0;

            int playingOccupationEffectCount = 0;

            foreach (var areaIDAndController in this.areaControllerMap)
            {
                AreaController ac = areaIDAndController.Value;
                var routeControllers = ac.GetConnectedRouteControllers();

                foreach (RouteController rc in routeControllers)
                {
                    if (!routeControllerSet.Contains(rc))
                    {
                        routeControllerSet.Add(rc);
                    }
                }

                appearingAreaCount++;
				StartCoroutine(ac.Appear(() => appearedAreaCount++));

                playingOccupationEffectCount++;
                StartCoroutine(ac.ApplySideRoutine(() => playingOccupationEffectCount--));
            }

			int appearingRouteCount = 0;
			int appearedRouteCount = 0;

            foreach (RouteController rc in routeControllerSet)
            {
                appearingRouteCount++;
				StartCoroutine(rc.Appear(() => appearedRouteCount++));
            }

            while (appearedAreaCount < appearingAreaCount || appearedRouteCount < appearingRouteCount || playingOccupationEffectCount > 0)
            {
                yield return null;
            }

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Uses a 0.1-second delay between area groups.
        /// </summary>
        public IEnumerator AppearUnits(Action callback) {
			return AppearUnits(0.1f, callback);
		}
		/// <summary>
		/// Groups the units to show by area. If an area's first aligned living unit is not a
		/// next-area unit, only its enemy marker is shown. Otherwise user units appear unless they
		/// stand in the battle area. Enemy units appear everywhere outside the ending phase, but
		/// during the ending phase only outside the battle area.
		/// </summary>
		public IEnumerator AppearUnits(float intervalPerArea, Action callback, bool isImmediate = false)
        {

			IArea battleArea = null;
			if (this.WarField.IsMainOfBattle || this.WarField.IsEndingOfBattle) {
				battleArea = this.WarField.DefendingUnit.CurrentArea;
			}
			
            List<List<UnitController>> unitControllersForEachAreas = new List<List<UnitController>>();
			this.ForEachAreaController (delegate (AreaController ac)
			{
                var unitControllersForArea = new List<UnitController>();

				List<IUnit> alignedUnits = ac.Area.GetAlignedUnitsAlive();
				if (alignedUnits.Count > 0 && !alignedUnits [0].IsNextAreasUnit ()) {
					ac.ShowEnemyMarker (); 
				} else if (alignedUnits.Count > 0) {
					alignedUnits.ForEach (delegate(IUnit unit) {

						if (unit.Side == (byte)WarFieldSide.User) {
							if (unit.CurrentArea != battleArea) {

								UnitController uc = this.GetUnitControllerByUnit (unit);
                                unitControllersForArea.Add(uc);
							}
						} else if (!this.WarField.IsEndingOfBattle || (battleArea != null && battleArea.ID != ac.Area.ID)) {
							UnitController uc = this.GetUnitControllerByUnit (unit);
                            unitControllersForArea.Add(uc);
						}
					});
				}

                if (unitControllersForArea.Count > 0)
                {
                    unitControllersForEachAreas.Add(unitControllersForArea);
                }
			});

            // The counter starts at the group count and drops as each group finishes. A group led
            // by an enemy unit plays the "AppearUnit" sound. Non-immediate groups start
            // intervalPerArea apart.
            int unitsAppearingAreaCount = unitControllersForEachAreas.Count;
            foreach (var unitControllersForArea in unitControllersForEachAreas)
            {
                if (unitControllersForArea.Count > 0 && unitControllersForArea[0].Unit.Side == (byte)WarFieldSide.Enemy)
                {
                    Singleton<DeALAudio>.Instance.Play("WarField3DSE", "AppearUnit");
                }

				if (!isImmediate) {
					this.AppearUnits(unitControllersForArea, 0, () => unitsAppearingAreaCount--);
					if (intervalPerArea > 0f) {
						yield return new WaitForSeconds (intervalPerArea);
					}
				} else {
					this.AppearUnitsImmediate(unitControllersForArea, () => unitsAppearingAreaCount--);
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
        }

        /// <summary>
        /// Chains appearances recursively: the unit at appearIndex appears, then aligns status
        /// icons across units 0..appearIndex, and only then moves to the next index. For three
        /// units A, B, C: align [A], then [A,B], then [A,B,C], then the callback. An empty list
        /// calls back immediately.
        /// </summary>
        public void AppearUnits(List<UnitController> unitControllers, int appearIndex, Action callback)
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

            StartCoroutine(uc.Appear(() => {
                                       
                StartCoroutine(uc.AlignStatusIcons(appearedUnitControllers, 
                                       () => this.AppearUnits(unitControllers, appearIndex + 1, callback))
                              );

            }));
        }

		/// <summary>
		/// Starts every unit's appearance in the same frame, each aligning icons with the prefix up
		/// to itself. The callback runs right after starting them, not after they finish.
		/// </summary>
		public void AppearUnitsImmediate(List<UnitController> unitControllers, Action callback)
		{
			int appearIndex = 0;
            unitControllers.ForEach(delegate (UnitController uc)
			{
				List<UnitController> appearedUnitControllers = unitControllers.GetRange(0, appearIndex + 1);

				StartCoroutine(uc.Appear(() => {

					StartCoroutine(uc.AlignStatusIcons(appearedUnitControllers, null));

				}));
				appearIndex++;
			});

			if (callback != null)
			{
				callback();
			}
		}

        /// <summary>
        /// Unlike the other lookups, this one throws KeyNotFoundException for an unknown ID instead
        /// of returning null.
        /// </summary>
        public AreaController GetAreaControllerByAreaID(UInt32 areaID)
		{
			return this.areaControllerMap [areaID];
		}

		public NPCEnemyMarkerController GetEnemyMarkerControllerByAreaID(UInt32 areaID)
		{
			if (!this.enemyMarkerControllerMap.ContainsKey (areaID)) {
				return null;
			}
			return this.enemyMarkerControllerMap [areaID];
		}

		public UnitController GetUnitControllerByUnit(IUnit unit)
		{
			if (this.unitControllerMap.ContainsKey (unit)) {
				return this.unitControllerMap[unit];
			}
			return null;
		}

        /// <summary>
        /// Two-level lookup by side and then unit ID. It returns null when either level is missing.
        /// </summary>
        private UnitController GetUnitControllerBySideAndUnitID(UInt32 side, Byte unitID)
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
        /// Creates a status icon named Unit_{side}_{id} and attaches a UnitController, then
        /// registers it in both maps. Add throws if the unit, or its ID within its side, is already
        /// registered. With initializeOnly true the callback runs at once. Otherwise the callback
        /// is passed to Appear and this coroutine waits for it.
        /// </summary>
        public IEnumerator SpawnUnit(IUnit unit, bool initializeOnly, Action callback)
        {
            GameObject unitObj = unit.gameObject;

            GameObject unitStatusIconObj = GameObject.Instantiate(this.unitStatusIconPrefab) as GameObject;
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

			if (initializeOnly) {
				if (callback != null) {
					callback ();
				}
			} else {
				yield return StartCoroutine (uc.Appear (callback));

			}
		}

        // --- ForEach Start -------------

        public void ForEachUnitController(Action<UnitController> action)
        {
			// The public overload visits only controllers whose GameObject is active in the
			// hierarchy.
			this.ForEachUnitController(action, true);
        }

		/// <summary>
		/// The action runs over a copied list, so changes to unitControllerMap during the action do
		/// not disturb this iteration.
		/// </summary>
		private void ForEachUnitController(Action<UnitController> action, bool isActiveOnly)
		{
			var ucList = new List<UnitController>();
            foreach (var kv in unitControllerMap)
            {
                ucList.Add(kv.Value);
            }
			if (isActiveOnly) {
				ucList = ucList.FindAll (delegate (UnitController uc) {
					return uc.gameObject.activeInHierarchy;
				});
			}

            ucList.ForEach(delegate(UnitController uc) {
				action(uc);
			});
		}

		/// <summary>
		/// Iterates the dictionary directly, so an action that adds or removes areas would make the
		/// enumeration throw InvalidOperationException.
		/// </summary>
		public void ForEachAreaController(Action<AreaController> action)
		{
			foreach (var kv in this.areaControllerMap)
			{
				action(kv.Value);
			}
		}

		/// <summary>
		/// Instantiates the cut scene under this object and adds a skip button anchored to it. The
		/// button's Click is wired to SkipCutScene, and the cut scene is deactivated until
		/// PlayCutScene. The instance is stored in the field only at the end.
		/// </summary>
		private void InitializeCutScene()
		{
			if (this.cutScenePrefab == null) {
				this.cutScenePrefab = UnityEngine.Resources.Load("Prefabs/CutScene/CutScene") as UnityEngine.GameObject;
			}
			var cutSceneObj = UnityEngine.Object.Instantiate(this.cutScenePrefab) as UnityEngine.GameObject;
			cutSceneObj.transform.parent = this.transform;

            CutSceneController cutSceneController = cutSceneObj.GetComponent<CutSceneController>();
			cutSceneController.Initialize ();


			// ユーザ操作でキャンセル可能なボタンを表示する
			GameObject prefab = UnityEngine.Resources.Load("Prefabs/NPCWarField/SkipCutSceneButton") as UnityEngine.GameObject;
			var skipgameObject = UnityEngine.Object.Instantiate(prefab) as UnityEngine.GameObject;
			skipgameObject.transform.parent = cutSceneController.transform;
			skipgameObject.transform.localScale = Vector3.one;
			
			
			// 所属位置の決定
			global::UIWidget skiptUIWidget = skipgameObject.GetComponent<global::UIWidget>();
			// Setting the anchor and then resetting and updating anchors positions the widget
			// against the cut scene right away.
			skiptUIWidget.SetAnchor (cutSceneController.transform);
			skiptUIWidget.ResetAnchors ();
			skiptUIWidget.UpdateAnchors ();
			
			
			// ボタンの必要処理
			skipgameObject.GetComponentInChildren<ButtonController> ().Click += SkipCutScene;

            cutSceneController.gameObject.SetActive(false);

            this.cutSceneController = cutSceneController;

        }
		/// <summary>
		/// 予告をスキップする
		/// </summary>
		private void SkipCutScene()
		{
			// Fades the cut scene to alpha 0 over 0.1333 s and finishes playback when the tween
			// ends.
			global::TweenAlpha tw = global::TweenAlpha.Begin(cutSceneController.gameObject, 0.13333334f, 0f); 
			tw.AddOnFinished(()=> {
				this.cutSceneController.FinishPlay(null);
			});

		}
		/// <summary>
		/// Hides footer buttons if they were visible and restores them afterwards. It sets alpha
		/// back to 1 with zero duration, which also clears a fade-out left by SkipCutScene. The UI
		/// camera is disabled for the duration of playback.
		/// </summary>
		public void PlayCutScene(Landetix.Model.CutScene.ICutScene cutScene, Action callback)
        {
			var isFooterVisible = this.UIRootController.IsFooterVisible;
			if (isFooterVisible) {
				this.UIRootController.HideButtons();
			}

            cutSceneController.gameObject.SetActive(true);
			global::TweenAlpha.Begin(cutSceneController.gameObject, 0f, 1f); 
			this.uiCamera.enabled = false;

			cutSceneController.PlayCutScene(cutScene, () => {
				cutSceneController.gameObject.SetActive(false);
				this.uiCamera.enabled = true;

				if (isFooterVisible) {
					this.UIRootController.ShowButtons();
				}
				
				if (callback != null) {
					callback ();
				}
			});
        }

        public void PlayCutScene(List<Landetix.Model.CutScene.ICutScene> cutScenes, Action callback)
		{
            //定義されているリスト分再生する
			StartCoroutine(this.GetCutSceneIterator(cutScenes, callback));
		}
		
		/// <summary>
		/// Plays the cut scenes one by one, waiting each frame until the current one's callback
		/// sets isDone. An empty list calls back immediately.
		/// </summary>
		private IEnumerator GetCutSceneIterator(List<Landetix.Model.CutScene.ICutScene> cutScenes, Action callback)
		{
			bool isDone = true;
			foreach(Landetix.Model.CutScene.ICutScene cutScene in cutScenes)
			{
				isDone = false;
				this.PlayCutScene(cutScene, () => isDone = true);
				while (!isDone){
					yield return null;
				}
			}
			
			if(callback != null)
			{
				callback();
			}
		}

		/// <summary>
		/// These fields are all assigned in Initialize and remain zero until it runs.
		/// </summary>
		private Vector3 terrainPosition;
		
		private Vector2 terrainTextureSize;

		private Vector2 validTerrainTextureSize;

		private Vector3 cameraPosition;

		private Quaternion cameraRotation;

		private Vector2 objectPlaneSize;

		private Vector3 stagePosition;

		/// <summary>
		/// ローカル座標 から ワールド座標に変換
		/// </summary>
		/// <returns>The world position of stage UV.</returns>
		/// <param name="uv">UV.</param>
		public Vector3 GetWorldPositionOfStageUV(Vector2 uv)
		{
			// Maps UV 0..1 onto the 10×18 plane centred on the stage origin. UV (0.5, 0.5) is the
			// stage origin, and UV (1, 0) is local (5, 0, −9) before the stage transform turns it
			// into world coordinates.
			Vector3 position = this.stage.transform.TransformPoint(new Vector3((uv.x - 0.5f) * this.objectPlaneSize.x, 0.0f, (uv.y - 0.5f) * this.objectPlaneSize.y));
			return position;
		}
		
		/// <summary>
		/// ワールド座標 から ローカル座標に変換
		/// </summary>
		/// <returns>The stage UV of world position.</returns>
		/// <param name="position">Position.</param>
		public Vector2 GetStageUVOfWorldPosition(Vector3 position)
		{
			// Inverse of GetWorldPositionOfStageUV. Height above the stage plane is dropped, so
			// only X and Z survive the round trip.
			Vector3 local = this.stage.transform.InverseTransformPoint(position);
			Vector2 uv = new Vector2((local.x / this.objectPlaneSize.x) + 0.5f, (local.z / this.objectPlaneSize.y) + 0.5f);
			return uv;
		}

		/// <summary>
		/// Areaのワールド座標を求める
		/// </summary>
		/// <returns>The area world position.</returns>
		/// <param name="area">Area.</param>
		public Vector3 CalcAreaWorldPosition(IArea area)
		{
			// The area's Position is treated as a stage UV.
			Vector2 uv = area.Position;
			Vector3 areaObjPosition = this.GetWorldPositionOfStageUV(uv);
			
			return areaObjPosition;
		}
		
		/// <summary>
		/// Assigned in Initialize from the terrain width and depth times initialCameraSizeRate, and
		/// passed to the background mesh.
		/// </summary>
		public Vector3 TerrainScale{ get; private set;}

        /// <summary>
        /// Asks NPCWarFieldRoot to show an abort dialog. If that throws (logged as a warning) or
        /// returns no dialog, it aborts immediately instead.
        /// </summary>
        public void Abort()
        {
            NPCWarFieldRoot NPCWarFieldRoot = this.GetComponent<NPCWarFieldRoot>();
			
			AlertDialog dialog = null;
			try {
				dialog = NPCWarFieldRoot.ShowAbortDialog();
			} catch(Exception e){
				Debug.LogWarning(e.Message);
			}
			if (dialog == null) {
				NPCWarFieldRoot.Abort();
			}
        }

        /// <summary>
        /// A cut scene still playing anywhere in the scene is skipped first, and nothing else
        /// happens. Otherwise, only when IsBackKeyAcceptable is set, the footer's go-to-city action
        /// is triggered.
        /// </summary>
        public void Back()
        {
			// 中断を選んだ場合予告をスキップする
			var cutSceneController = UnityEngine.Object.FindObjectOfType<Landetix.GameComponent.CutScene.Controller.CutSceneController>();
			if (cutSceneController != null && !cutSceneController.IsFinished) {
				SkipCutScene();
				return;
			}

			if (!this.IsBackKeyAcceptable) { return; }
			
			HudManager.Footer.OnClickGoToCityButton ();
		}

		/// <summary>
		/// The scene switch to Gacha happens inside the HideButtons callback, after the buttons
		/// have been hidden.
		/// </summary>
		public void OpenGachaScene()
		{
			this.UIRootController.HideButtons(() => {
				SceneSwitcher.SwitchScene(Landetix.GameComponent.Common.Scenes.Gacha);
			});
		}

    }
}
