/*
 * Lets the player edit low-power, push-notification and sound settings across three tabs, and
 * writes them to the stored user setting entry only when Decide is pressed. PrepareOpen loads the
 * entry into the toggles and sliders and fetches the audio channels. Slider drags change channel
 * volume at once as a preview. Saving compares each control with the entry, writes the differences
 * and flushes dirty data. Whether the dialog was saved or cancelled, closing it resets the
 * channels to the entry's volumes, so an unsaved preview is undone.
 */
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using UnityEngine;

namespace Landetix.GameComponent.Other
{
	public class OptionSettingView : OtherViewBase
	{	
		/// <summary>
		/// This id drives the voice bank loaded on open and unloaded on close, and the sample voice
		/// played after a voice-volume drag.
		/// </summary>
		readonly int voiceCharacterId = 10400048;
		
		/// <summary>
		/// Rebuilt empty by InitializeData on every open.
		/// </summary>
		private Dictionary<string, bool> changedCache = new Dictionary<string, bool>();
		
		[SerializeField]
		private UIButton cancelButton;

		[SerializeField]
		private UIButton decideButton;

		[SerializeField]
		private UIToggleSwitch toggleNotification;

		[SerializeField]
		private UIToggleSwitch toggleStamina;

		[SerializeField]
		private UIToggleSwitch togglePower;

		[SerializeField]
		private UIToggleSwitch toggleBuilding;

		[SerializeField]
		private UIToggleSwitch toggleResource;

		[SerializeField]
		private UIToggleSwitch toggleEnergy;

		[SerializeField]
		private GameObject[] tabs;

		[SerializeField]
		private UIButton[] tabButtons;
		
		private UserSettingDataEntry userSettingDataEntry;
		
		[SerializeField] UISlider bgmVolume;
		[SerializeField] UISlider seVolume;
		[SerializeField] UISlider voVolume;

		DeALAudioChannel bgmChannel;
		DeALAudioChannel seChannel;
		DeALAudioChannel voiceChannel;

		/// <summary>
		/// Its int value indexes both tabs and tabButtons, so the enum order must match the order
		/// of those arrays.
		/// </summary>
		private Tab currentTab;

		enum Tab
		{
			LowPowerTab,
			PNTab,
			SoundTab
		};
		
		protected override void PrepareOpen ()
		{
			this.InitializeData();

			this.InitializeChanels();

			base.PrepareOpen ();
				
			this.cancelButton.onClick.Add (new EventDelegate (delegate {
				this.OnClickCancelButton ();
			}));
	
			this.decideButton.onClick.Add (new EventDelegate (delegate {
				this.OnClickDecideButton ();
			}));
			// The close hook writes the entry's volumes back to the channels. After Decide these
			// are the new saved values; after Cancel they are the values from before the preview.
			this.OnDialogClosed = () => this.UninitializeChanels();
		}

		/// <summary>
		/// Works as a toggle on the key: the first call stores the value, and a second call with
		/// the same key removes the entry whatever value it passes.
		/// </summary>
		private void SetCache(string key, bool value) {
			if (this.changedCache.ContainsKey(key)) {
				this.changedCache.Remove(key);
			} else {
				this.changedCache.Add(key, value);
			}
		}
		
		private void InitializeChanels()
		{
			bgmChannel = Singleton<DeALAudio>.Instance.GetBGMChannel();
			seChannel = Singleton<DeALAudio>.Instance.GetSEChannel();
			voiceChannel = Singleton<DeALAudio>.Instance.GetVoiceChannel();

			// Loads the bank for the preview voice; UninitializeChanels unloads it again.
			Singleton<DeALAudio>.Instance.LoadVoiceBank(voiceCharacterId);
		}

		private void UninitializeChanels()
		{
			SetChannelVolume(bgmChannel, userSettingDataEntry.BGMVolume);
			SetChannelVolume(seChannel, userSettingDataEntry.SEVolume);
			SetChannelVolume(voiceChannel, userSettingDataEntry.VoiceVolume);

			Singleton<DeALAudio>.Instance.UnloadVoiceBank(voiceCharacterId);
		}

