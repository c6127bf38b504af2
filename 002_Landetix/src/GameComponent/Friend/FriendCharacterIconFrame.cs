/*
 * Plays a UI sound on long tap, then asks the nearest parent FriendCharacterIcon, if there is one,
 * to open its detail view.
 */
using UnityEngine;
using Landetix.GameComponent.Common.Sound;

namespace Landetix.GameComponent.Friend {
	public class FriendCharacterIconFrame : Landetix.GameBehaviour {

		void OnLongTap()
		{
			TeldaRel.Singleton<DeALAudio>.Instance.Play("CommonUISE", "Okay");

			var icon = GetComponentInParent<FriendCharacterIcon>();
			if (icon != null)
			{
				icon.ShowCharacterDetail();
			}
		}
	}
}
