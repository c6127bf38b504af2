using Landetix.GameComponent.Shop;
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	/// <summary> The dialogs that GameDialogFactory opens from their own prefabs. </summary>
	public static partial class GameDialogFactory
	{
		private const string AgeCheckDialogPrefabName = "Prefabs/Shop/ShopLimitationByAgeCheckDialog";

		private const string CommunicatingWithServerDialogPrefabName = "Prefabs/Common/CommunicatingWithServerDialog";

		public static ShopLimitationByAgeCheckDialog OpenAgeCheckDlg(GameObject parent)
		{
			return OpenDialog<ShopLimitationByAgeCheckDialog>(parent, Resources.Load(AgeCheckDialogPrefabName, typeof(GameObject)) as GameObject);
		}

		/// <summary> The dialog opens itself once it starts (UICloseDialog). </summary>
		public static UICommunicatingWithServerDialog OpenCommunicatingWithServerDlg(GameObject parent)
		{
			return CreateDialog<UICommunicatingWithServerDialog>(parent, CommunicatingWithServerDialogPrefabName);
		}
	}
}