		private void InitializeData()
		{
			changedCache = new Dictionary<string, bool>();
			// Uses the first stored entry. When none exists, a default entry is inserted, so later
			// saves always have an entry to update.
			var HeapDao = HeapManager.Get(typeof(UserSettingData).ToString()) as UserSettingData;
			var userSettingList = HeapDao.Entries<UserSettingDataEntry>();
			if (userSettingList.Count > 0)
			{
				userSettingDataEntry = userSettingList[0];
			}
			else
			{
				userSettingDataEntry = new UserSettingDataEntry();
				HeapDao.InsertEntry(userSettingDataEntry);
			}
			toggleEnergy.Initialize(userSettingDataEntry.LowPowerModeOn);
			toggleNotification.Initialize(userSettingDataEntry.NotificationPNOn );
			toggleStamina.Initialize(userSettingDataEntry.StaminaPNOn);
			togglePower.Initialize(userSettingDataEntry.PowerPNOn);
			toggleBuilding.Initialize(userSettingDataEntry.BuildingPNOn);
			toggleResource.Initialize(userSettingDataEntry.ResourcePNOn);

			bgmVolume.value = userSettingDataEntry.BGMVolume;
			ChangeSoundIcon(bgmVolume);
			seVolume.value = userSettingDataEntry.SEVolume;
			ChangeSoundIcon(seVolume);
			voVolume.value = userSettingDataEntry.VoiceVolume;
			ChangeSoundIcon(voVolume);

			// Volumes are previewed only when a drag finishes, not on every value step.
			bgmVolume.onDragFinished = OnBGMVolumeChanged;
			seVolume.onDragFinished = OnSEVolumeChanged;
			voVolume.onDragFinished = OnVOVolumeChanged;

			// Every open starts on the low-power tab.
			ChangeTab(Tab.LowPowerTab);
		}
		
		/// <summary>
		/// Writes only the fields whose control differs from the entry, so an unchanged dialog
		/// causes no write. A changed notification toggle first runs an accept or block job and
		/// waits frame by frame until it is done before the other fields are checked.
		/// </summary>
		private IEnumerator SaveChanged()
		{
			var changed = false;
			if (this.toggleNotification.On != userSettingDataEntry.NotificationPNOn)
			{
				userSettingDataEntry.NotificationPNOn = this.toggleNotification.On;
				changed = true;

				IJob pnJob = null;
				if(this.toggleNotification.On == true)
				{
					pnJob = new AcceptPushNotificationJob("AcceptPushNotification");
				}
				else
				{
					pnJob = new BlockPushNotificationJob("BlockPushNotification");
				}
				JobManager.Run(pnJob);
				while(pnJob.IsDone == false)
				{
					yield return null;
				}
			}
			if (this.toggleStamina.On != userSettingDataEntry.StaminaPNOn)
			{
				userSettingDataEntry.StaminaPNOn = this.toggleStamina.On;
				changed = true;
			}
			if (this.togglePower.On != userSettingDataEntry.PowerPNOn)
			{
				userSettingDataEntry.PowerPNOn = this.togglePower.On;
				changed = true;
			}
			if (this.toggleBuilding.On != userSettingDataEntry.BuildingPNOn)
			{
				userSettingDataEntry.BuildingPNOn = this.toggleBuilding.On;
				changed = true;
			}
			if (this.toggleResource.On != userSettingDataEntry.ResourcePNOn)
			{
				userSettingDataEntry.ResourcePNOn = this.toggleResource.On;
				changed = true;
			}
			if (this.toggleEnergy.On != userSettingDataEntry.LowPowerModeOn)
			{
				userSettingDataEntry.LowPowerModeOn = this.toggleEnergy.On;
				// The frame-rate target is reapplied only after the low-power flag in the entry
				// has been updated.
				UnityEngine.Application.targetFrameRate=GameTargetFps.Value;
				changed = true;
			}
			if (bgmVolume.value != userSettingDataEntry.BGMVolume)
			{
				userSettingDataEntry.BGMVolume = bgmVolume.value;
				changed = true;
			}
			if (seVolume.value != userSettingDataEntry.SEVolume)
			{
				userSettingDataEntry.SEVolume = seVolume.value;
				changed = true;
			}
			if (voVolume.value != userSettingDataEntry.VoiceVolume)
			{
				userSettingDataEntry.VoiceVolume = voVolume.value;
				changed = true;
			}

			// Flushes the modified data once, after all fields have been compared.
			if (changed == true) {
				//Save
				HeapManager.UpdateDirtyDao ();
				Debug.Log ("=========Saving Changed Settings===========");
			} else {
				Debug.Log ("=========Nothing Changed ===========");
			}
			yield return null;
		}
		
