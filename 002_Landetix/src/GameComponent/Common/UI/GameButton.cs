using Landetix.GameComponent.Common.Sound;
using TeldaRel;
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	/// <summary>
	/// A button's sound: a click on the object (the UI's OnClick message) plays the event
	/// SeOnClick of the bank SeOnClickBank, while the component is enabled.
	/// </summary>
	public class GameButton : GameBehaviour
	{
		[SerializeField]
		private string seOnClickBank = "CommonUISE";

		[SerializeField]
		private string seOnClick = "Select_Normal";

		public string SeOnClickBank
		{
			get { return seOnClickBank; }
			set { seOnClickBank = value; }
		}

		public string SeOnClick
		{
			get { return seOnClick; }
			set { seOnClick = value; }
		}

		protected UIWidget Widget
		{
			get { return GetComponent<UIWidget>(); }
		}

		protected UIButton Button
		{
			get { return GetComponent<UIButton>(); }
		}

		protected virtual void OnEnable()
		{
		}

		protected virtual void OnClick()
		{
			if (!enabled || string.IsNullOrEmpty(seOnClickBank) || string.IsNullOrEmpty(seOnClick))
			{
				return;
			}
			Singleton<DeALAudio>.Instance.Play(seOnClickBank, seOnClick);
		}
	}
}
