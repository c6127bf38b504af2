/*
 * Picks a background-music bank and sound event for a war field in Initialize, loads that bank
 * through a job once the audio project is available, and plays it on request. The choice comes
 * from a WarFieldChain component when one is attached, otherwise from the first WarFieldBGMMaster
 * entry whose ID and time window match, and otherwise from the limited or regular default bank.
 * PlayBgm and PlayLostBGM run a coroutine that waits up to about three seconds for the bank or
 * banks to load, starts playback, then fires an optional callback. The live BGM and SE handles are
 * cleared by their completion callbacks, so Pause, Resume and Stop skip events that have already
 * finished.
 */
namespace Landetix.GameComponent.WarField.Controller
{
    using Landetix.Dao.MasterData;
    using Landetix.GameComponent.Common.Sound;
    using Landetix.GameComponent.WarField.Model.Chain;
    using System;
    using System.Collections;
    using UnityEngine;

    public class WarFieldAudioController : GameBehaviour
    {
        /// <summary>
        /// Default banks used when no master entry matches; Initialize picks one by its isLimited
        /// flag.
        /// </summary>
        private string regularScenarioBgmBankName = "WarFieldNormalBGM";
        private string limitedScenarioBgmBankName = "WarFieldSpecialBGM";
        /// <summary>
        /// Bank played by PlayLostBGM, always with the "BGM" event.
        /// </summary>
        private string lostBgmBankName = "WarFieldResultLoseBGM";
        /// <summary>
        /// Bank chosen in Initialize and the one unloaded in OnDestroy; while it is null, both
        /// loading and unloading skip it.
        /// </summary>
        private string bgmBankName;
        private string bgmSoundEventName;
        /// <summary>
        /// Current BGM handle, set when Play starts and reset to null by its completion callback,
        /// so non-null means the event has not yet reported completion.
        /// </summary>
        private TeldaRel.DeAL.AudioEvent bgmAudioEvent;
        private TeldaRel.DeAL.AudioEvent seAudioEvent;

        /// <summary>
        /// Releases the bank picked in Initialize; UnloadBankInternal skips the call when no
        /// DeALAudio instance exists or no bank was chosen.
        /// </summary>
        private void OnDestroy()
        {
            UnloadBankInternal(this.bgmBankName);
        }

        public void Initialize(uint warFieldID, bool isLimited, byte weather)
        {
            // A WarFieldChain on the same GameObject takes priority over the master table and
            // selects by weather alone; warFieldID and isLimited are not used on this path.
            WarFieldChain warFieldChain = base.GetComponent<WarFieldChain>();
            if (warFieldChain != null)
            {
                string soundEventName = null;
                // GetBgmBankName returns the bank and reports the sound event through the out
                // parameter.
                this.bgmBankName = warFieldChain.GetBgmBankName(weather, out soundEventName);
                this.bgmSoundEventName = soundEventName;
                this.LoadBankInternal(this.bgmBankName);
            }
            else
            {
                // The master table is fetched from the heap manager under its type's full name.
                WarFieldBGMMaster master = (WarFieldBGMMaster) TeldaRel.Transaction.HeapManager.Get(typeof(WarFieldBGMMaster).ToString());
                // Current Unix time in seconds, compared against each entry's StartAt and EndAt.
                int now = DateUtil.UnixTimeAsSecs();
                // Match rules: the war field ID must match; an entry with neither bound applies at
                // any time; an entry with only one bound never matches; with both bounds it
                // matches when StartAt <= now <= EndAt, inclusive. Example: StartAt 1000 and EndAt
                // 2000 match at now 2000 but not at 2001.
                WarFieldBGMMasterEntry matchedEntry = master.GetFirstMatchedEntry<WarFieldBGMMasterEntry>(delegate (WarFieldBGMMasterEntry entry) {
                    uint? startAt;
                    uint? endAt;
                    if (entry.WarFieldID != warFieldID)
                    {
                        return false;
                    }
                    if (!entry.StartAt.HasValue && !entry.EndAt.HasValue)
                    {
                        return true;
                    }
                    if (!entry.StartAt.HasValue || !entry.EndAt.HasValue)
                    {
                        return false;
                    }
                    startAt = entry.StartAt;
                    // Both bounds have values by this point, so the condition reduces to StartAt
                    // <= now && EndAt >= now.
                    if ((startAt.HasValue && ((startAt.GetValueOrDefault() <= now) && startAt.HasValue)) && ((endAt = entry.EndAt).HasValue && (endAt.GetValueOrDefault() >= now)) && endAt.HasValue)
                    {
                        return true;
                    }
                    return false;
                });
                if (matchedEntry != null)
                {
                    this.bgmBankName = matchedEntry.BankName;
                    this.bgmSoundEventName = matchedEntry.SoundEventName;
                }
                else
                {
                    // No matching entry for this war field, so a default bank is chosen by
                    // isLimited and paired with the "BGM" event.
                    if (isLimited)
                    {
                        this.bgmBankName = this.limitedScenarioBgmBankName;
                    }
                    else
                    {
                        this.bgmBankName = this.regularScenarioBgmBankName;
                    }
                    this.bgmSoundEventName = "BGM";
                }
                this.LoadBankInternal(this.bgmBankName);
            }
        }

        /// <summary>
        /// A null bank name is ignored; otherwise loading runs in a job, so Initialize returns
        /// without waiting.
        /// </summary>
        private void LoadBankInternal(string bankName)
        {
            if (bankName != null)
            {
                TeldaRel.JobManager.Run(new TeldaRel.Job(this.LoadJob(bankName), "LoadJob"));
            }
        }

