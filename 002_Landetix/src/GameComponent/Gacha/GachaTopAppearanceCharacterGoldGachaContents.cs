/*
 * Content that splits the characters from one or more item sets into two tabs: rarity 3 and above,
 * and rarity 2 and below. It drives a scroller that lists the selected tab. Initialize gathers
 * unique entries, sorts them into the two tabs and selects the upper one. SpawnScroller, called
 * afterwards, creates the scroller, and the left and right buttons swap its list. Unlike the gem
 * content, it shows no rates.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.Dao.MutableDao;
using Landetix.Library;
using Landetix.Model;
using Landetix.Model.Gacha;
using Landetix.Model.Character;

using DN = TeldaRel;
using Text = TeldaRel.Localize.Text;

namespace Landetix.GameComponent.Gacha
{
	/// <summary>
	/// 銀貨ガチャ排出キャラ表示コンテンツ.
	/// </summary>
	public class GachaTopAppearanceCharacterGoldGachaContents : GachaObjectBase, IAppearanceCharacterContents
	{
		// キャラレア度
		private enum Rarity
		{
			/// <summary>
			/// The enum order matches rarityButton: index 0 is the left button and 1 is the right.
			/// </summary>
			AboveThree,
			BelowTwo,
		};

		[SerializeField]
		private UIButton[] rarityButton;

		[SerializeField]
		private GameObject prefabScroller;

		private List<GachaItemSetRecordDaoEntry> gachaItemSetDaoEntries;
		private GachaTopAppearanceCharacterScroller scroller;

		private Rarity currentStatus;

		// キャラクターのIDを格納したレアリティのリスト.
		private Dictionary<Rarity, List<GachaItemSetRecordDaoEntry>> characterRecordDic
			= new Dictionary<Rarity, List<GachaItemSetRecordDaoEntry>>( );

		/// <summary>
		/// Initialize the specified itemSetName.
		/// </summary>
		/// <param name="itemSetName">Item set name.</param>
		public void Initialize( string[] itemSetName, ContentMode mode )
		{
			GachaModel model = ModelFacade.Get<GachaModel>( );

			// 複数のitemSetからcharacterDataを取得.
			// 重複するキャラが存在していた場合は、1つに統合した結果として返る
			HashSet<uint> characterIDs = new HashSet<uint>( );
			gachaItemSetDaoEntries = new List<GachaItemSetRecordDaoEntry>( );
			foreach ( string itemset in itemSetName )
			{
				List<GachaItemSetRecordDaoEntry> entries = model.GetGachaItemSetRecordByItemSetName( itemset );
				foreach ( GachaItemSetRecordDaoEntry entry in entries )
				{
					// Only the first entry per character ID is kept, even when several item sets
					// list the same character.
					if ( characterIDs.Add( entry.CharacterID ) )
					{
						gachaItemSetDaoEntries.Add( entry );
					}
				}
			}

			ConstructCharacterIDDic( );
			currentStatus = Rarity.AboveThree;
			UpdateButtonStatus( );
		}

		public void SpawnScroller( Dao.MasterData.CurrencyType currencyType )
		{
			GameObject scrollerObj = GachaUITools.SpawnPrefab( prefabScroller, transform.parent );
			scroller = scrollerObj.GetComponent<GachaTopAppearanceCharacterScroller>( );
			// A total weight of 0 is passed here, because this content sums no weights.
			scroller.Initialize( characterRecordDic[currentStatus], currencyType, 0 );
		}

		/// <summary>
		/// レアリティで分けたidデータリストの作成.
		/// </summary>
		private void ConstructCharacterIDDic( )
		{
			// 先にディクショナリのレアリティを追加しておく
			for ( int i = 0 ; i < Enum.GetNames( typeof( Rarity ) ).Length ; ++i )
			{
				// Add throws on a repeated key, so this must run only once per instance.
				characterRecordDic.Add( ( ( Rarity ) i ), new List<GachaItemSetRecordDaoEntry>( ) );
			}

			foreach ( var entry in gachaItemSetDaoEntries )
			{
				CharacterBuilder builder = new CharacterBuilder( );
				CharacterModel characterModel = builder.BuildByCharacterID( entry.CharacterID );

				// Rarity 3 or more goes to AboveThree, and rarity 2 or less goes to BelowTwo.
				if ( characterModel.Rarity >= 3 )
				{
					characterRecordDic[Rarity.AboveThree].Add( entry );
				}
				else if ( characterModel.Rarity <= 2 )
				{
					characterRecordDic[Rarity.BelowTwo].Add( entry );
				}
			}
		}

		private void UpdateButtonStatus( )
		{
			for ( int i = 0 ; i < rarityButton.Length ; ++i )
			{
				// The button for the shown tab is disabled, so it can't be chosen again.
				rarityButton[i].isEnabled = ( currentStatus != ( Rarity ) i );
			}
		}
		
		/// <summary>
		/// スクローラーのリセット.
		/// </summary>
		/// <param name="rareity">Rareity.</param>
		private void ResetScroller( Rarity rarity )
		{
			// ResetScroller requires SpawnScroller to have set scroller. The tab changes only when
			// the scroller accepts the list.
			if ( scroller.ResetScroller( characterRecordDic[rarity] ) )
			{
				currentStatus = rarity;

				UpdateButtonStatus( );
			}
		}

		/// <summary>
		/// 左端ボタン.
		/// </summary>
		public void OnLeftButtonClick( )
		{
			ResetScroller( Rarity.AboveThree );
		}
		
		/// <summary>
		/// 右端ボタン.
		/// </summary>
		public void OnRightButtonClick( )
		{
			ResetScroller( Rarity.BelowTwo );
		}
	}
}
