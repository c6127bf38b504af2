/*
 * A dialog that shows a web page above one or two buttons. OpenOk and OpenYesNo turn the caller's
 * callbacks into one index-based handler and pass labels and sprite names to Open. Open creates
 * the prefab, attaches it under the parent, calls Setup and then the base Open. OnOpen starts
 * loading the page from the url that Setup stored. A button click runs the caller's handler and
 * then closes the dialog.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
    public class WebViewDialog : GameDialogBase
    {

		[SerializeField]
		private UIWidget buttonParent;
		[SerializeField]
		private Transform oneButton;
		[SerializeField]
		private Transform twoButtons;
		[SerializeField]
		private UILabel title;
		[SerializeField]
		private UISprite titleSprite;

		protected String url;

        /// <summary>
        /// A single empty label selects the one-button layout. imageNames[0] is the button sprite
        /// and imageNames[1] the title sprite. Passing a title image clears the title text.
        /// </summary>
        public static WebViewDialog OpenOk(String url, Transform parent = null, string title = null, string titleImage = null, Action onClickOk = null)
        {
			Action<int> action = (int index) =>
			{
				switch (index)
				{
				case 0: if (onClickOk != null) {onClickOk();} break;
				}
			};
			if (!string.IsNullOrEmpty(titleImage)) { title = null; }
			return WebViewDialog.Open(url, parent, title, new string[]{string.Empty}, new string[]{"ButtonClose",titleImage}, action );
        }

        /// <summary>
        /// Button id 0 is No and id 1 is Yes; imageNames[2] holds the title sprite.
        /// </summary>
        public static WebViewDialog OpenYesNo(String url, Transform parent = null, string title = null, string titleImage = null, Action onClickYes = null, Action onClickNo = null)
        {
			Action<int> action = (int index) =>
			{
				switch (index)
				{
				case 0: if (onClickNo != null) {onClickNo();} break;
				case 1: if (onClickYes != null) {onClickYes();} break;
				}
			};
			if (!string.IsNullOrEmpty(titleImage)) { title = null; }
			return WebViewDialog.Open(url, parent, title, new string[]{string.Empty,string.Empty}, new string[]{"ButtonNo","ButtonYes",titleImage}, action );
        }

		protected static WebViewDialog Open(String url, Transform parent = null, string title = null, string[] labels = null, string[] imageNames = null, Action<int> onClickButton = null)
		{
			// When a parent is given, the instance is set to the parent's origin with unit scale
			// and no rotation, and it takes the parent's layer.
			Transform dialogTransform = Instantiate(Resources.Load("Prefabs/Common/WebViewDialog", typeof(Transform))) as Transform;
			if (parent != null)
			{
				dialogTransform.parent = parent;
				dialogTransform.localScale = Vector3.one;
				dialogTransform.localPosition = Vector3.zero;
				dialogTransform.localRotation = Quaternion.identity;

				NGUITools.SetLayer(dialogTransform.gameObject, parent.gameObject.layer);
			}
			WebViewDialog dialog = dialogTransform.GetComponent<WebViewDialog>();
			dialog.buttonParent.SetAnchor(parent);

			dialog.Setup(url,title,labels,imageNames,onClickButton);
			dialog.Open();
			return dialog;
		}

		/// <summary>
		/// labels must not be null. A length of 1 or 2 picks the layout, and any other length shows
		/// neither button group.
		/// </summary>
		protected void Setup(String url, string title = null, string[] labels = null, string[] imageNames = null, Action<int> onClickButton = null)
		{
			this.url = url;
			this.title.text = title;
			oneButton.gameObject.SetActive(labels.Length == 1);
			twoButtons.gameObject.SetActive(labels.Length == 2);

			// All buttons share this wrapper, and each passes its own id.
			Action<int> action = (int param) =>
			{
				if (onClickButton != null) { onClickButton(param); }
				Close();
			};

			switch (labels.Length)
			{
			case 1:
				DialogButton button = oneButton.gameObject.GetComponentsInChildren<DialogButton>(true)[0];
				oneButton.gameObject.GetComponentsInChildren<UILabel>(true)[0].text = "[" + GameColor.Hex.White + "]" + labels[0] + "[-]";
				button.onClickHandler = action;

				if (imageNames != null)
				{
					if (imageNames.Length > 0 && imageNames[0] != null){
						button.gameObject.GetComponent<UISprite>().spriteName = imageNames[0];
						button.gameObject.GetComponent<UIButton>().normalSprite = imageNames[0];
					}
					if( imageNames.Length > 1 && imageNames[1] != null){
						titleSprite.gameObject.GetComponent<UISprite>().spriteName = imageNames[1];
					}
				}
				break;
			case 2:
				UIGrid buttons = twoButtons.gameObject.GetComponent<UIGrid>();
				// Each child's label and sprite are chosen by its buttonId, not by its order under
				// the grid.
				for (int i=0; i<buttons.transform.childCount; i++)
				{
					DialogButton dialogButton = buttons.transform.GetChild(i).gameObject.GetComponent<DialogButton>();
					buttons.transform.GetChild(i).gameObject.GetComponentsInChildren<UILabel>(true)[0].text = "[" + GameColor.Hex.White + "]" + labels[dialogButton.buttonId] + "[-]";
					dialogButton.onClickHandler = action;

					if (imageNames != null)
					{
						if (dialogButton.buttonId < imageNames.Length && imageNames[dialogButton.buttonId] != null){
							dialogButton.gameObject.GetComponent<UISprite>().spriteName = imageNames[dialogButton.buttonId];
							dialogButton.gameObject.GetComponent<UIButton>().normalSprite = imageNames[dialogButton.buttonId];
						}
						// The title sprite is set inside the loop, so it is applied once for every
						// child.
						if (imageNames.Length > 2 && imageNames[2] != null){
							titleSprite.gameObject.GetComponent<UISprite>().spriteName = imageNames[2];
						}
					}
				}
				break;
			}

			// The dialog stays inactive at the end of Setup.
			gameObject.SetActive(false);
		}

        protected override void OnOpen()
        {
            base.OnOpen();
            StartCoroutine(LoadWebView(url,true,false));
        }

        /// <summary>
        /// Waits one frame before finding the child UIWebView and initializing it. Initialization
        /// reads the widget's screen corners to place the page.
        /// </summary>
        protected IEnumerator LoadWebView(String url, bool startVisible, bool showSpinner)
        {
            yield return null;
            UIWebView webView = GetComponentInChildren<UIWebView>();
            webView.InitWebView(url, startVisible, showSpinner);
        }

        /// <summary>
        /// Back closes the dialog through OnClose, and no button handler runs.
        /// </summary>
        public override void Back()
        {
            OnClose();
        }
    }
}
