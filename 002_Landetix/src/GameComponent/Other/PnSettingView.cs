/*
 * Push notification settings view with five toggles backed by the first UserSettingDataEntry held
 * in HeapManager. Start loads or creates that entry, sets each toggle from it and caches the
 * starting values, and each click writes the new value into the entry right away. When the dialog
 * closes, SaveChanged compares every toggle with its cached start value. It runs an accept or
 * block job when the general notification toggle changed, and marks data dirty only if something
 * changed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using TeldaRel.Transaction;
using Landetix.Dao.PlayerData;
using System;

namespace Landetix.GameComponent.Other
{
    /// <summary>
    /// OtherビューのPN設定
    /// </summary>
	public class PnSettingView : OtherViewBase
	{
        [SerializeField]
        UIButton goBackButton;

		[SerializeField]
		UIToggleSwitch toggleNotification;
		[SerializeField]
		UIToggleSwitch toggleStamina;
		[SerializeField]
		UIToggleSwitch togglePower;
		[SerializeField]
		UIToggleSwitch toggleBuilding;
		[SerializeField]
		UIToggleSwitch toggleResource;

		Landetix.Dao.PlayerData.UserSettingDataEntry userSettingDataEntry;
		/// <summary>
		/// These hold the values the toggles had when Start ran. SaveChanged compares against them,
		/// not against the entry, which clicks have already updated.
		/// </summary>
		bool _cachedNotificationOn = false;
		bool _cachedStaminaOn = false;
		bool _cachedPowerOn = false;
		bool _cachedBuildingOn = false;
		bool _cachedResourceOn = false;

		Dictionary<string, bool> changedCache = new Dictionary<string, bool>();

		void Start()
		{
			// The heap is keyed by the type's full name string. If no entry exists yet, a fresh
			// one is inserted so the toggles and click handlers always have an entry to read and
			// write.
			UserSettingData userSettingData = (UserSettingData)HeapManager.Get(typeof(UserSettingData).ToString());
            List<UserSettingDataEntry> userSettingDataCount = userSettingData.Entries<UserSettingDataEntry>();

            // ---- エントリーの確認
            if (userSettingDataCount.Count > 0)
            {
                userSettingDataEntry = userSettingDataCount[0];
            }
            // ---- エントリーの追加
            else
            {
                userSettingDataEntry = new UserSettingDataEntry();
                userSettingData.InsertEntry(userSettingDataEntry);
            }

			toggleNotification.Initialize(userSettingDataEntry.NotificationPNOn);
			_cachedNotificationOn = toggleNotification.On;

			toggleStamina.Initialize(userSettingDataEntry.StaminaPNOn);
			_cachedStaminaOn = toggleStamina.On;

			togglePower.Initialize(userSettingDataEntry.PowerPNOn);
			_cachedPowerOn = togglePower.On;

			toggleBuilding.Initialize(userSettingDataEntry.BuildingPNOn);
			_cachedBuildingOn = toggleBuilding.On;

			toggleResource.Initialize(userSettingDataEntry.ResourcePNOn);
			_cachedResourceOn = toggleResource.On;
		}

		protected override void PrepareOpen()
		{
			base.PrepareOpen();

			this.toggleNotification.Clicked += delegate {
				userSettingDataEntry.NotificationPNOn = toggleNotification.On;
			};
			this.toggleStamina.Clicked += delegate {
				userSettingDataEntry.StaminaPNOn = toggleStamina.On;
			};
			this.togglePower.Clicked += delegate {
				userSettingDataEntry.PowerPNOn = togglePower.On;
			};
			this.toggleBuilding.Clicked += delegate {
				userSettingDataEntry.BuildingPNOn = toggleBuilding.On; ;
			};
			this.toggleResource.Clicked += delegate {
				userSettingDataEntry.ResourcePNOn = toggleResource.On;
			};

			this.goBackButton.onClick.Add (
				new EventDelegate(()=>
					{
						GoBackAfterClose();
					}));

            System.Action onDialogClosed = () =>{};
            onDialogClosed = () => {
                // The save runs on CoroutineManager rather than on this component, because Unity
                // stops a component's coroutines when its object is disabled or destroyed.
                CoroutineManager.Instance.StartCoroutine(SaveChanged(),null  );
                OnDialogClosed -= onDialogClosed;
            };
            OnDialogClosed += onDialogClosed;
		}

		/// <summary>
		/// Flips a key's presence: an absent key is added with the value, and a present key is
		/// removed whatever value is passed, so two calls for one key leave nothing.
		/// </summary>
		void SetCache(string key, bool value)
		{
			if (changedCache.ContainsKey(key))
			{
				changedCache.Remove(key);
			} else {
				changedCache.Add(key, value);
			}
		}

		IEnumerator SaveChanged()
		{
			bool changed = false;
			// Example: notification is on at Start, and the user switches it off and then on
			// again. On equals the cached true, so no job runs and the toggle does not count as
			// changed.
			if (toggleNotification.On != _cachedNotificationOn)
			{
				userSettingDataEntry.NotificationPNOn = toggleNotification.On;
				changed = true;
				TeldaRel.IJob pnJob = null;
				// Switching on runs the accept job and switching off runs the block job. The
				// coroutine waits frame by frame until the job is done before checking the other
				// toggles.
				if (toggleNotification.On)
				{
					pnJob = new AcceptPushNotificationJob("AcceptPushNotification");
				} else {
					pnJob = new BlockPushNotificationJob("BlockPushNotification");
				}
				TeldaRel.JobManager.Run(pnJob);
				while (pnJob.IsDone == false)
				{
					yield return null;
				}
			}
			if (toggleStamina.On != _cachedStaminaOn)
			{
				userSettingDataEntry.StaminaPNOn = toggleStamina.On;
				changed = true;
			}
			if (togglePower.On != _cachedPowerOn)
			{
				userSettingDataEntry.PowerPNOn = togglePower.On; 
				changed = true;

			}
			if (toggleBuilding.On != _cachedBuildingOn)
			{
				userSettingDataEntry.BuildingPNOn = toggleBuilding.On;
				changed = true;

			}
			if (toggleResource.On != _cachedResourceOn)
			{
				userSettingDataEntry.ResourcePNOn = toggleResource.On;
				changed = true;
			}
			// Dirty data is written only when at least one toggle ended different from its start
			// value.
			if (changed) {

				HeapManager.UpdateDirtyDao();
				Debug.Log ("=========Saving Changed Settings===========");
			} else {
				Debug.Log ("=========Nothing Changed ===========");
			}
            yield return null;
		}
	}
}
