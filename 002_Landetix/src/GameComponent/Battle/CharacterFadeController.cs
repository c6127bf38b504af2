/*
 * Fades in child UITextures one after another. Awake makes every child fully transparent. Fadein
 * turns on each child, plays its "Fadein" animation and waits deltaTime seconds before the next
 * child. SetMaterial gives every child the same material.
 */
using Landetix.GameComponent.Common;
using UnityEngine;
using System.Collections;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// バトルシーン_加護艦 Fadeコントローラ
	/// </summary>
	public class CharacterFadeController : GameBehaviour
	{
		[SerializeField]
		float deltaTime = 0.05f;

		void Awake()
		{
			// アルファ値初期化をここで行う
			var tr = this.transform;

			foreach( Transform child in tr ) {
				child.gameObject.GetComponent<UITexture>().alpha = 0f;
			}
		}

		public void SetMaterial( Material mat )
		{
			var tr = this.transform;

			foreach( Transform child in tr ) {
				child.gameObject.GetComponent<UITexture>().material = mat;
			}
		}

		/// <summary>
		/// Returns the first child's material, or null when there are no children.
		/// </summary>
		public Material GetMaterial()
		{
			var tr = this.transform;

			foreach( Transform child in tr ) {
				return child.gameObject.GetComponent<UITexture>().material;
			}

			return null;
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
				// Children start staggered by deltaTime; the next one does not wait for this
				// animation to end.
				yield return new WaitForSeconds( deltaTime );
			}

			yield return 0;
		}
	}
}
