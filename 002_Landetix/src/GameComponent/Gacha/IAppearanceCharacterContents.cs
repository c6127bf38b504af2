namespace Landetix.GameComponent.Gacha
{
	/// <summary>
	/// The contents of the gacha's appearance character dialog, one prefab a currency.
	/// </summary>
	public interface IAppearanceCharacterContents
	{
		void Initialize( string[] itemSetName, ContentMode mode );

		void SpawnScroller( Dao.MasterData.CurrencyType currencyType );
	}
}
