/*
 * Keeps one tutorial mask per TutorialMaskID in a singleton dictionary keyed by the ID's numeric
 * value. Awake builds the empty dictionary through Initialize, and Register, Unregister and
 * GetMaskData all rely on it existing. Calling Initialize again drops every registration.
 */
using System.Collections.Generic;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.Tutorial
{
	public class TouchMaskDataHolder : TeldaRel.Singleton<TouchMaskDataHolder>
	{
		public TouchMaskDataHolder()
		{
		}
		
		/// <summary>
		/// The numeric values become the dictionary keys, so members that shared a value would
		/// share one slot.
		/// </summary>
		public enum TutorialMaskID
		{
			ScenarioSelection = 1,
			CityCastleSelection = 2,
			CityCastlePoppupLevelUpSelection = 3,
			CityCastleLevelUpDialogSelection = 4,
			CityCastleLevelUpDoneSelection = 5,
			CityVacancyPlaceSelection = 6,
			FacilitySelection = 7,
			FacilitySelectionConfirmSelection = 8,
			WorldMapOpenButtonSelection = 9,
			WorldMapWarFieldSelection = 10,
			WorldMapGotoWarFieldButtonSelection = 11,
			OptionButtonSelection = 12,
			GachaButtonSelection = 13,
			GoldGachaButtonSelection = 14,
			GoldGacha5ButtonSelection  = 15,
			GachaConfirmButtonSelection = 16,
			ToGachaTopButtonSelection = 17,
			SignedBoardSelection = 18,
			PresentBoxCellSelection = 19,
			PresentBoxResultDoneSelection = 20,
			PresentBoxCloseSelection = 21,
			DeckSelectionDeckOrganizeSelection = 22,
			AutoDeckOrganizeSelection = 23,
			FirstUnitSelection = 24,
			AllAttributeSelection = 25,
			AutoDeckOrganizeDoneSelection = 26,
			DeckOrganizeConfirmSelection = 27,
			WorldMapGotoHelperSelection = 28,
			GachaPortalGoldBannerSelection = 29,
			GachaTopBackButtonSelection = 30,
			GachaPortalToCity = 31,
			FooterWarFieldOptionButtonSelection = 32,
		}
		
		private Dictionary<uint, ITutorialMask> touchMaskDictionary;
		
		protected override void Awake()
		{
			base.Awake();
			this.Initialize();
		}
		
		public void Initialize()
		{
			touchMaskDictionary = new Dictionary<uint, ITutorialMask>();
		}
		
		public void Register(TutorialMaskID maskID, ITutorialMask nguiTouchMask)
		{
			// Registering an ID that is already present replaces the earlier mask rather than
			// throwing.
			if(touchMaskDictionary.ContainsKey((uint)maskID))
			{
				touchMaskDictionary.Remove((uint)maskID);
			}
			touchMaskDictionary.Add((uint)maskID, nguiTouchMask);
		}
		
		public void Unregister(TutorialMaskID maskID)
		{
			// Removing an ID that is not registered does nothing.
			touchMaskDictionary.Remove((uint)maskID);
		}
		
		public ITutorialMask GetMaskData(TutorialMaskID maskID)
		{
			// An unregistered ID throws KeyNotFoundException here, unlike Unregister, which
			// ignores it.
			return touchMaskDictionary[(uint)maskID];
		}
	}
}
