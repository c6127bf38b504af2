namespace Landetix.GameComponent.WarField.Model.Unit
{
	/// <summary>
	/// Marks a unit that waits off the field until the round it comes in as a reinforcement.
	/// </summary>
	public class UnitSpawnStandby : ModelBase
	{
		public uint SpawnRound { get; private set; }

		public void Initialize(uint spawnRound)
		{
			SpawnRound = spawnRound;
		}
	}
}
