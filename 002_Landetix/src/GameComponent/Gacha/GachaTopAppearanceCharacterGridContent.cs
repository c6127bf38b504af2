/*
 * Adapter that hands one character's ItemData to a scrollable grid. The grid calls Initialize to
 * fill a cell's GachaTopAppearanceCharacterItem. It calls BeforeDetach before the cell is removed,
 * so the item can destroy its material and star objects. No pre-built object is supplied, so the
 * grid creates its cells itself.
 */
using UnityEngine;
using DN = TeldaRel;

using Landetix.Dao.MasterData;
using Landetix.Library;
using Landetix.Model;
using Landetix.Model.Character;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.Gacha
{
	public class GachaTopAppearanceCharacterGridContent : IScrollableGridContent
	{
		/// <summary>
		/// キャラの情報
		/// </summary>
		private GachaTopAppearanceCharacterScroller.ItemData characterData;

		/// <summary>
		/// The constructor is private, so every instance has to be built with character data.
		/// </summary>
		private GachaTopAppearanceCharacterGridContent()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="characterData"></param>
		public GachaTopAppearanceCharacterGridContent( GachaTopAppearanceCharacterScroller.ItemData characterData )
		{
			this.characterData = characterData;
		}

		/// <summary>
		/// 初期化。
		/// </summary>
		/// <param name="gameObject"></param>
		public void Initialize( GameObject gameObject )
		{
			GachaTopAppearanceCharacterItem gridContent = gameObject.GetComponent<GachaTopAppearanceCharacterItem>( );
			// The cell's GameObject must carry a GachaTopAppearanceCharacterItem, because
			// GetComponent returns null otherwise.
			gridContent.Initialize( characterData );
		}

		/// <summary>
		/// 削除直前に呼ばれる。
		/// </summary>
		/// <param name="gameObject"></param>
		public void BeforeDetach(GameObject gameObject)
		{
			GachaTopAppearanceCharacterItem gridContent = gameObject.GetComponent<GachaTopAppearanceCharacterItem>( );
			// Close releases the material and stars created when the cell was filled.
			gridContent.Close( );
		}

		/// <summary>
		/// 起動時にあらかじめ作ったオブジェクトを初期値として与えたい場合。
		/// </summary>
		public bool HasOriginalContent { get { return false; } }

		/// <summary>
		/// これが非nullだったらGridの初期値として使います。
		/// </summary>
		public GameObject OriginalContent { get { return null; } }
	}
}
