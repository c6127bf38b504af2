/*
 * Builds read-only models over character dictionary master entries, and from them a per-player
 * statistic of which dictionary characters the player has registered. The statistic keeps entries
 * opened by a timestamp and builds a CharacterModel for each. A character counts as registered
 * when the user's item collection holds an element with its ID. Collaboration entries stay out of
 * the total and enter the character list only once registered. BuildByTimestamp caches one
 * statistic model, and BuildByItemCollectionList takes a supplied collection list so it is not
 * fetched again.
 */
namespace Landetix.Model.Character
{
	using System;
	using System.Collections.Generic;
	using Landetix.Dao.MasterData;

	public class CharacterDictionaryModel
	{
		private CharacterDictionaryMasterEntry characterDictionaryMaster;

		public CharacterDictionaryModel(CharacterDictionaryMasterEntry characterDictionaryMaster)
		{
			this.characterDictionaryMaster = characterDictionaryMaster;
		}

		public uint CharacterID
		{
			get
			{
				return this.characterDictionaryMaster.CharacterID;
			}
		}

		public uint DictNo
		{
			get
			{
				return this.characterDictionaryMaster.DictNo;
			}
		}

		public uint OpenedAt
		{
			get
			{
				return this.characterDictionaryMaster.OpenedAt;
			}
		}

		public bool IsCollaboration
		{
			get
			{
				return this.characterDictionaryMaster.IsCollaboration;
			}
		}
	}

	public class CharacterDictionaryBuilder
	{
		public CharacterDictionaryBuilder ()
		{
		}

		public CharacterDictionaryModel BuildByMaster(CharacterDictionaryMasterEntry master)
		{
			return new CharacterDictionaryModel (master);
		}

		public IList<CharacterDictionaryModel> BuildAll()
		{
			var resultModels               = new List<CharacterDictionaryModel>();
			var characterDictionaryMasters = DaoFacade.GetDao<CharacterDictionaryMaster>();

			characterDictionaryMasters.Entries<CharacterDictionaryMasterEntry>().ForEach(characterDictionaryMaster =>
			{
				resultModels.Add(this.BuildByMaster(characterDictionaryMaster));
			});

			return resultModels;
		}

		public IList<CharacterDictionaryModel> BuildByTimestamp(long timestamp)
		{
			var resultModels               = new List<CharacterDictionaryModel>();
			var characterDictionaryMasters = DaoFacade.GetDao<CharacterDictionaryMaster>();

			characterDictionaryMasters.Entries<CharacterDictionaryMasterEntry>().ForEach(characterDictionaryMaster =>
			{
				// The test is inclusive, so an entry whose OpenedAt equals the timestamp is kept.
				if (characterDictionaryMaster.OpenedAt <= timestamp)
				{
					resultModels.Add(this.BuildByMaster(characterDictionaryMaster));
				}
			});

			return resultModels;
		}

		public CharacterDictionaryModel BuildByCharacterID(uint characterID)
		{
			var dictionaryMaster = TeldaRel.Transaction.Dao.GetInstance<CharacterDictionaryMaster>();
			var master = dictionaryMaster.FindByCharacterID (characterID);
			if (master == null) {
				// Throws, with the character ID in the message, when FindByCharacterID gives no
				// entry.
				throw new Exception (string.Format ("no lineage master found for character: {0}", characterID));
			}

			return this.BuildByMaster(master);
		}

		public IList<CharacterDictionaryModel> BuildByDictNo(uint dictNo)
		{
			var resultModels      = new List<CharacterDictionaryModel>();
			var dictionaryMaster  = TeldaRel.Transaction.Dao.GetInstance<CharacterDictionaryMaster>();
			var masters           = dictionaryMaster.FindByDictNo (dictNo);

			masters.ForEach (master =>
			{
				resultModels.Add(this.BuildByMaster(master));
			});

			return resultModels;
		}
	}

	public class CharacterDictionaryStatisticModel
	{
		/// <summary>
		/// Maps a character ID to whether the user's item collection holds it. IsRegistered treats
		/// IDs absent from the map as unregistered.
		/// </summary>
		private Dictionary<uint, bool> registeredMap;
		/// <summary>
		/// Maps a character ID to the first dictionary entry kept for it. It backs GetDictNo and
		/// GetDictionaryModel.
		/// </summary>
		private Dictionary<uint, CharacterDictionaryModel> dictMap;
		private List<CharacterModel> characterModelList;

		private int countRegistered;
		private int countTotal;

		/// <summary>
		/// コレクションを最新のものにしたい場合はこちらを使う
		/// </summary>
		public CharacterDictionaryStatisticModel(long timeStamp)
		{
			// Fetches every user item collection each time it is constructed. The other
			// constructor takes the list as an argument so that load is not repeated.
			var itemCollectionModelBuilder = new Item.UserItemCollectionModelBuilder();
			var userItemCollectionList     = itemCollectionModelBuilder.BuildAll();

			this.Initialize(timeStamp, userItemCollectionList);
		}

		/// <summary>
		/// リソースの呼び過ぎによるメモリ不足を解消するために、アイテムコレクションは毎回取らずに
		/// 引数にて渡す
		/// </summary>
		public CharacterDictionaryStatisticModel(long timeStamp , List<Item.UserItemCollectionModel> userItemCollectionList)
		{
			this.Initialize(timeStamp ,userItemCollectionList);
		}

		public List<CharacterModel> CharacterModelList
		{
			get
			{
				return this.characterModelList;
			}
		}

		public int Registered
		{
			get
			{
				return this.countRegistered;
			}
		}

		public int Total
		{
			get
			{
				return this.countTotal;
			}
		}

