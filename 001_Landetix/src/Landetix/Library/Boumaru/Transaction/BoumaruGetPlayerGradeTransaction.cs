/*
 * Fetches grades for several players with one GET whose path lists the player IDs joined by
 * commas. The response's UserGrades array is turned into a map from player ID to grade.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using TeldaRel;
using TeldaRel.Transaction;

using Landetix.Dao.ImmutableDao;

namespace Landetix.Library.Boumaru.Transaction
{
	public class BoumaruGetPlayerGradeTransaction : BoumaruApiTransactionBase
	{
		public Dictionary<int, uint> Grades { get; private set; }
		
		public BoumaruGetPlayerGradeTransaction (int[] playerIDs, TransactionCallback callback = null) : base(callback)
		{
			// An empty list would produce the path "/players//grades", so null or empty input
			// throws instead.
			if (playerIDs == null || playerIDs.Length == 0) {
				throw new System.Exception("the playerIDs are null or empty array.");
			}

			// For example, [5, 12, 7] gives "5,12,7" and the path "/players/5,12,7/grades".
			string ids = string.Empty;
			foreach (int id in playerIDs) {
				ids = ids + id.ToString() + ",";
			}
			ids = ids.TrimEnd (new char[] {','});
            this.BoumaruApiRquestJob = new BoumaruApiGetRequestJob(string.Format("/players/{0}/grades", ids));
		}
		
		protected override void ProcessDeserializedData (IDictionary dict)
		{
			// Grades is reset to empty first, so a response without UserGrades leaves it empty. A
			// player ID repeated in the response makes Add throw, and non-numeric values make
			// Parse throw.
			this.Grades = new Dictionary<int, uint>();
			if(dict != null && dict.Contains("UserGrades"))
			{
				List<object> userGrades = dict["UserGrades"] as List<object>;
				foreach (object userGradeObject in userGrades) {
					IDictionary userGrade = userGradeObject as IDictionary;
					int playerId = int.Parse(userGrade["PlayerID"].ToString());
					uint grade = uint.Parse(userGrade["Grade"].ToString());
					this.Grades.Add(playerId, grade);
				}
			}
		}
	}
}
