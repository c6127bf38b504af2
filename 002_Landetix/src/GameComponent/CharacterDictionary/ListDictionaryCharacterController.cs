/*
 * Hides or shows the serialized content widget by setting its alpha to 0 or 1.
 */
using UnityEngine;
using Landetix.GameComponent.Character.Controller;
using Landetix.Model.Character;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;

namespace Landetix.GameComponent.CharacterDictionary
{
	/// <summary>
	/// キャラクター一覧のリスト表示リスト表示用
	/// </summary>
	public class ListDictionaryCharacterController : GameBehaviour
	{
		[SerializeField] UIWidget content;
		
		
		public void SetVisible(bool isVisible) {
			// Only the alpha changes. The GameObject stays active.
			if(isVisible) {
				this.content.alpha = 1f;
			} else {
				this.content.alpha = 0;
			}
		}
	}
}
