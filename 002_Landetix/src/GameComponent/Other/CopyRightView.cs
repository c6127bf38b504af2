using UnityEngine;

namespace Landetix.GameComponent.Other
{
	public class CopyRightView : OtherViewBase
	{
		[SerializeField]
		private UIButton goBackButton;

		private GameObject textObject;

		protected override void PrepareOpen()
		{
			base.PrepareOpen ();
			GetReady ();
			
			this.goBackButton.onClick.Add(new EventDelegate(delegate {
				this.textObject.SetActive(false);
				this.GoBackAfterClose();
			}));
		}

		public void GetReady()
		{
			#if UNITY_ANDROID
			TextAsset file = Resources.Load ("Texts/CopyRight_Android") as TextAsset;
			#else
			TextAsset file = Resources.Load ("Texts/Copyright_iOS") as TextAsset;
			#endif
			GameObject prefab = Resources.Load ("Prefabs/Other/TextList") as GameObject;
			this.textObject = NGUITools.AddChild (base.gameObject, prefab);
			this.textObject.GetComponent<UITextList> ().textLabel.fontSize = 20;
			this.textObject.GetComponent<UITextList> ().Add (file.text);
			this.textObject.GetComponent<UITextList> ().scrollValue = 0f;
		}
	}
}
