/*
 * Drives a battle camera through timed moves of position, look-at point, rotation and field of
 * view, screen shake, a full-screen color fade, radial blur and bloom hand-offs, and camera
 * animation playback. Each timed effect keeps its start, target and clock in an InterpParams
 * field. It runs in a coroutine started by name, so calling the same effect again restarts it on
 * that shared state. Shake works in two halves: ShakeCoroutine computes an offset, and LateUpdate
 * adds it to shakeOrigin, which position interpolation and a playing animation keep current. Each
 * frame the field of view is scaled for the screen aspect only between culling and rendering.
 */
using UnityEngine;
using System.Collections;

namespace Landetix.GameComponent.Battle {

	[RequireComponent(typeof(Camera))]
	public class BattleCamera : GameBehaviour {
		/// <summary>
		/// Clock and endpoints of one timed interpolation. Callers set all four fields, then call
		/// Advance once per step and read alpha or alphaInvProp.
		/// </summary>
		private class InterpParams<Type> {
			public Type target;
			public Type initial;
			public float elapsedTime;
			public float duration;
			
			/// <summary>
			/// Linear progress, 0 at the start and 1 at the end. It needs a duration above zero,
			/// which the Interp methods ensure with a 0.01 floor.
			/// </summary>
			public float alpha { get { return elapsedTime / duration; } }
			/// <summary>
			/// Ease-out progress 2*(1 - 1/(x+1)). For example, x = 0 gives 0, x = 0.5 gives 2*(1 -
			/// 1/1.5) ≈ 0.667 and x = 1 gives 1, so motion is fast at first and slows toward the
			/// target.
			/// </summary>
			public float alphaInvProp { get { float x = elapsedTime / duration; return 2.0f * (1.0f - 1.0f / (x + 1.0f)); } }
			
			/// <summary>
			/// Adds the step and returns false once elapsed time reaches duration, which tells the
			/// coroutine to snap to the target and stop. A zero duration ends on the first step.
			/// </summary>
			public bool Advance(float deltaTime) {
				elapsedTime += deltaTime;
				if (elapsedTime >= duration) { return false; }
				return true;
			}
		}

		/// <summary>
		/// Design aspect (width over height) that the field of view is corrected for. None leaves
		/// the field of view as it is set.
		/// </summary>
		private enum BaseAspectType {
			None,
			ASPECT_1_2,
			ASPECT_2_3,
			ASPECT_3_4,
			ASPECT_9_16,
		}

	#region CONSTANT
		private const float minAspectRatio = 0.5625f;
		private const float maxAspectRatio = (2.0f / 3.0f);	// 0.666
	#endregion CONSTANT


	#region PRIVATE_MEMBER
		/// <summary>
		/// Shake settings, already divided by the attack speed in Shake. IsShaking compares
		/// shakeElapsedTime with shakeTime; both start at zero, so no shake is active at first.
		/// </summary>
		private float shakeMagnitudeHorizontal = 0.0f;
		private float shakeMagnitudeVertical = 0.0f;
		private float shakeFrequency = 0.0f;
		private float shakeTime = 0.0f;
		private float shakeElapsedTime = 0.0f;
		private float shakeAttenuationRate = 0.0f;
		/// <summary>
		/// Unshaken camera position that LateUpdate offsets by shakeDist. Anything that moves the
		/// camera during a shake has to keep it current.
		/// </summary>
		private Vector3 shakeOrigin;
		private Vector3 shakeDist;

		private BattleRadialBlurFast radialBlurComponent;
		private BattleBloom bloomComponent;

		private GameObject fadePanel = null;

		[SerializeField]
		private BaseAspectType baseAspect = BaseAspectType.None;

		/// <summary>
		/// Each effect has its own clock, so a position move, a rotation and a field-of-view change
		/// can run at the same time without interfering.
		/// </summary>
		private InterpParams<Vector3> interpPos = new InterpParams<Vector3>();
		private InterpParams<Vector3> interpLookAt = new InterpParams<Vector3>();
		private InterpParams<Quaternion> interpRot = new InterpParams<Quaternion>();
		private InterpParams<float> interpFOV = new InterpParams<float>();
		private InterpParams<Color> interpFade = new InterpParams<Color>();
		
