/*
 * Fills a fixed row of labels with the unit strings from CityUITools.FormattedTimeStrings, aligned
 * to the right: the last string goes into the last label, and unused leading labels are cleared.
 */
using System;
using System.Linq;
using UnityEngine;


namespace Landetix.GameComponent.City
{
  /// <summary>
  /// 時間を表示するUILabelの制御をおこなうコンポーネントじゃ
  /// </summary>
  public class TimeLabels : GameBehaviour
  {
    /// <summary>
    /// 時間ラベルの配列じゃよ
    /// </summary>
    [SerializeField]
    protected UILabel[] labels;
    
    /// <summary>
    /// ラベルをセットするじゃ
    /// </summary>
    /// <param name="span">始点に対してどれぐらいの時間経っているか。0で長さ0の秒を指定するイメージ</param>
    /// <param name="showZero">0secのときに表示するかどうか</param>
    public virtual void SetTime(TimeSpan span, bool showZero = false)
    {
      var times = CityUITools.FormattedTimeStrings( span, showZero );     // スパンから単位部分（時：分：秒）を配列にして取得
      var iterations = 1;

      for (int i = labels.Length - 1; i >= 0; i--) {
        // Example: with 3 labels and the strings ["5","30"], label 2 gets "30", label 1 gets "5"
        // and label 0 is emptied. If there are more strings than labels, the leading strings are
        // dropped.
        if ( i >= labels.Length - times.Count ) {
          labels[i].text = times[times.Count - iterations];

          iterations++;
        } else {
          labels[i].text = string.Empty;
        }
      }

    }

  }

}
