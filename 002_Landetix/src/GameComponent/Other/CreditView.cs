/*
 * Builds a scrolling credits list from a JSON text resource. Each entry's title becomes a position
 * label, and its list of names becomes one multi-line staff label. The labels are stacked from top
 * to bottom under the scroll view, and the back button only calls GoBack.
 */
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace Landetix.GameComponent.Other
{
	public class CreditView : OtherViewBase
	{
		[SerializeField]
		private UIButton goBackButton;
		
		[SerializeField]
		private UIScrollView scrollView;
		
		protected override void PrepareOpen()
		{
			base.PrepareOpen();
			
			GetReady();
			
			this.goBackButton.onClick.Add(new EventDelegate(delegate {
				GoBack();
			}));
		}
		
		public void GetReady()
		{
			scrollView.gameObject.layer = transform.parent.gameObject.layer;
			TextAsset file = Resources.Load("Texts/Credit") as TextAsset;
			// The resource must be a JSON array of objects, each with a "title" string and a
			// "list" array of strings; any other shape makes the as-casts give null.
			IList credits = Json.Deserialize(file.text) as IList;

			int labelPositionX = 0;
			int nextPosition = 0;
			
			GameObject positionLabelPrefab = Resources.Load("Prefabs/Other/PositionLabel") as GameObject;

			GameObject staffLabelPrefab = Resources.Load("Prefabs/Other/StaffLabel") as GameObject;
			
			foreach (IDictionary credit in credits) {
				
				string title = credit["title"] as string;
				var positionObject = NGUITools.AddChild(scrollView.gameObject, positionLabelPrefab);
				UILabel label = positionObject.GetComponent<UILabel>();
				UILabel shadowLabel = positionObject.transform.Find("Shadow").gameObject.GetComponent<UILabel>();
				label.text = title;
				shadowLabel.text = title;
				int titleLabelHeight = label.height;
				
				Vector3 labelPosition = Vector3.zero;
				labelPosition.x = labelPositionX;
				// Each label is placed so its centre sits half its height below the running offset
				// nextPosition. For example, with nextPosition 0 and a 30-high title, the title
				// goes at y = -15 and the offset becomes 30; integer halving drops an odd
				// remainder.
				labelPosition.y = - nextPosition - titleLabelHeight / 2;
				positionObject.transform.localPosition = labelPosition;
				nextPosition += titleLabelHeight;
				
				IList list = credit["list"] as IList;
				
				var staffObject = NGUITools.AddChild(scrollView.gameObject, staffLabelPrefab);
				
				string listText = string.Empty;
				
				// Every name ends in a newline, the last one too, and the staff label's height is
				// read from the joined text.
				foreach(string listItem in list){
					listText += listItem + "\n";
				}
				
				staffObject.GetComponent<UILabel>().text = listText;
				
				int listLabelHeight = staffObject.GetComponent<UILabel>().height;
				Vector3 listLabelPosition = Vector3.zero;
				listLabelPosition.x = labelPositionX;
				listLabelPosition.y = - nextPosition - listLabelHeight / 2;
				staffObject.transform.localPosition = listLabelPosition;
				nextPosition += listLabelHeight;
			}
			// Runs after all labels are added, so the scroll view measures the whole stacked
			// content.
			scrollView.ResetPosition ();
			scrollView.UpdateScrollbars ();
		}
	}
}
