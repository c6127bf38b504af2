/*
 * Holds a PvP user's display name, set directly or from save data. ToSaveData writes it under the
 * same key the load overload reads.
 */
using System.Collections.Generic;

namespace Landetix.GameComponent.Pvp.Model
{
	public class PvpUserName : GameBehaviour, IPvpUserName
	{
		public string Name { get; private set; }

		public void Initialize(string name)
		{
			this.Name = name;
		}

		public void Initialize(Dictionary<string, object> saveData)
		{
			// Throws if the dictionary has no "Name" entry.
			this.Name = saveData["Name"].ToString();
		}

		public Dictionary<string, object> ToSaveData()
		{
			var saveData = new Dictionary<string, object>();
			saveData["Name"] = this.Name;
			return saveData;
		}
	}
}
