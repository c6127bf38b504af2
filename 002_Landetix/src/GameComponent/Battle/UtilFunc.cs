/*
 * Static helpers shared by battle code: playing and querying legacy Animation states by name,
 * tinting UI widgets for a battle UI shader, building a hidden fade quad or plane in front of a
 * camera, and a few vector, component and device checks. The animation helpers go through
 * GetAnimationState, so an unknown state name makes them do nothing or return 0 rather than throw.
 */
using UnityEngine;
using Landetix.GameComponent.Common;


namespace Landetix.GameComponent.Battle
{
	public static class UtilFunc
	{
        /// <summary>
        /// A startOffset below zero, such as the default -1, keeps the state's current
        /// normalizedTime; zero or more sets it first. The sign of speed picks the direction: for
        /// example, isForward false with playSpeed 2 gives speed -2.
        /// </summary>
        public static void PlayAnimation(Animation animation, string stateName, bool isForward = true, float startOffset = -1.0f, float playSpeed = 1.0f)
        {
            
            var animationState = GetAnimationState(animation, stateName);
            if (animationState == null)
            {
                return;
            }
            if (startOffset >= 0)
            {
                animationState.normalizedTime = startOffset;
            }

            animationState.speed = (isForward ? 1.0f : -1.0f) * playSpeed;
            animation.Play(stateName);
        }

        /// <summary>
        /// Returns 0 both for a missing state and for a state at its start, so callers cannot tell
        /// the two apart.
        /// </summary>
        public static float GetAnimationStateNormalizedTime(Animation animation, string stateName)
        {
            var animationState = GetAnimationState(animation, stateName);
            if (animationState == null)
            {
                return 0;
            }
            else
            {
                return animationState.normalizedTime;
            }
        }

        public static void SetWidgetColorRGBInBattleUIShaderOnWhite(UIWidget widget, Color setColorRGB)
        {
            // UIWidget, BoxColliderの例
            _SetWidgetColorRGBInBattleUIShader(widget, setColorRGB, new Color(0.0f, 0.0f, 0.0f, 1.0f));
        }

        public static void SetWidgetColorRGBInBattleUIShaderOnBlack(UIWidget widget, Color setColorRGB)
        {
            // UILabel, Fontの例
            _SetWidgetColorRGBInBattleUIShader(widget, setColorRGB, new Color(0.5f, 0.5f, 0.5f, 1.0f));
        }

        /// <summary>
        /// Each channel becomes baseColor + setColorRGB * 0.5, and then alpha is replaced by the
        /// widget's own. With base 0 (the OnWhite variant), red (1,0,0) gives (0.5,0,0). With base
        /// 0.5 (OnBlack), red gives (1,0.5,0.5) and black gives mid grey.
        /// </summary>
        private static void _SetWidgetColorRGBInBattleUIShader(UIWidget widget, Color setColorRGB, Color baseColor)
        {
            if (widget != null)
            {
                Color newColor = baseColor + (setColorRGB * 0.5f);
                newColor.a = widget.color.a;
                widget.color = newColor;
            }
        }

        public static void SetWidgetColorRGBInBattleUIShaderOnWhiteGradation(UIBasicSprite basicSprite, Color setColorRGBBottomLeft, Color setColorRGBTopLeft, Color setColorRGBTopRight, Color setColorRGBBottomRight)
        {
            // UIBasicSpriteの例
            _SetWidgetColorRGBInBattleUIShaderGradation(basicSprite, setColorRGBBottomLeft, setColorRGBTopLeft, setColorRGBTopRight, setColorRGBBottomRight, new Color(0.0f, 0.0f, 0.0f, 1.0f));
        }

        public static void SetWidgetColorRGBInBattleUIShaderOnBlackGradation(UIBasicSprite basicSprite, Color setColorRGBBottomLeft, Color setColorRGBTopLeft, Color setColorRGBTopRight, Color setColorRGBBottomRight)
        {
            _SetWidgetColorRGBInBattleUIShaderGradation(basicSprite, setColorRGBBottomLeft, setColorRGBTopLeft, setColorRGBTopRight, setColorRGBBottomRight, new Color(0.5f, 0.5f, 0.5f, 1.0f));
        }

        /// <summary>
        /// Uses the same mapping as the single-color version, applied to each of the four corners,
        /// and every corner takes the sprite's current alpha.
        /// </summary>
        private static void _SetWidgetColorRGBInBattleUIShaderGradation(UIBasicSprite basicSprite, Color setColorRGBBottomLeft, Color setColorRGBTopLeft, Color setColorRGBTopRight, Color setColorRGBBottomRight, Color baseColor)
        {
            if(basicSprite != null)
            {
                Color newColorBottomLeft = baseColor + (setColorRGBBottomLeft * 0.5f);
                Color newColorTopLeft = baseColor + (setColorRGBTopLeft * 0.5f);
                Color newColorTopRight = baseColor + (setColorRGBTopRight * 0.5f);
                Color newColorBottomRight = baseColor + (setColorRGBBottomRight * 0.5f);

                newColorBottomLeft.a = basicSprite.color.a;
                newColorTopLeft.a = basicSprite.color.a;
                newColorTopRight.a = basicSprite.color.a;
                newColorBottomRight.a = basicSprite.color.a;

                basicSprite.enable4VertexColor = true;

                // 参考資料:http://okwave.jp/qa/q7983595.html
                basicSprite.vColorBottomLeft = newColorBottomLeft;
                basicSprite.vColorTopLeft = newColorTopLeft;
                basicSprite.vColorTopRight = newColorTopRight;
                basicSprite.vColorBottomRight = newColorBottomRight;

                // After the corners are set, the sprite's overall color goes back to white with
                // its alpha kept, so the tint lives only in the four corner values.
                Color newColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                newColor.a = basicSprite.color.a;
                basicSprite.color = newColor;
            }
        }

