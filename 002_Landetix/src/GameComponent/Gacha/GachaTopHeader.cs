/*
 * Runs the gacha top screen's header through a four-state machine. Launch fills the title, period
 * label and promotional area from PortalBannerEntry, then enters In, which springs every animation
 * object into place and moves to Wait. SwitchSceneType swaps the entry and springs the objects
 * out; after one frame the contents are refreshed and In starts again. Close springs out and sets
 * isClosed. Only the first animation object's completion callback drives transitions; the others
 * animate alongside it.
 */
using TeldaRel.Localize;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Model;
using Landetix.Model.Gacha;
using UnityEngine;

namespace Landetix.GameComponent.Gacha
{
	public class GachaTopHeader : GachaStateMachineObjectBase<GachaTopHeader, GachaTopHeader.State>, IGachaTopObject
	{
		/// <summary>
		/// Declared in the same order as the state instances are added in Initialize().
		/// </summary>
		public enum State
		{
			In,
			Wait,
			Switch,
			Out,
		}

		public GachaTopController GachaTopCtrl { get; set; }

		public GachaPortalBannerMasterEntry PortalBannerEntry { get; set; }

		public bool IsSwitching { get; set; }

		/// <summary>
		/// Each widget is anchored to the transform given to Initialize(Transform), but only when
		/// that transform is non-null.
		/// </summary>
		[SerializeField]
		private UIWidget[] anchorWidget;

		/// <summary>
		/// Indexed by (int)CurrencyType for Normal products, so it needs an element for every
		/// currency value a Normal banner can carry.
		/// </summary>
		[SerializeField]
		private GameObject[] title;

		[SerializeField]
		private GameObject boxGachaTitle;

		[SerializeField]
		private GameObject campaignBanner;

		[SerializeField]
		private UILabel periodLabel;

		[SerializeField]
		private AnimationObject[] animationObject;

		[SerializeField]
		private UILabel promotionalMessageLabel;

		/// <summary>
		/// Registers the state instances before creating the state machine over this object. The
		/// Transform overload calls this last, after the animation objects are initialized.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();

			stateList.Add(new StateIn());
			stateList.Add(new StateWait());
			stateList.Add(new StateSwitch());
			stateList.Add(new StateOut());

			stateMachine = new StateMachine<GachaTopHeader>(this);
		}

		public void Initialize(Transform anchorTransform)
		{
			if (anchorTransform != null)
			{
				foreach (UIRect items in anchorWidget)
				{
					items.SetAnchor(anchorTransform);
				}
			}
			foreach (AnimationObject ao in animationObject)
			{
				ao.Initialize();
			}

			Initialize();
		}

		/// <summary>
		/// Hides every title, then shows one: the currency-indexed title for Normal, boxGachaTitle
		/// for Box. Any other product type leaves them all hidden.
		/// </summary>
		private void SetContents()
		{
			foreach (GameObject go in title)
			{
				go.SetActive(false);
			}
			boxGachaTitle.SetActive(false);

			if (PortalBannerEntry.ProductType == ProductType.Normal)
			{
				title[(int)PortalBannerEntry.CurrencyType].SetActive(true);
			}
			else if (PortalBannerEntry.ProductType == ProductType.Box)
			{
				boxGachaTitle.SetActive(true);
			}

			SetGachaPromotionalArea();
		}

		/// <summary>
		/// Clears the message and banner first, so anything not shown below stays empty.
		/// </summary>
		void SetGachaPromotionalArea()
		{
			promotionalMessageLabel.text = string.Empty;
			campaignBanner.SetActive(false);

			GachaModel gachaModel = ModelFacade.Get<GachaModel>();
			// NoDisplay shows the master Message verbatim. Otherwise the period start is converted
			// from Unix time to local time and formatted as M/D HH:MM; for example, 5 March 09:07
			// becomes "3/5 09:07", because month and day are unpadded and hour and minute use D2.
			if (PortalBannerEntry.Identification == Identification.NoDisplay)
			{
				periodLabel.text = PortalBannerEntry.Message;
			}
			else
			{
				System.DateTime start = DateUtil.UnixTimeToLocalDateTime(gachaModel.GetGachaPeriod(PortalBannerEntry));
				periodLabel.text = Text.Get("gacha.campaign_banner_period",
					start.Month + "/" + start.Day + " " + start.Hour.ToString("D2") + ":" + start.Minute.ToString("D2"));
			}

			GachaCampaignBannerMasterEntry entry = gachaModel.GetShowGachaCampaignBanner(PortalBannerEntry.Class);
			var isStone = PortalBannerEntry.CurrencyType == CurrencyType.Stone;
			// The banner needs all three: a campaign banner for this class, a non-Stone currency
			// and a non-empty header message.
			if (entry != null && !isStone && !string.IsNullOrEmpty(PortalBannerEntry.GachaHeaderMessage))
			{
				promotionalMessageLabel.text = RemoveNewLine(PortalBannerEntry.GachaHeaderMessage);
				campaignBanner.SetActive(true);
			}
		}

