/*
 * Activates this object and its voice child, then plays the child's legacy Animation clip named
 * Fadein.
 */
namespace Landetix.GameComponent.CharacterOwnList
{
	using UnityEngine;

	public class NoCharaController : GameBehaviour {

		[SerializeField] private GameObject voiceObject;

		public void Fadein() {
			gameObject.SetActive(true);
			voiceObject.SetActive(true);
			voiceObject.GetComponent<Animation>().Play("Fadein");
		}

	}
}
