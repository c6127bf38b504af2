/*
 * Dialog that shows which characters a gacha can give. It spawns the content prefab chosen by
 * currency type and initializes it with the item sets and mode. The content's scroller is spawned
 * only once the dialog has opened. Closing, whether through the button or Back, fires a close
 * callback a single time.
 */
using UnityEngine;
using System;
using Landetix.Library;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;

namespace Landetix.GameComponent.Gacha
{
	public class GachaTopAppearanceCharacter : GameDialogBase
	{
		[SerializeField]
		private GameObject[] prefabContents;

		[SerializeField]
		private Transform parentContents;

		[SerializeField]
		private UIButton closeButton;

		public event Action OnCloseButtonClickAction = () => {};

		public override void Close( )
		{
			// The button is disabled first, so it takes no further clicks while the dialog closes.
			closeButton.isEnabled = false;
			base.Close( );
		}

		public override void Back( )
		{
			OnCloseButtonClick( );
		}

		/// <summary>
		/// Initialize the specified currencyType, itemSetName and mode.
		/// </summary>
		/// <param name="currencyType">Currency type.</param>
		/// <param name="itemSetName">itemSetName.</param>
		/// <param name="mode">Content mode.</param>
		public void Initialize( Dao.MasterData.CurrencyType currencyType, string[] itemSetName, ContentMode mode )
		{
			// The currency type is used as an index into prefabContents. A value past the end
			// returns with nothing spawned.
			if ( currencyType >= ( Dao.MasterData.CurrencyType ) prefabContents.Length )
			{
				return;
			}
			GameObject contentObj = GachaUITools.SpawnPrefab( prefabContents[ ( int ) currencyType ], parentContents );
			IAppearanceCharacterContents contents = contentObj.GetComponent( typeof( IAppearanceCharacterContents ) ) as IAppearanceCharacterContents;
			contents.Initialize( itemSetName, mode );
			// Spawning the scroller waits for the OnDialogOpened event, so the content is
			// initialized before its scroller exists.
			OnDialogOpened += delegate
			{
				contents.SpawnScroller( currencyType );
			};
		}

		public void OnCloseButtonClick( )
		{
			Close( );
			if ( OnCloseButtonClickAction != null )
			{
				OnCloseButtonClickAction( );
				// The callback is cleared after it runs, so a later click or Back closes the
				// dialog without firing it again.
				OnCloseButtonClickAction = null;
			}
		}
	}
}
