/*
 * Runs a scripted camera shot for a special skill on its own camera while an Animation plays.
 * During the shot it is parented to the acting character, it shows an optional backdrop, it swaps
 * the scene's main light for its own copy, and it moves the character's renderers onto a dedicated
 * layer. Initialize must run first to build the transition particle, skill light and skill-name
 * cut-in, and LoadBackGround runs once to load the backdrop. Play stores the target and callbacks;
 * PlaySub then waits for the animation, calls the finish callback and restores the parents. The
 * public Start methods and ShotTransitionParticle are never called by this class, and only
 * StartNormalCamera brings back the main light and the character's layer.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Landetix.Model.Battle;

namespace Landetix.GameComponent.Battle {
	[RequireComponent(typeof(Camera))]
	public class BattleSkillCamera : GameBehaviour {

		[SerializeField]
		private Animation cameraAnim = null;

		/// <summary>
		/// Where StartCharaParticle emits: a named bone of the target pawn, falling back to the
		/// target's root, with a local offset and an Euler rotation in degrees.
		/// </summary>
		[Serializable]
		public class EffectParam {
			public string particleName = null;
			public string targetBoneName = null;
			public Vector3 localPosition = Vector3.zero;
			public Vector3 localRotation = Vector3.zero;
			public bool isAttach = false;
		}
		[SerializeField]
		public EffectParam charaParticleParam = new EffectParam();

		[Serializable]
		public class UIEffectParam {
			public string particleName = null;
			public Vector3 position = Vector3.zero;
			public int renderQueue = 4000;
		}

		[Serializable]
		public class BGParam {
			/// <summary>
			/// Picks the backdrop's parent in SetBGTransfrom: this camera for Camera, the Play
			/// target for Chara.
			/// </summary>
			public enum AttachType {
				None,
				Chara,
				Camera,
			}

			public string bgBasePath = null;
			public string bgPrefabName = null;
			public Vector3 localPostion = Vector3.zero;
			public Vector3 localRotation = Vector3.zero;
			public Vector3 localScale = Vector3.one;
			public AttachType attachType = AttachType.None;
		}
		[SerializeField]
		public BGParam bgParam = new BGParam();

		[Serializable]
		public class LightParam {
			public bool isAttachToCamera = false;
		}
		public LightParam lightParam = new LightParam();

		[SerializeField]
		private BattleCutinSuperSkillName skillNameCutInPrefab = null;

		[SerializeField]
		public UIEffectParam transitionUIParticleParam = new UIEffectParam();

		/// <summary>
		/// One layer set on the backdrop, on the character particle and, during the shot, on the
		/// target pawn's renderers.
		/// </summary>
		[SerializeField]
		private string layerName = "SkillBackGround";

		/// <summary>
		/// These start as the created light's values and are written onto the skill light in every
		/// LateUpdate while the animation plays, so a change to them during the shot shows that
		/// frame.
		/// </summary>
		[HideInInspector]
		public Color skillLightColor = new Color(1f, 1f, 1f, 1f);

		[HideInInspector]
		public float skillLightIntensity = 1f;

		[HideInInspector]
		public Quaternion skillLightRotation;

		private Light skillLight = null;

		private BattleCutinSuperSkillName skillNameCutIn = null;

		/// <summary>
		/// Set by Play and cleared when PlaySub ends; StartCutinStill and StartNormalCamera invoke
		/// the first two when they are set.
		/// </summary>
		private Action startStillCallback = null;

		private Action switchCameraCallback = null;

		private Action finishCallBack = null;

		private GameObject targetObject = null;

		/// <summary>
		/// Cleared only at the end of PlaySub, after the finish callback, so a Play issued from
		/// inside that callback is refused.
		/// </summary>
		private bool isPlaying = false;

		private Transform preParent = null;

		private GameObject bgObject = null;

		private Transform bgObjectPreParent = null;

		private BattleUIParticlePlayer transitionParticle = null;

		/// <summary>
		/// Holds a single value: the target's renderer layer saved by SetTargetObjectCameraLayer
		/// for ResetTargetObjectCameraLayer to put back.
		/// </summary>
		private int charaDefaultLayer = 0;

		private BattleBloom bloomEffect = null;

		/// <summary>
		/// Caches the BattleBloom on this object. A missing component leaves the field null, so
		/// every access repeats the lookup and the warning.
		/// </summary>
		private BattleBloom BloomEffect {
			get {
				if (bloomEffect == null) {
					bloomEffect = gameObject.GetComponent<BattleBloom>();
					if (bloomEffect == null) {
						Debug.LogWarning("Can't find BattleBloom component. you should add the component to use BattleBloom effect.");
					}
				}
				return bloomEffect;
			}
		}

		/// <summary>
		/// Leaves the camera inactive under the given parent until Play. The fade renderer goes to
		/// the bloom only when the graphics config disables bloom fade and the component exists.
		/// </summary>
		public void Initialize(Transform parent) {
			gameObject.SetActive(false);
			gameObject.transform.parent = parent;
			
			CreateTransitionParticle ();
			CreateSkillLight();
			CreateSkillNameCutin(parent);

			if(BattleGraphicsConfig.Instance.IsDisableBloomFade && BloomEffect != null)
			{
				BloomEffect.SetReplacementFadeRenderer(UtilFunc.CreateFadeRenderer(GetComponent<Camera> ()));
			}
		}

		/// <summary>
		/// Loads at most one backdrop: a second call logs an error and keeps the first. The
		/// Resources path is the base path and prefab name joined as they are, and the instance
		/// stays inactive until Play.
		/// </summary>
		public void LoadBackGround(Transform parent) {
			BGParam param = bgParam;
			
			if(bgObject != null) {
				Debug.LogError("super skill bg is already loaded");
				return;
			}
			
			string prefabPath = param.bgBasePath + param.bgPrefabName;
			GameObject prefab = LoadPrefab(prefabPath);
			if(prefab == null) {
				Debug.LogError("failed to load prefab : " + prefabPath);
				return;
			}
			
			GameObject bgInstance = CreateObject(prefab);
			if(bgInstance == null) {
				Debug.LogError("failed to load super skill bg");
				return;
			}
			
			bgInstance.SetActive(false);
			bgInstance.transform.parent = parent;
			int layer = LayerMask.NameToLayer(layerName);
			bgInstance.layer = layer;

			// Includes inactive children. Reading renderer.material gives each renderer its own
			// material instance, so the render queue change leaves the prefab's shared material
			// alone.
			Renderer[] renderers = bgInstance.GetComponentsInChildren<Renderer>(true);
			foreach(Renderer renderer in renderers) {
				renderer.gameObject.layer = layer;
				renderer.material.renderQueue = 2510;
			}
			
			bgObject = bgInstance;
		}

		private GameObject LoadPrefab(string resourcePath) {
			GameObject prefab = Resources.Load(resourcePath) as GameObject;
			
			if(prefab == null) {
				Debug.LogError("failed to load prefab : " + resourcePath);
			}
			
			return prefab;
		}

		private GameObject CreateObject(GameObject prefab) {
			GameObject instance = Instantiate(prefab) as GameObject;
			
			if(instance == null) {
				Debug.LogError("failed to instatiate gameobject : " + prefab);
			}
			
			return instance;
		}

		private void SetBGTransfrom() {
			BGParam param = bgParam;
			
			if(bgObject == null) {
				Debug.LogError("failed to set bg tranform");
				return;
			}
			
			// bgObjectPreParent records the parent the backdrop got in LoadBackGround, whatever the
			// attach type. For None the backdrop keeps that parent. If Chara has no target, it also
			// keeps that parent, but the local transform below is still applied.
			bgObjectPreParent = bgObject.transform.parent;
			switch(param.attachType) {
			case BGParam.AttachType.Camera:
				bgObject.transform.parent = transform;
				break;
				
			case BGParam.AttachType.Chara:
				if(targetObject == null) {
					Debug.LogError("failed to set bg transfrom. target object is null");
					break;
				}
				
				bgObject.transform.parent = targetObject.transform;
				break;
			}
			
			// Applied whatever parent was chosen, as values local to it; the rotation is in Euler
			// degrees.
			bgObject.transform.localPosition = new Vector3(param.localPostion.x, param.localPostion.y, param.localPostion.z);
			bgObject.transform.localRotation = Quaternion.Euler(param.localRotation);
			bgObject.transform.localScale = new Vector3(param.localScale.x, param.localScale.y, param.localScale.z);
		}
		
		/// <summary>
		/// Without a BattleHUD instance no particle is created, and ShotTransitionParticle then
		/// does nothing.
		/// </summary>
		private void CreateTransitionParticle () {
			if (BattleHUD.Instance != null) {
				transitionParticle = BattleHUD.Instance.CreateParticlePlayer ("SkillCamUIParticle");
				if (transitionParticle != null) {
					transitionParticle.transform.localPosition = this.transitionUIParticleParam.position;
					transitionParticle.ParticleName = this.transitionUIParticleParam.particleName;
					transitionParticle.customRenderQueue = this.transitionUIParticleParam.renderQueue;
				}
			}
		}

		/// <summary>
		/// Does nothing without a prefab. The cut-in goes under the same transform as the camera
		/// and is initialized at once.
		/// </summary>
		private void CreateSkillNameCutin(Transform parent) {
			if (this.skillNameCutInPrefab != null) {
				this.skillNameCutIn = GameObject.Instantiate(this.skillNameCutInPrefab) as BattleCutinSuperSkillName;
				if (this.skillNameCutIn == null) {
					Debug.LogError ("failed to instantiate BattleCutinSuperSkillName");
				}
				if (this.skillNameCutIn != null) {
					this.skillNameCutIn.gameObject.transform.parent = parent;
					this.skillNameCutIn.Initialize ();
				}
			}
		}

		/// <summary>
		/// Needs BattleLightDirector.Instance; without it skillLight stays null, Play leaves the
		/// main light on and LateUpdate skips the light.
		/// </summary>
		private void CreateSkillLight() {
			if (BattleLightDirector.Instance != null) {
				Light mainLight = BattleLightDirector.Instance.GetMainLight();
				GameObject lightObject = new GameObject();
				if (lightObject != null) {
					lightObject.name = "SkillCameraLight";
					lightObject.transform.parent = BattleLightDirector.Instance.transform;
					if (this.lightParam.isAttachToCamera) {
						lightObject.transform.parent = this.transform;
					}
					lightObject.transform.localPosition = Vector3.zero;
					lightObject.transform.localRotation = Quaternion.identity;
					lightObject.transform.localScale = Vector3.one;

					Light light = lightObject.AddComponent<Light>();
					if (light != null) {
						light.type = LightType.Directional;
						light.shadows = LightShadows.None;
						light.intensity = 0.9f;
						light.color = new Color(1f, 1f, 1f, 1f);
						// Copies the main light's intensity, color and world pose. With no main
						// light this light stays white at 0.9 intensity, at its parent's origin.
						if (mainLight != null) {
							light.intensity = mainLight.intensity;
							light.color = mainLight.color;
							light.transform.position = mainLight.transform.position;
							light.transform.rotation = mainLight.transform.rotation;
						}
						// Recorded after the copy, so LateUpdate's per-frame writes start from the
						// main light's values; the rotation is stored relative to whichever parent
						// was chosen.
						this.skillLightColor = light.color;
						this.skillLightIntensity = light.intensity;
						this.skillLightRotation = light.transform.localRotation;
						this.skillLight = light;
					}

					BattleLight bloomLight = lightObject.AddComponent<BattleLight>();
					if (bloomLight != null) {
						bloomLight.Initialize();
						bloomLight.ambientLight = new Color(0f, 0f, 0f, 1f);
						bloomLight.fog = true;
						bloomLight.fogMode = FogMode.Linear;
						bloomLight.fogDensity = 0f;
						bloomLight.fogColor = new Color(1, 1, 1, 1);
						bloomLight.fogStartDistance = 0f;
						bloomLight.fogEndDistance = 300f;
					}
					// Stays off until Play turns it on.
					lightObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// A null target leaves the camera under its previous parent, and a Chara-mode backdrop
		/// then stays where it was. This method turns off the main light only after turning on an
		/// existing skill light.
		/// </summary>
		public void Play(GameObject target, IBattleChara chara, ActiveSkillComboInfo comboInfo, DamageType damageType, Action _startStillCallback, Action _switchCameraCallback, Action _finishCallBack) {
			if(isPlaying) {
				Debug.LogError("skill camera is already playing");
				return;
			}
			
			isPlaying = true;
			this.startStillCallback = _startStillCallback;
			this.switchCameraCallback = _switchCameraCallback;
			this.finishCallBack = _finishCallBack;
			targetObject = target;
			preParent = gameObject.transform.parent;
			
			if(target != null) {
				gameObject.transform.parent = target.transform;
			}
			
			gameObject.SetActive(true);
			
			if(bgObject != null) {
				bgObject.SetActive(true);
				SetBGTransfrom();
			}

			if (this.skillLight != null) {
				this.skillLight.gameObject.SetActive (true);
				if (BattleLightDirector.Instance != null) {
					Light mainLight = BattleLightDirector.Instance.GetMainLight ();
					if (mainLight != null) {
						mainLight.gameObject.SetActive (false);
					}
				}
			}

			// The layer switch comes after targetObject is set, because SetTargetObjectCameraLayer
			// reads it.
			ApplyCharaParam(chara, comboInfo, damageType);
			SetTargetObjectCameraLayer();
			StartCoroutine(PlaySub());
		}

		/// <summary>
		/// A null chara skips the cut-in setup, so the name, combo info and damage type from the
		/// previous Play stay in place.
		/// </summary>
		private void ApplyCharaParam(IBattleChara chara, ActiveSkillComboInfo comboInfo, DamageType damageType) {
			if(chara == null) {
				return;
			}

			if(skillNameCutIn != null) {
				skillNameCutIn.SkillNameSrc = chara.GetActiveSkillIF().CurrentSkillParam.Name;
				skillNameCutIn.comboInfo = comboInfo;
				skillNameCutIn.damageType = damageType;
			}
		}

		/// <summary>
		/// The tap speed-up check runs once before the animation starts and again each frame until
		/// a check returns true.
		/// </summary>
		private IEnumerator PlaySub() {
			bool isTapSpeedUpped = BattleTapSpeedupUtil.CheckAndSetTapSpeedUp(this.cameraAnim);

			cameraAnim.Play();

			BattleSoundUtil.PlaySE("BattleSkillOugiCommonSE", "CameraWork");
			
			while(cameraAnim.isPlaying)
			{
				if(!isTapSpeedUpped)
				{
					isTapSpeedUpped = BattleTapSpeedupUtil.CheckAndSetTapSpeedUp(this.cameraAnim);
				}

				if(BattleGraphicsConfig.Instance.IsDisableBloomFade && BloomEffect != null)
				{
					BloomEffect.Intensity = BloomEffect.Intensity;												
				}
				yield return null;
			}
			
			// Cleanup restores the camera and backdrop parents and clears the callbacks and
			// target, but not the main light or the pawn's layer; those come back only through
			// StartNormalCamera.
			if(finishCallBack != null) {
				finishCallBack();
			}
			
			gameObject.transform.parent = preParent;
			this.startStillCallback = null;
			this.switchCameraCallback = null;
			this.finishCallBack = null;
			targetObject = null;
			isPlaying = false;
			
			if(bgObject != null) {
				bgObject.SetActive(false);
				bgObject.transform.parent = bgObjectPreParent;
			}
			
			// Deactivation comes last, since Unity stops coroutines running on an object when it
			// is deactivated.
			gameObject.SetActive(false);
		}

		/// <summary>
		/// LateUpdate runs after the animation is evaluated, so these fields override the light on
		/// each frame the camera animation plays.
		/// </summary>
		void LateUpdate() {
			if ((this.cameraAnim.isPlaying) && (this.skillLight != null)) {
				this.skillLight.intensity = this.skillLightIntensity;
				this.skillLight.color = this.skillLightColor;
				this.skillLight.transform.localRotation = this.skillLightRotation;
			}
		}

		/// <summary>
		/// Saves the current layer before overwriting it; a second call without a reset in between
		/// would save the skill layer as the default.
		/// </summary>
		public void SetTargetObjectCameraLayer() {
			if (this.targetObject != null) {
				BattlePawn pawn = this.targetObject.GetComponent<BattlePawn>();
				if (pawn != null) {
					this.charaDefaultLayer = pawn.CharaRendererLayer;
					pawn.CharaRendererLayer = LayerMask.NameToLayer(this.layerName);
				}
			}
		}

		public void ResetTargetObjectCameraLayer() {
			if (this.targetObject != null) {
				BattlePawn pawn = this.targetObject.GetComponent<BattlePawn>();
				if (pawn != null) {
					pawn.CharaRendererLayer = this.charaDefaultLayer;
				}
			}
		}

		public void StartCutinStill() {
			if (this.startStillCallback != null) {
				this.startStillCallback();
			}
			if (this.skillNameCutIn != null) {
				this.skillNameCutIn.PlayStart();
			}
		}

		/// <summary>
		/// Hands the view back: runs the switch callback, turns the main light back on, hides the
		/// skill light and restores the layer saved during Play.
		/// </summary>
		public void StartNormalCamera() {
			if (this.switchCameraCallback != null) {
				this.switchCameraCallback();
			}
			if (BattleLightDirector.Instance != null) {
				Light mainLight = BattleLightDirector.Instance.GetMainLight ();
				if (mainLight != null) {
					mainLight.gameObject.SetActive (true);
				}
			}
			if (this.skillLight != null) {
				this.skillLight.gameObject.SetActive (false);
			}
			ResetTargetObjectCameraLayer ();
		}

		/// <summary>
		/// Uses the named bone when it is set and found, and otherwise the target's root. With no
		/// target the particle is emitted at localPosition without a parent, and its renderers are
		/// then moved onto the skill layer.
		/// </summary>
		public void StartCharaParticle() {
			Transform target = null;
			GameObject particle = null;
			if (this.targetObject != null) {
				BattlePawn pawn = this.targetObject.GetComponent<BattlePawn>();
				if (pawn != null) {
					if (!string.IsNullOrEmpty(this.charaParticleParam.targetBoneName)) {
						target = pawn.GetBone(this.charaParticleParam.targetBoneName);
						if (target == null) {
							Debug.LogWarning(string.Format("failed to get pawn bone name[{0}]", this.charaParticleParam.targetBoneName));
						}
					}
				}
				if (target == null) {
					target = this.targetObject.transform;
				}
			}
			if (target != null) {
				if (BattleEffect.Instance != null) {
					particle = BattleEffect.Instance.EmitEffect (this.charaParticleParam.particleName, target, this.charaParticleParam.localPosition, Quaternion.Euler (this.charaParticleParam.localRotation), this.charaParticleParam.isAttach);
				}
			} else {
				if (BattleEffect.Instance != null) {
					particle = BattleEffect.Instance.EmitEffect (this.charaParticleParam.particleName, this.charaParticleParam.localPosition, Quaternion.Euler (this.charaParticleParam.localRotation));
				}
			}

			if (particle != null) {
				int layer = LayerMask.NameToLayer(this.layerName);
				Renderer[] renderers = particle.GetComponentsInChildren<Renderer>(true);
				foreach(Renderer renderer in renderers) {
					renderer.gameObject.layer = layer;
				}
			}
		}

		/// <summary>
		/// Acts only when the target carries a BattlePawn; otherwise nothing happens.
		/// </summary>
		public void StartPawnAction() {
			if (this.targetObject != null) {
				BattlePawn pawn = this.targetObject.GetComponent<BattlePawn>();
				if (pawn != null) {
					pawn.DoAction<BattlePawnActionCastSpecialSkill>();
				}
			}
		}

		/// <summary>
		/// Calls Show(false) on the particle made in Initialize; without one this does nothing.
		/// </summary>
		public void ShotTransitionParticle () {
			if (this.transitionParticle != null) {
				this.transitionParticle.Show (false);
			}
		}
	}
}
