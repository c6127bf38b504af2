using Landetix.Dao.MasterData;

namespace Landetix.Model.ScenarioEnding
{
	/// <summary>
	/// One character standing in an ending: which one, where, and over which others.
	/// </summary>
	public class ScenarioEndingCharacterModel
	{
		private readonly ScenarioEndingCharacterMasterEntry master;

		public ScenarioEndingCharacterModel(ScenarioEndingCharacterMasterEntry master)
		{
			this.master = master;
		}

		public uint ID { get { return master.CharacterID; } }
		public float PosX { get { return master.PosX; } }
		public float PosY { get { return master.PosY; } }
		public int Depth { get { return master.Depth; } }
	}
}
