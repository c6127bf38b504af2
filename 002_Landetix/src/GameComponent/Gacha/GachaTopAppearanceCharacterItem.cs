/*
 * Fills one character cell with the following: a thumbnail drawn through its own material with a
 * mask texture, a weapon type icon, the name and nickname placed according to whether a nickname
 * exists, a clan mark, an optional rate, and one star per point of rarity. SetContents creates the
 * material and the star objects, and Close destroys them. characterModel is protected so
 * subclasses can read the built model after SetContents.
 */
using UnityEngine;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Character;
using Landetix.Library;
using Text = TeldaRel.Localize.Text;
using Resource = Landetix.Library.Resource;

namespace Landetix.GameComponent.Gacha
{
	public class GachaTopAppearanceCharacterItem : GachaObjectBase
	{
		[SerializeField]
		private UITexture characterTextureThumbnail;
		[SerializeField]
		private UISprite kindIconSprite;
		[SerializeField]
		private UILabel characterName;
		[SerializeField]
		private UILabel characterNickName;
		[SerializeField]
		private ClanMark clanMark;
		[SerializeField]
		private UILabel rate;

		// 表示ポジション情報/ニックネーム有り/ニックネーム無し
		[SerializeField]
		private Vector3[] characterNamePos;
		[SerializeField]
		private Vector3[] rarityStarPos;

		// 以下はRarityに関する変数
		[SerializeField]
		private GameObject prefabRarityStar;
		[SerializeField]
		private Transform parentRarityStar;

		// デフォルトシェーダ
		[SerializeField]
		private Shader characterTextureThumbnailShader;
		/// <summary>
		/// A new material is created in each SetContents call and destroyed in Close.
		/// </summary>
		private Material characterTextureThumbnailMaterial;

		// ニックネーム表示状態
		enum NickNameStatus
		{
			/// <summary>
			/// These values index characterNamePos and rarityStarPos, so each array needs at least
			/// two elements.
			/// </summary>
			Has = 0,        // ニックネーム有り
			None = 1,        // ニックネーム無し
		};

		/// <summary>
		/// キャラクターモデル.
		/// </summary>
		protected CharacterModel characterModel;
		/// <summary>
		/// Holds the spawned star objects so that Close can destroy them.
		/// </summary>
		private List<GameObject> allObjList = new List<GameObject>();

		/// <summary>
		/// Initialize the specified characterData.
		/// </summary>
		/// <param name="characterData">Character data.</param>
		public void Initialize( GachaTopAppearanceCharacterScroller.ItemData characterData )
		{
			SetContents( characterData );
		}

		/// <summary>
		/// Close this instance.
		/// </summary>
		public override void Close()
		{
			Destroy( characterTextureThumbnailMaterial );

			foreach ( GameObject obj in allObjList )
			{
				Destroy( obj );
			}
			allObjList.Clear( );
		}

		/// <summary>
		/// コンテンツ内容を変更.
		/// </summary>
		/// <param name="characterData">Character data.</param>
		protected void SetContents( GachaTopAppearanceCharacterScroller.ItemData characterData )
		{
			// キャラデータの作成
			CharacterBuilder characterBuilder = new CharacterBuilder( );
			characterModel = characterBuilder.BuildByCharacterID( characterData.CharacterID );

			// サムネイル画像など
			Texture thumbnailTex = CachedResourceManager.Instance.ResourceCache.GetResource<Texture> ( Resource.Path.Character.Thumbnail( characterData.CharacterID ) );
			Texture maskTex      = CachedResourceManager.Instance.ResourceCache.GetResource<Texture> ( Resource.Path.Character.ThumbnailMask( characterData.CharacterID ) );
			// A separate material per item lets each cell hold its own base and mask textures.
			characterTextureThumbnailMaterial = new Material( characterTextureThumbnailShader );
			characterTextureThumbnail.mainTexture = thumbnailTex;
			characterTextureThumbnailMaterial.SetTexture("_BaseTex", thumbnailTex);
			characterTextureThumbnailMaterial.SetTexture("_MaskTex", maskTex);
			characterTextureThumbnail.material = characterTextureThumbnailMaterial;

			// 武器区分アイコン
			string[] attributeSpriteName =
			{
				"icon_spear_l",
				"icon_horse_l",
				"icon_bow_l",
				"icon_gun_l",
				"icon_enhance_l",
				"icon_money_l"
			};
			// Attribute IDs 2 to 7 map to the six sprites. ID 2 picks icon_spear_l and ID 7 picks
			// icon_money_l.
			kindIconSprite.spriteName = attributeSpriteName[characterModel.AttributeID - 2];

			// ニックネーム
			characterNickName.text = characterModel.Nickname;

			// ネームもろもろ
			characterName.text = characterModel.Name;
			// The nickname assigned just above decides the layout. A null or empty nickname uses
			// the None positions for both the name and the stars.
			if ( string.IsNullOrEmpty( characterNickName.text ) )
			{
				// 名前のみ表示する場合
				characterName.gameObject.transform.localPosition = characterNamePos[ ( int ) NickNameStatus.None ];
				parentRarityStar.localPosition = rarityStarPos[ ( int ) NickNameStatus.None ];
			}
			else
			{
				// ニックネームが有る場合
				characterName.gameObject.transform.localPosition = characterNamePos[ ( int ) NickNameStatus.Has ];
				parentRarityStar.localPosition = rarityStarPos[ ( int ) NickNameStatus.Has ];
			}

			// クランマーク・排出率
			clanMark.SetClanMarkByCharacterID( characterData.CharacterID );
			// A rate above 0 is shown with four decimals; otherwise the rate label is hidden.
			if ( characterData.Rate > 0 )
			{
				rate.text = Text.Get( "percent_num", characterData.Rate.ToString( "F4" ) );
			}
			else if ( rate != null )
			{
				rate.gameObject.SetActive( false );
			}

			// レアリティにより星の数を変更
			for ( int i = 0 ; i < characterModel.Rarity ; ++i )
			{
				// 配置する
				GameObject objStar = GachaUITools.SpawnPrefab( prefabRarityStar, parentRarityStar );
				// 前に配置した星から14ピクセル離して表示する.
				Vector3 pos = objStar.transform.localPosition;
				// Stars sit 14 units apart, so rarity 3 places them at x 0, 14 and 28.
				pos.x = i * 14;
				objStar.transform.localPosition = pos;

				// 無理やりサイズ調整
				UISprite sprite = objStar.GetComponent<UISprite>( );
				// Each star is set to 16 by 16, wider than the 14-unit spacing.
				sprite.width = 16;
				sprite.height = 16;

				// 削除用　リストに入れて管理する
				allObjList.Add( objStar );
			}
		}
	}
}
