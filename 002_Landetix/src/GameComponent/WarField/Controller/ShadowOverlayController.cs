/*
 * Each frame keeps this object a fixed distance in front of a camera, copies the camera's local
 * rotation and scales it uniformly to the height the camera's vertical field of view covers at
 * that distance. Nothing happens if cameraObject is unset or has no Camera.
 */
using UnityEngine;

/// <summary>
/// カメラの前方に配置し、視野を覆う大きさと向きに合わせる
/// </summary>
/// <see cref="http://wiki.unity3d.com/index.php/SquareShadow#Improved_UV-script.2C_Orthographic-only"/>
/// <see cref="http://docs.unity3d.com/ScriptReference/Camera-projectionMatrix.html"/>
/// <see cref="http://docs.unity3d.com/ja/current/ScriptReference/Camera-worldToCameraMatrix.html"/>
namespace Landetix.GameComponent.WarField.Controller
{ 
	public class ShadowOverlayController : MonoBehaviour
	{
		public GameObject cameraObject;
		public float depth = 30.0f;
		private Camera cam;
	 
		void Start()
		{
			if (cameraObject != null)
			{
				cam = cameraObject.GetComponent<Camera>();
			}
		}
	 
		void Update()
		{
			if (cam != null)
			{
				// Transforms (0, 0, depth) out of camera space, which is depth units along the
				// camera's forward.
				transform.position = cam.transform.localToWorldMatrix.MultiplyPoint( new Vector3(0, 0, depth) );
				transform.localRotation = cam.transform.localRotation;
	 
				float angle = Mathf.Deg2Rad * cam.fieldOfView * 0.5f;

                // The visible height at distance d is 2·d·tan(fov/2): a fov of 60 and a depth of
                // 30 give 2 × 30 × 0.577 ≈ 34.6.
                float newScale = depth * 2 * Mathf.Tan(angle);
				transform.localScale = new Vector3(newScale, newScale, newScale);
			}
		}
	} 
}
