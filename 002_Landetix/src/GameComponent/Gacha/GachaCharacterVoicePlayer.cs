/*
 * Static registry of the voice banks needed for a gacha result. LoadVoiceBank clears the name
 * list, then loads each character's bank once even when several results share it.
 * IsVoiceBankLoaded is true only when every listed bank reports loaded, and also for an empty
 * list. UnloadVoiceBank unloads the listed banks and clears the list. The clear in LoadVoiceBank
 * does not unload earlier banks.
 */
using System.Collections.Generic;
using TeldaRel.DeAL;
using Landetix.Dao.MutableDao;
using Landetix.GameComponent.Common.Sound;

namespace Landetix.GameComponent.Gacha
{
    public class GachaCharacterVoicePlayer
    {
        static List<string> bankNameList = new List<string>();

        public static void LoadVoiceBank(List<GachaResultDaoEntry> gachaResult)
        {
            bankNameList.Clear();

            foreach (var value in gachaResult)
            {
                string bankName = DeALAudio.Instance.GetVoiceBankName((int)value.CharacterID);
                if (!bankNameList.Contains(bankName))
                {
                    bankNameList.Add(bankName);
                    DeALAudio.Instance.LoadBank(bankName);
                }
            }
        }

        public static bool IsVoiceBankLoaded()
        {
            foreach (var bankName in bankNameList)
            {
                if (!DeALAudio.Instance.IsBankLoaded(bankName))
                {
                    return false;
                }
            }

            return true;
        }

        public static AudioEvent PlayVoice(uint characterID)
        {
            return DeALAudio.Instance.PlayVoice((int)PlayVoiceSituations.GachaCharacterAppear, (int)characterID);
        }

        public static void UnloadVoiceBank()
        {
            foreach (var bankName in bankNameList)
            {
                DeALAudio.Instance.UnloadBank(bankName);
            }

            bankNameList.Clear();
        }
    }
}
