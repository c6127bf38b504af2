/*
 * Plays battle BGM through a BattleAudioBankManager by deferring each request: Play only records
 * the wanted bank name. UpdatePlayer, called each frame, then retries the fixed "BGM" event until
 * the bank is loaded and the event starts. currentEvent holds the playing event and
 * needPlayBgmBankName the pending request. Both Stop overloads clear both fields, so stopping
 * drops a pending request as well as the current sound.
 */
using Landetix.Model.Battle;

namespace Landetix.GameComponent.Battle
{
    public class BattleBGMPlayer
    {
        private bool forceNoBGM;
        /// <summary>
        /// BGM停止
        /// forceNoBGMをtrueに設定した場合にBGMを停止する。forceNoBGMがfalseの場合は特に何もしない。
        /// このプロパティがtrueの間はPlay(bankName)を呼び出してもBGMは再生されない。
        /// このプロパティがfalseになった場合、Play()が実行されればBGMは再生される。
        /// </summary>
        public bool ForceNoBGM
        {
            get { return forceNoBGM; }
            set
            {
                forceNoBGM = value;
                // Turning the flag on stops playback, and through Stop it also forgets the pending
                // name.
                if (value && IsPlaying())
                {
                    Stop();
                }
            }
        }

        /// <summary>
        /// 初期パラメータからバンク名を決めてBGMを再生する。再生しているBGMのバンク名が同じ場合は
        /// 再度実行しても何も処理は実行されない。
        /// </summary>
        public void Play()
        {
            if (BattleSceneSingletonBase<BattleGameInfo>.Instance != null && 
                BattleSceneSingletonBase<BattleGameInfo>.Instance.initParam != null)
            {
                Play(BattleBGMBankData.GetBankName(
                    BattleSceneSingletonBase<BattleGameInfo>.Instance.initParam));
            }
            else
            {
                Debug.LogError("failed to play battle bgm. because of BattleGameInfo.Instance is null or BattleGameInfo.Instance.initParam is null");
            }
        }

        private string needPlayBgmBankName = string.Empty;
        /// <summary>
        /// Stop clears the pending name, so the new name is stored after the fade-out call; a
        /// different bank fades the old one out over 0.5 while the new one starts on a later
        /// UpdatePlayer.
        /// </summary>
        public void Play(string bankName)
        {
            if (string.IsNullOrEmpty(bankName))
            {
                return;
            }

            // 既に対象のBGMが流れていたら何もしない
            if(currentEvent != null)
            {
                if(currentEvent.BankName == bankName)
                {
                    return;
                }
                else
                {
                    // 0.5秒でBGMをフェードアウトさせる
                    Stop(0.5f);
                }
            }

            // フレーム管理内で再生させる
            needPlayBgmBankName = bankName;
        }

        BattleAudioBankManager bankManager;
        private TeldaRel.DeAL.AudioEvent currentEvent;
        public BattleBGMPlayer(BattleAudioBankManager bankManager)
        {
            this.bankManager = bankManager;
        }
        /// <summary>
        /// Returns true only when the event starts. A bank unknown to the manager is requested with
        /// no callback and gains one reference. A known but still loading bank makes bgm.Play
        /// return null. Either way the false result keeps the request pending for the next frame.
        /// </summary>
        bool PlayBGMInternal(string bankName)
        {
            var bgm = bankManager.GetBank(bankName);
            if (bgm == null)
            {
                bankManager.LoadNewBank(bankName);
                return false;
            }

            TeldaRel.DeAL.AudioEvent evt = bgm.Play("BGM");
            if (evt != null)
            {
                currentEvent = evt;
                return true;
            }
            return false;
        }

        public void UpdatePlayer()
        {
            // While ForceNoBGM is on, a name recorded by Play after the flag was set stays pending
            // and starts once the flag is cleared.
            if (!ForceNoBGM && !string.IsNullOrEmpty(needPlayBgmBankName))
            {
                if (PlayBGMInternal(needPlayBgmBankName))
                {
                    needPlayBgmBankName = string.Empty;
                }
            }
        }

        public bool IsPlaying()
        {
            return currentEvent != null;
        }
        public void LoadBank(string bankName, System.Action onFinish)
        {
            // Adapts a parameterless callback to the manager's per-name callback; the bank name
            // passed back is ignored.
            var finishCallback = new System.Action<string>((x) =>
                {
                    if (onFinish != null)
                    {
                        onFinish();
                    }
                });

            bankManager.LoadNewBank(bankName, finishCallback);
        }

        public void UnloadBank(string bankName)
        {
            bankManager.UnloadBank(bankName);
        }

        public void Stop()
        {
            if(currentEvent != null)
            {
                currentEvent.Stop();
                currentEvent = null;
            }
            needPlayBgmBankName = string.Empty;
        }

        public void Stop(float fadeTime)
        {
            if (currentEvent != null)
            {
                currentEvent.Stop(fadeTime);
                currentEvent = null;
            }
            needPlayBgmBankName = string.Empty;
        }

        public string GetCurrentBGMBankName()
        {
            if (currentEvent != null)
            {
                return currentEvent.BankName;
            }

            return string.Empty;
        }
    }
}
