/*
 * Shows how much of the character dictionary a profile's user has registered, as a floored
 * percentage label and a horizontally scaled gauge. The gauge's button and collider stay enabled
 * only on the viewer's own profile.
 */
using UnityEngine;
using System;
using TeldaRel;
using TeldaRel.Scene;
using Landetix.Model;
using Landetix.Model.Character;
using Landetix.Model.Item;
using Landetix.Model.User;
using Landetix.Model.Profile;
using Landetix.GameComponent;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.Friend;
using Landetix.GameComponent.Profile.FavoriteCharacter;

namespace Landetix.GameComponent.Profile
{
	public class ProfileCharacterDictionaryController : GameBehaviour
	{
		[SerializeField]UILabel	labelText;
		[SerializeField]GameObject	gaugeObject;
		[SerializeField]UISprite spriteGauge;
		[SerializeField]UISprite spriteGaugeBack;

		/// <summary>
		/// Serialized, so the last ratio applied shows in the inspector. Initialize overwrites it.
		/// </summary>
		[SerializeField,Range(0,1)]float value;

		[SerializeField]bool isEnableGuage=true;
		[SerializeField]Color guageEnabledColor=Color.white;
		[SerializeField]Color guageDisabledColor=Color.white;
		[SerializeField]Color guageBackColor=new Color( 0.5f, 0.5f, 0.5f, 1.0f );

		public ProfileCharacterDictionaryController()
		{
		}

		public void Initialize( ProfileUserModel userModel )
		{
			float registered = userModel.DictionaryRegistered;
			float total = userModel.DictionaryTotal;

			// Both counts are floats, so the ratio is fractional. For example, 37 of 120 gives
			// 0.3083, which becomes 30.83, floors to 30 and makes the label read "30%".
			float v = registered/total;
			int p = Mathf.FloorToInt( v*100 );
			labelText.text = p.ToString() + "%";

			value = v;

			// The gauge gets the unrounded ratio, so it can sit slightly past the label's
			// percentage.
			SetGuage( value );

			isEnableGuage = userModel.IsOwn;
			SetGuageEnable( userModel.IsOwn );
		}

		/// <summary>
		/// Toggles UIButton, GameButton and BoxCollider together, and all three must be on this
		/// GameObject. Only the fill color differs between the two states, and both reset the alpha
		/// of both sprites to 1.
		/// </summary>
		public void SetGuageEnable( bool isEnable )
		{
			if (isEnable)
			{
				var button = GetComponent<UIButton>();
				button.isEnabled=true;

				var gameButton = GetComponent<GameButton>();
				gameButton.enabled=true;

				var boxCollider = GetComponent<BoxCollider>();
				boxCollider.enabled = true;

				spriteGauge.color = guageEnabledColor;
				spriteGauge.alpha = 1.0f;

				spriteGaugeBack.color = guageBackColor;
				spriteGaugeBack.alpha = 1.0f;
			}
			else
			{
				var button = GetComponent<UIButton>();
				button.isEnabled=false;

				var gameButton = GetComponent<GameButton>();
				gameButton.enabled=false;

				var boxCollider = GetComponent<BoxCollider>();
				boxCollider.enabled = false;

				spriteGauge.color = guageDisabledColor;
				spriteGauge.alpha = 1.0f;

				spriteGaugeBack.color = guageBackColor;
				spriteGaugeBack.alpha = 1.0f;
			}
		}

		public void SetGuage( float v )
		{
			// Clamping keeps the x scale between 0 and 1, so a ratio above 1 draws a full bar. The
			// y and z scales stay at 1.
			v = Mathf.Clamp01(v);
			gaugeObject.transform.localScale = new Vector3( v, 1f, 1f );
		}
	}
}
