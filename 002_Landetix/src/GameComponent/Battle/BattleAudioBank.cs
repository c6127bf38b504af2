/*
 * Wraps one DeAL audio bank for battle use and tracks its load in two fields: loadingBankName is
 * set while the LoadBank coroutine runs, and currentBank is set once the bank reaches Loaded.
 * BankName, IsLoading and IsAvailable all read from these two fields. Requests for the same name
 * during a load are queued on a multicast delegate and called once when the load ends, whether it
 * succeeds or fails. UnloadBank clears the queue and the loading name, so a LoadBank still in
 * flight finishes without keeping the bank. RefCount is only stored here; BattleAudioBankManager
 * raises and lowers it.
 */
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.Battle
{
    /// <summary>
    /// Battle内から使用するAudioBank管理クラス
    /// </summary>
    public class BattleAudioBank
    {
        /// <summary>
        /// Set only after a successful load and cleared by UnloadBank; null means no bank is held,
        /// because none was requested, loading is still running, or loading failed or was
        /// cancelled.
        /// </summary>
        private TeldaRel.DeAL.AudioBank currentBank;
        private int refCount;
        public int RefCount { get { return refCount; } set { refCount = value; } }

        /// <summary>
        /// While a load runs, the requested name is reported, so lookups by name such as
        /// BattleAudioBankManager.GetBank already find this instance; after a failed or cancelled
        /// load both fields are null and the name is empty.
        /// </summary>
        public string BankName
        {
            get
            {
                if (currentBank == null)
                {
                    if (loadingBankName != null)
                    {
                        return loadingBankName;
                    }
                    else
                    {
                        return string.Empty;
                    }
                }
                return currentBank.BankName;
            }
        }

        /// <summary>
        /// バンクのロードが完了した時にコールバックするコールバック登録
        /// </summary>
        public void AddFinishCallback(System.Action<string> callback)
        {
            if (callback != null)
            {
                // A multicast delegate: adding the same callback twice makes it run twice.
                finishCallbacks += callback;
            }
        }

        /// <summary>
        /// バンクのロードが完了した時にコールバックするコールバック登録解除
        /// </summary>
        public void RemoveFinishCallback(System.Action<string> callback)
        {
            if (callback != null)
            {
                finishCallbacks -= callback;
            }
        }

        private void ClearCallbacks()
        {
            finishCallbacks = null;
        }

        /// <summary>
        /// バンクのロードが完了した時にコールバックするコールバックをコールさせて登録を削除
        /// </summary>
        private void CallFinishCallbacks(string bankName)
        {
            // Invokes every queued callback and then drops them all, so each registration fires at
            // most once per load.
            if (finishCallbacks != null)
            {
                finishCallbacks(bankName);
            }
            ClearCallbacks();
        }



        /// <summary>
        /// サウンドのロード
        /// </summary>
        private string loadingBankName;
        private System.Action<string> finishCallbacks;
        /// <summary>
        /// Coroutine; every path calls finishCallbak with the requested name, except a load
        /// cancelled by UnloadBank, which has already cleared the queue.
        /// </summary>
        public IEnumerator LoadBank(string bankName, System.Action<string> finishCallbak)
        {
            // Empty names call back at once and change no state, so a list of names may contain
            // blanks.
            if(string.IsNullOrEmpty(bankName))
            {
                if (finishCallbak != null)
                {
                    finishCallbak(bankName);
                }
                yield break;
            }

            if (currentBank != null)
            {
                // A different name only logs and calls back, then returns without loading anything.
                if (currentBank.BankName != bankName)
                {
                    Debug.LogError(string.Format("this BattleAudioBank is used. loading bank[{0}] is skip", bankName));
                }
                if (finishCallbak != null)
                {
                    finishCallbak(bankName);
                }
                yield break;
            }

            // A second request for the name already loading joins the queue instead of starting
            // another load; a different name is refused but still called back.
            if (loadingBankName != null)
            {
                if (loadingBankName != bankName)
                {
                    Debug.LogError(string.Format("this BattleAudioBank is used. loading bank[{0}] is skip", bankName));
                    if (finishCallbak != null)
                    {
                        finishCallbak(bankName);
                    }
                }
                else
                {
                    AddFinishCallback(finishCallbak);
                }
                yield break;
            }

            // バンク更新
            loadingBankName = bankName;

            var dealAudioBank = TeldaRel.DeAL.AudioControlManager.AudioProject.GetBank(bankName);
            // A bank on its way out is waited on until its status settles, then fetched again, so
            // the rest of the method works on whatever the project holds after that change.
            if (dealAudioBank != null && dealAudioBank.Status == TeldaRel.DeAL.AudioPartStatus.WillBeRemoved)
            {
                while (!dealAudioBank.IsEternalStatus)
                {
                    yield return null;
                }
                dealAudioBank = TeldaRel.DeAL.AudioControlManager.AudioProject.GetBank(bankName);
            }

            // Failure clears the loading name first, so the callbacks run with IsLoading false and
            // BankName empty.
            if (dealAudioBank == null)
            {
                Debug.LogError(string.Format("faild to get AudioBank. bankName [{0}]", bankName));
                loadingBankName = null;
                AddFinishCallback(finishCallbak);
                CallFinishCallbacks(bankName);
                yield break;
            }

            // Polls once per frame with no timeout; the coroutine runs until DeAL reports Loaded.
            while (dealAudioBank.Status != TeldaRel.DeAL.AudioPartStatus.Loaded)
            {
                yield return null;
            }

            // A null name here means UnloadBank ran during the wait; the loaded bank is then not
            // kept and no callback fires.
            if (loadingBankName != null)
            {
                currentBank = dealAudioBank;
                loadingBankName = null;
                AddFinishCallback(finishCallbak);
                CallFinishCallbacks(bankName);
                Debug.Log("BattleAudioBank bank is loaded : " + bankName);
            }
            else
            {
                Debug.Log("BattleAudioBank bank loading is canceled");
            }
        }

        /// <summary>
        /// サウンドのバンクを開放する
        /// </summary>
        public void UnloadBank()
        {
            ClearCallbacks();
            loadingBankName = null;
            if (currentBank != null)
            {
                currentBank.Unload();
                currentBank = null;
            }
        }

        /// <summary>
        /// サウンドのバンクが読み込み中
        /// </summary>
        public bool IsLoading()
        {
            return loadingBankName != null;
        }

        /// <summary>
        /// サウンドのバンクが読み込み完了している
        /// </summary>
        public bool IsAvailable()
        {
            if(currentBank == null)
            {
                return false;
            }

            return currentBank.IsAvailable;
        }

        /// <summary>
        /// 音を再生する
        /// </summary>
        /// <param name="eventName">事前に登録したイベント名</param>
        /// <param name="fadeTime">フェードインの時間</param>
        public TeldaRel.DeAL.AudioEvent Play(string eventName, float fadeTime = 0.0f)
        {
            // Returns null rather than queueing when the bank is not ready, so callers such as
            // BattleBGMPlayer retry on a later frame.
            if(IsAvailable() == false)
            {
                return null;
            }

            TeldaRel.DeAL.AudioEvent evt = currentBank.PlayEvent(eventName, fadeTime);
            Debug.Log(string.Format("[BattleAudioBank] TeldaRel.DeAL.AudioBank.PlayEvent(). bankName:{0}, eventName:{1}"
                , currentBank.BankName, eventName));
            return evt;
        }
    }

}
