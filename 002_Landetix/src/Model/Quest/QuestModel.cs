/*
 * Defines quest clear conditions and turns a condition master entry into the matching condition
 * object. QuestConditionType maps the numeric condition code from master data to a condition
 * class, and QuestConditionModelBuilder uses that class to pick a constructor, handing each
 * condition the shared dependency it needs. Each condition reads its threshold from
 * Master.TargetValue and, where needed, a target from Master.TargetID. It checks live data on
 * every IsCleared call, so results are not cached.
 */
using System;
using System.Collections.Generic;
using Landetix.Library;
using Landetix.Dao.MasterData;

using Landetix.Dao.PlayerData;
using static Landetix.Library.DeviceInformation;

namespace Landetix.Model.Quest
{
	/// <summary>
	/// クエストのモデルは値の組、モデルビルダーはクエストコンディションモデルを作ることが責務。
	/// </summary>
	public abstract class AbstractQuestConditionModel
	{
		private QuestConditionMasterEntry master;

        /// <summary>
        /// Subclasses assign this in their own constructors; their IsCleared methods read
        /// TargetValue and TargetID from it.
        /// </summary>
        public QuestConditionMasterEntry Master
		{
			get { return master; }
			set { master = value; }
		}

		public AbstractQuestConditionModel(QuestConditionMasterEntry master)
		{
		}
		
		public AbstractQuestConditionModel()
		{
		}
		
		/// <summary>
		/// Evaluated on demand; each implementation recomputes from current data on every call.
		/// </summary>
		public abstract bool IsCleared();
	}
	
	/// <summary>
	/// 特定の結社をTargetValue以上集める。
	/// </summary>
	public class CharacterCollectionBelongingToCount : AbstractQuestConditionModel
	{
		private Character.CharacterDictionaryStatisticBuilder characterDictionaryStatisticBuilder;
		
		public CharacterCollectionBelongingToCount (QuestConditionMasterEntry master, Character.CharacterDictionaryStatisticBuilder characterDictionaryStatisticBuilder)
		{
			Master = master;
			this.characterDictionaryStatisticBuilder = characterDictionaryStatisticBuilder;
		}
		
		/// <summary>
		/// Builds the collection statistics as of the current time on every call, then compares the
		/// count for the group given by TargetID with TargetValue. Equal counts pass, so a target
		/// of 10 with 10 collected is cleared.
		/// </summary>
		public override bool IsCleared ()
		{
			Character.CharacterDictionaryStatisticModel characterDictionary = characterDictionaryStatisticBuilder.BuildByTimestamp (DateUtil.UnixTimeAsSecs());
			int targetValue = (int) this.Master.TargetValue;
			uint targetId = this.Master.TargetID;
			Debug.Log("Target Count: " + targetValue);
			Debug.Log("Target Belogingto: " + targetId);
			Debug.Log("Current: " + characterDictionary.GetBelongingTo(targetId));
			return characterDictionary.GetBelongingTo(targetId) >= targetValue;
		}
	}
	
	/// <summary>
	/// 友達を作れ。
	/// </summary>
	public class MakingFriends : AbstractQuestConditionModel
	{
		private UserModel userModel;
		
		public MakingFriends (QuestConditionMasterEntry master, UserModel userModel)
		{
			Master = master;
			this.userModel = userModel;
		}
		
		/// <summary>
		/// Passes when FriendNumber is at least TargetValue, read fresh from the user model on each
		/// call.
		/// </summary>
		public override bool IsCleared ()
		{
			uint targetValue = this.Master.TargetValue;
			Debug.Log("Target: " + targetValue);
			Debug.Log("Current: " + userModel.FriendNumber);
			return userModel.FriendNumber >= targetValue;
		}
	}
	
	/// <summary>
	/// 総コレクション数がTargetValue以上
	/// </summary>
	public class TotalCharacterCollectionCount : AbstractQuestConditionModel
	{
		private Character.CharacterDictionaryStatisticBuilder characterDictionaryStatisticBuilder;
		
		public TotalCharacterCollectionCount (QuestConditionMasterEntry master, Character.CharacterDictionaryStatisticBuilder characterDictionaryStatisticBuilder)
		{
			Master = master;
			this.characterDictionaryStatisticBuilder = characterDictionaryStatisticBuilder;
		}
		
		/// <summary>
		/// Compares the registered total from a fresh statistics snapshot against TargetValue cast
		/// to int; reaching the target exactly counts as cleared.
		/// </summary>
		public override bool IsCleared ()
		{
			Character.CharacterDictionaryStatisticModel characterDictionary = characterDictionaryStatisticBuilder.BuildByTimestamp (DateUtil.UnixTimeAsSecs());
			int targetValue = (int) this.Master.TargetValue;
			Debug.Log("Target: " + targetValue);
			Debug.Log("Current: " + characterDictionary.Registered);
			return characterDictionary.Registered >= targetValue;
		}
	}