		/// <summary>
		/// fovCorrectionRatio multiplies the field of view during rendering, and
		/// fovWithoutCorrection holds the value to restore afterwards.
		/// </summary>
		private float fovCorrectionRatio = 1.0f;
		private float fovWithoutCorrection = 0.0f;
	#endregion PRIVATE_MEMBER
	

	#region PROPERTIES
		/// <summary>
		/// Looks the component up on first use and caches it. While it is missing, the lookup and
		/// warning repeat on every access and null is returned.
		/// </summary>
		public BattleRadialBlurFast RadialBlurComponent {
			get {
				if(radialBlurComponent == null) {
					radialBlurComponent = gameObject.GetComponent<BattleRadialBlurFast>();
					if(radialBlurComponent == null) {
						Debug.LogWarning("Can't find BattleRadialBlur component. you should add the component to use radial blur effect.");
					}
				}
				return radialBlurComponent;
			}
		}
		
		public BattleBloom BloomComponent {
			get {
				if(bloomComponent == null) {
					bloomComponent = gameObject.GetComponent<BattleBloom>();
					if(bloomComponent == null) {
						Debug.LogWarning("Can't find BattleBloom component. you should add the component to use BattleBloom effect.");
					}
				}
				return bloomComponent;
			}
		}

		/// <summary>
		/// A point one unit in front of the camera along its forward axis.
		/// </summary>
		public virtual Vector3 LookAt {
			get { return GetComponent<Camera>().transform.forward + GetComponent<Camera>().transform.position; }
		}

		private void Start() {

			// Creates the full-screen fade renderer once. When the graphics config disables bloom
			// fading and a bloom component exists, that renderer is handed to it as its
			// replacement.
			if (fadePanel == null) {
				Renderer render = UtilFunc.CreateFadeRenderer( GetComponent<Camera>() );
				if (render != null){
					fadePanel = render.gameObject;
					if( BattleGraphicsConfig.Instance.IsDisableBloomFade && BloomComponent != null){
						BloomComponent.SetReplacementFadeRenderer( render );
					}
				}
			}
			UpdateFovCorrectionRatio();
		}

		private void Update() {
			// The aspect can change at run time, so the ratio is recomputed each frame.
			UpdateFovCorrectionRatio();
		}

		/// <summary>
		/// The corrected field of view exists only from culling to the end of rendering, because
		/// OnPostRender restores the stored value. Scripts and the interpolations therefore read
		/// and write the uncorrected value.
		/// </summary>
		private void OnPreCull() {
			fovWithoutCorrection = GetComponent<Camera>().fieldOfView;
			GetComponent<Camera>().fieldOfView *= fovCorrectionRatio;
		}

		private void OnPostRender() {
			GetComponent<Camera>().fieldOfView = fovWithoutCorrection;
		}
	#endregion PROPERTIES

		
		/// <summary>
		/// Moves the camera from its current position to pos over time seconds. Times below 0.01
		/// are raised to 0.01 so progress never divides by zero.
		/// </summary>
		public void InterpPosition(Vector3 pos, float time) {
			interpPos.target = pos;
			interpPos.initial = GetComponent<Camera>().transform.position;
			interpPos.elapsedTime = 0.0f;
			interpPos.duration = Mathf.Max(time, 0.01f);
			// Started by name, so a repeat call stops the earlier coroutine before starting again
			// on the same shared state.
			StopCoroutine("InterpPosCoroutine");
			StartCoroutine("InterpPosCoroutine");
		}
		
		/// <summary>
		/// Turns the camera to face a point that moves from the current LookAt to inLookAt. The
		/// rotation is rebuilt from the camera's position at each step, so it stays aimed while
		/// InterpPosition also runs.
		/// </summary>
		public void InterpLookAt(Vector3 inLookAt, float time) {
			interpLookAt.target = inLookAt;
			interpLookAt.initial = LookAt;
			interpLookAt.elapsedTime = 0.0f;
			interpLookAt.duration = Mathf.Max(time, 0.01f);
			StopCoroutine("InterpLookAtCoroutine");
			StartCoroutine("InterpLookAtCoroutine");
		}
		
