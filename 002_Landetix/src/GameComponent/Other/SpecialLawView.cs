/*
 * Shows a law text loaded from Resources in the shared TextList prefab, which is added as a child
 * of this view. The list is then scrolled back to the top by setting scrollValue to 0, and the
 * back button calls GoBack.
 */
using UnityEngine;
using Landetix.GameComponent.Common;
using Landetix.Library;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.Other
{
	public class SpecialLawView : OtherViewBase
	{
        [SerializeField]
        UIButton goBackButton;

		protected override void PrepareOpen()
		{
			base.PrepareOpen();

            GetReady();

			this.goBackButton.onClick.Add (
				new EventDelegate(()=>
					{
						GoBack();
					}));

		}

        public void GetReady()
        {
            TextAsset txt = Resources.Load("Texts/Law_Android") as TextAsset;
            GameObject Test = Resources.Load("Prefabs/Other/TextList") as GameObject;
            GameObject testObj = NGUITools.AddChild(gameObject, Test);
            testObj.GetComponent<UITextList>().Add(txt.text);
            testObj.GetComponent<UITextList>().scrollValue = 0;
            
        }
	}
}
