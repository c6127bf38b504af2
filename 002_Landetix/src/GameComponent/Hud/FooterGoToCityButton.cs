/*
 * Drives the footer button that leaves for the City scene. Initialize caches components and both
 * the sprite's editor size and a scaled-down size, and the scale methods switch between these
 * sizes while moving the left footer items to match. The badge shows how many city builds are
 * finished. Update counts again only once the clock passes the next finish time that
 * RefreshBadgeValue stored. Initialize must run before the methods that read the fields it sets.
 */
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Tutorial;
using Landetix.Model;
using Landetix.Model.City;
using UnityEngine;

namespace Landetix.GameComponent.Hud
{
	public class FooterGoToCityButton : GameBehaviour
	{
		[SerializeField]
		private Badge badge;

		[SerializeField]
		private FooterLeftItemsController leftItemsController;

		private UISprite sprite;

		private LockButton lockButton;
		private GameObject cachedGO;

		private CityModel cityModel;
		private long nextBuildFinishTime;

		// 小さいボタン用の設定項目
		private int defaultWidth;
		private int defaultHeight;
		private int smallWidth;
		private int smallHeight;

		public void Initialize()
		{
			sprite = GetComponent <UISprite> ();
			lockButton = GetComponent <LockButton> ();
			cachedGO = gameObject;
			cityModel = ModelFacade.Get <CityModel> ();
			nextBuildFinishTime = 0;

			defaultWidth = sprite.width;
			defaultHeight = sprite.height;

			// Sizes are truncated to int, so a width of 150 becomes 130.
			smallWidth = (int)(defaultWidth * FooterLeftItemsController.SmallScaleRate);
			smallHeight = (int)(defaultHeight * FooterLeftItemsController.SmallScaleRate);

			SetDefaultScale ();
		}

		public void Show()
		{
			cachedGO.SetActive (true);
		}

		public void Hide()
		{
			cachedGO.SetActive (false);
		}
		
		public void SetSmallScale()
		{
			sprite.width = smallWidth;
			sprite.height = smallHeight;

			leftItemsController.SetSmallScale ();
		}
		
		public void SetDefaultScale()
		{
			sprite.width = defaultWidth;
			sprite.height = defaultHeight;

			leftItemsController.SetDefaultScale ();
		}

		// UnityEditorでButtonにバインドするためpublicに設定
		public void OnTapGoToCityButton()
		{
			// The scene switch runs only when Footer.Hide invokes this callback, not at the moment
			// of the tap.
			HudManager.Footer.Hide (() => 
			{
				SceneSwitcher.SwitchScene (Scenes.City, null, string.Empty);
			}, false);
		}

		public void Lock()
		{
			// While the button is inactive in the hierarchy, Lock and Unlock do nothing, so the
			// lock state stays unchanged.
			if (cachedGO.activeInHierarchy)
			{
				lockButton.Lock ();
			}
		}

		public void Unlock()
		{
			if (cachedGO.activeInHierarchy)
			{
				lockButton.Unlock ();
			}
		}

		public void RefreshBadgeValue()
		{
			var now = DateUtil.UnixTime ();
			badge.SetValue (cityModel.GetBuildFinishedNum (now));
			// A value of 0 or less stops Update from refreshing until RefreshBadgeValue is called
			// again.
			nextBuildFinishTime = cityModel.GetNextBuildFinishTime (now);
		}

		private void Update()
		{
			// For example, with nextBuildFinishTime at 1000, the first frame at time 1001 updates
			// the count and stores the following finish time.
			if (nextBuildFinishTime > 0 && DateUtil.UnixTime () > nextBuildFinishTime)
			{
				RefreshBadgeValue ();
			}
		}
	}
}
