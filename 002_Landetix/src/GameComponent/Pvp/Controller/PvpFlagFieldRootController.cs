/*
 * Loads a flag-field prefab under this object and finds its parts by child name: its camera, swipe
 * area, lens-flare light, counter blocks and flag deploy points. It then drives that camera every
 * LateUpdate. Initialize must run first: it builds the field, hides it and sets the counter to
 * zero flags. A results flow calls ReserveWonFlag with the flags just won, then SetFlagCount with
 * the new total, so the counter shows the total minus the reserved flags. PlayWonFlag then starts
 * a coroutine that plants flag instances one by one while the camera follows and shakes, and the
 * camera state fields are shared between that coroutine and the swipe handlers. OnDestroy stops
 * the presentation, destroys the field and unsubscribes from input.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.Pvp.Controller
{
	/// <summary>
	/// 旗士リングフィールドカメラコントローラー
	/// </summary>
	public class PvpFlagFieldRootController : GameBehaviour
	{
		#region member variables

		/// <summary>
		/// Mirrors the GameObject's active state; only the Active setter writes it.
		/// </summary>
		private bool _active;
		private GameObject flagFieldInstance = null; // FlagField prefab instance
		private Camera flagFieldCamera = null; // 旗士リングフィールド用カメラ
		private UITouchEventHandler touchEventHandler;
		/// <summary>
		/// Backing value for Visible; the camera's enabled flag follows it only if the camera
		/// exists when the value is set.
		/// </summary>
		private bool visible;

		private Light lensFlareLight; // 旗士リングフィールドのレンズフレア用ライトも操作する
		private float currentCamSpeed; // 現在のカメラスライド速度
		private float currentCamSpeedDownWeight; // 現在のカメラスライド速度減衰度

		/// <summary>
		/// Set from the bounds of the swipe-area collider by FindSwipeCapableArea, or to -1 and 1
		/// if that collider is missing; UpdateCamPos clamps the camera's world x to this range.
		/// </summary>
		private float minSwipeAreaWorldX; // スワイプでカメラを移動させても良い範囲の左端
		private float maxSwipeAreaWorldX; // スワイプでカメラを移動させても良い範囲の右端

		// カメラの移動定数
		public CamSwipeParam camSwipeParam = new CamSwipeParam();

		private WonFlagCamMoveParam wonFlagParam = new WonFlagCamMoveParam();
		/// <summary>
		/// Lerp rate used by UpdateCamTargetMove; SetTargetPosMove replaces it for each new target.
		/// </summary>
		private float currentPosTargetMoveSpeed = 1.0f; // カメラ移動ターゲットへの移動速度係数

		/// <summary>
		/// The x the camera returns to when Visible is turned on. CreateFlagField sets it to the
		/// leftmost deploy point when any exist; otherwise it keeps the camera's prefab x.
		/// </summary>
		private float camPosDefaultX;          // カメラの初期位置
		private float camPosTargetX;           // カメラの移動先位置
		/// <summary>
		/// True from SetTargetPosMove until the camera comes within posTargetStopThreshold of the
		/// target, or until a tap or a swipe past the dead zone cancels it; while true, swipe
		/// inertia is not applied.
		/// </summary>
		private bool isValidCamPosTarget;      // カメラの移動ターゲット位置は有効か?
		private float posTargetStopThreshold; // カメラの移動停止しきい値

		// カメラの振動定数
		private CamShakeParam camShakeParam = new CamShakeParam();
		/// <summary>
		/// Non-null only while a shake is pending or running; UpdateCamTargetMove drops it once it
		/// reports IsEnded, which lets UpdateCamera return to swipe mode.
		/// </summary>
		private CameraShaker camShaker;

		// 旗任務獲得関連

		private GameObject wonFlagPrefab;

		private static readonly string userSwipeAreaName = "user_swipe_area";

		private static readonly string wonFlagAreaName = "flag_get_animation_area";

		private static readonly string wonFlagPrefabPath = "Prefabs/Pvp/FlagField/WonFlag.prefab";

		/// <summary>
		/// MaxValue and MinValue act as "not yet searched" markers for FindWonFlagArea. After any
		/// search, even a failed one that writes -1 and 1, they no longer match, so no second
		/// search runs.
		/// </summary>
		private float minWonFlagAreaWorldX = float.MaxValue; // 獲得した旗の設置範囲の左端
		private float maxWonFlagAreaWorldX = float.MinValue; // 獲得した旗の設置範囲の右端

		/// <summary>
		/// Set when the won-flag coroutine starts; cleared at its end or when DeleteWonFlagAll or
		/// ReleaseAll stops it.
		/// </summary>
		private bool isPlayingWonFlags;
		/// <summary>
		/// Every flag planted by CreateOneWonFlag, in planting order; DeleteWonFlagAll destroys and
		/// clears them.
		/// </summary>
		private List<WonFlagInst> wonFlags = new List<WonFlagInst>();
		/// <summary>
		/// Built lazily by the WonFlagDeployPosList property and sorted by InitializeWonFlags so
		/// that index 0 has the largest world x.
		/// </summary>
		private List<WonFlagDeployPos> wonFlagDeployPosList;

		/// <summary>
		/// The count last shown on the blocks; -1 means none shown yet, so the next
		/// SetCurrentFlagCountInternal call cannot be skipped as unchanged.
		/// </summary>
		private int currentFlagCount = -1;
		/// <summary>
		/// Flags reserved by ReserveWonFlag for the next presentation; -1 or 0 means nothing is
		/// reserved, and PlayWonFlag resets it to -1 after use.
		/// </summary>
		private int wonFlagCount = -1;

		/// <summary>
		/// Null until CreateFlagBlocks succeeds once; it is never rebuilt after that.
		/// </summary>
		private List<FlagBlock> flagBlocks;

		#endregion member variables

		#region public properities

		private static readonly string flagFieldPrefabPath = "Prefabs/Pvp/FlagField/FlagField.prefab";

		public bool Active
		{
			get
			{
				return _active;
			}
			set
			{
				_active = value;
				// Deactivating the GameObject also stops LateUpdate and any running coroutine,
				// including the won-flag presentation.
				this.gameObject.SetActive(_active);
			}
		}

		public Camera FlagFieldCamera
		{
			get
			{
				return flagFieldCamera;
			}
		}

		public Texture FlagFieldTexture
		{
			get
			{
				// Reads straight through to the camera, so it needs FindFlagFieldCamera to have
				// found one.
				return flagFieldCamera.targetTexture;
			}
		}

		/// <summary>
		/// 旗士リングフィールドの描画ON/OFF
		/// </summary>
		public bool Visible
		{
			get
			{
				return visible;
			}
			set
			{
				visible = value;
				if (flagFieldCamera != null)
				{
					flagFieldCamera.enabled = value;
				}

				if (value) // OFF => ON
				{
					// Each switch to true snaps the camera back to camPosDefaultX; because the
					// previous value is not checked, setting true while already visible snaps it
					// too.
					ResetCameraDefaultPos();
				}
			}
		}

		private Light LensFlareLight
		{
			get
			{
				// Retried on every access while null, so a field without a flare light repeats the
				// search and its error log each time.
				if (this.lensFlareLight == null)
				{
					lensFlareLight = FindLensFlareLight();
				}
				return this.lensFlareLight;
			}
		}

		private GameObject WonFlagPrefab
		{
			get
			{
				// Cached after the first successful Resources load; a failed load returns null and
				// is retried on the next access.
				if (wonFlagPrefab == null)
				{
					wonFlagPrefab = LoadPrefab(wonFlagPrefabPath, LoadMode.FromResources);
				}
				return wonFlagPrefab;
			}
		}

		// 旗任務獲得演出再生中か
		public bool IsPlayingWonFlags
		{
			get
			{
				return this.isPlayingWonFlags;
			}
		}

		private List<WonFlagDeployPos> WonFlagDeployPosList
		{
			get
			{
				// Only a non-null result is cached; with no field instance, the search and its
				// error log repeat on each access.
				if (this.wonFlagDeployPosList == null)
				{
					this.wonFlagDeployPosList = CreateWonFlagDeployPosList();
				}
				return this.wonFlagDeployPosList;
			}
		}

		#endregion public properities

		#region protected methods

		void OnDestroy()
		{
			// Unity calls this when the component is destroyed; it ends the presentation and
			// detaches the touch handler's callbacks from this object.
			ReleaseAll();
		}

		void LateUpdate()
		{
			// Coroutines resumed with yield return null or WaitForSeconds run before LateUpdate,
			// so targets the presentation sets in a frame take effect in that same frame.
			UpdateCamera();
		}

		#endregion protected methods

		#region public methods

		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize()
		{
			// Creates or reuses the field and its camera first; CreateFlagBlocks below needs
			// flagFieldInstance and silently does nothing without it.
			CreateFlagField();

			// Disables the camera until a caller sets Visible to true, which also resets the
			// camera x.
			Visible = false;

			// 本数カウンター黒板の初期化
			CreateFlagBlocks();
			currentFlagCount = -1; // 一度は強制的に反映させる
			wonFlagCount = -1;
			// With 0, every matched block is hidden, because each mapping's minimum count is at
			// least 1.
			SetCurrentFlagCountInternal(0);
		}

		/// <summary>
		/// 解放
		/// </summary>
		private void ReleaseAll()
		{
			// Stopping by string only affects coroutines started with the same string, which
			// matches the StartCoroutine call in PlayWonFlagWithCount.
			StopCoroutine("PlayWonFlagGetBody");
			isPlayingWonFlags = false;

			// Cancels shakes still scheduled with Invoke by the presentation, so none fires after
			// teardown.
			CancelInvoke("ShakeCamera");

			// Won flags are parented under deploy points inside the field, so destroying the field
			// destroys them too; wonFlags itself is not cleared here.
			DeleteFlagField();
			flagFieldCamera = null;

			// Does nothing if no handler was registered.
			ReleaseInputEvent();
		}

		#endregion public methods

		#region operate FlagField

		/// <summary>
		/// 旗士リングフィールドの初期化
		/// </summary>
		private void CreateFlagField()
		{
			// An existing instance is reused, so calling Initialize again repeats only the lookups
			// below.
			if (flagFieldInstance == null)
			{
				// With no load mode given, LoadPrefab uses the asset bundle loader with the
				// spec-specific path from GetSpecBasePath.
				GameObject flagFieldPrefab = LoadPrefab(flagFieldPrefabPath);
				if (flagFieldPrefab == null)
				{
					return;
				}

				var flagFieldInst = UnityEngine.Object.Instantiate(flagFieldPrefab) as GameObject;
				if (flagFieldInst == null)
				{
					Debug.LogError("failed to instantiate gameobject flag field");
					return;
				}
				// Setting transform.parent keeps the instance's world position.
				flagFieldInst.transform.parent = this.transform;
				flagFieldInstance = flagFieldInst;
			}

			// Order matters: the camera must be found before ResetCameraDefaultPos, and
			// InitializeWonFlags must sort the deploy points before the last entry is read as the
			// default x.
			FindFlagFieldCamera();

			FindSwipeCapableArea();

			InitializeWonFlags();

			// カメラ初期値を設定
			if (WonFlagDeployPosList.Count > 0)
			{
				// After the right-to-left sort, the last entry has the smallest x. The camera
				// therefore starts over the leftmost deploy point, which is also where the final
				// won flag lands.
				camPosDefaultX = WonFlagDeployPosList[WonFlagDeployPosList.Count - 1].deployPos.position.x;
			}
			ResetCameraDefaultPos();

			// レンズフレアUp
			if (LensFlareLight != null)
			{
				// Enabled once here; no other line in this class changes the light's enabled flag.
				LensFlareLight.enabled = true;
			}
		}

		private void ResetCameraDefaultPos()
		{
			if (flagFieldCamera != null)
			{
				var pos = flagFieldCamera.transform.position;
				// Only x changes; y and z keep their current values.
				pos.x = camPosDefaultX;
				flagFieldCamera.transform.position = pos;
			}
		}

		/// <summary>
		/// 旗士リングフィールドからカメラを取り出します
		/// </summary>
		private void FindFlagFieldCamera()
		{
			if (flagFieldInstance == null)
			{
				Debug.LogError("flagFieldInstance is null");
				return;
			}

			// Includes inactive children; the first camera named exactly "Main Camera" is used,
			// and its x becomes the provisional default.
			Camera[] cameras = flagFieldInstance.GetComponentsInChildren<Camera>(true);
			foreach (var cam in cameras)
			{
				if (cam.name == "Main Camera")
				{
					this.flagFieldCamera = cam;
					camPosDefaultX = cam.transform.position.x;
					break;
				}
			}
			if (flagFieldCamera == null)
			{
				Debug.LogError("failed to find flag field \"Main Camera\"");
			}
		}

		/// <summary>
		/// 旗士リングフィールドを削除
		/// </summary>
		private void DeleteFlagField()
		{
			if (flagFieldInstance != null)
			{
				// Deactivated first because Destroy takes effect at the end of the frame; this
				// hides the field at once.
				flagFieldInstance.SetActive(false);
				UnityEngine.Object.Destroy(flagFieldInstance);
				flagFieldInstance = null;
			}
		}

		#endregion operate FlagField

		#region initialize flag blocks as flag counter

		/// <summary>
		/// 本数カウンター用マッピングデータ検索
		/// </summary>
		/// <param name="flagMappingDataArray">本数カウンター用マッピングデータ配列</param>
		/// <param name="flagNumber">本数カウンター上のブロック番号</param>
		/// <param name="isMultipleFlag">複本数ブロックか</param>
		/// <returns>本数カウンター用マッピングデータ。見つからなければnull</returns>
		private FlagMapping FindFlagMappingData(FlagMapping[] flagMappingDataArray, int flagNumber, bool isMultipleFlag)
		{
			// A linear search that returns the first entry whose kind and number both match; in
			// the table built by CreateFlagBlocks, each kind-and-number pair occurs once.
			foreach (var data in flagMappingDataArray)
			{
				if (data.isMultipleFlag != isMultipleFlag)
				{
					continue;
				}

				if (data.flagNumber == flagNumber)
				{
					return data;
				}
			}

			// A null result makes CreateFlagBlocks log the name and skip that renderer.
			return null;
		}

		/// <summary>
		/// 本数カウンター用黒板の初期化
		/// </summary>
		private void CreateFlagBlocks()
		{
			// Runs only once; a second Initialize keeps the blocks found the first time.
			if (flagBlocks != null)
			{
				return;
			}

			// Without a field there is nothing to scan, and flagBlocks stays null so a later call
			// can still build it.
			if (flagFieldInstance == null)
			{
				return;
			}

			List<FlagBlock> tmpFlagBlocks = new List<FlagBlock>();

			// 本数カウンター用マッピングデータ配列
			var flagMappingTable = new FlagMapping[]
			{
				new FlagMapping(1, 1, 1, false),
				new FlagMapping(2, 2, 2, false),
				new FlagMapping(3, 3, 3, false),
				new FlagMapping(4, 4, 4, false),
				new FlagMapping(5, 5, 5, false),
				new FlagMapping(6, 6, 6, false),
				new FlagMapping(7, 7, 7, false),
				new FlagMapping(8, 8, 8, false),
				new FlagMapping(9, 9, 9, false),
				new FlagMapping(10, 10, 10, false),
				new FlagMapping(11, 11, 11, false),
				new FlagMapping(12, 12, 12, false),
				new FlagMapping(13, 13, 13, false),
				new FlagMapping(14, 14, 14, false),
				new FlagMapping(15, 15, 15, false),
				new FlagMapping(16, 16, 16, false),
				new FlagMapping(17, 17, 17, false),
				new FlagMapping(18, 18, 18, false),
				new FlagMapping(19, 19, 19, false),
				new FlagMapping(20, 20, 20, false),
				new FlagMapping(1, 21, 50, true),
				new FlagMapping(2, 51, 100, true),
				new FlagMapping(3, 101, 300, true),
				new FlagMapping(4, 301, 1000, true),
				new FlagMapping(5, 1001, 2000, true),
				new FlagMapping(6, 2001, 3000, true),
				new FlagMapping(7, 3001, -1, true)
			};

			// ブロック読み込み条件
			string single_block_button_name_head = "f_b";
			string multiple_block_button_name_head = "F_0"; // 本数カウンター用マッピングデータ配列のflagNumberはint型なので2桁ブロックも1始まりの連続番号とする

			// 旗士リングフィールド内をめぐり、黒板用メッシュレンダラーオブジェクトを探す
			MeshRenderer[] renderers = flagFieldInstance.GetComponentsInChildren<MeshRenderer>(true);
			// Every MeshRenderer under the field, inactive ones included, is tested against the
			// two name prefixes.
			foreach (var renderer in renderers)
			{
				int number = 0;
				bool isParseSucceeded = false;

				// オブジェクト本体名のヘッドが引っかかれば
				bool blockObjNameMatched = false;
				bool isMultipleFlag = false;

				// The single prefix is tested first; a name matching neither prefix leaves
				// isParseSucceeded false and is ignored.
				if (renderer.name.StartsWith(single_block_button_name_head))
				{
					// Replace removes every occurrence, not only the leading one. For example,
					// "f_b12" becomes "12" and parses to single block 12, whose range is 12 to 12.
					string parseText = renderer.name.Replace(single_block_button_name_head, string.Empty);
					isParseSucceeded = int.TryParse(parseText, out number);
					isMultipleFlag = false;
				}
				else if (renderer.name.StartsWith(multiple_block_button_name_head))
				{
					// For example, "F_03" becomes "3", which maps to the multiple block with range
					// 101 to 300.
					string parseText = renderer.name.Replace(multiple_block_button_name_head, string.Empty);
					isParseSucceeded = int.TryParse(parseText, out number);
					isMultipleFlag = true;
				}
				blockObjNameMatched = isParseSucceeded;

				if (blockObjNameMatched)
				{
					// ブロックの識別数値が取得できたら本数カウンター用マッピングデータを探す
					var flagMapping = FindFlagMappingData(flagMappingTable, number, isMultipleFlag);
					if (flagMapping == null)
					{
						Debug.LogError(string.Format("failed to FindFlagMappingData(..., {0}, {1})", number, isMultipleFlag));
						continue;
					}

					// 見つかったら本数カウンター用黒板情報を作成
					FlagBlock flagBlock = new FlagBlock();
					// Only the renderer's GameObject and the range are kept;
					// SetCurrentFlagCountInternal later toggles this object's visibility.
					flagBlock.flagBlockInstance = renderer.gameObject;
					flagBlock.flagCountRangeMin = flagMapping.flagCountRangeMin;
					flagBlock.flagCountRangeMax = flagMapping.flagCountRangeMax;
					tmpFlagBlocks.Add(flagBlock);
				}
			}

			// Assigned only after the scan, so flagBlocks is either null or complete.
			flagBlocks = tmpFlagBlocks;
		}

		#endregion initialize flag blocks as flag counter

		#region set currentFlagCount for flag blocks as flag counter

		/// <summary>
		/// 旗任務獲得演出で旗を追加する本数を予約
		/// </summary>
		/// <param name="_wonFlagCount">追加本数</param>
		public void ReserveWonFlag(int _wonFlagCount)
		{
			// Only stored here; SetFlagCount uses it to hold back the counter, and PlayWonFlag
			// consumes it.
			wonFlagCount = _wonFlagCount;
		}

		/// <summary>
		/// 旗本数表示ブロックに現在の旗本数を反映する
		/// </summary>
		/// <param name="currentCount">旗本数</param>
		public void SetFlagCount(int currentCount)
		{
			// Removes any planted flags and stops a running presentation first, so every count
			// update starts from a field with no won flags.
			DeleteWonFlagAll();

			Debug.Log("current : " + currentCount + " wonCount : " + wonFlagCount);

			//wonFlagCountは0では設定されない様に別段でチェックしている（0の場合はmetaflagが0である）
			if (wonFlagCount > 0 && (currentCount - wonFlagCount) >= 0)
			{
				// Example: a total of 25 with 3 reserved shows 22; a total of 2 with 3 reserved
				// goes to the else branch and shows 2.
				SetCurrentFlagCountInternal(currentCount - wonFlagCount);
			}
			else
			{
				SetCurrentFlagCountInternal(currentCount);
			}
		}

		private void SetCurrentFlagCountInternal(int _currentFlagCount)
		{
			// Does nothing before CreateFlagBlocks has found blocks.
			if (flagBlocks == null)
			{
				return;
			}

			// Skips redundant SetActive calls when the count is unchanged.
			if (currentFlagCount == _currentFlagCount)
			{
				return;
			}

			foreach (var flagBlock in flagBlocks)
			{
				// Only the minimum is compared, so blocks accumulate. With 22, all twenty single
				// blocks and the multiple block starting at 21 are shown, while the one starting
				// at 51 is hidden.
				if (_currentFlagCount >= flagBlock.flagCountRangeMin)
				{
					// 現フラグ数がブロックの最少値以上なら表示
					flagBlock.flagBlockInstance.SetActive(true);
				}
				else
				{
					// それ以外は非表示
					flagBlock.flagBlockInstance.SetActive(false);
				}
			}

			currentFlagCount = _currentFlagCount;
		}

		#endregion set currentFlagCount for flag blocks as flag counter

		#region load prefab

		/// <summary>
		/// Resourcesフォルダから読むか、AssetBundleLoaderから読むか
		/// </summary>
		public enum LoadMode
		{
			FromResources,
			FromAssetBundleLoader
		}

		/// <summary>
		/// オブジェクト読み込み
		/// </summary>
		public static UnityEngine.Object LoadObject(LoadMode loadMode, string basePath, string ext)
		{
			UnityEngine.Object prefabData = null;

			// Any other enum value leaves prefabData null.
			switch (loadMode)
			{
			case LoadMode.FromResources:
				// Resources.Load takes the path without extension, so ext is ignored here.
				prefabData = Resources.Load(basePath);
				break;
			case LoadMode.FromAssetBundleLoader:
				// The asset bundle loader receives the full path, extension included.
				prefabData = TeldaRel.AssetBundle.AssetBundleLoader.Load<UnityEngine.Object>(basePath + ext);
				break;
			}

			return prefabData;
		}

		private string GetSpecBasePath(out string ext, string path)
		{
			// 拡張子を分離
			string tExt = string.Empty;
			string tBasePath = path;
			string assetSpecSuffix = string.Empty;
			// Splits at the last dot; because found must be above 0, a path with no dot or with a
			// dot only at index 0 keeps the whole path as the base and leaves ext empty.
			int found = path.LastIndexOf(".");
			if (found > 0)
			{
				tExt = path.Substring(found);
				tBasePath = path.Substring(0, found);
			}

			// デバイス毎にアセットパス末尾文字を追加
			if (Common.DeviceSpec.IsVeryLowSpecDevice)
			{
				// Very low spec is checked first, so it wins when both flags are set.
				assetSpecSuffix = "_verylow";
			}
			else if (Common.DeviceSpec.IsLowSpecDevice)
			{
				assetSpecSuffix = "_low";
			}

			// 拡張子、アセットパスを返す
			ext = tExt;
			// Example: "Prefabs/Pvp/FlagField/FlagField.prefab" on a low-spec device yields
			// "Prefabs/Pvp/FlagField/FlagField_low" with ext ".prefab".
			return tBasePath + assetSpecSuffix;
		}

		private GameObject LoadPrefab(string path, LoadMode? loadMode = null)
		{
			string ext = string.Empty;
			// Every prefab path gets the spec suffix, so low-spec devices load separate assets
			// named with that suffix.
			string assetPath = GetSpecBasePath(ext: out ext, path: path);

			GameObject prefab = null;
			if (loadMode != null)
			{
				prefab = LoadObject((LoadMode)loadMode, assetPath, ext) as GameObject;
			}
			else
			{
				// The field prefab takes this path, while WonFlagPrefab passes FromResources.
				prefab = LoadObject(LoadMode.FromAssetBundleLoader, assetPath, ext) as GameObject;
			}

			// The "as GameObject" cast also yields null when the loaded asset is not a GameObject,
			// so both cases log the same error.
			if (prefab == null)
			{
				Debug.LogError(string.Format("failed to load prefab [{0}]", path));
				return null;
			}

			return prefab;
		}

		#endregion load prefab

		#region camera saisei

		/// <summary>
		/// 指定した名前のメッシュコライダーを元に、X座標上の左右の範囲を求める
		/// </summary>
		/// <param name="areaName">エリア名</param>
		/// <param name="minAreaWorldX">エリア左端</param>
		/// <param name="maxAreaWorldX">エリア右端</param>
		/// <returns>見つかればtrue</returns>
		private bool FindAreaByName(string areaName, out float minAreaWorldX, out float maxAreaWorldX)
		{
			// Fallback range written even on failure, so callers get -1 to 1 when the collider is
			// missing.
			minAreaWorldX = -1.0f;
			maxAreaWorldX = 1.0f;

			MeshCollider targetMeshCollider = null;
			// Requires flagFieldInstance; only the first collider with an exactly matching name is
			// used.
			var meshColliders = flagFieldInstance.GetComponentsInChildren<MeshCollider>(true);
			foreach (var meshCollider in meshColliders)
			{
				if (meshCollider.name == areaName)
				{
					targetMeshCollider = meshCollider;
					break;
				}
			}
			if (targetMeshCollider == null)
			{
				Debug.LogError(string.Format("failed to find area [{0}] in FlagField", areaName));
				return false;
			}

			// World-space bounds, so the range follows where the field sits under this object.
			minAreaWorldX = targetMeshCollider.bounds.min.x;
			maxAreaWorldX = targetMeshCollider.bounds.max.x;

			return true;
		}

		/// <summary>
		/// 獲得した旗の設置範囲を求める。旗の設置範囲は一度設定したら二度と求めない
		/// </summary>
		private void FindWonFlagArea()
		{
			// Both fields still at their initial markers means no search has run yet.
			if (minWonFlagAreaWorldX == float.MaxValue &&
				maxWonFlagAreaWorldX == float.MinValue)
			{
				FindAreaByName(wonFlagAreaName, out this.minWonFlagAreaWorldX, out this.maxWonFlagAreaWorldX);
			}
		}

		/// <summary>
		/// 旗任務獲得演出の停止ポイント一覧を生成
		/// </summary>
		private List<WonFlagDeployPos> CreateWonFlagDeployPosList()
		{
			if (flagFieldInstance == null)
			{
				Debug.LogError("flagFieldInstance is null");
				return null;
			}

			string flag_deploy_pos_name_head = "flag_pos_";

			List<WonFlagDeployPos> tmpWonFlagDeployPosList = new List<WonFlagDeployPos>();

			// 停止ポイントを抽出
			var transforms = flagFieldInstance.GetComponentsInChildren<Transform>(true);
			// Includes inactive transforms; any transform whose name is the prefix followed by an
			// integer becomes a deploy point.
			foreach (var trans in transforms)
			{
				int number = 0;
				bool isParseSucceeded = false;
				bool blockObjNameMatched = false;

				if (trans.name.StartsWith(flag_deploy_pos_name_head))
				{
					string parseText = trans.name.Replace(flag_deploy_pos_name_head, string.Empty);
					// The parsed number is stored in posNumber, but the order comes from the x
					// sort in InitializeWonFlags.
					isParseSucceeded = int.TryParse(parseText, out number);
				}
				blockObjNameMatched = isParseSucceeded;

				if (blockObjNameMatched)
				{
					WonFlagDeployPos flagDeployPos = new WonFlagDeployPos(trans, number);
					tmpWonFlagDeployPosList.Add(flagDeployPos);
				}
			}

			// When no name matches, an empty list is returned and cached, and the presentation
			// then plants nothing.
			return tmpWonFlagDeployPosList;
		}

		/// <summary>
		/// 単発の旗を生成し、整列済み停止ポイント一覧の指定番から設置。同時に一覧に保存
		/// </summary>
		/// <param name="posNumber">停止ポイント一覧に対応した番号</param>
		/// <returns>成功すれば、旗インスタンスへの参照を返す</returns>
		private WonFlagInst CreateOneWonFlag(int posNumber)
		{
			// The index refers to the sorted list, not to the number parsed from the name.
			if (0 > posNumber || posNumber >= WonFlagDeployPosList.Count)
			{
				Debug.LogError(string.Format("failed to find won flag deploy pos. number [{0}]", posNumber));
				return null;
			}

			var flagDeployPos = WonFlagDeployPosList[posNumber];

			var wonFlag = UnityEngine.Object.Instantiate(WonFlagPrefab) as GameObject;
			if (wonFlag == null)
			{
				Debug.LogError(string.Format("failed to instantiate won flag"));
				return null;
			}

			// Parenting to the deploy transform and resetting the local transform places the flag
			// exactly at that point, with its rotation and scale.
			wonFlag.transform.parent = flagDeployPos.deployPos;
			wonFlag.transform.localPosition = Vector3.zero;
			wonFlag.transform.localRotation = Quaternion.identity;
			wonFlag.transform.localScale = Vector3.one;

			WonFlagInst wonFlagInst = new WonFlagInst(wonFlag, posNumber);
			// Recorded so the animation wait and DeleteWonFlagAll can reach it.
			wonFlags.Add(wonFlagInst);

			return wonFlagInst;
		}

		/// <summary>
		/// 獲得した旗のプレハブ読み込みと、停止ポイント一覧の整列
		/// </summary>
		private void InitializeWonFlags()
		{
			// 獲得した旗のプレハブを読み込んでおく
			GameObject prefab = WonFlagPrefab;

			// 旗設置ポイント一覧を生成し、右から左へソートしておく
			WonFlagDeployPosList.Sort(delegate (WonFlagDeployPos a, WonFlagDeployPos b)
			{
				// Sorts by world x in descending order, so index 0 is the rightmost point; for
				// example, x values 3, -5 and 8 sort to 8, 3, -5.
				return (b.deployPos.position.x < a.deployPos.position.x) ? -1 : 1;
			});
		}

		/// <summary>
		/// 旗任務獲得演出開始
		/// </summary>
		/// <param name="flagCount">獲得した旗の本数</param>
		private void PlayWonFlagWithCount(int flagCount)
		{
			// 旗を一本以上獲得しているなら
			if (flagCount > 0)
			{
				// 旗本数表示黒板は即座に数字反映したいので、旗獲得演出でセットしない

				// 演出開始
				isPlayingWonFlags = true;
				// Started by name so that the string-based StopCoroutine calls in DeleteWonFlagAll
				// and ReleaseAll can stop it.
				StartCoroutine("PlayWonFlagGetBody", flagCount);
			}
		}

		/// <summary>
		/// 演出用関数
		/// </summary>
		public void PlayWonFlag()
		{
			// Reset to -1 after starting, so a second call without a new reservation does nothing.
			if (wonFlagCount > 0)
			{
				PlayWonFlagWithCount(wonFlagCount);
				wonFlagCount = -1;
			}
		}

		public void DeleteWonFlagAll()
		{
			// Stopping mid-presentation leaves the camera where it is; an active move target or
			// shake keeps running in LateUpdate.
			StopCoroutine("PlayWonFlagGetBody");
			isPlayingWonFlags = false;

			CancelInvoke("ShakeCamera");

			foreach (var flagInst in wonFlags)
			{
				// Deactivated before Destroy so the flags vanish this frame.
				flagInst.flagInstance.SetActive(false);
				UnityEngine.Object.Destroy(flagInst.flagInstance);
				flagInst.flagInstance = null;
			}
			wonFlags.Clear();
		}

		/// <summary>
		/// 旗任務獲得演出（コルーチンから外出し）
		/// </summary>
		private IEnumerator PlayWonFlagGetBody(int flagCount)
		{
			// The flags fill the last revFlagCount entries of the right-to-left list and are
			// planted in increasing index, so they appear right to left and end at the leftmost
			// point. Example: 10 points and 3 flags give startFlagOffset 7 and flags at indexes 7,
			// 8 and 9; 15 flags are clamped to 10 with offset 0.
			InitializeWonFlags();

			// 獲得旗本数が旗設置ポイント一覧を超えていたら、設置ポイント一覧の本数を設置数とする
			int revFlagCount = Mathf.Clamp(flagCount, 0, WonFlagDeployPosList.Count);

			// 最初に設置する旗の、旗設置ポイント一覧上の番号を求める
			int startFlagOffset = WonFlagDeployPosList.Count - revFlagCount;

			// 旗設置ポイント一覧が空でなければ
			if (WonFlagDeployPosList.Count > 0)
			{
				// 最初に設置する旗の場所までカメラを移動させる
				SetTargetPosMove(WonFlagDeployPosList[startFlagOffset].deployPos.position.x, wonFlagParam.camPosInitialMoveSpeed, wonFlagParam.camPosInitialMoveStopThreshold);
				// The coroutine waits until the camera is within 1.0 of the target, or the move is
				// cancelled. This is looser
				// than the move's own stop threshold of 0.01, so planting can begin while the
				// camera is still settling.
				while (isValidCamPosTarget && Mathf.Abs(flagFieldCamera.transform.position.x - camPosTargetX) > 1.0f)
				{
					yield return null;
				}
			}

			// 獲得した旗を順に設置する
			for (int flagPos = 0; flagPos < revFlagCount; flagPos++)
			{
				if (flagPos > 0)
				{
					// The gap before each flag after the first shrinks geometrically: with 0.15
					// and 0.85, the waits are 0.15, 0.1275, about 0.108 seconds and so on.
					yield return new WaitForSeconds(wonFlagParam.wonFlagInterval * Mathf.Pow(wonFlagParam.wonFlagIntervalAccel, (flagPos - 1)));
				}

				// 旗の生成
				var inst = CreateOneWonFlag(flagPos + startFlagOffset);
				// A flag that fails to spawn is skipped without shaking or moving the camera.
				if (inst == null)
				{
					continue;
				}

				// 獲得した旗を設置する際のカメラ振動と移動
				if (flagPos == 0)
				{
					// For the first flag, the coroutine itself waits before shaking, which also
					// delays the second flag; later shakes are scheduled with Invoke, so planting
					// keeps its pace.
					yield return new WaitForSeconds(wonFlagParam.camShakeInterval);

					ShakeCamera();
				}
				else
				{
					Invoke("ShakeCamera", wonFlagParam.camShakeInterval);
				}
				// Retargets the camera to each new flag at the slower follow speed and looser
				// threshold; a later flag replaces the previous target even if it was not reached.
				SetTargetPosMove(inst.flagInstance.transform.position.x, wonFlagParam.camPosTaretMoveSpeed, wonFlagParam.camPosTargetMoveStopThreshold);
			}

			// 置いてある旗全てのアニメーションが再生終了するまで待機
			while (true)
			{
				// Checks every frame until no planted flag's Animation is playing; flags without
				// an Animation component count as finished.
				bool isAllAnimationEnded = true;

				foreach (var flagInst in wonFlags)
				{
					if (flagInst.IsPlayingAnimation)
					{
						isAllAnimationEnded = false;
						break;
					}
				}

				if (isAllAnimationEnded)
				{
					break;
				}

				yield return null;
			}

			// 旗のアニメーションを切り替える
			foreach (var flagInst in wonFlags)
			{
				// Each flag switches to this clip in planting order, 0.05 seconds apart with the
				// default values.
				flagInst.PlayAnimation("wonFlag_only_change");
				yield return new WaitForSeconds(wonFlagParam.flagChangeInterval);
			}

			isPlayingWonFlags = false;
		}


		#endregion camera saisei

		#region camera move

		/// <summary>
		/// スワイプでカメラを移動させても良い範囲を求める
		/// </summary>
		private void FindSwipeCapableArea()
		{
			// A missing area leaves the range at -1 to 1.
			FindAreaByName(userSwipeAreaName, out this.minSwipeAreaWorldX, out this.maxSwipeAreaWorldX);
		}

		/// <summary>
		/// 直前の振動分を戻してから、カメラの振動を開始する
		/// </summary>
		private void ShakeCamera()
		{
			// Removes the offset the previous shaker last applied before replacing it, so
			// overlapping shakes do not leave the camera displaced.
			if (camShaker != null && flagFieldCamera != null)
			{
				var pos = flagFieldCamera.transform.position;
				pos = pos - camShaker.LastShakeDist;
				flagFieldCamera.transform.position = pos;
			}
			// The new shaker starts with a zero last offset, and UpdateCamTargetMove starts
			// applying it on the next LateUpdate.
			camShaker = new CameraShaker(camShakeParam);
		}

		/// <summary>
		/// カメラ移動目標をセットし、目標地点への移動を有効とする
		/// </summary>
		/// <param name="targetPosX">目標地点のx座標</param>
		/// <param name="moveSpeed">目標地点に辿りつくための移動速度係数</param>
		/// <param name="stopThreshold">移動停止しきい値</param>
		private void SetTargetPosMove(float targetPosX, float moveSpeed, float stopThreshold)
		{
			camPosTargetX = targetPosX;
			currentPosTargetMoveSpeed = moveSpeed;
			posTargetStopThreshold = stopThreshold;
			// Also makes UpdateCamera choose target mode, which suspends swipe inertia until
			// arrival or cancel.
			isValidCamPosTarget = true;
		}

		/// <summary>
		/// カメラ移動目標の解除
		/// </summary>
		private void CancelTargetPosMove()
		{
			isValidCamPosTarget = false;
		}

		/// <summary>
		/// カメラ更新用
		/// </summary>
		private void UpdateCamera()
		{
			// 演出中か、目標地点への移動中か、カメラの振動中か
			if (IsPlayingWonFlags || isValidCamPosTarget || camShaker != null)
			{
				// Target mode leaves currentCamSpeed untouched, so leftover swipe speed resumes
				// when this mode ends unless a tap cleared it.
				UpdateCamTargetMove();
			}
			else
			{
				UpdateCamSpeed();
				UpdateCamPos();
			}
		}

		/// <summary>
		/// カメラスライド速度を更新
		/// </summary>
		private void UpdateCamSpeed()
		{
			// スライドは慣性を持ち、徐々に減速していく
			float camSpeedDir = (currentCamSpeed > 0.0f) ? 1 : -1; // 移動方向を保存
			// Works on the magnitude so decay always pulls toward zero; a zero speed gets
			// direction -1, but its magnitude drops below the threshold and the speed stays 0.
			float localCamSpeed = currentCamSpeed * camSpeedDir;
			// Linear deceleration: a speed of -20 with weight 40 and deltaTime 0.1 becomes -16,
			// and it reaches zero after half a second.
			localCamSpeed -= currentCamSpeedDownWeight * Time.deltaTime;

			if (localCamSpeed < camSwipeParam.camSpeedThreshold) // 完全に停止する
			{
				currentCamSpeed = 0.0f;
			}
			else // 減速したので速度を更新
			{
				currentCamSpeed = localCamSpeed * camSpeedDir;
			}
		}

		/// <summary>
		/// カメラ位置を更新
		/// </summary>
		private void UpdateCamPos()
		{
			if (flagFieldCamera != null)
			{
				// スライド速度分、カメラをスライドさせる
				var pos = flagFieldCamera.transform.localPosition;
				// Example: a speed of -16 at deltaTime 0.02 moves the camera 0.32 units along
				// negative x.
				pos.x += currentCamSpeed * Time.deltaTime;
				flagFieldCamera.transform.localPosition = pos;

				// 移動可能最大所に引っかからないように調整
				KeepCamPosWithinArea(minSwipeAreaWorldX, maxSwipeAreaWorldX, 0.0f);
			}
		}

		/// <summary>
		/// カメラ位置が指定範囲内に収まるよう調整
		/// </summary>
		/// <param name="xMin">X座標最小値</param>
		/// <param name="xMax">X座標最大値</param>
		/// <param name="marginWidth">マージン幅</param>
		private void KeepCamPosWithinArea(float xMin, float xMax, float marginWidth)
		{
			if (flagFieldCamera != null)
			{
				// An inverted range is logged and the position is left unclamped.
				if (xMin > xMax)
				{
					Debug.LogError(string.Format("xMin[{0}] is greather than xMax[{1}]", xMin, xMax));
					return;
				}

				float left = flagFieldCamera.transform.position.x;

				float clampedLeft = left;

				// 移動可能最大所に引っかからないように調整
				bool needClamping = false;
				if (left > xMax || left < xMin)
				{
					// Only an out-of-range x is rewritten; inside the range the transform is not
					// touched.
					clampedLeft = Mathf.Clamp(left, xMin, xMax);
					needClamping = true;
				}

				if (needClamping)
				{
					var pos = flagFieldCamera.transform.position;
					pos.x = clampedLeft;
					flagFieldCamera.transform.position = pos;
				}
			}
		}

		/// <summary>
		/// 特定箇所に移動するカメラの更新
		/// </summary>
		private void UpdateCamTargetMove()
		{
			if (flagFieldCamera != null)
			{
				// Each frame is rebuilt as base position plus fresh shake; the previous shake
				// offset is subtracted first so shake never builds up in the base.
				var pos = flagFieldCamera.transform.position;
				if (camShaker != null)
				{
					pos = pos - camShaker.LastShakeDist;
					// An ended shaker is dropped after its last offset is removed, so this frame
					// adds no shake.
					if (camShaker.IsEnded)
					{
						camShaker = null;
					}
				}

				// Lerp with t = deltaTime * speed moves a fixed fraction of the remaining distance
				// each frame, about 8 percent at speed 5 and 60 frames per second, so the approach
				// slows near the target.
				if (isValidCamPosTarget)
				{
					// カメラのx軸を指定目標までスライドさせる
					pos.x = Mathf.Lerp(pos.x, camPosTargetX, Time.deltaTime * currentPosTargetMoveSpeed);

					// カメラの移動先を到達したか調べる
					if (Mathf.Abs(pos.x - camPosTargetX) <= posTargetStopThreshold)
					{
						// Stops the easing; UpdateCamera returns to swipe mode once no
						// presentation or shake remains.
						isValidCamPosTarget = false;
					}
				}

				if (camShaker != null)
				{
					// カメラの振動分を加える
					var shakeDist = camShaker.UpdateShakeDist(Time.deltaTime);
					// The position is written even in frames with only a shake, so the camera
					// follows the shaker without a target.
					pos = pos + shakeDist;
				}

				flagFieldCamera.transform.position = pos;
			}
		}

		#endregion camera move

		#region camera move input event acceptor

		public void InitializeInputEvent(UITouchEventHandler touchEventHandler)
		{
			// Releasing first detaches any previous handler and keeps a handler passed twice from
			// calling each callback twice.
			ReleaseInputEvent();

			this.touchEventHandler = touchEventHandler;
			if (this.touchEventHandler != null)
			{
				// Swipe and drag share MoveCamera, so both set the inertial speed from the
				// horizontal drag.
				touchEventHandler.OnSwipeAction += OnSwipeCamera;
				touchEventHandler.OnDragAction += OnDragCamera;
				this.touchEventHandler.OnTouchAction += OnTapCamera;
			}
		}

		public void ReleaseInputEvent()
		{
			if (this.touchEventHandler == null)
			{
				return;
			}

			this.touchEventHandler.OnSwipeAction -= OnSwipeCamera;
			this.touchEventHandler.OnDragAction -= OnDragCamera;
			this.touchEventHandler.OnTouchAction -= OnTapCamera;
			this.touchEventHandler = null;
		}

		private void OnSwipeCamera(UITouchEventHandler.EventParameter param)
		{
			MoveCamera(param.Drag.x);
		}

		private void OnDragCamera(UITouchEventHandler.EventParameter param)
		{
			MoveCamera(param.Drag.x);
		}

		private void OnTapCamera(UITouchEventHandler.EventParameter param)
		{
			// A tap stops inertia and any move target, which also halts the presentation's camera
			// follow until the next flag sets a new target.
			currentCamSpeed = 0.0f;
			CancelTargetPosMove();
		}

		private void MoveCamera(float delta)
		{
			// Dead zone: drags smaller than camMovePlay leave the speed and any target untouched.
			float camMovePlay = Mathf.Abs(camSwipeParam.camMovePlay);
			if (Mathf.Abs(delta) < camMovePlay)
			{
				return;
			}

			// Kept at 1 or more, which keeps the normalization below from dividing by zero.
			float camSpeedMax = Mathf.Max(camSwipeParam.camSpeedMax, 1.0f);
			float camSpeedConversionAbs = camSwipeParam.camSpeedConversion;
			float camSpeedCurveWeightAbs = camSwipeParam.camSpeedDownWeight;
			float camSpeedCurveWeight = camSwipeParam.camSpeedCurveWeight;

			// 設定スピードを食わせて、動かす
			float calcedDelta = Mathf.Abs(delta);
			// Example with defaults: a drag of -21 gives (21 - 1) * 1 = 20, capped at 100 and
			// normalized to 0.2. Raised to the curve power 1, it stays 0.2, so the speed is -20;
			// with curve power 2, it would be -4.
			float dir = (delta > 0.0f) ? 1 : -1;
			calcedDelta = (calcedDelta - camMovePlay) * camSpeedConversionAbs;
			calcedDelta = Mathf.Min(calcedDelta, camSpeedMax);

			// 最大速度で正規化
			float normSpeedAbs = calcedDelta / camSpeedMax;

			// 正規化したカメラスピードにパラメータを食わせて速度補正
			float speedFromParam = Mathf.Pow(normSpeedAbs, camSpeedCurveWeight);

			// 最大速度を乗じて方向を与える
			float camSpeedAbs = camSpeedMax * speedFromParam;

			// 計算し終わったものを代入
			currentCamSpeed = camSpeedAbs * dir;

			// The deceleration comes from camSpeedDownWeight and is applied by UpdateCamSpeed.
			currentCamSpeedDownWeight = camSpeedCurveWeightAbs;

			// Swiping cancels a move target, so user input takes over from an automatic camera
			// move.
			CancelTargetPosMove();
		}

		#endregion camera move input event acceptor

		#region find lens flare light

		/// <summary>
		/// 旗士リングフィールドから光源ゲームオブジェクトを探す
		/// </summary>
		/// <returns>成功すればLight参照を返す</returns>
		private Light FindLensFlareLight()
		{
			if (flagFieldInstance == null)
			{
				Debug.LogError("flagFieldInstance is null");
				return null;
			}

			Light flareLight = null;

			// Uses the first light with a flare assigned, inactive ones included.
			Light[] lights = flagFieldInstance.GetComponentsInChildren<Light>(true);
			foreach (var childLight in lights)
			{
				// レンズフレアを持つ光源がこのフィールドのものとして流用
				if (childLight.flare != null)
				{
					flareLight = childLight;
					break;
				}
			}
			if (flareLight == null)
			{
				Debug.LogError("failed to find flag field \"lens flare light\"");
			}

			return flareLight;
		}

		#endregion find lens flare light

		#region camera move parameter

		/// <summary>
		/// Public and serializable, so these swipe values can be tuned in the Inspector; the
		/// presentation and shake parameters sit in private fields without SerializeField and keep
		/// the defaults written here.
		/// </summary>
		[Serializable]
		public class CamSwipeParam
		{
			/// <summary>
			/// スワイプ時の最大速度
			/// </summary>
			public float camSpeedMax = 100.0f;

			/// <summary>
			/// スワイプ速度を最大速度に換算し直す定数。「画面移動乗数」
			/// </summary>
			public float camSpeedConversion = 1.0f;

			/// <summary>
			/// 等速移動に対するカーブ補正値。「カーブ変化率」
			/// </summary>
			public float camSpeedCurveWeight = 1.0f;

			/// <summary>
			/// カメラの減速度の増加量。「減速率」
			/// </summary>
			public float camSpeedDownWeight = 40.0f;

			/// <summary>
			/// 完全に減速して停止するスライドするかどうかの閾値
			/// </summary>
			public float camSpeedThreshold = 0.01f;

			/// <summary>
			/// スワイプで何ピクセル動いた時にカメラが動き始めるか
			/// </summary>
			public float camMovePlay = 1.0f;
		}

		/// <summary>
		/// 旗演出のカメラをゆっくり動かすときの移動定数
		/// </summary>
		[Serializable]
		private class WonFlagCamMoveParam
		{
			/// <summary>
			/// 旗任務獲得演出開始時に、最初の旗のあるところまでカメラが動くスピード
			/// </summary>
			public float camPosInitialMoveSpeed = 5.0f;

			/// <summary>
			/// カメラの移動停止しきい値
			/// </summary>
			public float camPosInitialMoveStopThreshold = 0.01f;

			/// <summary>
			/// 旗任務獲得演出で設置した旗の場所までカメラが動くスピード
			/// </summary>
			public float camPosTaretMoveSpeed = 3.0f;

			/// <summary>
			/// カメラの移動停止しきい値
			/// </summary>
			public float camPosTargetMoveStopThreshold = 0.5f;

			/// <summary>
			/// 旗達成演出外でカメラが移動するスピード
			/// </summary>
			public float camPosDefaultMoveSpeed = 1.0f;

			/// <summary>
			/// カメラ移動ターゲットへの到達とみなされる閾値
			/// </summary>
			public float camPosTargetDefaultMoveThreshold = 0.1f;

			/// <summary>
			/// 旗任務獲得演出で旗の設置からカメラのガタガタ始まるまでの時間
			/// </summary>
			public float camShakeInterval = 0.45f;

			/// <summary>
			/// 旗任務獲得演出で旗を設置する間隔
			/// </summary>
			public float wonFlagInterval = 0.15f;

			/// <summary>
			/// 旗任務獲得演出で旗を設置する間隔の加速率
			/// </summary>
			public float wonFlagIntervalAccel = 0.85f;

			/// <summary>
			/// 旗の種類を変える間隔
			/// </summary>
			public float flagChangeInterval = 0.05f;
		}

		/// <summary>
		/// カメラを振動させるためのパラメータ
		/// </summary>
		[Serializable]
		private class CamShakeParam
		{
			/// <summary>
			/// カメラ震動時の横の振れ幅
			/// </summary>
			public float magHorizontal = 2.0f;

			/// <summary>
			/// カメラ震動時の縦の振れ幅
			/// </summary>
			public float magVertical = 3.0f;

			/// <summary>
			/// カメラ震動時の揺れる速度
			/// </summary>
			public float freq = 3.0f;

			/// <summary>
			/// カメラ震動させる時間
			/// </summary>
			public float time = 0.3f;
		}

		#endregion camera move parameter

		#region saisei inner class

		/// <summary>
		/// 単発の旗のインスタンスと、旗の設置番を記録するクラス
		/// </summary>
		private class WonFlagInst
		{
			/// <summary>
			/// 単発の旗のインスタンス
			/// </summary>
			public GameObject flagInstance;

			/// <summary>
			/// 単発の旗のインスタンスのアニメーションコンポーネント
			/// </summary>
			private Animation animController;

			public WonFlagInst(GameObject _inst, int _posNumber)
			{
				flagInstance = _inst;
				posNumber = _posNumber;
				// Null when the prefab has no Animation component; then IsPlayingAnimation is
				// false and PlayAnimation does nothing.
				animController = _inst.GetComponent<Animation>();
			}

			/// <summary>
			/// 演出の停止ポイント番号
			/// </summary>
			public int posNumber
			{
				get;
				private set;
			}

			public bool IsPlayingAnimation
			{
				get
				{
					if (animController == null)
					{
						return false;
					}

					return animController.isPlaying;
				}
			}

			public void PlayAnimation(string name)
			{
				if (animController != null)
				{
					animController.Play(name);
				}
			}
		}

		/// <summary>
		/// 旗任務獲得演出において、停止するポイントのTransform参照と、任務達成フラグの番号を記録するクラス
		/// </summary>
		private class WonFlagDeployPos
		{
			public WonFlagDeployPos(Transform _deployPos, int _posNumber)
			{
				deployPos = _deployPos;
				posNumber = _posNumber;
			}

			/// <summary>
			/// 設置地点の参照
			/// </summary>
			public Transform deployPos
			{
				get;
				private set;
			}

			/// <summary>
			/// 演出上の停止ポイント番号
			/// </summary>
			public int posNumber
			{
				get;
				private set;
			}
		}

		/// <summary>
		/// 旗本数表示の黒板を識別する番号と表示が許される本数の間隔を規定するデータ
		/// </summary>
		private class FlagBlock
		{
			/// <summary>
			/// 旗本数表示用黒板セット
			/// </summary>
			public GameObject flagBlockInstance;

			/// <summary>
			/// 旗本数表示の有効となる最少値
			/// </summary>
			public int flagCountRangeMin;

			/// <summary>
			/// 旗本数表示の有効となる最大値
			/// </summary>
			public int flagCountRangeMax;
		}

		/// <summary>
		/// 旗本数用ブロックの番号と規定本数のマッピングデータ
		/// </summary>
		private class FlagMapping
		{
			public FlagMapping(int _flagNumber, int _flagCountRangeMin, int _flagCountRangeMax, bool _isMultipleFlag)
			{
				flagNumber = _flagNumber;
				flagCountRangeMin = _flagCountRangeMin;
				flagCountRangeMax = _flagCountRangeMax;
				isMultipleFlag = _isMultipleFlag;
			}

			/// <summary>
			/// 本数ブロック番号
			/// </summary>
			public int flagNumber
			{
				get;
				private set;
			}

			/// <summary>
			/// 表示が許可される本数の間隔の最少値
			/// </summary>
			public int flagCountRangeMin
			{
				get;
				private set;
			}

			/// <summary>
			/// 表示が許可される本数の間隔の最大値
			/// </summary>
			public int flagCountRangeMax
			{
				get;
				private set;
			}

			/// <summary>
			/// 何本塊の旗ブロック番号か
			/// </summary>
			public bool isMultipleFlag
			{
				get;
				private set;
			}
		}

		/// <summary>
		/// カメラ震動用クラス
		/// </summary>
		private class CameraShaker
		{
			/// <summary>
			/// カメラ震動時の横の振れ幅
			/// </summary>
			private float magHorizontal;

			/// <summary>
			/// カメラ震動時の縦の振れ幅
			/// </summary>
			private float magVertical;

			/// <summary>
			/// カメラ震動時の揺れる速度
			/// </summary>
			private float freq;

			/// <summary>
			/// 横方向の揺れる速度に掛けるランダム係数
			/// </summary>
			private float freqRandomH;

			/// <summary>
			/// 縦方向の揺れる速度に掛けるランダム係数
			/// </summary>
			private float freqRandomV;

			/// <summary>
			/// カメラ震動中の経過時間
			/// </summary>
			private float currentTime;

			/// <summary>
			/// カメラ震動させる時間
			/// </summary>
			private float maxTime;

			// 直前カメラ震動移動ベクトル
			private Vector3 lastShakeDist = Vector3.zero;

			public CameraShaker(CamShakeParam shakeParam)
			{
				magHorizontal = shakeParam.magHorizontal;
				magVertical = shakeParam.magVertical;
				freq = shakeParam.freq;
				// Independent random multipliers from 1 to 2 for each axis make the horizontal and
				// vertical motion run at different rates, so each shake differs.
				freqRandomH = UnityEngine.Random.Range(1.0f, 2.0f);
				freqRandomV = UnityEngine.Random.Range(1.0f, 2.0f);
				maxTime = shakeParam.time;
				currentTime = 0.0f;
			}

			public bool IsEnded
			{
				get
				{
					// True once the elapsed time reaches the duration; with a zero or negative
					// duration, the shake counts as ended from the start.
					return (currentTime >= maxTime);
				}
			}

			public Vector3 LastShakeDist
			{
				get
				{
					return lastShakeDist;
				}
			}

			/// <summary>
			/// カメラ震動中の任意時間の振動幅を求める
			/// </summary>
			/// <param name="time">振動幅を求める任意時間</param>
			/// <param name="timeMax">震動させる時間</param>
			/// <returns>震動ベクトル</returns>
			private Vector3 GetShakeDist(float time, float timeMax)
			{
				if (timeMax <= 0)
				{
					return Vector3.zero;
				}

				time = Mathf.Clamp(time, 0, timeMax);
				// Phase angle at the given time; the random factor of each axis scales it further.
				float rad = 2.0f * Mathf.PI * freq * time;
				float w = time / timeMax;

				// The envelope (w - 1) * w is 0 at the start and end and reaches -0.25 at the
				// midpoint. Example with defaults: at 0.15 of 0.3 seconds, the horizontal offset
				// is at most 0.5 and the vertical offset at most 0.75 units.
				float a = (w - 1.0f) * w;

				Vector3 ret;
				ret.x = magHorizontal * a * Mathf.Sin(rad * freqRandomH);
				ret.y = magVertical * a * Mathf.Sin(rad * freqRandomV);
				ret.z = 0;

				return ret;
			}

			/// <summary>
			/// 直前カメラ震動移動ベクトルを更新し、新しい移動先を返す
			/// </summary>
			/// <param name="deltaTime">Time.deltaTime</param>
			/// <returns>震動ベクトル</returns>
			public Vector3 UpdateShakeDist(float deltaTime)
			{
				if (IsEnded)
				{
					lastShakeDist = Vector3.zero;
					return Vector3.zero;
				}
				else
				{
					// Samples before advancing time, so the first call returns a zero offset and
					// the sample at the full duration is never used.
					var shakeDist = GetShakeDist(currentTime, maxTime);
					lastShakeDist = shakeDist;

					currentTime += deltaTime;

					return shakeDist;
				}
			}
		}

		#endregion saisei inner class
	}
}
