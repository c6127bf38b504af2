/*
 * Writes the same name to every child UILabel and fades the labels in one by one. Awake sets every
 * label's alpha to zero. Fadein turns each child on, plays its "Fadein" animation and waits
 * deltaTime seconds before the next.
 */
using Landetix.GameComponent.Common;
using UnityEngine;
using System.Collections;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// バトルシーン_加護艦名前 Fadeコントローラ
	/// </summary>
	public class NameFadeController : GameBehaviour
	{
		[SerializeField]
		float deltaTime = 0.05f;

		void Awake()
		{
			// アルファ値初期化をここで行う
			var tr = this.transform;

			foreach( Transform child in tr ) {
				child.gameObject.GetComponent<UILabel>().alpha = 0f;
			}
		}


		public void SetName( string name )
		{
			var tr = this.transform;

			foreach( Transform child in tr ) {
				// Every child gets the same text.
				child.gameObject.GetComponent<UILabel>().text = name;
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
				t.gameObject.SetActive( true );
				t.gameObject.GetComponent<Animation>().Play( name );
				yield return new WaitForSeconds( deltaTime );
			}

			yield return 0;
		}
	}
}
