/*
 * Shows a loading tip chosen by date. Initialize hides the object, fetches the tips master from
 * the shared heap and fills the label once; Open later shows the object and plays its Show
 * animation. The tip is a date-specific entry when one exists for today's month and day, otherwise
 * a general entry rotated by day of the year.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using UnityEngine;

namespace Landetix.GameComponent.Common.UI {
    public class LoadingIndicatorTips : GameBehaviour
    {
        LoadingTipsMaster loadingTipsMasterDao;
        [SerializeField]
        UILabel tipsText;
        
        public void Initialize()
        {
            gameObject.SetActive(false);
            
            // The heap lookup key is the full type name string of LoadingTipsMaster.
            this.loadingTipsMasterDao = (LoadingTipsMaster)TeldaRel.Transaction.HeapManager.Get(typeof(LoadingTipsMaster).ToString());
            this.tipsText.text = this.GetText();
        }
        
        public void Open()
        {
            this.gameObject.SetActive(true);
            StartCoroutine(this.OpenAnimationEnumerator());
        }
        
        private IEnumerator OpenAnimationEnumerator()
        {
            // Waits one frame after activation before playing Show.
            yield return null;
            this.GetComponent<Animation>().Play("Show");
            while(this.GetComponent<Animation>().IsPlaying("Show")) yield return null;
        }
        
        private string GetText()
        {
            var entry = GetLoadingTipsMasterEntry(this.loadingTipsMasterDao, DateUtil.UnixTimeAsSecs());
            return entry.Text;
        }
        
        public static LoadingTipsMasterEntry GetLoadingTipsMasterEntry(LoadingTipsMaster dao, long unixTime)
        {
            var localTime = DateUtil.UnixTimeToLocalDateTime(unixTime);
            
            // A month-and-day match takes priority, and only its first entry is used.
            List<LoadingTipsMasterEntry> entryList = dao.FindByMonthAndDay((uint)localTime.Month, (uint)localTime.Day);
            if (entryList.Count > 0) return entryList[0];
            
            entryList = dao.FindGeneralText();
            var length = entryList.Count;
            // With no date match and no general entries, this throws instead of returning a tip.
            if (length == 0) throw new Exception("there is no general text on LoadingTipsMaster");
            
            int dayOfYear = localTime.DayOfYear;
            Debug.Log(localTime);
            Debug.Log("dayOfYear:" + dayOfYear);
            // Day-of-year modulo the count gives a one-based position, with 0 mapped to the last
            // entry: with 5 general tips, day 12 gives index 1 and day 15 gives index 4.
            int remain = dayOfYear % length;
            Debug.Log("remain:" + remain);
            if (remain == 0)
            {
                return entryList[length - 1];
            }
            else
            {
                return entryList[remain - 1];
            }
        }
    }
}
