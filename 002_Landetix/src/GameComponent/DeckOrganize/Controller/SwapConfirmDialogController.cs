using System;
using Landetix.GameComponent.Common.UI;
using UnityEngine;


namespace Landetix.GameComponent.DeckOrganize.Controller
{
	/// <summary>
	/// スワップ確認ダイアログコントローラ
	/// </summary>
	public class SwapConfirmDialogController : FullScreenDialogBase
	{
		/// <summary>
		/// 確認メッセージラベル
		/// </summary>
		[SerializeField]
		GameObject confirmMessageLabel;

		/// <summary>
		/// "はい” が押された時に発生する
		/// </summary>
		public event Action YesSelected = () => {};

		/// <summary>
		/// “いいえ” が押された時に発生する
		/// </summary>
		public event Action NoSelected = () => {};

		/// <summary>
		/// "はい”　が押された時の処理
		/// </summary>
		public void Yes()
		{
			// The dialog closes before the event is raised, so a handler may open another dialog
			// without this one closing it afterwards.
			Close();
			YesSelected();
		}

		/// <summary>
		/// "いいえ”　が押された時の処理
		/// </summary>
		public void No()
		{			
			Close();
			NoSelected();
		}

		/// <summary>
		/// The message is set before opening so the first shown frame already has the text for this
		/// unit.
		/// </summary>
		public void Open(byte unitID)
		{
			this.SetSwapConfirmMessage(unitID);

			Open();
		}

		void SetSwapConfirmMessage(byte unitID)
		{
			confirmMessageLabel.GetComponent<UILabel>().text = GetSwapConfirmMessage(unitID);
		}

		string GetSwapConfirmMessage(byte unitID)
		{
			// The unit number is turned into its own localized word and then inserted into the
			// confirm message.
			return TeldaRel.Localize.Text.Get ("deck.organize.ui.swap_confirm", TeldaRel.Localize.Text.Get ("character_for_number." + unitID));
		}
	}
}
