/*
 * Cycles a label through a list of texts by chaining two animation clips through events:
 * showingAnimation holds a text, switchingAnimation played backwards hides it, and played forwards
 * reveals the next. Each clip event advances an internal state machine (Waiting → Waited → ToHide
 * → Hidden → ToShow → Shown → Waiting), wrapping back to the first text after the last. With one
 * text the label just stays Shown. GetTimingInfo and SetTimingInfo copy the state, index and clip
 * position, so one label can be put at the same point in its cycle as another.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Landetix.GameComponent.Common.UI {

  [RequireComponent(typeof(UILabel))]
  [RequireComponent(typeof(Animation))]
  public class UISwitchingLabel : GameBehaviour {

    [SerializeField]
    private AnimationClip switchingAnimation;
    [SerializeField]
    private AnimationClip showingAnimation;

    /// <summary>
    /// Maps each state to the clip that runs in it; an empty string means no clip is playing in
    /// that state.
    /// </summary>
    private IDictionary<byte, string> stateAnimationMap;
    private int showingIndex;
    private State state;
    private IList<SwitchingText> texts;
    private bool stopped;

    public UILabel Label {
      get;
      private set;
    }

    public IList<SwitchingText> Texts {
      get { return this.texts; }
      set {
        // Only a new list reference restarts the cycle; changing items of the current list does
        // not, and UpdateContent has to be called to refresh the text.
        if (this.texts != value) {
          this.texts = value;
          this.ResetAnimation();
        }
      }
    }

    public bool Stopped {
      get { return this.stopped; }
      set {
        if (this.stopped != value) {
          this.stopped = value;
          if (this.stopped) {
            this.StopAnimation();
          } else {
            this.StartAnimation();
          }
        }
      }
    }

    private void Awake() {
      this.Label = gameObject.GetComponent<UILabel>();
      if (this.switchingAnimation == null) {
        throw new Exception("switching animation is requred!");
      }
      if (this.showingAnimation == null) {
        throw new Exception("showing animation is requred!");
      }
      // The switching clip fires Hided at its start and Showed at its end, so it reports both ends
      // whichever way it is played; the handlers' state checks ignore whichever event does not
      // apply.
      this.switchingAnimation.AddEvent(new AnimationEvent() {
        time = 0f,
        functionName = "Hided",
      });
      this.switchingAnimation.AddEvent(new AnimationEvent() {
        time = this.switchingAnimation.length,
        functionName = "Showed",
      });
      this.switchingAnimation.wrapMode = WrapMode.Once;
      this.GetComponent<Animation>().AddClip(this.switchingAnimation, "switchingAnimation");
      this.showingAnimation.AddEvent(new AnimationEvent() {
        time = this.showingAnimation.length,
        functionName = "ShownAndWaited",
      });
      this.showingAnimation.wrapMode = WrapMode.Once;
      this.GetComponent<Animation>().AddClip(this.showingAnimation, "showingAnimation");
      this.stateAnimationMap = new Dictionary<byte, string>() {
        { (byte)State.None, string.Empty},
        { (byte)State.ToShow, "switchingAnimation"},
        { (byte)State.Shown, string.Empty},
        { (byte)State.Waiting, "showingAnimation"},
        { (byte)State.Waited, string.Empty},
        { (byte)State.ToHide, "switchingAnimation"},
        { (byte)State.Hidden, string.Empty},
      };
    }

    private void Update() {
      // The label is marked changed every frame except in the steady Shown state while running.
      if (this.Stopped || this.state != State.Shown) {
        this.Label.MarkAsChanged();
      }
    }

    public void ResetAnimation() {
      GetComponent<Animation>().enabled = false;
      // Turning the Animation component off and on, then setting state to None, makes
      // StartAnimation take its full restart path from the first text.
      GetComponent<Animation>().enabled = true;
      this.state = State.None;
      this.StartAnimation();
    }

    public SwitchingText GetCurrentText() {
      if (this.Texts != null && 1 <= this.Texts.Count) {
        return this.Texts[this.showingIndex];
      }
      return null;
    }

    public SwitchingTimingInfo GetTimingInfo() {
      byte state = (byte)this.state;
      var animationName = GetAnimationNameForState();
      // States without a clip report speed and time 0.
      float speed = animationName != string.Empty ? this.GetComponent<Animation>()[animationName].speed : 0;
      float time = animationName != string.Empty ? this.GetComponent<Animation>()[animationName].time : 0;
      return new SwitchingTimingInfo() {
        State = state,
        ShowingIndex = this.showingIndex,
        Speed = speed,
        Time = time,
      };
    }

    public void SetTimingInfo(SwitchingTimingInfo timingInfo) {
      if (this.Texts == null || this.Texts.Count == 0) {
        return;
      }
      this.GetComponent<Animation>().Stop();
      this.state = (State)timingInfo.State;
      // An index past the end is clamped to the last text, e.g. 5 with three texts becomes 2.
      this.showingIndex = timingInfo.ShowingIndex > this.Texts.Count - 1 ? this.Texts.Count - 1 : timingInfo.ShowingIndex;
      this.UpdateText();
      if (this.stateAnimationMap[(byte)this.state] != string.Empty) {
        var animationName = this.GetAnimationNameForState();
        this.GetComponent<Animation>()[animationName].speed = timingInfo.Speed;
        this.GetComponent<Animation>()[animationName].time = timingInfo.Time;
        if (!this.Stopped) {
          this.GetComponent<Animation>().Play(animationName);
        }
      }
    }

    public void UpdateContent() {
      this.UpdateText();
    }

    private void StopAnimation() {
      if ((State)this.state != State.None) {
        this.GetComponent<Animation>().Stop(this.GetAnimationNameForState());
      }
    }

    private void StartAnimation() {
      if (this.Texts == null || this.Texts.Count == 0) {
        return;
      }
      // Restart path: both clips are stopped, the first text is shown, and cycling starts only
      // when there are at least two texts; otherwise StartAnimation resumes the clip for the
      // current state.
      if ((State)this.state == State.None) {
        this.GetComponent<Animation>().Stop("showingAnimation");
        this.GetComponent<Animation>().Stop("switchingAnimation");
        this.state = State.Shown;
        this.showingIndex = 0;
        this.UpdateText();
        if (2 <= this.Texts.Count) {
          this.Wait();
        }
      } else {
        var animationName = this.GetAnimationNameForState();
        if (animationName != string.Empty) {
          this.GetComponent<Animation>().Play(animationName);
        }
      }
    }

    /// <summary>
    /// View中のindex番目の設定を表示させる
    /// </summary>
    private void StartToShow(int index) {
      this.state = State.ToShow;
      this.showingIndex = index;
      this.UpdateText();
      // Speed and time are reset because Hide leaves this clip at speed -1.
      this.GetComponent<Animation>()["switchingAnimation"].speed = 1;
      this.GetComponent<Animation>()["switchingAnimation"].time = 0;
      this.GetComponent<Animation>().Play("switchingAnimation", PlayMode.StopAll);
    }

    /// <summary>
    /// View中を消す
    /// </summary>
    private void Hide() {
      this.state = State.ToHide;
      // switchingAnimationの逆再生
      this.GetComponent<Animation>()["switchingAnimation"].time = this.GetComponent<Animation>()["switchingAnimation"].length;
      this.GetComponent<Animation>()["switchingAnimation"].speed = -1f;
      this.GetComponent<Animation>().Play("switchingAnimation", PlayMode.StopAll);
    }

    /// <summary>
    /// View中を表示して待つ
    /// </summary>
    private void Wait() {
      // view中を表示して待つ
      this.state = State.Waiting;
      this.GetComponent<Animation>()["showingAnimation"].time = 0f;
      this.GetComponent<Animation>()["showingAnimation"].speed = 1f;
      this.GetComponent<Animation>().Play("showingAnimation", PlayMode.StopAll);
    }

    /// <summary>
    /// Advances with wraparound: with three texts, index 2 goes to 0 and index 0 goes to 1.
    /// </summary>
    private void Hided() {
      if (this.state == State.ToHide) {
        this.state = State.Hidden;
        if (showingIndex + 1 == texts.Count) {
          this.StartToShow(0);
        } else {
          this.StartToShow(showingIndex + 1);
        }
      }
    }

    private void Showed() {
      // The guard stops the end-of-clip event from counting while the clip is playing backwards in
      // ToHide.
      if (this.state == State.ToShow) {
        this.state = State.Shown;
        this.Wait();
      }
    }

    private void ShownAndWaited() {
      if (this.state == State.Waiting) {
        this.state = State.Waited;
        this.Hide();
      }
    }

    private void UpdateText() {
      if (this.Texts == null || this.Texts.Count == 0) {
        this.Label.text = string.Empty;
        return;
      }
      var text = this.Texts[this.showingIndex];
      this.Label.text = text.Text;
      // A null Color or FontStyle leaves the label's current value, which may have been set by an
      // earlier text.
      if (text.Color != null) {
        this.Label.color = text.Color.Value;
      }
      if (text.FontStyle != null) {
        this.Label.fontStyle = text.FontStyle.Value;
      }
    }

    private string GetAnimationNameForState() {
      return this.stateAnimationMap != null ? this.stateAnimationMap[(byte)this.state] : string.Empty;
    }

    private enum State : byte {
      None,
      ToShow,
      Shown,
      Waiting,
      Waited,
      ToHide,
      Hidden,
    }
  }

  public class SwitchingText {
    public String Text {
      get;
      set;
    }

    public FontStyle? FontStyle {
      get;
      set;
    }

    public Color? Color {
      get;
      set;
    }
  }

  /// <summary>
  /// State holds the byte value of UISwitchingLabel's private State enum; Time and Speed are the
  /// position and speed of the current state's clip.
  /// </summary>
  public struct SwitchingTimingInfo {
    public byte State {
      get;
      set;
    }

    public Int32 ShowingIndex {
      get;
      set;
    }

    public System.Single Time {
      get;
      set;
    }

    public float Speed {
      get;
      set;
    }
  }
}
