/*
 * Creates the rank-match 3D scene in two steps. Load instantiates the background from Resources
 * and the camera-and-light prefab from an asset bundle, then adds an Rmc3DRoot to the
 * camera-and-light object and initializes it; if a root already exists, Load returns it unchanged.
 * Load3DObjectAdditive, which needs Load to have run first, instantiates the character and torch
 * prefabs, finds the unit and torch child objects by name, parents both instances under the root
 * and attaches them. A failure in the background step is logged and returns null, while missing
 * prefabs or children in the later steps throw.
 */
using UnityEngine;

namespace Landetix.GameComponent.RankMatch {
	public class Rmc3DRootLoader : GameBehaviour {

		#region static/readonly

		static readonly string CharaPrefabLoadPath = "Prefabs/RankMatch/Rmc3D/Rmc3DChara";
		static readonly string TorchPrefabLoadPath = "Prefabs/RankMatch/Rmc3D/Rmc3DTorch";
		static readonly string CameraAndLightPrefabLoadPath = "Prefabs/RankMatch/Rmc3D/Rmc3DCameraAndLight";
		static readonly string BackGroundPrefabLoadPath = "Prefabs/RankMatch/Rmc3D/Rmc3DBackGround";


		#endregion


		public static Rmc3DRoot Load( int backGroundIndex ) {

			// An existing root is returned as it is, so backGroundIndex has no effect after the
			// first successful call.
			if( Rmc3DRoot.DoseExist ){
				return Rmc3DRoot.Instance;
			}

			var bg = CreateBackGround( backGroundIndex );
			return Create3DRoot( bg );
		}

		public static Rmc3DRoot Load3DObjectAdditive() {

			if( ! Rmc3DRoot.DoseExist ){
				Debug.LogError( "3DRoot is not Loaded" );
				return null;
			}

			// Each call instantiates new character and torch prefabs, and Attach3DObject replaces
			// the root's unit list and torch manager with the new ones.
			Create3DObjectAndAttach( Rmc3DRoot.Instance );

			return Rmc3DRoot.Instance;
		}

		#region private
		static Rmc3DBackGround CreateBackGround( int backGroundIndex ) {

			// The background is the only prefab loaded from Resources; the others go through the
			// asset bundle loader with a bundle name.
			var loadMode = Rmc3DUtil.LoadMode.FromResources;
			var prefab = Rmc3DUtil.Load( loadMode, BackGroundPrefabLoadPath, ".prefab", string.Empty ) as GameObject;

			if( prefab == null ){
				Debug.LogError( string.Format( "failed to Load({0}, {1})", loadMode, BackGroundPrefabLoadPath ) );
				return null;
			}

			var backGroundObj = GameObject.Instantiate( prefab ) as GameObject;
			if( backGroundObj == null ){
				Debug.LogError( string.Format( "failed to Instantiate({1})", loadMode, BackGroundPrefabLoadPath ) );
				return null;
			}

			var bg = backGroundObj.GetComponent<Rmc3DBackGround>();
			if( bg == null ){
				Debug.LogError( string.Format( "failed to GetComponent<Rmc3DBackGround>()" ) );
				return null;
			}
			bg.Initialize( backGroundIndex );

			return bg;
		}

		static Rmc3DRoot Create3DRoot( Rmc3DBackGround backGround ) {
			var rootGo = LoadCameraAndLight();
			if( rootGo == null ){
				throw new System.Exception( "rootGo is null" );
			}

			// The root component is added at runtime to the camera-and-light instance, and the
			// camera and light are then found among that object and its children.
			var root = rootGo.AddComponent<Rmc3DRoot>();

			var cam = root.GetComponentInChildren<Camera>();
			if( cam == null ){
				throw new System.Exception( "mainCamera is null" );
			}

			var light = root.GetComponentInChildren<Light>();
			if( light == null ){
				throw new System.Exception( "mainLight is null" );
			}

			root.Initialize( cam, light, backGround );

			return root;
		}

		static void Create3DObjectAndAttach( Rmc3DRoot rootObject ) {

			var charaRoot = Load3DChara();
			if( charaRoot == null ){
				throw new System.Exception( "3DChara GameObject is null" );
			}
			// The character prefab must contain pos_Troops_all, with children named blue_a, blue_b
			// and red; each missing name throws.
			var posTroopsAll = Rmc3DUtil.GetChildObjectByName( charaRoot, "pos_Troops_all" );
			if( posTroopsAll == null ){
				throw new System.Exception( "pos_Troops_all is null" );
			}

			var friendUnitAObject = Rmc3DUtil.GetChildObjectByName( posTroopsAll, "blue_a" );
			if( friendUnitAObject == null ){
				throw new System.Exception( "blue_a as friendUnitAObject is null" );
			}

			var friendUnitBObject = Rmc3DUtil.GetChildObjectByName( posTroopsAll, "blue_b" );
			if( friendUnitBObject == null ){
				throw new System.Exception( "blue_b as friendUnitBObject is null" );
			}

			var enemyUnitObject = Rmc3DUtil.GetChildObjectByName( posTroopsAll, "red" );
			if( enemyUnitObject == null ){
				throw new System.Exception( "red as enemyUnitObject is null" );
			}


			var torchRoot = Load3DTorch();
			if( torchRoot == null ){
				throw new System.Exception( "3DTorch GameObject is null" );
			}
			var torchObject = Rmc3DUtil.GetChildObjectByName( torchRoot, "takibi_all" );
			if( torchObject == null ){
				throw new System.Exception( "takibi_all as torchObject is null" );
			}


			// Both instances are reparented before attaching, so they sit under the root and are
			// destroyed with it.
			charaRoot.transform.parent = rootObject.transform;
			torchRoot.transform.parent = rootObject.transform;

			rootObject.Attach3DObject(
				friendUnitAObject,
				friendUnitBObject,
				enemyUnitObject,
				torchObject );

		}

		static GameObject Load3DChara() {
			// Characters come from their own bundle, while the torch and the camera-and-light
			// prefab share the RankMatch3D bundle.
			return LoadPrefabFromAssetBundle( CharaPrefabLoadPath, "RankMatch3D_Chara" );
		}

		static GameObject Load3DTorch() {
			return LoadPrefabFromAssetBundle( TorchPrefabLoadPath, "RankMatch3D" ) ;
		}

		static GameObject LoadCameraAndLight() {
			return LoadPrefabFromAssetBundle( CameraAndLightPrefabLoadPath, "RankMatch3D" );
		}

		/// <summary>
		/// Logs and returns null if loading or instantiating fails; each caller turns that null
		/// into an exception.
		/// </summary>
		static GameObject LoadPrefabFromAssetBundle( string prefabPath, string bundleName ) {
			
			var loadMode = Rmc3DUtil.LoadMode.FromAssetBundleLoader;
			var prefab = Rmc3DUtil.Load( loadMode, prefabPath, ".prefab", bundleName ) as GameObject;
			
			if( prefab == null ){
				Debug.LogError( string.Format( "failed to Load({0}, {1})", loadMode, prefabPath ) );
				return null;
			}
			
			var instance = GameObject.Instantiate( prefab ) as GameObject;
			if( instance == null ){
				Debug.LogError( string.Format( "failed to Instantiate({1})", loadMode, prefabPath ) );
				return null;
			}

			return instance;
		}

		#endregion



	}
}
