/*
 * Gem gacha content that groups the characters from one or more item sets into star 5, star 4 and
 * star 3 tabs. It shows each tab's share of the total weight and drives a scroller that lists the
 * selected tab. Initialize gathers unique entries, sorts them into tabs, computes the rates and
 * selects star 5. SpawnScroller, which the dialog calls later, builds the scroller from that tab.
 * The button handlers then swap the scroller's list, so ResetScroller needs SpawnScroller to have
 * run first.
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
	/// 魔石ガチャ排出キャラ表示コンテンツ.
	/// </summary>
	public class GachaTopAppearanceCharacterGemGachaContents : GachaObjectBase, IAppearanceCharacterContents
	{
		// キャラレア度
		private enum Rarity
		{
			/// <summary>
			/// The enum order matches the button and rate label order: index 0 is star 5, 1 is star
			/// 4 and 2 is star 3.
			/// </summary>
			Five,
			Four,
			Three,
		};

		[SerializeField]
		private UILabel titleLabel;

		[SerializeField]
		private UIButton[] rarityButton;

		[SerializeField]
		private UILabel[] rarityRateLabel;

		[SerializeField]
		private GameObject prefabScroller;

		readonly private string[] titleKey = new string[]{
			"gacha.gem_gacha_appearance.normal.title",
			"gacha.gem_gacha_appearance.assurance.title"
		};

		private List<GachaItemSetRecordDaoEntry> gachaItemSetDaoEntries;
		private GachaTopAppearanceCharacterScroller scroller;

		private Rarity currentStatus;

		// キャラクターのIDを格納したレアリティのリスト.
		private Dictionary<Rarity, List<GachaItemSetRecordDaoEntry>> characterRecordDic
			= new Dictionary<Rarity, List<GachaItemSetRecordDaoEntry>>( );

		// キャラクター重みの総計.
		private uint totalWeight;

		/// <summary>
		/// Initialize the specified itemSetName.
		/// </summary>
		/// <param name="itemSetName">Item set name.</param>
		public void Initialize( string[] itemSetName, ContentMode mode )
		{
			GachaModel model = ModelFacade.Get<GachaModel>( );

			// 重複するキャラが存在していた場合は、1つに統合した結果として返る
			HashSet<uint> characterIDs = new HashSet<uint>( );
			gachaItemSetDaoEntries = new List<GachaItemSetRecordDaoEntry>( );
			foreach ( string itemset in itemSetName )
			{
				List<GachaItemSetRecordDaoEntry> entries = model.GetGachaItemSetRecordByItemSetName( itemset );
				foreach ( GachaItemSetRecordDaoEntry entry in entries )
				{
					// HashSet.Add returns false for an ID already seen. So only the first entry
					// for each character, with its weight, is kept across all item sets.
					if ( characterIDs.Add( entry.CharacterID ) )
					{
						gachaItemSetDaoEntries.Add( entry );
					}
				}
			}

			if ( titleLabel != null )
			{
				// The mode is used as an index into titleKey, so its value must be 0 or 1.
				titleLabel.text = Text.Get( titleKey[ ( int ) mode ] );
			}
			ConstructCharacterIDDic( );
			SetRarityRate( );
			currentStatus = Rarity.Five;
			UpdateButtonStatus( );
		}

		public void SpawnScroller( Dao.MasterData.CurrencyType currencyType )
		{
			GameObject scrollerObj = GachaUITools.SpawnPrefab( prefabScroller, transform.parent );
			scroller = scrollerObj.GetComponent<GachaTopAppearanceCharacterScroller>( );
			// The scroller receives the current tab's entries together with the summed weight of
			// every tab.
			scroller.Initialize( characterRecordDic[currentStatus], currencyType, totalWeight );
		}

		/// <summary>
		/// レアリティで分けたidデータリストの作成.
		/// </summary>
		private void ConstructCharacterIDDic( )
		{
			// 先にディクショナリのレアリティを追加しておく
			for ( int i = 0 ; i < Enum.GetNames( typeof( Rarity ) ).Length ; ++i )
			{
				// Dictionary.Add throws on a key that is already present, so this runs once per
				// instance. Every tab key exists even if its list stays empty.
				characterRecordDic.Add( ( ( Rarity ) i ), new List<GachaItemSetRecordDaoEntry>( ) );
			}

			gachaItemSetDaoEntries.ForEach( ( entry ) => {
				CharacterBuilder builder = new CharacterBuilder( );
				CharacterModel characterModel = builder.BuildByCharacterID( entry.CharacterID );
				
				// 星5 ~ Rarityの何番目に対応しているかを算出
				int rarityID = Mathf.Abs( ( int ) characterModel.Rarity - 5 );
				if ( rarityID < Enum.GetNames( typeof( Rarity ) ).Length )
				{
					Rarity rarity = ( Rarity ) rarityID;
					characterRecordDic[rarity].Add( entry );
				}
			});
		}

		private void SetRarityRate( )
		{
			if ( rarityRateLabel == null || rarityRateLabel != null && rarityRateLabel.Length == 0 )
			{
				return;
			}

			Dictionary<Rarity, uint> rateDic = new Dictionary<Rarity, uint>( );
			for ( int i = 0 ; i < Enum.GetNames( typeof( Rarity ) ).Length ; ++i )
			{
				rateDic.Add( ( ( Rarity ) i ), 0 );
			}

			foreach ( var rarityDatum in characterRecordDic )
			{
				foreach ( var item in rarityDatum.Value )
				{
					// totalWeight is summed only here, after the early return. With no rate labels
					// it therefore stays 0 when it is passed to the scroller.
					totalWeight += item.Weight;
					rateDic[rarityDatum.Key] += item.Weight;
				}
			}

			for ( int i = 0 ; i < rarityRateLabel.Length ; ++i )
			{
				// This gives each tab's weight as a percentage of the total. For example, weights
				// 10, 30 and 60 give 10, 30 and 60, and a share of 1 in 3 gives 33.333…, which
				// rounds to 33.33. Label i shows the tab with enum value i.
				double rate = ( float ) rateDic[( Rarity ) i] / ( ( float ) totalWeight * 1.0f ) * 100.0f;
				rate = Math.Round( rate, 2, MidpointRounding.AwayFromZero );
				rarityRateLabel[i].text = Text.Get( "percent_num", rate.ToString( "F" ) );
			}
		}

		private void UpdateButtonStatus( )
		{
			for ( int i = 0 ; i < rarityButton.Length ; ++i )
			{
				// The button of the tab on show is disabled, so only the other tabs can be picked.
				rarityButton[i].isEnabled = ( currentStatus != ( Rarity ) i );
			}
		}
		
		/// <summary>
		/// スクローラーのリセット.
		/// </summary>
		/// <param name="rareity">Rareity.</param>
		private void ResetScroller( Rarity rarity )
		{
			// The current tab and the buttons change only when the scroller accepts the new list.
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
			ResetScroller( Rarity.Five );
		}

		/// <summary>
		/// 中央ボタン.
		/// </summary>
		public void OnMiddleButtonClick( )
		{
			ResetScroller( Rarity.Four );
		}

		/// <summary>
		/// 右端ボタン
		/// </summary>
		public void OnRightButtonClick( )
		{
			ResetScroller( Rarity.Three );
		}
	}
}
