/*
 * Captures a snapshot of every character the builder returns as one "characters" string. Only the
 * parameterless constructor gathers the snapshot. The dictionary and hashtable constructors defer
 * to the base class instead and do not rebuild it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Landetix.Model.Character;

namespace Landetix.HadoopLogs
{
	public class DailyDumpLog : ComboLogBase
	{
		private List<string> logFields = new List<string>{"characters"};
		public DailyDumpLog() 
		{
			this.BuildLogEntry ();
		}

		public DailyDumpLog(Dictionary<string, object> logDict)
		{
			this.InitializeByDict (logDict);
		}

		public DailyDumpLog(System.Collections.Hashtable logHash)
		{
			this.InitializeByHash (logHash);
		}

		public override string LogId
		{
			get
			{
				return "900102";
			}
		}
		
		public override bool NeedCheck
		{
			get
			{
				return true;
			}
		}

		public override string SakashoLogLabel
		{
			get
			{
				return "PURCHASE";
			}
		}

		public override List<string> LogFields 
		{
			get
			{
				return this.logFields;
			}
		}

		/// <summary>
		/// Joins four values per character as "InstanceID:Rarity:CharacterLevel:Life:," with a
		/// trailing colon and comma. Two characters (5,3,10,100) and (7,2,1,50) give
		/// "5:3:10:100:,7:2:1:50:,". An empty list stores an empty string.
		/// </summary>
		private void BuildLogEntry()
		{
			UserCharacterBuilder userCharacterBuilder = new UserCharacterBuilder ();
			IList<UserCharacterModel> userCharacterModelList = userCharacterBuilder.BuildAll (null);
			string userCharacterStr = string.Empty;
			foreach (var userCharacterModel in userCharacterModelList) 
			{
				// Uses repeated string concatenation, so the cost grows with the number of
				// characters.
				userCharacterStr += string.Format ("{0}:{1}:{2}:{3}:,", userCharacterModel.InstanceID, userCharacterModel.Rarity, userCharacterModel.CharacterLevel, userCharacterModel.Life);
			}
			this.LogEntry ["characters"] = userCharacterStr;
			// Runs after the key is set, so the logged text includes the characters string.
			Debug.Log ("---------------- send DailyDumpLog: " + this.ToString ());
		}

	}
}