		/// <summary>
		/// Strips CR and LF so the message fits on one line; "a\r\nb" becomes "ab".
		/// </summary>
		private string RemoveNewLine(string text)
		{
			return text.Replace("\r", string.Empty).Replace("\n", string.Empty);
		}

		public override void Close()
		{
			ChangeState(State.Out);
		}

		/// <summary>
		/// The entry is replaced before switching, so the refresh that follows the out animation
		/// reads the new entry.
		/// </summary>
		public void SwitchSceneType(GachaPortalBannerMasterEntry nextPortalBannerEntry)
		{
			PortalBannerEntry = nextPortalBannerEntry;
			ChangeState(State.Switch);
		}

		public void Launch()
		{
			SetContents();
			ChangeState(State.In);
		}

		/// <summary>
		/// Started from the Switch callback. It waits one frame, then refreshes the contents and
		/// re-enters In.
		/// </summary>
		private System.Collections.IEnumerator In()
		{
			yield return null;
			SetContents();
			ChangeState(State.In);
		}

		private class StateIn : State<GachaTopHeader>
		{
			public override void Enter(GachaTopHeader owner)
			{
				// Only index 0 carries the callback to Wait. With an empty array the state stays
				// In.
				for (int i = 0; i < owner.animationObject.Length; i++)
				{
					if (i == 0)
					{
						owner.animationObject[i].SpringPosition(() =>
						{
							owner.ChangeState(State.Wait);
						}, true, 20f);
					}
					else
					{
						owner.animationObject[i].SpringPosition(null, true, 20f);
					}
				}
			}

			public override void Execute(GachaTopHeader owner)
			{
			}

			public override void Exit(GachaTopHeader owner)
			{
			}
		}

		private class StateWait : State<GachaTopHeader>
		{
			public override void Enter(GachaTopHeader owner)
			{
				owner.IsSwitching = false;
			}

			public override void Execute(GachaTopHeader owner)
			{
			}

			public override void Exit(GachaTopHeader owner)
			{
			}
		}

		private class StateSwitch : State<GachaTopHeader>
		{
			public override void Enter(GachaTopHeader owner)
			{
				// Springs out (false); when object 0 finishes, the In coroutine reloads the
				// contents and springs back in.
				for (int i = 0; i < owner.animationObject.Length; i++)
				{
					if (i == 0)
					{
						owner.animationObject[i].SpringPosition(() =>
						{
							owner.StartCoroutine(owner.In());
						}, false, 20f);
					}
					else
					{
						owner.animationObject[i].SpringPosition(null, false, 20f);
					}
				}
			}

			public override void Execute(GachaTopHeader owner)
			{
			}

			public override void Exit(GachaTopHeader owner)
			{
			}
		}

		private class StateOut : State<GachaTopHeader>
		{
			public override void Enter(GachaTopHeader owner)
			{
				for (int i = 0; i < owner.animationObject.Length; i++)
				{
					if (i == 0)
					{
						// isClosed is set only when object 0's out animation completes.
						owner.animationObject[i].SpringPosition(() =>
						{
							owner.isClosed = true;
						}, false, 20f);
					}
					else
					{
						owner.animationObject[i].SpringPosition(null, false, 20f);
					}
				}
			}

			public override void Execute(GachaTopHeader owner)
			{
			}

			public override void Exit(GachaTopHeader owner)
			{
			}
		}
	}
}
