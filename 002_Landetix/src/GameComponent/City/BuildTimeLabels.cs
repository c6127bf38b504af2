/*
 * Places each unit label next to its numeric label after the base class sets the time, and
 * prefixes a space to each non-empty number. Labels are handled in pairs: even index is the
 * number, odd index is its unit.
 */
using System;
using UnityEngine;

namespace Landetix.GameComponent.City
{
	/** 建築時間表示に特化した既存クラス。 */
	public class BuildTimeLabels: TimeLabels
    {
      /** Overrides
       SetTime メソッド。
       時間の単位を表す 「時間」「分」「秒」のラベルはボタン内部でボタンの上下両方に重なってしまう。
       そのため、位置を正しく修正する。
       */
    	public override void SetTime( TimeSpan span, bool showZero = false )
      {
      	base.SetTime( span, showZero );

	      for ( int i = 0; i < labels.Length; i += 2 )
        {
	        Vector3 pos = labels[i + 1].gameObject.transform.localPosition;
          // Centres the unit from both widths plus the anchor offset; widths 40 and 30 with offset
          // 4 give x = 37.
          pos.x = (
            labels[i].width +
            labels[i].rightAnchor.absolute +
            labels[i + 1].width
          ) / 2;
	        labels[i + 1].gameObject.transform.localPosition = pos;

          if ( !string.IsNullOrEmpty( labels[i].text ) )
          {
            labels[i].text = " " + labels[i].text;
            labels[i + 1].text = labels[i + 1].text + string.Empty;
          }
	      }

      	// 「時間」の数値が空になった場合も、「時間」の表示を指定しておくことが必要。
        // 指定しておかない場合、「分」「秒」の位置を高い位置になってしまう。
        if ( string.IsNullOrEmpty( labels[0].text ) )
        {
            // Moves the label to y = -2 whatever its current height; from y = 10 it moves down by
            // 12.
            labels[3].gameObject.transform.localPosition -= Vector3.up * (labels[3].gameObject.transform.localPosition.y + 2);
        }
	    }
    }
}
