/*
 * Plays "Fadein" on child UISprites one after another, deltaTime seconds apart, after Awake has
 * made each sprite transparent. It does not turn children on.
 */
using Landetix.GameComponent.Common;
using UnityEngine;
using System.Collections;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// バトルシーン_戦闘開始演出 Helpコントローラー
	/// </summary>
	public class FadeHelpController : GameBehaviour
	{
		[SerializeField]
		float deltaTime = 0.05f;

		void Awake()
		{
			// アルファ値初期化をここで行う
			var tr = this.transform;

			foreach( Transform child in tr ) {
				child.gameObject.GetComponent<UISprite>().alpha = 0f;
			}
		}

		public IEnumerator Fadein()
		{
			return AnimationIter( "Fadein" );
		}

		private IEnumerator AnimationIter( string name )
		{
			var tr = this.transform;

			foreach( Transform t in tr ) {
				t.gameObject.GetComponent<Animation>().Play( name );
				// Spacing between the animation starts, not a wait for each animation to end.
				yield return new WaitForSeconds( deltaTime );
			}

			yield return 0;
		}
	}
}