	/// <summary>
	/// ワールドの全ステージをTargetValue以上の評価でクリア。
	/// </summary>
	public class WorldClearEvaluation : AbstractQuestConditionModel
	{
		private World.WorldModelBuilder worldModelBuilder;
		
		public WorldClearEvaluation( QuestConditionMasterEntry master, World.WorldModelBuilder worldModelBuilder )
		{
			Master = master;
			this.worldModelBuilder = worldModelBuilder;
		}

		/// <summary>
		/// TargetID names the world and TargetValue is the minimum evaluation; the world model is
		/// rebuilt on every call.
		/// </summary>
		public override bool IsCleared ()
		{
			uint worldID = this.Master.TargetID;
			uint evaluation = this.Master.TargetValue;
			World.WorldModel worldModel = worldModelBuilder.BuildByWorldID(worldID);
			return worldModel.IsAllClearAboveEvaluation(evaluation);
		}

	}
	
	/// <summary>
	/// Builder class of AbstractQuestConditionModel
	/// </summary>
	public class QuestConditionModelBuilder
	{
		private World.WorldModelBuilder worldModelBuilder;
		private Character.CharacterDictionaryStatisticBuilder characterDictionaryStatisticBuilder;
		private UserModel userModel;
		
		/// <summary>
		/// Holds the dependencies shared by the conditions it builds; conditions of the same kind
		/// receive the same builder or user model instance.
		/// </summary>
		public QuestConditionModelBuilder( World.WorldModelBuilder worldModelBuilder, UserModel userModel, Character.CharacterDictionaryStatisticBuilder characterDictionaryStatisticBuilder )
		{
			this.worldModelBuilder = worldModelBuilder;
			this.characterDictionaryStatisticBuilder = characterDictionaryStatisticBuilder;
			this.userModel = userModel;
		}
		
		public AbstractQuestConditionModel BuildByQuestConditionMasterEntry (QuestConditionMasterEntry master)
		{
			// An unknown code throws KeyNotFoundException here before any branch runs. The throw
			// at the end is reached only by a type that is in the table but has no branch below.
			Type type = QuestConditionType.GetConditionTypeByType(master.ConditionType);
			if ( type == typeof( WorldClearEvaluation ) )
			{
				return BuildWorldClearEvaluation (master);
			}
			else if ( type == typeof( MakingFriends ) )
			{
				return BuildMakingFriends (master);
			}
			else if ( type == typeof( TotalCharacterCollectionCount ) )
			{
				return BuildTotalCharacterCollectionCount (master);
			}
			else if ( type == typeof( CharacterCollectionBelongingToCount ) )
			{
				return BuildCharacterCollectionBelongingToCount (master);
			}
			throw new Exception ("type: " + type + " is not defined.");
		}
		
		private AbstractQuestConditionModel BuildWorldClearEvaluation (QuestConditionMasterEntry master)
		{
			return new WorldClearEvaluation (master, worldModelBuilder);
		}
		
		private AbstractQuestConditionModel BuildMakingFriends (QuestConditionMasterEntry master)
		{
			return new MakingFriends (master, userModel);
		}
		
		private AbstractQuestConditionModel BuildTotalCharacterCollectionCount (QuestConditionMasterEntry master)
		{
			return new TotalCharacterCollectionCount (master, characterDictionaryStatisticBuilder);
		}
		
		private AbstractQuestConditionModel BuildCharacterCollectionBelongingToCount (QuestConditionMasterEntry master)
		{
			return new CharacterCollectionBelongingToCount (master, characterDictionaryStatisticBuilder);
		}

	}

	/// <summary>
	/// 最初に作られるべき。定数
	/// </summary>
	public class QuestConditionType
	{
		/// <summary>
		/// Maps master-data condition codes to condition classes; it is filled once in the static
		/// constructor and not changed afterwards.
		/// </summary>
		private static Dictionary<uint, Type> typeByQuestConditionType;
		
		static QuestConditionType()
		{
			typeByQuestConditionType = new Dictionary<uint, Type>
			{
				{1, typeof(WorldClearEvaluation)},
				{2, typeof(TotalCharacterCollectionCount)},
				{3, typeof(MakingFriends)},
				{4, typeof(CharacterCollectionBelongingToCount)},
			};
		}
		
		/// <summary>
		/// Checks the key first so an unknown code fails with a message naming it; code 5 gives
		/// "type: 5 is not found".
		/// </summary>
		public static Type GetConditionTypeByType (uint type)
		{
			if (!typeByQuestConditionType.ContainsKey (type))
			{
				throw new KeyNotFoundException("type: " + type + " is not found");
			}
			return typeByQuestConditionType [type];
		}
	}
}
