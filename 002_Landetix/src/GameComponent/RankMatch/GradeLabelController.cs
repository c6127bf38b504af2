using Landetix.Dao.MasterData;
using Landetix.Library;
using UnityEngine;

namespace Landetix.GameComponent.RankMatch
{
	/// <summary>
	/// Shows the name of a grade from the grade master.
	/// </summary>
	public class GradeLabelController : GameBehaviour
	{
		[SerializeField]
		private UILabel gradeLabel = null;

		/// <summary>
		/// A grade that the master does not hold leaves the label empty.
		/// </summary>
		public void Setup(uint gradeID)
		{
			var gradeMaster = TeldaRel.Transaction.HeapManager.Get(typeof(GradeMaster).ToString()) as GradeMaster;
			var grade = (gradeMaster != null) ? gradeMaster.GetEntry(gradeID.ToString()) as GradeMasterEntry : null;
			gradeLabel.text = (grade != null) ? grade.Name : string.Empty;
		}
	}
}
