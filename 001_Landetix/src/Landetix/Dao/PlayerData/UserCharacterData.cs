using System.Collections;

namespace Landetix.Dao.PlayerData
{
	/// <summary> The characters the player owns. </summary>
	public class UserCharacterData : InventoryDataBase<UserCharacterDataEntry>
	{
		public UserCharacterData(IList list) : base(list) {}
		public UserCharacterData(IDictionary dict) : base(dict) {}
	}
}
