/*
 * Shows the privacy text. PrepareOpen calls GetReady, which loads a text asset and the TextList
 * prefab from Resources, adds the prefab as a child of this view and fills its UITextList with the
 * text. The back button goes through GoBackAfterClose.
 */
using UnityEngine;
using Landetix.GameComponent.Common;
using Landetix.Library;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.Other
{
    /// <summary>
    /// プライバシーポリシー
    /// </summary>
    public class PrivacyView : OtherViewBase
	{
        [SerializeField]
        UIButton goBackButton;

		[SerializeField]
		UIScrollView scrollView;

		protected override void PrepareOpen()
		{
			base.PrepareOpen();

            GetReady();

			this.goBackButton.onClick.Add (
				new EventDelegate(()=>
					{
						GoBackAfterClose();
					}));

		}

        public void GetReady()
        {
            TextAsset txt = Resources.Load("Texts/Privacy_Android") as TextAsset;
            GameObject Test = Resources.Load("Prefabs/Other/TextList") as GameObject;
            GameObject testObj = NGUITools.AddChild(gameObject, Test);
            testObj.GetComponent<UITextList>().Add(txt.text);
            
        }
	}
}