		private void ChangeTab(Tab tab)
		{
			this.currentTab = tab;
			this.UpdateButtonStatus();
			this.UpdateTabContent();
		}

		public void OnLowerPowerClick()
		{
			ChangeTab(Tab.LowPowerTab);
		}

		public void OnPNClick()
		{
			ChangeTab(Tab.PNTab);
		}

		public void OnSoundClick()
		{
			ChangeTab(Tab.SoundTab);
		}
		
		private void UpdateButtonStatus()
		{		
			for(int i=0; i < tabButtons.Length; i++)
			{
				// Disables the button for the current tab and enables all the others.
				this.tabButtons[i].isEnabled = !((int)this.currentTab == i);
			}
		}
		
		private void UpdateTabContent()
		{
			for(int i=0; i < tabs.Length; i++)
			{			
				bool active = (int)this.currentTab == i;

				if (active == true)
				{
					// The shown tab is reset to the origin before it is activated; hidden tabs
					// keep their position.
					this.tabs[i].gameObject.transform.localPosition = Vector3.zero;
				}
				NGUITools.SetActive(this.tabs[i], active);
			}
		}

		public void OnBGMVolumeChanged()
		{
			StartCoroutine(OnVolumeChangedInternal(bgmChannel, bgmVolume));	
		}

		
		public void OnSEVolumeChanged()
		{
			StartCoroutine(OnVolumeChangedInternal(seChannel, seVolume, () => Singleton<DeALAudio>.Instance.Play("CommonUISE", "Okay")));
		}
		
		public void OnVOVolumeChanged()
		{
			StartCoroutine(OnVolumeChangedInternal(voiceChannel, voVolume, () => Singleton<DeALAudio>.Instance.PlayVoice((int)PlayVoiceSituations.BattleUnitSelection, voiceCharacterId)));
		}

		/// <summary>
		/// Waits frame by frame until the channel exists and reports itself available, then applies
		/// the slider value and icon. It then waits 10 more frames before the optional callback
		/// plays a sample sound at the new volume. If the channel stays null, the coroutine keeps
		/// waiting.
		/// </summary>
		IEnumerator OnVolumeChangedInternal(DeALAudioChannel channel, UISlider slider, System.Action Callback = null)
		{
			while (channel == null)
			{
				yield return null;
			}
			while (channel.IsAvailable == false)
			{
				yield return null;
			}
			if (slider != null)
			{
				SetChannelVolume(channel, slider.value);
				ChangeSoundIcon(slider);
			}

			int delay = 10;
			while (delay-- > 0)
			{
				yield return null;
			}
			if (Callback != null)
			{
				Callback();
			}
		}

		void ChangeSoundIcon(UISlider slider)
		{
			UISprite soundIcon = slider.transform.FindChild("SoundIcon").GetComponent<UISprite>();

			// Any value above zero counts as audible; exactly 0 shows the smaller off icon.
			if (slider.value > 0)
			{
				soundIcon.spriteName = "icon_sound_on";
				soundIcon.width = 32;
				soundIcon.height = 36;
			}
			else
			{
				soundIcon.spriteName = "icon_sound_off";
				soundIcon.width = 16;
				soundIcon.height = 20;
			}
		}

		void SetChannelVolume(DeALAudioChannel channel, float volumeValue)
		{
			if (channel != null)
			{
				// The slider is a fraction of the channel's initial volume: an initial volume of
				// 0.8 with a slider at 0.5 gives 0.4. A null channel is ignored.
				float value = channel.InitialVolume * volumeValue;
				channel.SetVolume(value);
			}
		}

		private void OnClickCancelButton()
		{
			GoBackAfterClose();
		}

		private void OnClickDecideButton()
		{
			StartCoroutine(SaveAndClose());
		}

		private IEnumerator SaveAndClose(){
			// Closing waits for the whole save, including any push-notification job, so the close
			// hook sees the saved volumes.
			yield return StartCoroutine(SaveChanged());
			GoBackAfterClose();
			yield break;
		}
	}
}
