namespace Landetix.GameComponent.Other
{
	/// <summary>
	/// テキストダイアログの種類
	/// </summary>
	public enum TextDialogType
	{
		/// <summary>
		/// Names the kind of text dialog to show; CreditDialog is zero, so it is the default.
		/// </summary>
		CreditDialog,
		CopyRightDialog
	}
}
