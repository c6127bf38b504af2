/*
 * Sound settings view with BGM, SE and voice sliders backed by the user setting entry. Start loads
 * the entry, or creates and inserts one, sets the sliders and icons, and hooks drag-finished
 * handlers. It then starts a coroutine that fetches the three audio channels and waits for each to
 * become available. Each handler writes the slider value into the entry and starts a coroutine
 * that applies the volume to its channel, then plays a sample sound after a short delay.
 * OnReturnClick pushes dirty data through the heap manager before running BackAction.
 */
using TeldaRel;
using TeldaRel.Transaction;
using TeldaRel.DeAL;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.UserSetting;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;

namespace Landetix.GameComponent.Other {
	
		/// <summary>
		/// 別タブの設定ウィンドウ
		/// </summary>
		public class SettingWindow : OtherViewBase {

			/// <summary>
			/// 戻るボタン
			/// </summary>
			[SerializeField] private UIButton goBackButton;

			/// <summary>
			/// BGM音量スライダー
			/// </summary>
			[SerializeField] private UISlider bgmVolume;

			/// <summary>
			/// SE音量スライダー
			/// </summary>
			[SerializeField] private UISlider seVolume;

			/// <summary>
			/// 音声音量スライダー
			/// </summary>
			[SerializeField] private UISlider voVolume;

			/// <summary>
			/// BGMチャンネル
			/// </summary>
			private DeALAudioChannel bgmChannel;

			/// <summary>
			/// SEチャンネル
			/// </summary>
			private DeALAudioChannel seChannel;

			/// <summary>
			/// 音声チャンネル
			/// </summary>
			private DeALAudioChannel voiceChannel;

			/// <summary>
			/// ユーザーの音量Dao
			/// </summary>
			private UserSettingDataEntry userSettingDataEntry;

			/// <summary>
			/// 戻る時に実行するアクション
			/// </summary>
			public Action BackAction;
		
			/// <summary>
			/// BackEvent
			/// </summary>
			public EventDelegate BackEvent = new EventDelegate();

			/// <summary>
			/// 音声キャラクター
			/// </summary>
			private readonly int voiceCharacterId = 10400048;

			/// <summary>
			/// 初期化処理
			/// </summary>
			protected override void PrepareOpen(){
					base.PrepareOpen();
					//ボタンリスナ追加
					goBackButton.onClick.Add(new EventDelegate(delegate(){
							GoBack();		
					}));
			}

			/// <summary>
			/// スタートメソッド
			/// </summary>
			private void Start(){
					//音声キャラクタロード
					TeldaRel.Singleton<DeALAudio>.Instance.LoadVoiceBank(voiceCharacterId);
					
					//ユーザーの設定ファイルを取得
					var userSetting = HeapManager.Get (typeof (UserSettingData).ToString ()) as UserSettingData;
					//ユーザーの設定ファイルのエントリを取得
					var entries = userSetting.Entries<UserSettingDataEntry>();
					// Only the first entry is used; if there are none, a fresh entry is created
					// and inserted so the handlers always have one to write to.
					if(entries.Count>0){
							//ユーザーの設定ファイルのエントリをセット
							userSettingDataEntry = entries[0];
					}else{
							//ユーザーの設定ファイルのエントリを作成
							this.userSettingDataEntry = new UserSettingDataEntry();
							//ユーザーの設定ファイルに挿入
							userSetting.InsertEntry(this.userSettingDataEntry);
					}

					//BGMボリュームのスライダー値を代入
					this.bgmVolume.value = this.userSettingDataEntry.BGMVolume;
					this.ChangeSoundIcon(this.bgmVolume);
					//SEボリュームのスライダー値を代入
					this.seVolume.value = this.userSettingDataEntry.SEVolume;
					this.ChangeSoundIcon(this.seVolume);
					//音声ボリュームのスライダー値を代入
					this.voVolume.value = this.userSettingDataEntry.VoiceVolume;
					this.ChangeSoundIcon(this.voVolume);

					//設定イベント代入
					this.bgmVolume.onDragFinished = OnBGMVolumeChanged;
					this.seVolume.onDragFinished = OnSEVolumeChanged;
					this.voVolume.onDragFinished = OnVOVolumeChanged;

					// The channels are fetched one after another, each waiting until available
					// before the next is requested.
					StartCoroutine(Initialize());
			}

