/*
 * Holds a fixed set of portrait slots. Initialize fills them in list order and drops characters
 * beyond the slot count. Fadein starts each animated slot's fade-in in reverse list order,
 * deltaFadein seconds apart (one thirtieth by default).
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
	public class CharacterListController : MonoBehaviour
	{
		// 管理するCharacterControllerのリスト
		[SerializeField]
		List<CharacterController> characterControllerList;

		// アニメーションをさせるCharacterController
		[SerializeField]
		List<CharacterController> characterControllerAnimList;

		// アニメーションの差分時間
		[SerializeField]
		float deltaFadein = 1.0f / 30.0f;

		/// <summary>
		/// キャラクターのスプライトを生成し、パラメータを初期化する処理
		/// </summary>
		public void Initialize( List<CharacterModel> characters )
		{
			int i = 0;
			foreach( var character in characters ) {
				if( i < characterControllerList.Count ) {
					// Extra characters beyond the slot count are skipped; unused slots are left as
					// they are.
					characterControllerList[i].Initialize( character );
				}
				i++;
			}
		}

		/// <summary>
		/// Animatedで作られたフェードインを実行
		/// </summary>
		/// <returns></returns>
		public IEnumerator Fadein()
		{
			Debug.Log( "CharacterListController::Fadein" );

			for( int i = 0; i < characterControllerAnimList.Count; i++ ) {
				Debug.Log( "CharacterListController::Fadein!!!!!!" );
				// Reverse order: with 3 entries, the fades start on indices 2, 1, then 0.
				var cCtrl = characterControllerAnimList[characterControllerAnimList.Count - 1 - i];

				// 単体をフェードイン
				StartCoroutine( cCtrl.Fadein() );

				yield return new WaitForSeconds( deltaFadein );
			}

			yield return 0;
		}
	}
}
