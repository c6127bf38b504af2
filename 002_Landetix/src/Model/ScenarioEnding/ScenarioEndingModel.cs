using System.Collections.Generic;
using Landetix.Dao.MasterData;
using UnityEngine;

namespace Landetix.Model.ScenarioEnding
{
	/// <summary>
	/// The ending shown when a war field that closes a scenario is won: its text, music, the map
	/// it scrolls over, the notice of the next world and the characters that appear.
	/// </summary>
	public class ScenarioEndingModel
	{
		private readonly ScenarioEndingMasterEntry master;

		public ScenarioEndingModel(ScenarioEndingMasterEntry master, IList<ScenarioEndingCharacterModel> characterList)
		{
			this.master = master;
			CharacterList = characterList;
		}

		public uint ID { get { return master.ID; } }
		public uint WorldID { get { return master.WorldID; } }
		public string Description { get { return master.Description; } }
		public string BGMBankName { get { return master.BGMBankName; } }
		public string BGMEventName { get { return master.BGMEventName; } }
		public float ScrollSpeed { get { return master.ScrollSpeed; } }
		public float MapStartX { get { return master.MapStartX; } }
		public float MapStartY { get { return master.MapStartY; } }
		public float MapEndX { get { return master.MapEndX; } }
		public float MapEndY { get { return master.MapEndY; } }
		public float MapAreaX { get { return master.MapAreaX; } }
		public float MapAreaY { get { return master.MapAreaY; } }
		public float MapAreaWidth { get { return master.MapAreaWidth; } }
		public float MapAreaHeight { get { return master.MapAreaHeight; } }

		/// <summary>
		/// A notice of the next world is shown when the master names one.
		/// </summary>
		public bool HasNotice { get { return master.NoticeWorldID != 0; } }
		public uint NoticeWorldID { get { return master.NoticeWorldID; } }

		/// <summary>
		/// The master keeps the colour as 0xRRGGBB.
		/// </summary>
		public Color NoticeColor
		{
			get
			{
				uint rgb = master.NoticeColor;
				return new Color(((rgb >> 16) & 0xFF) / 255f, ((rgb >> 8) & 0xFF) / 255f, (rgb & 0xFF) / 255f, 1f);
			}
		}

		public IList<ScenarioEndingCharacterModel> CharacterList { get; private set; }
	}
}
