/*
 * Logs each child's local x and negated y, tab separated, one line per child, undoing the y flip
 * applied to area positions so the output matches their stored form.
 */
using UnityEngine;

namespace Landetix.GameComponent.AdventCalendar.Map
{
    /// <summary>
    /// アドベントカレンダーマップオブジェクトの座標をエディターで出力するための奴
    /// </summary>
    public class AdventCalendarMapPositionDumper : GameBehaviour
    {
        /// <summary>
        /// 子オブジェクトの座標をログに出力する
        /// </summary>
        public void OnDump()
        {
			string dump = string.Empty;
			int childCount = this.transform.childCount;
			for (int i = 0; i < childCount; i ++ )
			{
				Vector3 pos = this.transform.GetChild(i).transform.localPosition;
				dump += pos.x + "\t" + (-1) * pos.y + "\n";
			}
			Debug.Log(dump);
        }
    }
}
