using UnityEngine;

using Landetix.GameComponent.NPCWarField.Model;
using Landetix.Library;

namespace Landetix.GameComponent.NPCWarField.Controller.UnitDetail
{
	/// <summary>
	/// 属性を制御するクラス
	/// </summary>
	public class AttributeController : GameBehaviour
	{
		/// <summary>
		/// キャラクタ情報から表示を変更する
		/// </summary>
		/// <param name="character">キャラクタ</param>
		public void Setup(ICharacter character)
		{
			Setup(character, Color.white);
		}

		/// <summary>
		/// キャラクタ情報から表示を変更する
		/// </summary>
		/// <param name="character">キャラクタ</param>
		/// <param name="colorMult">スプライトにかけるカラー</param>
		public void Setup(ICharacter character, Color colorMult)
		{
			// Expects a UISprite on this same GameObject. The mark name comes from the attribute
			// ID, e.g. 3 gives "AttributeMark3".
			var sprite = GetComponent<UISprite>();
			sprite.spriteName = string.Format("AttributeMark{0}", character.AttributeID);
			sprite.color = colorMult;
		}
	}
}
