/*
 * Component that holds a title label and a staff-list label and sets their texts on request.
 */
using TeldaRel;
using UnityEngine;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.Other
{
		public class StaffList : GameBehaviour
		{
				[SerializeField]
				private UILabel title;

				[SerializeField]
				private UILabel staffList;

				public StaffList ()
				{
				}

				public void	SetTitle(string titleText){
						this.title.text = titleText;
				}

				public void SetStaffList(string staffText){
						this.staffList.text = staffText;
				}

				public void Resize(){
				}
		}
}