        /// <summary>
        /// Builds the fade surface as a child of the camera, 0.01 past the near clip plane, and
        /// returns its renderer disabled for the caller to enable. A null camera logs an error and
        /// returns null.
        /// </summary>
        public static Renderer CreateFadeRenderer(Camera targetCamera)
        {
            if( targetCamera == null)
            {
                Debug.LogError("targetCamera is null");
                return null;
            }

            GameObject rendererObj = null;

            if( targetCamera.orthographic == true)
            {

                // Orthographicの場合は透視投影でPlaneになるようにパースを合わせて配置する。
                rendererObj = GameObject.CreatePrimitive(PrimitiveType.Quad);
                rendererObj.transform.parent = targetCamera.transform;
                rendererObj.transform.localPosition = new Vector3(0, 0, targetCamera.nearClipPlane + 0.01f);
                rendererObj.transform.localRotation = Quaternion.identity;
                // The quad is scaled to fill the orthographic view: height is twice
                // orthographicSize, and width is that height times the screen aspect, corrected by
                // the viewport rect. For 1920x1080, size 5 and a full rect, the quad is about
                // 17.78 by 10.
                rendererObj.transform.localScale = new Vector3(((float)Screen.width/(float)Screen.height) * targetCamera.orthographicSize * 2.0f * targetCamera.rect.width  / targetCamera.rect.height
                                                              , targetCamera.orthographicSize * 2.0f, 1.0f);
            }
            else
            {
                rendererObj = GameObject.CreatePrimitive(PrimitiveType.Plane);
                rendererObj.transform.parent = targetCamera.transform;
                rendererObj.transform.localPosition = new Vector3(0, 0, targetCamera.nearClipPlane + 0.01f);
                // The plane primitive lies flat, so a 90 degree turn about x makes it face the
                // camera; it keeps its default scale.
                rendererObj.transform.localRotation = Quaternion.Euler(new Vector3(90.0f, 0, 0));
            }

            rendererObj.name = "fadeRenderer";

            // 参考資料：http://answers.unity3d.com/questions/50279/check-if-layer-is-in-layermask.html

            for (int i = 0; i < 32; i++)
            {
                // The object takes the lowest layer in the camera's culling mask, so this camera
                // renders it. With an empty mask, it keeps the layer the primitive was created
                // with.
                int layerBit = 1 << i;
                if ((targetCamera.cullingMask & layerBit) > 0)
                {
                    rendererObj.layer = i;
                    break;
                }
            }

            rendererObj.GetComponent<Renderer>().material = new Material(Shader.Find("Landetix/Battle/VertexColorOnly"));
            rendererObj.GetComponent<Renderer>().castShadows = false;
            rendererObj.GetComponent<Renderer>().receiveShadows = false;

            // The primitive's collider is disabled so the fade surface takes no part in physics or
            // raycasts.
            Collider collider = rendererObj.GetComponent<Collider>();
            if (collider != null)
            {
                collider.enabled = false;
            }

            var fadeRenderer = rendererObj.GetComponent<Renderer>();

            fadeRenderer.enabled = false;

            return fadeRenderer;
        }

        //	アニメーションステートを名前で検索して取得

        public static AnimationState GetAnimationState(Animation animation, string stateName)
        {
            // A linear search over the component's states: the first state with a matching name
            // wins, and null is returned when none matches.
            foreach(AnimationState state in animation)
            {
                if(state.name == stateName)
                {
                    return state;
                }
            }

            return null;
        }
       
        public static bool IsNearyZero(Vector3 v)
        {
            // Mathf.Epsilon is the smallest positive float, so this holds only for exact zeros or
            // values just as tiny, not for ordinary rounding error.
            if (Mathf.Abs(v.x) < Mathf.Epsilon &&
                Mathf.Abs(v.y) < Mathf.Epsilon &&
                Mathf.Abs(v.z) < Mathf.Epsilon)
            {
                return true;
            }
            return false;
        }

        static public T GetComponentInChildrenFirstFound<T>(GameObject root) where T : MonoBehaviour
        {
            // Passing true includes inactive children; an empty result logs a warning and returns
            // null.
            T[] children = root.GetComponentsInChildren<T>(true);

            if (children.Length == 0)
            {
                Debug.LogWarning(string.Format("Component:{0} is not found in children of GameObject:{1}", typeof(T), root));
                return null;
            }

            return children[0];
        }

        static public bool isRAMSizeEnoughForCache()
        {
            // systemMemorySize is in megabytes, so 1000 or more counts as enough.
            if (SystemInfo.systemMemorySize >= 1000)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        static public bool IsDeviceLow
        {
            get
            {
                // A very-low device also counts as low.
                if (IsDeviceVeryLow)
                {
                    return true;
                }
                else
                {
                    return Common.DeviceSpec.IsLowSpecDevice;
                }
            }
        }

        static public bool IsDeviceVeryLow
        {
            get
            {
                return Common.DeviceSpec.IsVeryLowSpecDevice;
            }
        }
        
    
	}


}
