/*
 * Places the result panels by copying each one's local position from anchor objects, using a
 * two-slot layout that hides the second panel or a three-slot layout that shows it. While isUpdate
 * is true the layout is reapplied every frame.
 */
namespace Landetix.GameComponent.RankMatch.BattleResult
{
	using UnityEngine;
	using System.Collections.Generic;

	public class PanelLayoutController : MonoBehaviour
	{
		#region Field(s)

		[SerializeField]
		public bool hasPanel2;

		[SerializeField]
		GameObject panel1Object;

		[SerializeField]
		GameObject panel2Object;

		[SerializeField]
		GameObject panel3Object;

		[SerializeField]
		List<GameObject> layout2Object;

		[SerializeField]
		List<GameObject> layout3Object;

		/// <summary>
		/// When false, changes to hasPanel2 only apply after an explicit InitLayout call.
		/// </summary>
		public bool isUpdate = true;

		#endregion

		#region Method(s)

		void Update()
		{
			if(isUpdate)
				InitLayout();
		}

		public void InitLayout()
		{
			if(!hasPanel2)
			{
				// Panels 1 and 3 take the two slots, so layout2Object needs at least two entries.
				panel1Object.transform.localPosition = layout2Object[0].transform.localPosition;
				panel2Object.SetActive(false);
				panel3Object.transform.localPosition = layout2Object[1].transform.localPosition;
			}
			else
			{
				panel2Object.SetActive(true);
				panel1Object.transform.localPosition = layout3Object[0].transform.localPosition;
				panel2Object.transform.localPosition = layout3Object[1].transform.localPosition;
				panel3Object.transform.localPosition = layout3Object[2].transform.localPosition;
			}
		}

		public GameObject GetPanel1()
		{
			return panel1Object;
		}

		public GameObject GetPanel2()
		{
			return panel2Object;
		}

		public GameObject GetPanel3()
		{
			return panel3Object;
		}

		#endregion
	}
}
