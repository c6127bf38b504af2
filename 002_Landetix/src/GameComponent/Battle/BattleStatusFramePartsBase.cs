/*
 * Base for status frame parts whose widgets change color together, either at once or over time.
 * ColorToRGB starts an iTween ValueTo that calls UpdateColorWidgetsRGB by name on each update;
 * that method hands the color to the subclass's ColorSetToWidgetsRGB and records it as the current
 * color. Only one tween is kept at a time, and a new request destroys the previous one first, so
 * two tweens never overwrite each other.
 */
using UnityEngine;
using Landetix.Library;


namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// ステータス枠パーツの色変化を管理する基底クラス
	/// </summary>
	public abstract class BattleStatusFramePartsBase : GameBehaviour
	{
		public static readonly Color defaultColor = new Color(0.5f, 0.5f, 0.5f);

		/// <summary>
		/// Until the first update this is the zero Color, so the first tween starts from
		/// transparent black.
		/// </summary>
		private Color nowColorRGB;		// 表示されている色
		/// <summary>
		/// The running iTween component, kept so the next color request can destroy it.
		/// </summary>
		private iTween iTweener;

		protected Color NowColorRGB { get { return nowColorRGB; } }


		/// <summary>
		/// 色を初期値(defaultColor)に戻す
		/// </summary>
		public virtual void ResetColorRGB(float time = 0.2f)
		{
			if (iTweener != null)
			{
				Destroy(iTweener);
				iTweener = null;
			}

			// A non-positive time applies the color immediately without a tween.
			if (time <= 0.0f)
			{
				UpdateColorWidgetsRGB(defaultColor);
				return;
			}

			ColorToRGB(defaultColor, time);
		}

		/// <summary>
		/// 色を変化させる
		/// </summary>
		public virtual void ColorToRGB(Color toColorRGB, float time = 0.2f)
		{
			if (iTweener != null)
			{
				Destroy(iTweener);
				iTweener = null;
			}

			if (time <= 0.0f)
			{
				UpdateColorWidgetsRGB(toColorRGB);
				return;
			}

			// Snapshot of the iTween components before ValueTo, so the one it adds can be found
			// afterwards.
			iTween[] existingTweens = GetComponents<iTween>();
			iTween.ValueTo(
				gameObject,
				iTween.Hash(
					"from", nowColorRGB,
					"to", toColorRGB,
					"time", time,
					"easetype", iTween.EaseType.linear,
					"onupdate", "UpdateColorWidgetsRGB"));

			if (iTweener == null)
			{
				foreach (iTween tween in GetComponents<iTween>())
				{
					// A component missing from the snapshot is the one just added by ValueTo.
					if (System.Array.IndexOf(existingTweens, tween) < 0)
					{
						iTweener = tween;
					}
				}
			}
		}

		/// <summary>
		/// Widgetsの色を変更する
		/// </summary>
		private void UpdateColorWidgetsRGB(Color setColorRGB)
		{
			ColorSetToWidgetsRGB(setColorRGB);

			nowColorRGB = setColorRGB;
		}

		/// <summary>
		/// 子クラスごとに独自のWidgetsをもつので、継承先で個別に分けてもらう
		/// </summary>
		protected abstract void ColorSetToWidgetsRGB(Color setColorRGB);

		/// <summary>
		/// 引数で指定されたWidgetの色を書き換える
		/// </summary>
		protected static void SetWidgetColorRGB(UIWidget widget, Color setColorRGB)
		{
			Color frontSetColorRGB = setColorRGB;
			// Only RGB changes; each widget keeps its own alpha.
			frontSetColorRGB.a = widget.alpha;
			widget.color = frontSetColorRGB;
		}
	}
}
