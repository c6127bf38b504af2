/*
 * Drives an exp gauge and a remaining-exp label, either setting them at once or animating them
 * over animationDuration seconds with a coroutine that updates them each frame. SetExp keeps the
 * last level so that it can choose where the gauge starts: at its current value for the same
 * level, at 0 after a level up, and at 1 after a level down. SetExpDiff keeps the last shown
 * difference so that the next animated label counts from it. Starting an animation of either kind
 * first stops the running one of that kind.
 */
namespace Landetix.GameComponent.Character.Controller {
  using System.Collections;
  using UnityEngine;

  /// キャラクターステータスの経験値を制御するコントローラ
  public class CharacterStatusExpController : GameBehaviour {
    /// <summary>
    /// Where an animated gauge starts: its current value, empty, or full.
    /// </summary>
    public enum FromValueType {
      Current,
      Zero,
      One
    }

    [SerializeField]
    private UILabel expDiffLabel;

    [SerializeField]
    private UIProgressBar expGauge;

    [SerializeField]
    private float animationDuration = 0.5f;

    /// <summary>
    /// Starts at 0, so the first SetExp with a level above 0 animates the gauge up from empty.
    /// </summary>
    private uint lastLevel;

    private uint lastExpDiff;

    private IEnumerator animationRoutine;

    private IEnumerator labelAnimationRoutine;

    /// キャラクターの経験値を、アニメーション付きで更新する
    public void SetExp(uint level, uint requiredExpOfLevel, uint currentExpOfLevel) {
      // Converts to float before dividing, e.g. 30 of 120 gives 0.25. UpdateExpGauge calls this
      // only with a nonzero required value.
      var floatRequiredExpOfLevel = (float)requiredExpOfLevel;
      var floatCurrentExpOfLevel = (float)currentExpOfLevel;
      if (lastLevel == level) {
        SetExpGaugeValue(floatCurrentExpOfLevel / floatRequiredExpOfLevel, true);
      } else if (lastLevel < level) {
        SetExpGaugeValue(floatCurrentExpOfLevel / floatRequiredExpOfLevel, true,
          FromValueType.Zero);
      } else {
        SetExpGaugeValue(floatCurrentExpOfLevel / floatRequiredExpOfLevel, true,
          FromValueType.One);
      }
      lastLevel = level;
    }

    /// 経験値ゲージを更新する
    public void SetExpGaugeValue(float toValue, bool animation,
      FromValueType fromValueType = FromValueType.Current) {
      // Stops any running gauge animation so that it does not keep writing expGauge.value over the
      // new target.
      if (animationRoutine != null) {
        StopCoroutine(animationRoutine);
      }
      if (animation) {
        // For example, a level up with a target of 0.25 animates from 0 to 0.25, while
        // FromValueType.Current continues from wherever the gauge is now.
        var fromValue = fromValueType == FromValueType.Current ? expGauge.value
          : fromValueType == FromValueType.Zero ? 0 : 1;
        animationRoutine = GetAnimationRoutine(animationDuration, fromValue, toValue);
        StartCoroutine(animationRoutine);
      } else {
        expGauge.value = toValue;
      }
    }

    public void SetExpDiff(uint? expDiffForCurrentLevel, uint? expForCurrentLevel, uint expAdded, bool animation) {
      if (labelAnimationRoutine != null) {
        StopCoroutine(labelAnimationRoutine);
      }
      // A missing value blanks the label, and a required value of 0 shows the localized "max"
      // text. In both cases lastExpDiff keeps its previous value.
      if (!expDiffForCurrentLevel.HasValue || !expForCurrentLevel.HasValue) {
        expDiffLabel.text = string.Empty;
      } else if (expDiffForCurrentLevel.Value == 0) {
        expDiffLabel.text =
          TeldaRel.Localize.Text.Get("max");
      } else {
        // The remaining exp: 120 required with 30 gained gives 90. An animated label counts from
        // lastExpDiff to this value, and a nonzero expAdded selects the "greater" text key instead
        // of the "normal" one.
        var diff = expDiffForCurrentLevel.Value - expForCurrentLevel.Value;
        if (animation) {
          labelAnimationRoutine = GetLabelAnimationRoutine(animationDuration, lastExpDiff,
            diff, expAdded);
          StartCoroutine(labelAnimationRoutine);
        } else {
          expDiffLabel.text = TeldaRel.Localize.Text.Get(expAdded == 0
            ? "character_status.exp_diff.normal"
            : "character_status.exp_diff.greater",
            expDiffForCurrentLevel.Value - expForCurrentLevel.Value);
        }
        lastExpDiff = diff;
      }
    }

    /// <summary>
    /// Moves linearly from fromValue to toValue by the Time.time elapsed since the start; for
    /// example, 0.2 to 0.8 over 0.5 s gives 0.5 after 0.25 s. The value is clamped at the target,
    /// and the routine ends on the frame it gets there, on the first frame if the two values are
    /// equal.
    /// </summary>
    private IEnumerator GetAnimationRoutine(float animationDuration, float fromValue, float toValue) {
      var startTime = Time.time;
      var unit = toValue - fromValue;
      var value = fromValue;
      var finished = false;
      while (true) {
        value = fromValue + unit * (Time.time - startTime) / animationDuration;
        if (fromValue <= toValue) {
          if (toValue <= value) {
            value = toValue;
            finished = true;
          }
        } else {
          if (value < toValue) {
            value = toValue;
            finished = true;
          }
        }
        expGauge.value = value;

        if (finished) {
          break;
        }
        yield return null;
      }
      yield break;
    }

    private IEnumerator GetLabelAnimationRoutine(float animationDuration, uint fromValue, uint toValue, uint expAdded) {
      var startTime = Time.time;
      // The uint difference is cast to int, so a fall (e.g. 100 to 40) becomes -60. Each frame's
      // value is truncated to an int: at half the duration, 100 + (-60 × 0.5) = 70. It is then
      // clamped at the target and written into the localized text.
      var unit = (int)(toValue - fromValue);
      var value = (int)fromValue;
      var finished = false;
      while (true) {
        value = (int)((int)fromValue + unit * (Time.time - startTime) / animationDuration);

        if (fromValue <= toValue) {
          if (toValue <= value) {
            value = (int)toValue;
            finished = true;
          }
        } else {
          if (value < toValue) {
            value = (int)toValue;
            finished = true;
          }
        }

        expDiffLabel.text = TeldaRel.Localize.Text.Get(expAdded == 0
          ? "character_status.exp_diff.normal"
          : "character_status.exp_diff.greater",
          value);

        if (finished) {
          break;
        }
        yield return null;
      }

      yield break;
    }
  }
}
