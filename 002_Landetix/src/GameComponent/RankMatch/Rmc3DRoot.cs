/*
 * Builds and drives the rank-match 3D scene: a camera, a light, a background, two friend units,
 * one enemy unit and a torch, all reached through a single static instance. Initialize sets up the
 * camera, light, weather manager and sound, and it must run before Attach3DObject, which passes
 * the new torch manager to that weather manager. The public calls play intro, selection and battle
 * animations on the units and the camera. Each call counts completion reports from the units in a
 * closure, so the caller's callback runs once, after the last report arrives. Once a torch is
 * attached, Update refreshes the torch display every frame.
 */
using UnityEngine;
using System.Collections.Generic;
using Landetix.GameComponent.Battle;
using Landetix.Model.RankMatch;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.RankMatch {
	public class Rmc3DRoot : GameBehaviour {
		#region constant

		static readonly string ThisLayerName = "Default";
		static readonly string StromParticleName = "fx_event_storm02";

		/// <summary>
		/// Set at the end of Initialize, and cleared in OnDestroy only by the same object, so
		/// DoseExist stays false while Initialize is still running.
		/// </summary>
		private static Rmc3DRoot instance;
		public static Rmc3DRoot Instance {
			get {
				if( instance == null )
					Debug.LogError( "Rmc3DRoot instance is null" );
				return instance;
			}
		}

		public static bool DoseExist {
			get { return instance != null; }
		}

		#endregion
		#region property

		[SerializeField]
		public Camera mainCamera {
			get;
			private set;
		}

		[SerializeField]
		public Light mainLight {
			get;
			private set;
		}

		#endregion
		#region private member

		/// <summary>
		/// Holds the friend units and the enemy unit. Attach3DObject replaces the whole list, so
		/// before it runs the intro and battle calls find no units.
		/// </summary>
		private List<Rmc3DUnitBase> units = new List<Rmc3DUnitBase>();

		private Rmc3DCameraAnimePlayer cameraAnimePlayer;
		private Rmc3DBackGround backGround;
		private CameraShaker camShaker;


		#endregion
		#region initialize

		public void Initialize( Camera _mainCamera, Light _mainLight, Rmc3DBackGround _backGround ) {
			mainCamera = _mainCamera;
			mainLight = _mainLight;
			backGround = _backGround;
			// Reparenting under this root puts the background in this object's hierarchy, so
			// destroying the root also destroys the background.
			backGround.transform.parent = transform;

			// The weather manager is created here because Attach3DObject later hands it the torch
			// manager.
			var weatherMng = gameObject.AddComponent<Rmc3DWeatherManager>();
			weatherMng.Initialize( gameObject, mainLight, backGround.weatherMaterial );
			weatherManager = weatherMng;
			weatherManager.AddStormParticleName( StromParticleName );


			InitLight( mainLight );
			InitCamera( mainCamera );


			Rmc3DSound.Create ();


			// Published last, so Instance and DoseExist report this root only after every step
			// above has finished.
			instance = this;
		}

		public void Attach3DObject(
			GameObject _friendUnitAObject,
			GameObject _friendUnitBObject,
			GameObject _enemyUnitObject,
			GameObject _torchObject ) {

			// Friend A gets unit index 1 and friend B gets index 2; SelectFrindUnit, SetCharaHp
			// and StartBattle look units up by these indices. A fresh list replaces units, so
			// calling this again drops the earlier units from this root.
			var _units = new List<Rmc3DUnitBase>();
			_units.Add( CreateFriendUnit( _friendUnitAObject, 1 ) );
			_units.Add( CreateFriendUnit( _friendUnitBObject, 2 ) );
			_units.Add( CreateEnemyUnit( _enemyUnitObject ) );

			units = _units;

			// Replaces any earlier torch manager; Update, ShowTorch, HideTorch and OnDestroy use
			// it only when it is not null.
			torchManager = new Rmc3DTorchManager( _torchObject );
			weatherManager.AttachTorchManager( torchManager );
		}



		void OnDestroy() {
			if( instance == this )
				instance = null;

			if( torchManager != null )
				torchManager.ResetBattlePowerTick();
		}

		void InitCamera( Camera _camera ) {
			_camera.gameObject.AddComponent<CameraAspectAdapter>();
			_camera.depth = 0;
			_camera.renderingPath = RenderingPath.VertexLit;
			_camera.clearFlags = CameraClearFlags.SolidColor;		 
			// The camera and the light both cull to the Default layer alone, as a single-bit mask.
			_camera.cullingMask = 1 << LayerMask.NameToLayer( ThisLayerName );
			_camera.useOcclusionCulling = false;
			_camera.nearClipPlane = 500f;

			var bloom = _camera.gameObject.AddComponent<BattleBloom>();
			bloom.Intensity = 0.4f;

			var shaker = _camera.gameObject.AddComponent<CameraShaker>();
			camShaker = shaker;

			var cameraAnimePlayer = _camera.gameObject.AddComponent<Rmc3DCameraAnimePlayer>();
			cameraAnimePlayer.Initialize( Rmc3DCameraAnimationData.dataArray );
			// Starts at camera animation index 1 with zero duration and zero delay; the reverse
			// intro returns to this same index.
			cameraAnimePlayer.Play( 1, 0f, 0f );

			this.cameraAnimePlayer = cameraAnimePlayer;
		}

		void InitLight( Light _light ) {
			_light.cullingMask = 1 << LayerMask.NameToLayer( ThisLayerName );
		}

		Rmc3DUnitFriend CreateFriendUnit( GameObject go, int friendUnitIndex ) {
			var childObjects = Rmc3DUtil.GetChildObjects( go );
			var unit = go.AddComponent<Rmc3DUnitFriend>();
			// Friend A (index 1) gets material id 2901 and friend B (index 2) gets 2902; the enemy
			// uses 2910.
			unit.Initialize( childObjects, new Rmc3DPawnMaterial( 2900 + friendUnitIndex ) );
			unit.UnitIndex = friendUnitIndex;
			return unit;
		}

		Rmc3DUnitEnemy CreateEnemyUnit( GameObject go ) {
			var childObjects = Rmc3DUtil.GetChildObjects( go );
			var unit = go.AddComponent<Rmc3DUnitEnemy>();
			unit.Initialize( childObjects, new Rmc3DPawnMaterial( 2910 ) );
			return unit;
		}


		#endregion

		#region public api

		public Rmc3DTorchManager torchManager {
			get;
			private set;
		}


		public Rmc3DWeatherManager weatherManager{
			get;
			private set;
		}



		#endregion
		#region public interface
		/// <summary>
		/// Each friend unit reports completion separately, and the closure calls finishCallback
		/// when the count reaches the number of friends: with two friends, the second report fires
		/// it. With no friends the callback runs at once, so an outer counter such as the one in
		/// AppearUnit still advances.
		/// </summary>
		void _PlayIntroFriend( bool isReverse, System.Action finishCallback, bool isImmdiate = false ) {

			if( friendUnits.Count == 0 ){
				if( finishCallback != null )
					finishCallback();
				Debug.LogError( "friend unit dose not exist" );
				return;
			}

			int waitCount = friendUnits.Count;
			int finisCount = 0;
			System.Action partialFinishCallback = () => {
				finisCount++;
				if( finisCount == waitCount && finishCallback != null )
					finishCallback();
			};

			foreach( var unit in friendUnits ){
				unit.PlayIntro( isReverse, partialFinishCallback, isImmdiate );
			}
		}

		void _PlayIntroCamera( bool isReverse, bool isImmdiate = false ) {
			// Reverse plays camera index 1 and forward plays index 2; immediate mode uses zero
			// duration and zero delay, so the camera switches without blending.
			int index = isReverse ? 1 : 2;
			float duration = isImmdiate ? 0f : 0.3f;
			float delay = isImmdiate ? 0f : 0.1f;

			cameraAnimePlayer.Play( index, duration, delay );

		}

		void _PlayIntroEnemy( bool isReverse, System.Action finishCallback, bool isImmdiate = false ) {

			// When there is no enemy, the enemyUnit getter has already logged its own error, and
			// the callback still runs once.
			if( enemyUnit == null ){
				if( finishCallback != null )
					finishCallback();
				Debug.LogError( "enemy unit dose not exist" );
				return;
			}

			int waitCount = 1;
			int finisCount = 0;
			System.Action partialFinishCallback = () => {
				finisCount++;
				if( finisCount == waitCount && finishCallback != null )
					finishCallback();
			};


			enemyUnit.PlayIntro( isReverse, partialFinishCallback, isImmdiate );

		}

		/// <summary>
		/// Friends are matched by UnitIndex, but the enemy is matched by type alone, so unitIndex
		/// is ignored when isFriend is false. The first match in units wins.
		/// </summary>
		Rmc3DUnitBase _GetUnitBase( bool isFriend, int unitIndex ) {
			var unit = units.Find( x =>
			{
				if( isFriend && x is Rmc3DUnitFriend ){
					return ( x as Rmc3DUnitFriend ).UnitIndex == unitIndex ;
				}else if( ! isFriend && x is Rmc3DUnitEnemy ){
					return true;
				}
				return false;
			} );

			if( unit == null )
				Debug.LogError( string.Format( "failed to find unit [isFriend : {0}, unitIndex : {1}]", isFriend, unitIndex ) );
			return unit;
		}

		void Update() {
			if( torchManager != null )
				torchManager.UpdateDisplay();
		}

		#endregion

		/// <summary>
		/// Builds a new list from units on every access, so it always reflects the current units
		/// and allocates each time it is called.
		/// </summary>
		List<Rmc3DUnitFriend> friendUnits {
			get {
				var friends = new List<Rmc3DUnitFriend>();
				foreach( var unit in units ){
					if( unit is Rmc3DUnitFriend )
						friends.Add( unit as Rmc3DUnitFriend );
				}
				return friends;
			}
		}

		/// <summary>
		/// Returns the first enemy found in units, or null after logging an error.
		/// </summary>
		Rmc3DUnitEnemy enemyUnit{
			get{
				foreach( var unit in units ){
					if( unit is Rmc3DUnitEnemy )
						return unit as Rmc3DUnitEnemy;
				}
				Debug.LogError( "no EnemyUnit" );
				return null;
			}
		}
	
	
		/// <summary>
		/// Returns the index of the first selected friend, or -1 when none is selected.
		/// </summary>
		public int GetSelectedFrinedUnitIndex() {
			foreach( var friend in friendUnits ){
				if( friend.IsSelect )
					return friend.UnitIndex;
			}
			return -1;
		}

		public void AppearUnit( System.Action finishCallback = null ) {
			// Waits for two reports: one for the whole friend group and one for the enemy. The
			// camera move is not waited on.
			int waitCount = 2;
			int finisCount = 0;
			System.Action partialFinishCallback = () => {
				finisCount++;
				if( finisCount == waitCount && finishCallback != null )
					finishCallback();
			};

			_PlayIntroFriend( false, partialFinishCallback );
			_PlayIntroEnemy( false, partialFinishCallback );
			_PlayIntroCamera( false );
		}

		public void AppearUnitFriend( System.Action finishCallback = null ) {
			_PlayIntroFriend( false, finishCallback );
			_PlayIntroCamera( false );
		}

		public void AppearUnitEnemy( System.Action finishCallback = null ) {
			_PlayIntroEnemy( false, finishCallback );
		}

		public void DisappearUnitEnemy( System.Action finishCallback = null ) {
			_PlayIntroEnemy( true, finishCallback );
		}

		public void DisappearUnit( System.Action finishCallback = null ) {
			// Clears selection through the static Instance before units are hidden.
			Instance.ClearSelectUnit();

			int waitCount = 2;
			int finisCount = 0;
			System.Action partialFinishCallback = () => {
				finisCount++;
				if( finisCount == waitCount && finishCallback != null )
					finishCallback();
			};

			_PlayIntroFriend( true, partialFinishCallback );
			_PlayIntroEnemy( true, partialFinishCallback );
			_PlayIntroCamera( true );
		}

		public void DisappearUnitImmediately() {
			Instance.ClearSelectUnit();

			// Passes null callbacks and the immediate flag, so units and camera jump to the hidden
			// state and nobody is notified.
			_PlayIntroFriend( true, null, true );
			_PlayIntroEnemy( true, null, true );
			_PlayIntroCamera( true, true );
		}

		public void StartSelectUnit() {
			int index = 3;
			// Camera index 3 is the selection view; BackStartSelectUnit returns to index 2, the
			// same view the forward intro uses.
			cameraAnimePlayer.Play( index, 0.2f, 0.1f );
		}

		public void BackStartSelectUnit() {
			ClearSelectUnit();
			int index = 2;
			cameraAnimePlayer.Play( index, 0.2f, 0.1f );
		}

		public void ClearSelectUnit() {
			foreach( var friend in friendUnits ){
				friend.IsSelect = false;
			}
		}

		/// <summary>
		/// Leaves exactly the matching friend selected and deselects the others. An unknown index
		/// deselects every friend and logs an error.
		/// </summary>
		public void SelectFrindUnit( int unitIndex ) {
			bool found = false;
			foreach( var friend in friendUnits ){
				if( friend.UnitIndex == unitIndex ){
					friend.IsSelect = true;
					found = true;
				}else{
					friend.IsSelect = false;
				}
			}

			if( ! found )
				Debug.LogError( string.Format( "unit index [{0}] is not founed", unitIndex ) );
		}

		public void StartBattle( System.Action finishCallback = null ) {
			// With three units the callback runs after the third PlayStartBattle report. With an
			// empty list no unit reports, so finishCallback never runs.
			int waitCount = units.Count;
			int finisCount = 0;
			System.Action partialFinishCallback = () => {
				finisCount++;
				if( finisCount == waitCount && finishCallback != null )
					finishCallback();
			};

			foreach( var unit in units ){
				unit.PlayStartBattle( partialFinishCallback );
			}

			// Uses camera 4 when friend 1 is selected and camera 5 otherwise, which covers friend
			// 2 and no selection (-1).
			int cameraIndex = GetSelectedFrinedUnitIndex() == 1 ? 4 : 5;
			cameraAnimePlayer.Play( cameraIndex, 0.5f, 0.1f );
			camShaker.Shake( new CameraShaker.ShakeParam(), 0.5f );
		}

		public void ShowTorch() {
			if( torchManager != null )
				torchManager.Show( 0.25f );
			else
				Debug.LogError( "torch dose not exist" );
		}

		public void HideTorch() {
			if( torchManager != null )
				torchManager.Hide( 0.25f );
			else
				Debug.LogError( "torch dose not exist" );
		}

		public void SetCharaHp( bool isFriend, int unitIndex, int charaIndex, float hpRate, bool withAnime ) {
			var unit = _GetUnitBase( isFriend, unitIndex );
			// A missing unit has already been logged by _GetUnitBase, so this returns without
			// further notice.
			if( unit == null )
				return;
			unit.SetCharaHp( charaIndex, hpRate, withAnime );
		}

		public void SetWeather( RmcFeverState weather ) {
			// Blends to the new weather over 2 seconds; SetWeatherImmediately uses 0.
			weatherManager.SetWeather( weather, 2f );
		}

		public void SetWeatherImmediately( RmcFeverState weather ) {
			weatherManager.SetWeather( weather, 0f );
		}

	}
}