        /// <summary>
        /// Polls once per frame until the audio project reports available, then requests the load;
        /// completion of the load is checked later by PlayBgmRoutine through IsBankLoaded.
        /// </summary>
        private IEnumerator LoadJob(string bankName)
        {
            while (!TeldaRel.DeAL.AudioControlManager.IsAudioProjectAvailable)
            {
                yield return null;
            }
            DeALAudio.Instance.LoadBank(bankName);
        }

        private void UnloadBankInternal(string bankName)
        {
            if (DeALAudio.IsInstanceExist && (bankName != null))
            {
                DeALAudio.Instance.UnloadBank(bankName);
            }
        }

        /// <summary>
        /// If either SE argument is null or empty, both are set to null, so only the BGM bank is
        /// waited for and only BGM is played.
        /// </summary>
        private IEnumerator PlayBgmRoutine(string bgmBankName, string bgmSoundEventName, string seBankName, string seSoundEventName, Action callback)
        {
            bool hasSe = false;
            if (!string.IsNullOrEmpty(seBankName) && !string.IsNullOrEmpty(seSoundEventName))
            {
                hasSe = true;
            }
            else
            {
                seBankName = null;
                seSoundEventName = null;
            }
            // Waits at most about 3 seconds of frame time for the BGM bank and, when present, the
            // SE bank; after the timeout, playback is attempted anyway. At 30 fps that is roughly
            // 90 frames.
            float bgmBankLoadWaitTime = 3f;
            while ((bgmBankLoadWaitTime > 0f) && (!DeALAudio.Instance.IsBankLoaded(bgmBankName) || (hasSe && !DeALAudio.Instance.IsBankLoaded(seBankName))))
            {
                yield return null;
                bgmBankLoadWaitTime -= Time.deltaTime;
            }
            // The nested routine is awaited, so the callback fires only after any stop-and-switch
            // of the BGM has finished.
            yield return base.StartCoroutine(this.PlayBgmBankRoutine(bgmBankName, bgmSoundEventName, seBankName, seSoundEventName));
            if (callback != null)
            {
                callback();
            }
        }

        private IEnumerator PlayBgmBankRoutine(string bgmBankName, string bgmSoundEventName, string seBankName, string seSoundEventName)
        {
            // When a BGM from the same bank is already playing, it keeps running and nothing new
            // starts, even if the event name differs.
            if (this.bgmAudioEvent != null)
            {
                if (this.bgmAudioEvent.BankName != bgmBankName)
                {
                    // Different bank: stops the current event and waits up to 1 second for its
                    // completion callback to clear the field; once the wait ends, the field is
                    // overwritten with the new event either way.
                    this.bgmAudioEvent.Stop();
                    float bgmAudioEventStopWaitTime = 1f;
                    while ((this.bgmAudioEvent != null) && (bgmAudioEventStopWaitTime > 0f))
                    {
                        yield return null;
                        bgmAudioEventStopWaitTime -= Time.deltaTime;
                    }
                    // Clearing the field on completion is what ends the stop wait above.
                    this.bgmAudioEvent = DeALAudio.Instance.Play(bgmBankName, bgmSoundEventName, delegate (TeldaRel.DeAL.PlayCompletedAudioNotice notice) {
                        this.bgmAudioEvent = null;
                    });
                }
            }
            else
            {
                this.bgmAudioEvent = DeALAudio.Instance.Play(bgmBankName, bgmSoundEventName, delegate (TeldaRel.DeAL.PlayCompletedAudioNotice notice) {
                    this.bgmAudioEvent = null;
                });
            }
            // The SE starts whether or not the BGM was restarted.
            if (!string.IsNullOrEmpty(seBankName) && !string.IsNullOrEmpty(seSoundEventName))
            {
                this.seAudioEvent = DeALAudio.Instance.Play(seBankName, seSoundEventName, delegate (TeldaRel.DeAL.PlayCompletedAudioNotice notice) {
                    this.seAudioEvent = null;
                });
            }
        }

        /// <summary>
        /// Plays the bank chosen in Initialize, with an optional SE started alongside it.
        /// </summary>
        public void PlayBgm(string seBankName, string seSoundEventName, Action callback = null)
        {
            base.StartCoroutine(this.PlayBgmRoutine(this.bgmBankName, this.bgmSoundEventName, seBankName, seSoundEventName, callback));
        }

        public void PlayBgm(Action callback = null)
        {
            base.StartCoroutine(this.PlayBgmRoutine(this.bgmBankName, this.bgmSoundEventName, null, null, callback));
        }

        /// <summary>
        /// Since the lost bank differs from the normal bank, this stops the current BGM before
        /// starting the lost music.
        /// </summary>
        public void PlayLostBGM(Action callback = null)
        {
            base.StartCoroutine(this.PlayBgmRoutine(this.lostBgmBankName, "BGM", null, null, callback));
        }

        /// <summary>
        /// Pause, Resume and Stop act only on handles that completion has not cleared; a null
        /// handle is skipped.
        /// </summary>
        public void Pause()
        {
            if (this.bgmAudioEvent != null)
            {
                this.bgmAudioEvent.Pause();
            }
            if (this.seAudioEvent != null)
            {
                this.seAudioEvent.Pause();
            }
        }

        public void Resume()
        {
            if (this.bgmAudioEvent != null)
            {
                this.bgmAudioEvent.Resume();
            }
            if (this.seAudioEvent != null)
            {
                this.seAudioEvent.Resume();
            }
        }

        public void Stop()
        {
            if (this.bgmAudioEvent != null)
            {
                this.bgmAudioEvent.Stop();
            }
            if (this.seAudioEvent != null)
            {
                this.seAudioEvent.Stop();
            }
        }
    }
}
