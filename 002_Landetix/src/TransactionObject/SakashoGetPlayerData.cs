using System.Collections;
using TeldaRel.Transaction;
using Landetix.Dao.ImmutableDao;

namespace Landetix.TransactionObject
{
	/// <summary>
	/// Gets the data other players saved under names, as a PlayerDao: one entry a player, its id
	/// and time with the saved data under each name. A refusal is swallowed and onFailed called.
	/// </summary>
	public class SakashoGetPlayerData : SakashoTransactionObject
	{
		private int[] playerIds;
		private string[] names;
		private SakashoGetPlayerDataCallback callback;
		private SakashoGetPlayerDataSwallowCallback onFailed;

		public SakashoGetPlayerData(int[] playerIds, string[] names, SakashoGetPlayerDataCallback callback, SakashoGetPlayerDataSwallowCallback onFailed)
		{
			this.playerIds = playerIds;
			this.names = names;
			this.callback = callback;
			this.onFailed = onFailed;
		}

		protected override void SendSakashoRequest()
		{
			SakashoPlayerData.GetPlayerData(playerIds, names, SakashoSuccessCallback, SakashoErrorCallback);
		}

		protected override void Deserialize(string json)
		{
			daoList.Add(new PlayerDao(Players(ParseSakashoResponseCommon(json))));
		}

		/// <summary> The answer's players, each as one object of its id, time and saved data. </summary>
		internal static ArrayList Players(IDictionary answer)
		{
			var players = new ArrayList();
			foreach (IDictionary player in (IList)answer["players"])
			{
				var entry = new Hashtable();
				var saved = player["player_data"] as IDictionary;
				if (saved != null)
				{
					foreach (DictionaryEntry data in saved)
					{
						entry[data.Key] = data.Value is string ? global::Sakasho.JSON.MiniJSON.jsonDecode((string)data.Value) ?? data.Value : data.Value;
					}
				}
				entry["id"] = player["player_id"];
				entry["updated_at"] = player["updated_at"];
				players.Add(entry);
			}
			return players;
		}

		protected override void OnSuccess()
		{
			if (callback != null)
			{
				callback((PlayerDao)daoList[0]);
			}
		}

		protected override void OnSwallow()
		{
			if (onFailed != null)
			{
				onFailed();
			}
		}

		protected override void OnError()
		{
			OnSwallow();
		}
	}
}