			/// <summary>
			/// 初期化処理
			/// </summary>
			public IEnumerator Initialize(){
					//チャンネルが準備できるまで待機
					this.bgmChannel = Singleton<DeALAudio>.Instance.GetBGMChannel();
					while(!bgmChannel.IsAvailable){
							yield return null;
					}
					
					//SEチャンネルが準備できるまで待機
					this.seChannel = Singleton<DeALAudio>.Instance.GetSEChannel();
					while(!seChannel.IsAvailable){
							yield return null;
					}
					
					this.voiceChannel = Singleton<DeALAudio>.Instance.GetVoiceChannel();
					while(!voiceChannel.IsAvailable){
							yield return null;
					}
			}

			/// <summary>
			/// 戻るボタンが押された時
			/// </summary>
			public void OnReturnClick(){
					// Runs before the back sound and BackAction so the entry edited by the slider
					// handlers goes through the heap manager's dirty update before leaving.
					HeapManager.UpdateDirtyDao();
					
					Singleton<DeALAudio>.Instance.Play("CommonUISE","Back");

					if(BackAction!=null){
							BackAction();
					}	
			}

			/// <summary>
			/// BGM音量を変更した際の処理
			/// </summary>
			public void OnBGMVolumeChanged(){
					// The null check skips saving if Start has not set up the entry yet.
					if(userSettingDataEntry!=null){
							//Daoを変更
							this.userSettingDataEntry.BGMVolume = bgmVolume.value;
							//同期処理開始
							StartCoroutine(OnVolumeChangedInternal(this.bgmChannel,this.bgmVolume));
					}
			}

			/// <summary>
			/// SE音量を変更した際の処理
			/// </summary>
			public void OnSEVolumeChanged(){
					if(userSettingDataEntry!=null){
							//Daoを変更
							this.userSettingDataEntry.SEVolume = seVolume.value;
							//同期処理開始
							StartCoroutine(OnVolumeChangedInternal(this.seChannel,this.seVolume,delegate() {
									//コールバックが呼ばれたらSEを再生
									Singleton<DeALAudio>.Instance.Play("CommonUISE","Okay");
							}));
					}
			}

			/// <summary>
			/// 音声音量を変更した際の処理
			/// </summary>
			public void OnVOVolumeChanged(){
					if(userSettingDataEntry!=null){
							//Daoを変更
							this.userSettingDataEntry.VoiceVolume = voVolume.value;
							//同期処理開始
							StartCoroutine(OnVolumeChangedInternal(this.voiceChannel,this.voVolume,delegate() {
									//コールバックが呼ばれたら音声を再生
									Singleton<DeALAudio>.Instance.PlayVoice((int)PlayVoiceSituations.BattleUnitSelection,voiceCharacterId);
							}));
					}
			}

			/// <summary>
			/// 変更時の内部処理
			/// </summary>
			/// <returns>待ち用のIEnum.</returns>
			/// <param name="channel">チャンネル.</param>
			/// <param name="slider">スライダー</param>
			/// <param name="Callback">コールバック</param>
			private IEnumerator OnVolumeChangedInternal(DeALAudioChannel channel,UISlider slider,Action Callback=null){
					while(channel==null){
							yield return null;
					}
					while(!channel.IsAvailable){
							yield return null;
					}
					//同期処理開始
					if(slider!=null){
							// The slider scales the channel's initial volume. For example, an
							// initial volume of 0.8 and a slider at 0.5 set 0.4.
							float volume = channel.InitialVolume * slider.value;
							channel.SetVolume(volume);
							Debug.Log(slider.value);
							this.ChangeSoundIcon(slider);
					}
					// Waits ten frames (delay counts 10 down to 1) before the callback, so the
					// sample sound plays after the new volume has been set.
					int delay = 10;
					while(delay-- > 0){
							yield return null;
					}
					if(Callback!=null){
							Callback();
					}
			}
			
			/// <summary>
			/// サウンドの○×画像を差し替える。
			/// </summary>
			/// <param name="slider">Slider.</param>
			private void ChangeSoundIcon(UISlider slider){
				// Requires a child named "SoundIcon" holding a UISprite. Exactly 0 shows the off
				// sprite at 16×20, and any positive value shows the on sprite at 32×36.
				UISprite targetSprite = slider.transform.FindChild("SoundIcon").GetComponent<UISprite>();
				if(slider.value > 0.0f){
					targetSprite.spriteName = "icon_sound_on";
					targetSprite.width = 32;
					targetSprite.height = 36;
				}else{
					targetSprite.spriteName = "icon_sound_off";
					targetSprite.width = 16;
					targetSprite.height = 20;
				}
			}
	}
}
