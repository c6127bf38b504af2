/*
 * Holds one board comment: its text, its thread, its place in the thread, when it was written, and
 * a snapshot of the writer and the writer's character. Init fills everything from a row.
 * SetUserData and SetIsFriend then let callers overwrite the writer snapshot without reloading the
 * comment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.Dao.ImmutableDao;


namespace Landetix.Dao.MutableDao
{
	public class BbsCommentDataEntry : TeldaRel.Transaction.DaoEntry
	{
		public BbsCommentDataEntry() {}

		public BbsCommentDataEntry(IDictionary dict) : base(dict) {}

		/// <summary> A comment is kept by its thread and its index in the thread. </summary>
		public override string DictionaryKey
		{
			// For ThreadID 12 and Index 3 the key is "12.3". The dot keeps thread 1 with index 23
			// ("1.23") apart from thread 12 with index 3.
			get { return ThreadID + "." + Index; }
		}

		public string Content { get; private set; }

		public int Index { get; private set; }

		public bool IsSelf { get; private set; }

		public int ThreadID { get; private set; }

		public uint WriterCharacterCurrentCharacterTypeID { get; private set; }

		public uint WriterCharacterExp { get; private set; }

		public uint WriterCharacterID { get; private set; }

		public uint WriterCharacterLimitBreakLevel { get; private set; }

		public uint WriterCharacterLuck { get; private set; }

		/// <summary>
		/// Init does not set this list, so it stays null until SetUserData runs.
		/// </summary>
		public List<uint> WriterCharacterMaturedCharacterTypeIDs { get; private set; }

		public long WriterID { get; private set; }

		public bool WriterIsFriend { get; private set; }

		public int WriterLastPlayDate { get; private set; }

		public string WriterName { get; private set; }

		public uint WriterRank { get; private set; }

		public long WrittenAt { get; private set; }

		public void SetIsFriend(bool isFriend)
		{
			WriterIsFriend = isFriend;
		}

		/// <summary>
		/// Replaces the whole writer snapshot at once. The matured type IDs are copied into a new
		/// list, so later changes to the caller's list do not reach this entry. The list must not
		/// be null, since the List constructor throws on null.
		/// </summary>
		public void SetUserData(string name, uint rank, uint characterID, uint characterExp, uint characterLuck, uint characterLimitBreakLevel, uint characterTypeID, IList<uint> maturedCharacterTypeIDs, long lastPlayDate)
		{
			WriterName = name;
			WriterRank = rank;
			WriterCharacterID = characterID;
			WriterCharacterExp = characterExp;
			WriterCharacterLuck = characterLuck;
			WriterCharacterLimitBreakLevel = characterLimitBreakLevel;
			WriterCharacterCurrentCharacterTypeID = characterTypeID;
			WriterCharacterMaturedCharacterTypeIDs = new List<uint>(maturedCharacterTypeIDs);
			WriterLastPlayDate = (int)lastPlayDate;
		}

		public const long oneSencond = 1000;

		public override void Init(IDictionary dict)
		{
			ID = Convert.ToUInt32(dict["id"]);
			Content = Convert.ToString(dict["content"]);
			// The position in the thread comes from comment_index, and the writer's ID comes from
			// comment_writer_id below.
			Index = Convert.ToInt32(dict["comment_index"]);
			IsSelf = Convert.ToBoolean(dict["is_self"]);
			ThreadID = Convert.ToInt32(dict["thread_id"]);
			WriterCharacterCurrentCharacterTypeID = Convert.ToUInt32(dict["writer_character_current_character_type_id"]);
			WriterCharacterExp = Convert.ToUInt32(dict["writer_character_exp"]);
			WriterCharacterID = Convert.ToUInt32(dict["writer_character_id"]);
			WriterCharacterLimitBreakLevel = Convert.ToUInt32(dict["writer_character_limit_break_level"]);
			WriterCharacterLuck = Convert.ToUInt32(dict["writer_character_luck"]);
			WriterID = Convert.ToInt64(dict["comment_writer_id"]);
			WriterIsFriend = Convert.ToBoolean(dict["writer_is_friend"]);
			WriterLastPlayDate = Convert.ToInt32(dict["writer_last_play_date"]);
			WriterName = Convert.ToString(dict["writer_name"]);
			WriterRank = Convert.ToUInt32(dict["writer_rank"]);
			WrittenAt = Convert.ToInt64(dict["written_at"]);
		}
	}
}