		public void InterpRotation(Quaternion rot, float time) {
			interpRot.target = rot;
			interpRot.initial = GetComponent<Camera>().transform.rotation;
			interpRot.elapsedTime = 0.0f;
			interpRot.duration = Mathf.Max(time, 0.01f);
			StopCoroutine("InterpRotCoroutine");
			StartCoroutine("InterpRotCoroutine");
		}
		
		public void InterpFOV(float fov, float time) {
			interpFOV.target = fov;
			interpFOV.initial = GetComponent<Camera>().fieldOfView;
			interpFOV.elapsedTime = 0.0f;
			interpFOV.duration = Mathf.Max(time, 0.01f);
			StopCoroutine("InterpFOVCoroutine");
			StartCoroutine("InterpFOVCoroutine");
		}
		
		/// <summary>
		/// Reads the pose an animation clip has at normalizedTime, then glides there with
		/// InterpPosition, InterpRotation and InterpFOV instead of jumping. It refuses while any
		/// animation is playing.
		/// </summary>
		public void InterpToCameraAnimationFrame(string animName, float normalizedTime, float interpTime) {
			if(GetComponent<Animation>() == null) {
				Debug.LogWarning("the camera animation system is null.");
				return;
			}
			if(GetComponent<Animation>().isPlaying) {
				Debug.LogWarning("InterpCameraAnimationFrame is only available when it doesn't play any animation.");
				return;
			}
			AnimationState state = GetComponent<Animation>()[animName];
			if(state == null) {
				Debug.LogWarning("InterpCameraAnimationFrame can't find animation named " + animName);
				return;
			}
			
			Vector3 orgPos = transform.position;
			Quaternion orgRot = transform.rotation;
			float orgFov = GetComponent<Camera>().fieldOfView;
			
			// Sample applies the clip pose to the transform and camera at once. Disabling the
			// state afterwards stops the clip from going on driving the camera.
			state.normalizedTime = normalizedTime;
			state.weight = 1.0f;
			state.enabled = true;
			GetComponent<Animation>().Sample();
			state.enabled = false;
			
			Vector3 dstPos = transform.position;
			Quaternion dstRot = transform.rotation;
			float dstFov = GetComponent<Camera>().fieldOfView;
			
			// The sampled pose is only the target, so the original pose is put back before the
			// interpolations start from it.
			transform.position = orgPos;
			transform.rotation = orgRot;
			GetComponent<Camera>().fieldOfView = orgFov;
			
			InterpPosition(dstPos, interpTime);
			InterpRotation(dstRot, interpTime);
			InterpFOV(dstFov, interpTime);
		}
		
		private IEnumerator InterpPosCoroutine() {
			while(true) {
				float deltaTime = Time.deltaTime;
				
				// Each step advances the clock by the Time.deltaTime read at the top of the loop,
				// then waits about that long. shakeOrigin follows the new position, so a running
				// shake is applied around the moving camera.
				if(!interpPos.Advance(deltaTime)) {
					GetComponent<Camera>().transform.position = interpPos.target;
					shakeOrigin = interpPos.target;
					yield break;
				} else {
					// Vector3.Slerp blends the two positions as vectors from the world origin,
					// interpolating both their direction and their length.
					Vector3 newPosition = Vector3.Slerp(interpPos.initial, interpPos.target, interpPos.alphaInvProp);
					GetComponent<Camera>().transform.position = newPosition;
					shakeOrigin = newPosition;
				}
			
				yield return new WaitForSeconds(deltaTime);
			}
		}
		
