using UnityEngine;
using System.Collections.Generic;
using System;

namespace Landetix.GameComponent.Battle
{
    /// <summary>
    /// Battle内から使用するAudioBank管理クラスのマネージャ
    /// </summary>
    public class BattleAudioBankManager : GameBehaviour
    {
        /// <summary>
        /// バンク保持
        /// </summary>
        private List<BattleAudioBank> banks = new List<BattleAudioBank>();

        /// <summary>
        /// Battleで使用するバンクをロードする文を発行する。
        /// バンクをロードする処理の完了Callbackでfinishcallbackを実施させる
        /// </summary>
        /// <param name="bankNames">バンク名</param>
        /// <param name="finishCallback">全てのバンクのロードが完了した時に呼ばれる</param>
        public void LoadBank(List<string> bankNames, System.Action finishCallback)
        {
            // A copy is taken so removals don't disturb the loop over bankNames. Each callback
            // removes one occurrence of its name.
            var waitLoadBankNames = new List<string>(bankNames);
            System.Action<string> loadFinishCallback = (_bankName) =>
                {
                    waitLoadBankNames.Remove(_bankName);
                    // A list holding only empty names finishes right away, because those call
                    // back synchronously.
                    if (waitLoadBankNames.Count == 0 && finishCallback != null)
                    {
                        finishCallback();
                    }
                };

            // An empty list has no load to call back, so it finishes at once.
            if (bankNames.Count == 0)
            {
                loadFinishCallback(string.Empty);
            }

            foreach (var bankName in bankNames)
            {
                LoadNewBank(bankName, loadFinishCallback);
            }
        }

        /// <summary>
        /// バンクを指定してバンクを読み込む
        /// </summary>
        /// <param name="bankName">バンク名</param>
        /// <param name="finishCallback">ロードしたバンクの名前が引数に入っている</param>
        public void LoadNewBank(string bankName, System.Action<string> finishCallback = null)
        {
            if (string.IsNullOrEmpty(bankName))
            {
                if (finishCallback != null)
                {
                    finishCallback(bankName);
                }
                return;
            }

            // The match also finds a bank still loading under its pending name, so a second
            // request shares it and increments RefCount instead of loading again.
            var currentBank = banks.Find(x => x.BankName == bankName);
            if (currentBank != null)
            {
                if (currentBank.IsAvailable())
                {
                    if (finishCallback != null)
                    {
                        finishCallback(bankName);
                    }
                }
                else
                {
                    currentBank.AddFinishCallback(finishCallback);
                }

                currentBank.RefCount += 1;
                return;
            }

            var sound = new BattleAudioBank();
            sound.RefCount += 1;
            // RefCount starts at 1 for the first requester. The coroutine runs on this manager, so
            // it stops if the manager is disabled or destroyed.
            StartCoroutine(sound.LoadBank(bankName, finishCallback));
            banks.Add(sound);
        }

        /// <summary>
        /// Battleで使用しているバンクのロードが完了しているかどうか
        /// </summary>
        public bool IsAllAvailable()
        {
            // True when there are no banks at all.
            bool isAllAvailable = true;
            foreach (var sound in banks)
            {
                if (sound.IsAvailable() == false)
                {
                    isAllAvailable = false;
                    break;
                }
            }

            return isAllAvailable;
        }

        /// <summary>
        /// Battleで使用していたバンク全てを開放する
        /// </summary>
        public void Unload()
        {
            // Unloads everything regardless of RefCount.
            banks.ForEach(x => x.UnloadBank());
            banks.Clear();
        }

        /// <summary>
        /// Battleで指定したバンクを開放する
        /// </summary>
        public void UnloadBank(string bankName)
        {
            if(string.IsNullOrEmpty(bankName))
            {
                return;
            }

            var bank = GetBank(bankName);
            if (bank != null)
            {
                bank.RefCount -= 1;
                // Each LoadNewBank must be balanced by one UnloadBank. For example, two loads
                // followed by one unload keep the bank in place.
                if (bank.RefCount <= 0)
                {
                    bank.UnloadBank();
                    banks.Remove(bank);
                }
            }
        }

        /// <summary>
        /// Battleで使用しているバンクを取得する
        /// </summary>
        public BattleAudioBank GetBank(string bankName)
        {
            return banks.Find(x => x.BankName == bankName);
        }
    }
}
