/*
 * Shows the CBTEndWarningDialog prefab, whose buttons slide into view and link to a survey and an
 * official site. MakeDialog instantiates and anchors it, and Update places the button group
 * between two scene anchors by a ratio. Each link button opens a web view under a touch guard that
 * the web view's callback releases.
 */
using Landetix;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using WebViewDialog = BridaFen.WebViewPlus.Ui.WebViewDialog;
using Landetix.GameComponent.Tutorial;
using Landetix.SceneRoot;
using Landetix.Library;
using Landetix.Model.WarField;
using TeldaRel;
using TeldaRel.Localize;
using TeldaRel.Transaction;
using UnityEngine;
using Landetix.Dao.MasterData;
using BridaFen.WebViewPlus.Ui;

namespace Landetix.GameComponent.Title {
public class CBTEndWarningDialog : GameDialogBase {
	[SerializeField]
	private UIWidget buttonParent = null;
	/// <summary>
	/// ダイアログの各ボタンをしまっておく場所のアンカー(非表示)
	/// </summary>
	private Transform buttonHideAnchor;
	/// <summary>
	/// ダイアログの各ボタンをしまっておく場所のアンカー(表示)
	/// </summary>
	private Transform buttonShowAnchor;
	/// <summary>
	/// buttonParentの補間値
	/// </summary>
	public float buttonParentLerpRatio;


	/// <summary>
	/// Loads the prefab from Resources and, when a parent is given, attaches it with a reset local
	/// transform and the parent's layer. It then anchors the widget; this needs a "UI Root" object
	/// with ButtonShowAnchor and ButtonHideAnchor children in the scene.
	/// </summary>
	public static CBTEndWarningDialog MakeDialog( Transform parent = null ){
		Transform resource = Resources.Load( "Prefabs/Title/CBTEndWarningDialog", typeof(Transform) )as Transform;
		Transform instance = Instantiate( resource ) as Transform;
		
		if ( parent != null ) {
			instance.parent = parent;

			instance.localScale = Vector3.one;
			instance.localPosition = Vector3.zero;
			instance.localRotation = Quaternion.identity;

			NGUITools.SetLayer( instance.gameObject, parent.gameObject.layer );
		}

		CBTEndWarningDialog dlg = instance.GetComponent<CBTEndWarningDialog>() as CBTEndWarningDialog;
		dlg.SetAnchor();
		return dlg;
	}


	/// <summary>
	/// Each frame the ratio picks a point between the two anchors: 0 gives the hidden position, 1
	/// the shown one, and 0.5 the midpoint. Nothing in this class changes the ratio.
	/// </summary>
	private void Update(){
		//ボタンの移動アニメーション
		this.buttonParent.transform.localPosition = Vector3.Lerp( this.buttonHideAnchor.localPosition, this.buttonShowAnchor.localPosition, this.buttonParentLerpRatio );
	}


	protected override void OnOpen(){
		this.StartAnim();

		base.OnOpen ();
	}

	/// <summary>
	/// 背景と下矢印画像,閉じるボタン画像にアンカーを設定する。
	/// </summary>
	private void SetAnchor(){
		var uiRootObj = GameObject.Find( "UI Root" );
		UIWidget rt = base.GetComponent<UIWidget>() as UIWidget;
		rt.SetAnchor( uiRootObj, 0, 0, 0, 0 );
		
		this.buttonShowAnchor = GameObject.Find( "UI Root/ButtonShowAnchor" ).transform;
		this.buttonHideAnchor = GameObject.Find( "UI Root/ButtonHideAnchor" ).transform;
	}

	private void StartAnim(){
		Debug.Log( "StartAnim" );

		Animation ani = base.GetComponent<Animation>() as Animation;
		ani.Play( "EnterEnquete" );
	}


	//--- CallBack -----------------------------------

	public void OnCBTSurvey() {
		// Both link buttons guard under the same key and release it only from the web view
		// callback.
		if( TouchGuardManager.IsNGUIGuarded ) return;
		
		TouchGuardManager.Guard("TermOfUseDialog.OpenCBTSurveyDialog");
		Singleton<WebViewManager>.Instance.OpenCBTSurveyDialog( delegate( WebViewDialog webView ) {
			TouchGuardManager.Unguard("TermOfUseDialog.OpenCBTSurveyDialog");
		});
	}

	public void OnGotoOfficialSite() {
		if( TouchGuardManager.IsNGUIGuarded ) return;
		
		TouchGuardManager.Guard("TermOfUseDialog.OpenCBTSurveyDialog");
		Singleton<WebViewManager>.Instance.OpenOfficialSiteDialog( delegate( WebViewDialog webView ) {
			TouchGuardManager.Unguard("TermOfUseDialog.OpenCBTSurveyDialog");
		});
	}
	
}
}