		private IEnumerator InterpLookAtCoroutine() {
			while(true) {
				float deltaTime = Time.deltaTime;
				
				if(!interpLookAt.Advance(deltaTime)) {
					// The final step aims at the exact target point.
					GetComponent<Camera>().transform.rotation = Quaternion.LookRotation(interpLookAt.target - GetComponent<Camera>().transform.position);
					yield break;
				} else {
					Vector3 newLookAt = Vector3.Slerp(interpLookAt.initial, interpLookAt.target, interpLookAt.alphaInvProp);
					GetComponent<Camera>().transform.rotation = Quaternion.LookRotation(newLookAt - GetComponent<Camera>().transform.position);
				}
				
				yield return new WaitForSeconds(deltaTime);
			}
		}
		
		private IEnumerator InterpRotCoroutine() {
			while(true) {
				float deltaTime = Time.deltaTime;
				
				if(!interpRot.Advance(deltaTime)) {
					GetComponent<Camera>().transform.rotation = interpRot.target;
					yield break;
				} else {
					GetComponent<Camera>().transform.rotation = Quaternion.Slerp(interpRot.initial, interpRot.target, interpRot.alphaInvProp);
				}
				
				yield return new WaitForSeconds(deltaTime);
			}
		}
		
		private IEnumerator InterpFOVCoroutine() {
			while(true) {
				float deltaTime = Time.deltaTime;
				
				if(!interpFOV.Advance(deltaTime)) {
					GetComponent<Camera>().fieldOfView = interpFOV.target;
					yield break;
				} else {
					// The field of view uses the same ease-out curve as the other camera moves.
					GetComponent<Camera>().fieldOfView = Mathf.Lerp(interpFOV.initial, interpFOV.target, interpFOV.alphaInvProp);
				}
				
				yield return new WaitForSeconds(deltaTime);
			}
		}
	
		public void ShakeHorizontal(float magnitude, float freq, float time, float inAttenuationRate = 1f) {
			Shake(magnitude, 0f, freq, time, inAttenuationRate);
		}
		
		public void ShakeVertical(float magnitude, float freq, float time, float inAttenuationRate = 1f) {
			Shake(0f, magnitude, freq, time, inAttenuationRate);
		}

		public void Shake(CameraShakeParam camShakeParam) {
			if (camShakeParam != null && camShakeParam.isShake) {
				Shake(camShakeParam.magHorizontal, camShakeParam.magVertical, camShakeParam.freq, camShakeParam.time, camShakeParam.inAttenuationRate);
			}
		}
		
		public void Shake(float magHorizontal, float magVertical, float freq, float time, float inAttenuationRate = 1f) {
			// During a running shake the transform already includes the old offset, so the stored
			// origin is kept instead of reading the shaken position.
			shakeOrigin = IsShaking() ? shakeOrigin : GetComponent<Camera>().transform.position;
			// Dividing by the attack speed scales the shake with battle speed. At speed 2, a shake
			// is half as strong, half as long and half the frequency.
			shakeMagnitudeHorizontal = magHorizontal / BattleMainSceneRoot.PawnAttackSpeed;
			shakeMagnitudeVertical = magVertical / BattleMainSceneRoot.PawnAttackSpeed;
			shakeFrequency = freq / BattleMainSceneRoot.PawnAttackSpeed;
			shakeTime = time / BattleMainSceneRoot.PawnAttackSpeed;
			shakeElapsedTime = 0.0f;
			// The attenuation rate is the fraction of magnitude left at the end: 1 keeps full
			// strength and 0 fades to nothing.
			shakeAttenuationRate = Mathf.Clamp(inAttenuationRate, 0f, 1f);
			StopCoroutine("ShakeCoroutine");
			StartCoroutine("ShakeCoroutine");
		}
		
		/// <summary>
		/// ShakeCoroutine sets elapsed equal to the length when it finishes, which makes this
		/// false.
		/// </summary>
		public bool IsShaking() {
			return (shakeElapsedTime < shakeTime);
		}
		
