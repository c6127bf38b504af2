/*
 * Shows a one-line system message banner anchored to a target object, then plays a sound, a sprite
 * animation and a text fade-in, or fades the banner out. Each public Initialize overload only
 * chooses how the vertical position is set up; the private Initialize stores the text, hides the
 * label, anchors the widget and then runs that position setup. Show and Hide each start a
 * coroutine that waits for its tweens before invoking the optional callback. ExecutePostProcess
 * destroys the banner.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using TeldaRel;

namespace Landetix.GameComponent.Common.UI {

  using Sound;
  using Landetix.GameComponent.Common;
  using UnityEngine;

  [RequireComponent(typeof(SpriteAnimationController))]
  [RequireComponent(typeof(UISprite))]
  public class SystemMessageController : GameBehaviour {

    [SerializeField]
    private UILabel textLabel = null;


    private GameObject anchorTarget = null;
    private UIWidget widget = null;
    /// <summary>
    /// Banner height in pixels; SetupPosition uses half of it as the margin around the vertical
    /// offset.
    /// </summary>
    private int height = 78;
    private string text = null;
    private SpriteAnimationController spriteAnimationController = null;

    public enum PositionType {
      Bottom,
      Top,
      Middle,
    }

    void Start() {
    }

    void Update() {
    }

    public void Initialize(GameObject anchorTarget, string text, string position) {
      // Position setup is passed as a delegate so it runs only after the widget has been fetched
      // and anchored.
      Initialize(anchorTarget, text, () => SetupPosition(GetPositionTypeByString(position)));
    }

    public void Initialize(GameObject anchorTarget, string text, PositionType positionType) {
      Initialize(anchorTarget, text, () => SetupPosition(positionType));
    }

    public void Initialize(GameObject anchorTarget, string text, PositionType positionType, int verticalOffset) {
      Initialize(anchorTarget, text, () => SetupPosition(positionType, verticalOffset));
    }

    private void Initialize(GameObject anchorTarget, string text, Action setupPosition) {
      this.text = text;
      textLabel.text = this.text;
      // A zero-duration tween to alpha 0 makes the text invisible at once, so the fade in Show
      // starts from transparent.
      var tween = TweenAlpha.Begin(textLabel.gameObject, 0, 0);
      this.anchorTarget = anchorTarget;
      widget = GetComponent<UIWidget>();
      spriteAnimationController = GetComponent<SpriteAnimationController>();
      // The widget must be anchored and anchorTarget stored before setupPosition runs, because
      // SetupPosition reads both.
      widget.SetAnchor(anchorTarget);
      setupPosition();
    }

    /// <summary>
    /// Matching is exact and case-sensitive; any other value, including null, falls back to Bottom.
    /// </summary>
    private PositionType GetPositionTypeByString(string position) {
      switch (position) {
        case "bottom":
          return PositionType.Bottom;
        case "top":
          return PositionType.Top;
        case "middle":
          return PositionType.Middle;
        default:
          return PositionType.Bottom;
      }
    }

    /// <summary>
    /// Default offsets: 144 pixels up from the bottom edge, 144 down from the top edge, or centred.
    /// </summary>
    private void SetupPosition(PositionType positionType) {
      switch (positionType) {
        case PositionType.Bottom:
          SetupPosition(positionType, 144);
          break;
        case PositionType.Top:
          SetupPosition(positionType, -144);
          break;
        case PositionType.Middle:
          SetupPosition(positionType, 0);
          break;
        default:
          SetupPosition(positionType, 144);
          break;
      }
    }

    private void SetupPosition(PositionType positionType, int verticalOffset) {
      float anchorPositionRatio = 0f;
      switch (positionType) {
        case PositionType.Bottom:
          anchorPositionRatio = 0f;
          break;
        case PositionType.Top:
          anchorPositionRatio = 1f;
          break;
        case PositionType.Middle:
          anchorPositionRatio = 0.5f;
          break;
        default:
          anchorPositionRatio = 0f;
          break;
      }
      // The banner is centred on the offset: for Bottom with offset 144 and height 78, the bottom
      // anchor sits at 105 and the top at 183 above the target's bottom edge.
      float margin = (float)height * 0.5f;
      widget.bottomAnchor.target = anchorTarget.transform;
      widget.topAnchor.target = anchorTarget.transform;
      widget.bottomAnchor.Set(anchorPositionRatio, verticalOffset - margin);
      widget.topAnchor.Set(anchorPositionRatio, verticalOffset + margin);
      // Horizontally the banner stretches across the target with a 1-pixel inset on each side.
      widget.leftAnchor.Set(0f, 1);
      widget.rightAnchor.Set(1f, -1);
      widget.ResetAnchors();
      widget.UpdateAnchors();
    }

    public void Show() {
      StartCoroutine(GetShowEnumerator());
    }

    public void Show(Action callback) {
      StartCoroutine(GetShowEnumerator(callback));
    }

    private IEnumerator GetShowEnumerator(Action callback = null) {

      var soundManager = Singleton<DeALAudio>.Instance;
      soundManager.Play("CommonTextSE", "ViewTutorialText", null);
      // The sprite animation is drained inside this coroutine, so the text fade starts only after
      // it has finished.
      var systemDialogShowEnumerator = spriteAnimationController.GetPlayEnumerator();
      while (systemDialogShowEnumerator.MoveNext()) { yield return systemDialogShowEnumerator.Current; }
      int waitCount = 0;
      int waitedCount = 0;
      // The counters let the loop below wait until the tween's finish callback has fired; adding
      // more tweens would mean incrementing waitCount once per tween.
      var tween = TweenAlpha.Begin(textLabel.gameObject, 0.3f, 1);
      waitCount++;
      tween.AddOnFinished(() => {
        waitedCount += 1;
      });
      while (waitCount > waitedCount) { yield return null; }
      if (callback != null) {
        callback();
      }
      yield return null;
    }

    public void Hide() {
      StartCoroutine(GetHideEnumerator());
    }

    public void Hide(Action callback) {
      StartCoroutine(GetHideEnumerator(callback));
    }

    private IEnumerator GetHideEnumerator(Action callback = null) {
      int waitCount = 0;
      int waitedCount = 0;
      // Unlike Show, this fades the whole banner object, not just the label.
      var tween = TweenAlpha.Begin(gameObject, 0.3f, 0);
      waitCount++;
      tween.AddOnFinished(() => {
        waitedCount += 1;
      });
      while (waitCount > waitedCount) { yield return null; }
      if (callback != null) {
        callback();
      }
      yield return null;
    }

    public void ExecutePostProcess() {
      // Destroying the object also stops any running Show or Hide coroutine, so a callback still
      // pending would not run.
      Destroy(gameObject);
    }
  }
}
