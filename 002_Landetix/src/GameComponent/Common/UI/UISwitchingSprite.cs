/*
 * Cycles a UISprite through a list of sprites with a small state machine driven by animation
 * events. Each sprite stays up while the showing clip plays. The switching clip played backwards
 * hides it, and the same clip played forwards reveals the next one, wrapping to the first. Awake
 * attaches the events and registers both clips, and the other members rely on that setup. Setting
 * Sprites restarts the cycle at the first sprite, and Stopped pauses or resumes the current clip;
 * GetTimingInfo and SetTimingInfo copy state, index and clip position so instances switch in step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Landetix.GameComponent.Common.UI {

  [RequireComponent(typeof(UISprite))]
  [RequireComponent(typeof(Animation))]
  /// <summary>
  /// The sprite counterpart of UISwitchingLabel: shows its Sprites one after another with the same
  /// switching animation, and shares its timing so a label and a sprite can switch together.
  /// </summary>
  public class UISwitchingSprite : GameBehaviour {

    /// <summary>
    /// Required; Awake throws without it. Played forwards it reveals the sprite just set, and
    /// played backwards it hides it; its events at time 0 (Hided) and at its end (Showed) drive the
    /// cycle.
    /// </summary>
    [SerializeField]
    private AnimationClip switchingAnimation;
    /// <summary>
    /// Required too; its length is how long each sprite stays up before ShownAndWaited starts the
    /// hide.
    /// </summary>
    [SerializeField]
    private AnimationClip showingAnimation;

    /// <summary>
    /// Keyed by the State value: the clip that runs in each state, or an empty string for the
    /// resting states None, Shown, Waited and Hidden.
    /// </summary>
    private IDictionary<byte, string> stateAnimationMap;
    /// <summary>
    /// Index into sprites of the sprite on screen; Hided keeps it in range by wrapping, and
    /// SetTimingInfo keeps it in range by clamping.
    /// </summary>
    private int showingIndex;
    private State state;
    private IList<SwitchingSprite> sprites;
    private bool stopped;

    public UISprite Sprite {
      get;
      private set;
    }

    public IList<SwitchingSprite> Sprites {
      get { return this.sprites; }
      set {
        // Only a different list restarts the cycle; changing the items of the list already set
        // does not, and UpdateContent then redraws the current one.
        if (this.sprites != value) {
          this.sprites = value;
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
      this.Sprite = gameObject.GetComponent<UISprite>();
      if (this.switchingAnimation == null) {
        throw new Exception("switching animation is requred!");
      }
      if (this.showingAnimation == null) {
        throw new Exception("showing animation is requred!");
      }
      // Both events sit on the one clip that runs in both directions, so an event may also fire at
      // the start of a play; Hided and Showed act only in their own state and ignore the rest.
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
      // A single sprite rests in Shown, so a running one-sprite display is not marked changed
      // every frame.
      if (this.Stopped || this.state != State.Shown) {
        this.Sprite.MarkAsChanged();
      }
    }

    public void ResetAnimation() {
      // Toggling the Animation off and on before returning to None lets StartAnimation stop both
      // clips and show the first sprite afresh.
      GetComponent<Animation>().enabled = false;
      GetComponent<Animation>().enabled = true;
      this.state = State.None;
      this.StartAnimation();
    }

    public SwitchingSprite GetCurrentSprite() {
      if (this.Sprites != null && 1 <= this.Sprites.Count) {
        return this.Sprites[this.showingIndex];
      }
      return null;
    }

    public SwitchingTimingInfo GetTimingInfo() {
      byte state = (byte)this.state;
      var animationName = GetAnimationNameForState();
      // States with no clip report speed and time 0.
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
      if (this.Sprites == null || this.Sprites.Count == 0) {
        return;
      }
      this.GetComponent<Animation>().Stop();
      this.state = (State)timingInfo.State;
      // Clamps an index from a longer list: ShowingIndex 5 with 3 sprites shows sprite 2.
      this.showingIndex = timingInfo.ShowingIndex > this.Sprites.Count - 1 ? this.Sprites.Count - 1 : timingInfo.ShowingIndex;
      this.UpdateSprite();
      if (this.stateAnimationMap[(byte)this.state] != string.Empty) {
        var animationName = this.GetAnimationNameForState();
        this.GetComponent<Animation>()[animationName].speed = timingInfo.Speed;
        this.GetComponent<Animation>()[animationName].time = timingInfo.Time;
        // When stopped, the state and clip position are still taken, and StartAnimation plays the
        // clip once Stopped is cleared.
        if (!this.Stopped) {
          this.GetComponent<Animation>().Play(animationName);
        }
      }
    }

    public void UpdateContent() {
      this.UpdateSprite();
    }

    private void StopAnimation() {
      if ((State)this.state != State.None) {
        this.GetComponent<Animation>().Stop(this.GetAnimationNameForState());
      }
    }

    private void StartAnimation() {
      if (this.Sprites == null || this.Sprites.Count == 0) {
        return;
      }
      if ((State)this.state == State.None) {
        this.GetComponent<Animation>().Stop("showingAnimation");
        this.GetComponent<Animation>().Stop("switchingAnimation");
        this.state = State.Shown;
        this.showingIndex = 0;
        this.UpdateSprite();
        // With one sprite there is nothing to switch to, so the cycle never starts.
        if (2 <= this.Sprites.Count) {
          this.Wait();
        }
      } else {
        // On resume, replays the clip of the current state; a resting state plays nothing.
        var animationName = this.GetAnimationNameForState();
        if (animationName != string.Empty) {
          this.GetComponent<Animation>().Play(animationName);
        }
      }
    }

    /// <summary>
    /// Shows the index-th sprite.
    /// </summary>
    private void StartToShow(int index) {
      this.state = State.ToShow;
      this.showingIndex = index;
      // The sprite changes before the forward play, so the switching clip reveals the new one.
      this.UpdateSprite();
      this.GetComponent<Animation>()["switchingAnimation"].speed = 1;
      this.GetComponent<Animation>()["switchingAnimation"].time = 0;
      this.GetComponent<Animation>().Play("switchingAnimation", PlayMode.StopAll);
    }

    /// <summary>
    /// Hides the sprite shown.
    /// </summary>
    private void Hide() {
      this.state = State.ToHide;
      // switchingAnimationの逆再生
      this.GetComponent<Animation>()["switchingAnimation"].time = this.GetComponent<Animation>()["switchingAnimation"].length;
      // Running backwards from its end, the clip reaches time 0, where the Hided event brings in
      // the next sprite.
      this.GetComponent<Animation>()["switchingAnimation"].speed = -1f;
      this.GetComponent<Animation>().Play("switchingAnimation", PlayMode.StopAll);
    }

    /// <summary>
    /// Keeps the sprite shown for a while.
    /// </summary>
    private void Wait() {
      this.state = State.Waiting;
      this.GetComponent<Animation>()["showingAnimation"].time = 0f;
      this.GetComponent<Animation>()["showingAnimation"].speed = 1f;
      this.GetComponent<Animation>().Play("showingAnimation", PlayMode.StopAll);
    }

    private void Hided() {
      if (this.state == State.ToHide) {
        this.state = State.Hidden;
        // Wraps to the first sprite: with 3 sprites, index 2 is followed by 0.
        if (showingIndex + 1 == sprites.Count) {
          this.StartToShow(0);
        } else {
          this.StartToShow(showingIndex + 1);
        }
      }
    }

    private void Showed() {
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

    private void UpdateSprite() {
      if (this.Sprites == null || this.Sprites.Count == 0) {
        this.Sprite.spriteName = string.Empty;
        return;
      }
      var sprite = this.Sprites[this.showingIndex];
      // A null atlas or position keeps the sprite's own.
      if (sprite.Atlas != null) {
        this.Sprite.atlas = sprite.Atlas;
      }
      this.Sprite.spriteName = sprite.SpriteName;
      if (sprite.LocalPosition != null) {
        this.transform.localPosition = sprite.LocalPosition.Value;
      }
    }

    private string GetAnimationNameForState() {
      // Before Awake builds the map, every state reads as having no clip.
      return this.stateAnimationMap != null ? this.stateAnimationMap[(byte)this.state] : string.Empty;
    }

    /// <summary>
    /// The byte values key stateAnimationMap and travel in SwitchingTimingInfo.State, so their
    /// order must match between instances.
    /// </summary>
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
}