		private IEnumerator ShakeCoroutine() {
			// Each axis gets its own random frequency multiplier between 1 and 2, so horizontal
			// and vertical motion drift out of step instead of tracing a line.
			float freqRandomH = Random.Range(1f, 2f);
			float freqRandomV = Random.Range(1f, 2f);
			
			while(true) {
				float deltaTime = Time.deltaTime;
				float phase = 2.0f * Mathf.PI * shakeFrequency * shakeElapsedTime;
				// attenT runs from -1 to 0, so atten = (1 - r)*attenT² + r falls from 1 at the
				// start to r at the end. With r = 0.5, halfway gives 0.5*0.25 + 0.5 = 0.625.
				float attenT = shakeElapsedTime / shakeTime - 1.0f;
				float atten = (-shakeAttenuationRate + 1.0f) * attenT * attenT + shakeAttenuationRate;
				// The coroutine only computes the offset; LateUpdate applies it to the transform.
				shakeDist = new Vector3(shakeMagnitudeHorizontal * atten * Mathf.Sin(phase * freqRandomH), shakeMagnitudeVertical * atten * Mathf.Sin(phase * freqRandomV), 0.0f);
				shakeElapsedTime += deltaTime;
			
				if(shakeElapsedTime >= shakeTime) {
					// On finishing, the camera returns to the origin and elapsed is clamped to the
					// length, so IsShaking turns false.
					GetComponent<Camera>().transform.position = shakeOrigin;
					shakeElapsedTime = shakeTime;
              	 	yield break;
              	 }
              	 
				yield return new WaitForSeconds(deltaTime);
			}
		}
		
		/// <summary>
		/// Runs after animation has posed the camera. While an animation plays, its position
		/// becomes the shake origin, so the shake is layered on top of the animation.
		/// </summary>
		private void LateUpdate() {
			if(GetComponent<Animation>() != null && GetComponent<Animation>().isPlaying) {
				shakeOrigin = transform.position;
			}
			
			if(IsShaking()) {
				transform.position = shakeOrigin + shakeDist;
			}
		}

		public void ShotBlur(RadialBlurParam param) {
			if (param != null && param.isShotBlur) {
				ShotBlur (param.worldPos, param.time, param.strength, param.width);
			}
		}
		
		public void ShotBlur(Vector3 pos, float time = 1.0f, float strength = 2.2f, float width = 1.0f) {
			// Viewport coordinates run from 0 to 1 across the camera's view for points inside it.
			// Only x and y reach the blur.
			Vector3 viewportPoint = GetComponent<Camera>().WorldToViewportPoint(pos);
			float scrPosX = viewportPoint.x;
			float scrPosY = viewportPoint.y;
			ShotBlur(scrPosX, scrPosY, time, strength, width);
		}
		
		public void ShotBlur(float scrPosX, float scrPosY, float time = 1.0f, float strength = 2.2f, float width = 1.0f) {
			RadialBlurComponent.ShotBlur(scrPosX, scrPosY, time, strength, width);
		}
		
		/// <summary>
		/// Bloom intensity goes from 2.0 down to the component's default over inTime. BloomFadeOut
		/// does the reverse after delayTime.
		/// </summary>
		public void BloomFadeIn (float inTime) {
			BloomFade (inTime, 2.0f, BloomComponent.DefaultIntensity, 0.0f);
		}
		
		public void BloomFadeToDefault (float inTime, float startPower) {
			BloomFade (inTime, startPower, BloomComponent.DefaultIntensity, 0.0f);
		}

		public void BloomFadeOut (float outTime, float delayTime) {
			BloomFade (outTime, BloomComponent.DefaultIntensity, 2.0f, delayTime);
		}
		
		public void BloomFade (float inTime, float startPower, float destPower, float delayTime = 0.0f) {
			BloomComponent.StartFade(inTime, startPower, destPower, delayTime);
		}

		public void FadeOut(float inTime) {
			FadeOut (inTime, new Color (0f, 0f, 0f, 1f));
		}

		/// <summary>
		/// Fades the panel to inColor at full opacity, starting from its current color, so a fade
		/// can begin from a half-faded state.
		/// </summary>
		public void FadeOut(float inTime, Color inColor) {
			if(fadePanel == null) {
				Debug.LogWarning("the game object for camera fade is null. Ignore.");
				return;
			}
			interpFade.target = new Color(inColor.r, inColor.g, inColor.b, 1.0f);
			interpFade.initial = fadePanel.GetComponent<Renderer>().material.color;
			interpFade.elapsedTime = 0.0f;
			// Unlike the camera moves, the fade time has no floor. A time of zero makes Advance
			// finish on the first step, so the color is set at once.
			interpFade.duration = inTime;
			StartCoroutine("FadeCoroutine");
		}
		
