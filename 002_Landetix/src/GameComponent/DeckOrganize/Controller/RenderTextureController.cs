/*
 * Captures an NGUI widget as a Texture2D. It projects the widget's world corners to screen pixels
 * and clones the widget under this object on this object's layer. It then forces the panel to
 * build draw calls at once, renders the camera into a screen-sized RenderTexture and reads back
 * only the widget's rectangle. The temporary render texture and clone are destroyed before the
 * texture is returned.
 */
using UnityEngine;
using System;


namespace Landetix.GameComponent.DeckOrganize.Controller
{
	/// <summary>
	/// レンダーテクスチャ作成担当
	/// </summary>
	public class RenderTextureController : GameBehaviour
	{
		#region インスペクタ
	    /// <summary>
	    /// 画像睨むカメラのコンポーネント
	    /// </summary>
	    [SerializeField] Camera targetCamera;
	    [SerializeField] UIPanel panel;
		#endregion

		#region パブリックメソッド
	    public Texture2D GetTexture(UIRect renderingTarget)
	    {
		    // NGUI orders worldCorners bottom-left, top-left, top-right, bottom-right, which the
		    // index arithmetic below relies on.
		    Vector3[] corners = renderingTarget.worldCorners;
    
	        Vector3[] positions = new Vector3[corners.Length];
	        for(int i = 0; i < corners.Length; i++)
	        {
	            var corner = corners[i];
	            
	            // スクリーン座標／ワールド座標変換
				positions[i] = targetCamera.WorldToScreenPoint(corner);
			}
		    	    
		    // subjectのすすす……ワールド上の幅、全部画面上の幅に変換して計算
		    // いけてねぇ……transform.lossyScaleで取りたかったけど取れない＞＜
		    int height = Mathf.RoundToInt(positions[1].y) - Mathf.RoundToInt(positions[0].y);
		    // Example: screen corners (100,50), (100,250), (400,250) give height 250-50=200 and
		    // width 400-100=300.
		    int width = Mathf.RoundToInt(positions[2].x) - Mathf.RoundToInt(positions[1].x);
		    
		    // 余計UI含めないように子に撮影用オブジェクト作成
		    GameObject captureObject = NGUITools.AddChild(this.gameObject, renderingTarget.gameObject);
		    // NGUITools.AddChild resets the clone's local transform, so its world position is
		    // copied back from the source.
		    captureObject.gameObject.transform.position = renderingTarget.gameObject.transform.position;
		    NGUITools.SetLayer(captureObject, gameObject.layer);
		    
		    // Without this, the new clone would have no draw calls until the next frame, and the
		    // Render below would miss it.
		    ImmediatelyCreateDrawCalls(panel);
		    
		    RenderTexture target =
				new RenderTexture(
						Screen.width, 
						Screen.height, 
						0);
		    targetCamera.targetTexture = target;
		    targetCamera.Render();
		    
		    // ReadPixels関数を呼んでから描画すると余計な被写体まで撮影してしまうので
		    // RenderTexture.active = target; とPixel値の読み込みの間にTexture2D.Apply() を呼ぶと
		    // 読みだしてから描画が行われるようになって被写体のみが撮影できる

			Texture2D capturedTexture =
				new Texture2D(
						width, 
						height, 
						TextureFormat.ARGB32, 
						false, 
						false);
			
		    RenderTexture.active = target;
		    // ReadPixels copies from RenderTexture.active, starting at the widget's bottom-left
		    // screen corner.
		    capturedTexture.ReadPixels(
		    	new Rect(
		    		Mathf.RoundToInt(positions[0].x), 
		    		Mathf.RoundToInt(positions[0].y), 
		    		width, 
		    		height), 
		    	0, 
		    	0);
		    capturedTexture.Apply();
		    
		    // Both are cleared before the render texture is destroyed, so neither the camera nor
		    // later reads still point at it.
		    targetCamera.targetTexture = null;
		    RenderTexture.active = null;
		    
		    DestroyImmediate(target);
		    DestroyImmediate(captureObject);
		    
		    GC.Collect();
		    return capturedTexture;
	    }
		
	    /// <summary>
	    /// 即座にUIのドローコールを生成する
	    /// </summary>
	    /// <param name="uiPanel">UIパネル</param>
	    private void ImmediatelyCreateDrawCalls(UIPanel uiPanel)
	    {
	        // Widgets run Start and Update before the panels run Update and LateUpdate, so the
	        // panels see the widgets' current state when they build geometry.
	        NGUITools.ExecuteAll<UIWidget>(uiPanel.gameObject, "Start");
	        NGUITools.ExecuteAll<UIWidget>(uiPanel.gameObject, "Update");
	        NGUITools.ExecuteAll<UIPanel>(uiPanel.gameObject, "Update");
	        NGUITools.ExecuteAll<UIPanel>(uiPanel.gameObject, "LateUpdate");
	    }
		#endregion
	}
}
