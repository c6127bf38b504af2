/*
 * Activates the first rarity entries of starObjects and hides the rest, then asks the UIGrid to
 * lay them out again. For example, rarity 3 with five stars shows indices 0 to 2.
 */
using UnityEngine;

namespace Landetix.GameComponent.RankMatch {
	/// <summary>
	/// キャラクターの星の個数管理コントローラ.
	/// </summary>
	public class RmcCharacterRarityController : GameBehaviour {
		/// <summary>
		/// 星の順番の管理コンポーネント.
		/// </summary>
		[SerializeField]
		private UIGrid grid = null;
		
		/// <summary>
		/// 星のオブジェクト.
		/// </summary>
		[SerializeField]
		private GameObject[] starObjects = null;

		public void Setup( uint rarity ) {
			for ( int i = 0; i < this.starObjects.Length; i++ ) {
				this.starObjects[ i ].SetActive( i < rarity ? true : false );
			}

			this.grid.Reposition();
		}
	}
}
