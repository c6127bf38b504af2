/*
 * Holds one opponent's rating and optional grade, set directly or restored from a save dictionary
 * that ToSaveData produces; a null grade is left out on save and read back as null, so it survives
 * a round trip.
 */
using System.Collections.Generic;

namespace Landetix.GameComponent.Pvp.Model
{
	public class PvpEventOpponentUserRating : GameBehaviour, IPvpOpponentUserRating
	{
		public int Value {
			get {
				return this.value;
			}
		}

		public string ValueGrade {
			get {
				return this.valueGrade;
			}
		}

		public void Initialize(int rating, string ratingGrade)
		{
			this.value = rating;
			this.valueGrade = ratingGrade;
			return;
		}

		public void Initialize(Dictionary<string, object> saveData)
		{
			// Parsing the value's text accepts both a boxed number and a string; a missing Value
			// key throws.
			this.value = int.Parse(saveData["Value"].ToString());
			if (saveData.ContainsKey("ValueGrade") && (saveData["ValueGrade"] != null))
			{
				this.valueGrade = saveData["ValueGrade"].ToString();
			}
			else
			{
				this.valueGrade = null;
			}
			return;
		}

		public Dictionary<string, object> ToSaveData()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict["Value"] = this.value;
			if (this.valueGrade != null)
			{
				dict["ValueGrade"] = this.valueGrade;
			}

			return dict;
		}

		int value;

		string valueGrade;
	}
}