		/// <summary>
		/// Keeps the panel's current color and fades only its alpha to zero, after which
		/// FadeCoroutine hides the renderer.
		/// </summary>
		public void FadeIn(float inTime) {
			if(fadePanel == null) {
				Debug.LogWarning("the game object for camera fade is null. Ignore.");
				return;
			}
			Color color = fadePanel.GetComponent<Renderer>().material.color;
			interpFade.target = new Color(color.r, color.g, color.b, 0.0f);
			interpFade.initial = color;
			interpFade.elapsedTime = 0.0f;
			interpFade.duration = inTime;
			StartCoroutine("FadeCoroutine");
		}
		
		/// <summary>
		/// The renderer is switched on before the first step so that a fade-out is visible. Fades
		/// use linear progress rather than the ease-out curve.
		/// </summary>
		private IEnumerator FadeCoroutine() {
			
			fadePanel.GetComponent<Renderer>().enabled = true;

			while(true) {
				float deltaTime = Time.deltaTime;
				
				if(!interpFade.Advance(deltaTime)) {
					fadePanel.GetComponent<Renderer>().material.color = interpFade.target;
					// Only a fully transparent panel is hidden; a faded-out panel keeps covering
					// the screen.
					if (interpFade.target.a <= 0) {
						fadePanel.GetComponent<Renderer>().enabled = false;
					}
					yield break;
				} else {
					fadePanel.GetComponent<Renderer>().material.color = Color.Lerp(interpFade.initial, interpFade.target, interpFade.alpha);
				}
				
				yield return new WaitForSeconds(Time.deltaTime);
			}
		}

		/// <summary>
		/// Starts a clip at full weight with the given speed. A timeScale of zero also starts from
		/// the clip's end.
		/// </summary>
		public void PlayAnimation(string animName, float timeScale) {
			if(GetComponent<Animation>() == null) {
				Debug.LogWarning("camera animation is null.");
				return;
			}
			AnimationState state = GetComponent<Animation>()[animName];
			if(state == null) {
				Debug.LogWarning("can't play animation named " + animName + ". Ignore.");
				return;
			}
			// A negative time scale starts at the clip's end to play it backwards.
			state.time = (0.0f < timeScale) ? 0.0f : state.length;
			state.speed = timeScale;
			state.weight = 1.0f;
			state.enabled = true;
		}
		
		/// <summary>
		/// Returns 0 when there is no Animation component or no clip with that name.
		/// </summary>
		public float GetAnimationTimeLength(string animName) {
			if(GetComponent<Animation>() == null || GetComponent<Animation>()[animName] == null) {
				return 0.0f;
			}
			return GetComponent<Animation>()[animName].length;
		}

		/// <summary>
		/// The ratio is base aspect divided by current aspect. With ASPECT_9_16 (0.5625) on a 0.5
		/// screen it is 1.125, so a 60 degree vertical field of view renders at 67.5 and the
		/// narrower screen shows about the same width.
		/// </summary>
		private void UpdateFovCorrectionRatio() {

			var aspect = GetComponent<Camera> ().aspect;

			switch (baseAspect) {
			case BaseAspectType.ASPECT_1_2:
				fovCorrectionRatio = (1f/2f) / aspect;
				break;
			case BaseAspectType.ASPECT_2_3:
				fovCorrectionRatio = (2f/3f) / aspect;
				break;			
			case BaseAspectType.ASPECT_3_4:
				fovCorrectionRatio = (3f/4f) / aspect;
				break;			
			case BaseAspectType.ASPECT_9_16:
				fovCorrectionRatio = (9f/16f) / aspect;
				break;			
			default:
				fovCorrectionRatio = 1.0f;
				break;
			}
		}
	}
}
