/*
 * Animates a UILabel's number. SetValue and SetMaxValue store the target and either show it at
 * once or start a count, and Update advances that count each frame until the capped target is
 * reached.
 */
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	/// <summary>
	/// A number label that counts up or down to a new value over Duration seconds. Value is the
	/// number shown now; a max value, when set, caps what is shown.
	/// </summary>
	[RequireComponent(typeof(UILabel))]
	public class CountupUILabel : GameBehaviour
	{
		[SerializeField]
		private float duration = 0.5f;

		[SerializeField]
		private string format = "0";

		private double startValue;
		private double targetValue;
		private double? maxValue;
		private float elapsed;
		private bool counting;

		public double Value { get; private set; }

		public float Duration
		{
			get { return duration; }
			set { duration = value; }
		}

		public void SetValue(double value, bool animation = true)
		{
			targetValue = value;
			if (!animation || duration <= 0f)
			{
				counting = false;
				Show(Cap(value));
				return;
			}
			// The count starts from the number shown now, so a target set mid-count carries on
			// from there instead of jumping.
			startValue = Value;
			elapsed = 0f;
			counting = true;
		}

		public void SetValueWithoutAnimation(double value)
		{
			SetValue(value, false);
		}

		public void SetMaxValue(double max, bool animation = true)
		{
			maxValue = max;
			// Applies the stored target again so the new cap takes effect. It counts from the
			// shown value unless animation is false.
			SetValue(targetValue, animation);
		}

		private void Update()
		{
			if (!counting)
			{
				return;
			}
			elapsed += Time.deltaTime;
			float rate = Mathf.Clamp01(elapsed / duration);
			double target = Cap(targetValue);
			// The shown number moves linearly toward the capped target. From 100 toward 200 with
			// duration 0.5, after 0.25 s rate is 0.5 and 150 shows. At rate 1 the exact target
			// shows.
			Show(rate >= 1f ? target : startValue + (target - startValue) * rate);
			counting = rate < 1f;
		}

		private double Cap(double value)
		{
			return maxValue.HasValue && value > maxValue.Value ? maxValue.Value : value;
		}

		private void Show(double value)
		{
			Value = value;
			UILabel label = GetComponent<UILabel>();
			if (label != null)
			{
				label.text = value.ToString(format);
			}
		}
	}
}
