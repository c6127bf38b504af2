/*
 * One-tap NGUI button. Initialize stores the label text and callback and enables tapping. OnClick
 * then runs the callback once, blocks further taps and plays the confirm sound.
 */
using UnityEngine;
using Landetix.GameComponent.Common;
using TeldaRel.Localize;
using TeldaRel.DeAL;
namespace Landetix.GameComponent.PlayerRegister
{
  public class Button : GameBehaviour {

	[SerializeField]
	private UILabel label;
	
	[SerializeField]
    private string buttonString;
	
	private string text;

	private System.Action callback;

	public bool CanTap { get; set; }
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void Initialize(string text, System.Action callback){
		this.text = text;
		this.callback = callback;
		CanTap = true;
		
		 SetText();
	}

	private void SetText(){
		// A buttonString set in the inspector wins over the text passed to Initialize.
		if (string.IsNullOrEmpty(this.buttonString)){
			this.label.text = this.text;
		}else {
			this.label.text = this.buttonString;
		}

	}

	void OnClick(){
		// Taps stay blocked until Initialize runs again or CanTap is set back to true. Initialize
		// must have run first, since the callback is invoked without a null check.
		if (!CanTap){
			return;
		}
		CanTap = false;
		
        this.callback();
		
		// 決定SE再生
		Common.Sound.DeALAudio.Instance.Play("CommonUISE", "Okay", null);
	}
	
    public void Hide(){
    	// A zero duration sets alpha to 0 at once, and StartToShow fades it back to 1 over half a
    	// second.
    	TweenAlpha.Begin(this.gameObject, 0f, 0f);
    }
    
    public void StartToShow(){
    	TweenAlpha.Begin(this.gameObject, 0.5f, 1.0f);
    }
  }
}
