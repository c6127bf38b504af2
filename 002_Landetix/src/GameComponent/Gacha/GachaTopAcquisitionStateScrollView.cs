/*
 * Lists every character in one product's lot box, highest rarity first, and marks each one as
 * obtained or not. Initialize(productID) stores the ID and then falls into the parameterless
 * Initialize, which runs SpawnItem. SpawnItem writes each entry's rarity onto its master entry
 * before sorting, because the sort compares those stored rarities. After the items are spawned, it
 * resets the scroll view and plays this object's animation one frame later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using DN = TeldaRel;
using Landetix.Dao.MutableDao;
using Landetix.Dao.MasterData;
using Landetix.Model;
using Landetix.Model.Character;
using Landetix.Model.Gacha;

namespace Landetix.GameComponent.Gacha
{
	/// <summary>
	/// ガチャ獲得状況スクロールビュー
	/// </summary>
	public class GachaTopAcquisitionStateScrollView : GachaObjectBase
	{
		[SerializeField]
		private GameObject prefabItem;

		[SerializeField]
		private Transform itemParent;

		[SerializeField]
		private UIScrollView scrollView;

		/// <summary>
		/// 紐付くプロダクトID.
		/// </summary>
		private int productID;

		public override void Initialize()
		{
			SpawnItem();
		}

		/// <summary>
		/// Initialize the specified productID.
		/// </summary>
		/// <param name="productID">Product I.</param>
		public void Initialize( int productID )
		{
			// The ID has to be stored before Initialize() runs, since SpawnItem reads it. Calling
			// the parameterless override on its own uses whatever value the field already holds.
			this.productID = productID;
			Initialize();
		}

		/// <summary>
		/// アイテムスポーン.
		/// </summary>
		private void SpawnItem()
		{
			GachaModel gachaModel = ModelFacade.Get<GachaModel>();

			// マスターデータ取得
			List<MasterLotBoxDaoEntry> masterLotBoxEntries = gachaModel.GetMasterLotBoxEntry( productID );

			// キャラクターレアリティデータ設定
			foreach( MasterLotBoxDaoEntry masterLotBoxEntry in masterLotBoxEntries )
			{
				CharacterBuilder builder = new CharacterBuilder();
				CharacterModel characterModel = builder.BuildByCharacterID( masterLotBoxEntry.CharacterID );
				masterLotBoxEntry.CharacterRarity = characterModel.Rarity;
			}

			// レアリティでソート
			masterLotBoxEntries.Sort( ( entryA, entryB ) => {
				// Comparing B to A gives descending order, so rarities 3, 5, 4 come out as 5, 4,
				// 3. List.Sort is not stable, so entries of equal rarity may swap places.
				return entryB.CharacterRarity.CompareTo( entryA.CharacterRarity );
			});

			// player情報から演出種別
			foreach( MasterLotBoxDaoEntry masterEntry in masterLotBoxEntries )
			{
				PlayerLotBoxDaoEntry playerEntry = gachaModel.GetPlayerLotBoxEntry( masterEntry );
				// A character counts as obtained once the player's remaining count for that lot
				// box entry reaches zero.
				bool isObtained = ( playerEntry.RestCount == 0 );

				GameObject itemObj = GachaUITools.SpawnPrefab( prefabItem, itemParent );
				GachaTopAcquisitionStateItem item = itemObj.GetComponent<GachaTopAcquisitionStateItem>();
				item.Initialize( masterEntry.CharacterID, isObtained );
			}

			scrollView.ResetPosition();

			// アニメーション再生
			StartCoroutine( PlayAnimation() );
		}
		
		private IEnumerator PlayAnimation()
		{
			// Waiting one frame lets the newly spawned items pass through a frame before the
			// animation on this object starts.
			yield return null;
			
			GetComponent<Animation>().Play();
		}
	}
}
