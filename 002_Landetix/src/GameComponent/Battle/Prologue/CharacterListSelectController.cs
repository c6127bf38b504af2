/*
 * Picks which prebuilt list layout to show from the number of characters. With n characters the
 * n-th list is turned on and filled, and all the others are hidden. Fadein runs the chosen list's
 * fade-in, or the last list's when none was chosen.
 */
using Landetix.Library;
using static Landetix.Library.Resource.Path; using Path = Landetix.Library.Resource.Path;
using Landetix.Model.Battle;
using Landetix.Model.Character;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Battle.Prologue
{
	/// <summary>
	/// 加護艦列表示スプライトを生成するクラス
	/// </summary>
	public class CharacterListSelectController : MonoBehaviour
	{
		// CharacterListControllerのリスト
		[SerializeField]
		List<CharacterListController> characterListControllers;

		// 現在のCharacterListController
		CharacterListController currentCharacterList;

		/// <summary>
		/// キャラクターのスプライトを生成し、パラメータを初期化する処理
		/// </summary>
		public void Initialize( List<CharacterModel> characters )
		{
			foreach( var listController in characterListControllers ) {
				listController.gameObject.SetActive( false );
			}

			int n = characters.Count;
			// Example: 3 characters with 5 lists turns on index 2. A count of 0, or one above the
			// list count, leaves every list hidden and currentCharacterList unchanged.
			if( 0 < n && n < characterListControllers.Count + 1 ) {

				// 艦数(n)番目のCharacterListControllerを有効にする
				var characterCtrl = characterListControllers[n - 1];
				characterCtrl.gameObject.SetActive( true );

				// 艦を代入
				characterCtrl.Initialize( characters );

				currentCharacterList = characterCtrl;
			}
		}


		/// <summary>
		/// Animatedで作られたフェードインを実行
		/// </summary>
		/// <returns></returns>
		public IEnumerator Fadein()
		{
			if( currentCharacterList == null ) {
				// With no layout chosen, the last list is used, even though Initialize hid it.
				currentCharacterList = characterListControllers[characterListControllers.Count - 1];
			}

			yield return StartCoroutine( currentCharacterList.Fadein() );

			yield return null;
		}
	}
}
