/*
 * Shows the Notice text resource in a scrolling text list, created from a prefab under this view.
 * The back button hides that list before returning.
 */
using UnityEngine;

namespace Landetix.GameComponent.Other
{
	public class NoticeView : OtherViewBase
	{
		[SerializeField]
		private UIButton goBackButton;
		
		[SerializeField]
		private UIScrollView scrollView;
		
		private UITextList textList;
		
		protected override void PrepareOpen()
		{
			base.PrepareOpen ();
			GetReady ();
			
			this.goBackButton.onClick.Add (new EventDelegate (delegate {
				if(this.textList != null)
				{
					// Setting alpha to zero hides the text and scrollbar while the close runs; the
					// null check covers a prefab without a UITextList.
					this.textList.textLabel.alpha = 0f;
					this.textList.scrollBar.alpha = 0f;
				}
				this.GoBackAfterClose();
			}));
		}
		
		public void GetReady()
		{
			TextAsset file = Resources.Load ("Texts/Notice") as TextAsset;
			GameObject prefab = Resources.Load ("Prefabs/Other/TextList") as GameObject;
			GameObject objTextList = NGUITools.AddChild (base.gameObject, prefab);
			this.textList = objTextList.GetComponent<UITextList> ();
			this.textList.Add (file.text);
		}	
	}
}