		/// <summary>
		/// Counts characters in the list that are registered and whose BelongingTo equals the given
		/// ID.
		/// </summary>
		public int GetBelongingTo(uint belongingID)
		{
			int count = 0;

			foreach (var elem in this.characterModelList)
			{
				if (this.IsRegistered(elem.CharacterID) && (elem.BelongingTo == belongingID))
				{
					count++;
				}
			}

			return count;
		}

		public bool IsRegistered(uint characterID)
		{
			if (this.registeredMap.ContainsKey(characterID))
			{
				return this.registeredMap[characterID];
			}

			return false;
		}

		public uint GetDictNo(uint characterID)
		{
			// Returns 0 when no dictionary entry was kept for the character.
			if (this.dictMap.ContainsKey(characterID))
			{
				return this.dictMap[characterID].DictNo;
			}

			return 0;
		}

		public CharacterDictionaryModel GetDictionaryModel(uint characterID)
		{
			if (this.dictMap.ContainsKey (characterID)) {
				return this.dictMap [characterID];
			}
			return null;
		}

		private void Initialize(long timeStamp , List<Item.UserItemCollectionModel> userItemCollectionList)
		{
			// All maps and counters start fresh, so a model reflects only the timestamp and
			// collection list given here.
			this.characterModelList = new List<CharacterModel>();
			this.registeredMap      = new Dictionary<uint, bool>();
			this.dictMap            = new Dictionary<uint, CharacterDictionaryModel>();

			var dictionaryBuilder   = new CharacterDictionaryBuilder();
			var dictionaryList      = new List<CharacterDictionaryModel>(dictionaryBuilder.BuildByTimestamp(timeStamp));

			var characterBuilder    = new CharacterBuilder();
			this.countRegistered    = 0;
			this.countTotal         = 0;
			foreach (var dict in dictionaryList)
			{
				// Keeps only IDs from 10000000 up to but not including 80000000; for example
				// 9999999 and 80000000 are skipped before any build.
				if (dict.CharacterID < 10000000u || dict.CharacterID >= 80000000u)
				{
					// 武将以外の不正な値の場合はスキップ
					continue;
				}

				CharacterModel character = null;
				// A failed build is logged and its entry skipped, so one bad entry does not stop
				// the whole statistic.
				try
				{
					character = characterBuilder.BuildByCharacterID(dict.CharacterID);
				}
				catch (Exception e)
				{
					Debug.Log(e.ToString());
					continue;
				}

				if (character == null)
				{
					continue;
				}

				// Collaboration entries never add to Total, even when registered.
				if (!dict.IsCollaboration)
				{
					this.countTotal++;
				}

				bool registered;
				// Runs a linear search over the collection list for each entry; any element whose
				// ElementID equals the character ID marks it registered.
				var itemCollection = userItemCollectionList.Find(collection => collection.ElementID == character.CharacterID);
				if (itemCollection != null)
				{
					this.countRegistered++;
					registered = true;
				}
				else
				{
					registered = false;
				}

				//同じIDの武将が登録済みでないか確認
				if (this.registeredMap.ContainsKey(character.CharacterID))
				{
					Debug.LogWarning("registerdMap has already contains characterID " + character.CharacterID);
					continue;
				}

				if (this.dictMap.ContainsKey(character.CharacterID))
				{
					Debug.LogWarning("dictMap has already contains characterID " + character.CharacterID);
					continue;
				}

				// コラボ武将は取得済みの場合のみcharacterModelListに含める
				if (!dict.IsCollaboration || registered) 
				{
					this.characterModelList.Add(character);
				}

				// Added to both maps even when a collaboration character is left out of the list,
				// so IsRegistered and GetDictNo still answer for it.
				this.registeredMap.Add(character.CharacterID, registered);
				this.dictMap.Add(character.CharacterID, dict);
			}
		}
	}

	/// <summary>
	/// 指定したタイミングから取得可能になる武将リストを取得するビルダー
	/// </summary>
	public class CharacterDictionaryStatisticBuilder
	{
		/// <summary>
		/// Holds the model from the first BuildByTimestamp call; later calls return it whatever
		/// timestamp they pass.
		/// </summary>
		private CharacterDictionaryStatisticModel characterDictionaryStatisticModel;
		public CharacterDictionaryStatisticBuilder()
		{
		}

		public CharacterDictionaryStatisticModel BuildAll()
		{
			// OpenedAt is unsigned, so timestamp 0 keeps only entries whose OpenedAt is 0. This
			// result is not cached.
			return new CharacterDictionaryStatisticModel(0);
		}

		/// <summary>
		/// timestampで指定したタイミングから取得可能になる武将リストを取得する
		/// </summary>
		/// <param name="timeStamp">タイムスタンプ</param>
		public CharacterDictionaryStatisticModel BuildByTimestamp(long timeStamp)
		{
			//モデルは取得に時間がかかるので、キャッシュしてれば再利用する
			if (this.characterDictionaryStatisticModel != null)
				return this.characterDictionaryStatisticModel;


			this.characterDictionaryStatisticModel = new CharacterDictionaryStatisticModel(timeStamp);
			return this.characterDictionaryStatisticModel;


		}


		/// <summary>
		/// timestampで指定したタイミングから取得可能になる武将リストを取得する場合に
		/// アイテムコレクションを引数で渡す場合はこちら
		/// </summary>
		/// <param name="timeStamp">タイムスタンプ</param>
		/// <param name="userItemCollectionList">アイテムコレクション</param>
		public CharacterDictionaryStatisticModel BuildByItemCollectionList(long timeStamp , List<Item.UserItemCollectionModel> userItemCollectionList)
		{
			// This model is not stored in the field that BuildByTimestamp reuses.
			return new CharacterDictionaryStatisticModel(timeStamp , userItemCollectionList);
		}
	}
}
