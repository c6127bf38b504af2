/*
 * Loads one sound bank for the scene and plays its BGM event on request. Initialize uses the given
 * bank and event names, falling back to the defaults for null, and starts a job that loads the
 * bank once the audio project is available. OnDestroy unloads that bank. PlayBgm waits for the
 * load and then starts the event, first fading out any event that belongs to a different bank. The
 * current event is kept in bgmAudioEvent and cleared by the callback given to Play.
 */
#region using

using Landetix.GameComponent.Common.Sound;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#endregion

namespace Landetix.GameComponent.ChallengeWarField.Controller
{
    /// <summary>
    /// 音楽・SEの再生制御を行います。
    /// </summary>
    /// <remarks>
    /// <para>チャレンジウォーシーン内での音楽・SEまわりの再生・制御を行います。</para>
    /// </remarks>
    public class ChallengeWarFieldAudioController : GameBehaviour
    {
        #region Const

        private const string DefaultBgmBankName = "ScenarioSelectBGM";
        private const string DefaultBgmSoundEventNmae = "BGM_05";

        #endregion

        #region Private Field

        private string bgmBankName;
        private string bgmSoundEventName;
        /// <summary>
        /// Holds the current BGM event. It is set by Play and reset to null by the callback passed
        /// to Play, which the fade-out loop relies on.
        /// </summary>
        private TeldaRel.DeAL.AudioEvent bgmAudioEvent;

        #endregion

        #region UnityEngine.MonoBehaviour

        private void OnDestroy()
        {
            // Skipped if Initialize never ran, because bankName is then null, and also if the
            // audio singleton no longer exists.
            this.UnloadBankInternal(this.bgmBankName);
        }

        #endregion

        #region Public Method

        public void Initialize(string bgmBankName, string bgmSoundEventName)
        {
            this.bgmBankName = bgmBankName ?? DefaultBgmBankName;
            this.bgmSoundEventName = bgmSoundEventName ?? DefaultBgmSoundEventNmae;
            this.LoadBankInternal(this.bgmBankName);
        }

        #endregion

        #region Private Method

        private void LoadBankInternal(string bankName)
        {
            if (bankName == null) { return; }

            // The load runs as a job, so Initialize returns without waiting for the audio project.
            TeldaRel.JobManager.Run(new TeldaRel.Job(this.LoadJob(bankName), "LoadJob"));
        }

        private IEnumerator LoadJob(string bankName)
        {
            // Polls once per frame; LoadBank is not called until the audio project is available.
            while (!TeldaRel.DeAL.AudioControlManager.IsAudioProjectAvailable) { yield return null; }

            TeldaRel.Singleton<DeALAudio>.Instance.LoadBank(bankName);
        }

        private void UnloadBankInternal(string bankName)
        {
            if (TeldaRel.Singleton<DeALAudio>.IsInstanceExist == false || bankName == null) { return; }

            TeldaRel.Singleton<DeALAudio>.Instance.UnloadBank(bankName);
        }

        #endregion

        #region Playback Method

        /// <summary>
        /// 指定したBGMを再生を演出つきで行ないます。
        /// </summary>
        /// <param name="callback">演出再生完了時のコールバック。</param>
        public void PlayBgm(Action callback = null)
        {
            this.StartCoroutine(this.PlayBgmRoutine(this.bgmBankName, this.bgmSoundEventName, callback));
        }

        private IEnumerator PlayBgmRoutine(string bgmBankName, string bgmSoundEventName, Action callback = null)
        {
            // バンクロードが終わるまで。（3秒でタイムアウト。）
            float wait = 3.0f;
            // Gives up after about 3 seconds of frame time and plays anyway, so a bank that never
            // loads does not hold back the callback forever.
            while (wait > 0 && TeldaRel.Singleton<DeALAudio>.Instance.IsBankLoaded(bgmBankName) == false)
            {
                yield return null;
                wait -= Time.deltaTime;
            }

            yield return this.StartCoroutine(this.PlayBgmBankRoutine(bgmBankName, bgmSoundEventName));

            if (callback != null) { callback(); }
        }

        /// <summary>
        /// If an event from the same bank is already playing, nothing happens, so a second PlayBgm
        /// call does not restart the music.
        /// </summary>
        private IEnumerator PlayBgmBankRoutine(string bgmBankName, string bgmSoundEventName)
        {
            // trueならば別のバンクに移行しているためフェードアウトをする。
            if (this.bgmAudioEvent != null)
            {
                if (this.bgmAudioEvent.BankName != bgmBankName)
                {
                    // フェードアウトして、ベースの音量がさがるのを待って、次を再生する。
                    this.bgmAudioEvent.Stop();
                    float fadeOutWait = 1.0f;
                    // Waits until the stop callback clears the event or 1 second has passed,
                    // whichever comes first, then starts the new event.
                    while (this.bgmAudioEvent != null && fadeOutWait > 0.0f)
                    {
                        yield return null;
                        fadeOutWait -= Time.deltaTime;
                    }
                    this.bgmAudioEvent = TeldaRel.Singleton<DeALAudio>.Instance.Play(bgmBankName, bgmSoundEventName, (notice) => { this.bgmAudioEvent = null; });
                }
            }
            else
            {
                // 再生中のBGMが無い場合はフェードアウトせずに再生する。
                this.bgmAudioEvent = TeldaRel.Singleton<DeALAudio>.Instance.Play(bgmBankName, bgmSoundEventName, (notice) => { this.bgmAudioEvent = null; });
            }
        }
        #endregion
    }
}
