/*
 * Copies a UIButton widget's color onto extra sprites. LateUpdate watches the button's state, and
 * on each change it starts a coroutine that recopies the color every frame for the button's
 * duration and once more at the end. Add and remove replace targetSprites with a new array.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Landetix.GameComponent.Common.UI
{
public class UICompositeButtonSpriteColor : MonoBehaviour {

	[SerializeField] private UIButton uiButton;
	[SerializeField] private UIBasicSprite[] targetSprites;

	private UIWidget _buttonWidget = null;
	/// <summary>
	/// The widget is looked up once, on first use, and cached.
	/// </summary>
	private UIWidget buttonWidget {
		get {
			if (_buttonWidget == null) {
				_buttonWidget = uiButton.GetComponent<UIWidget>();
			}
			return _buttonWidget;
		}
	}

	private bool _enable = false;
	public bool Enable {
		get { return _enable; }
		// Colors are refreshed only on a real change, and before the new value is stored;
		// UpdateColorOfSprites does not read _enable.
		set {
			if (_enable != value) {
				UpdateColorOfSprites();
			}
			_enable = value;
		}
	}

	private UIButtonColor.State buttonState;

	// Use this for initialization
	protected virtual void Start () {
		// The starting state is captured so the first LateUpdate does not start a coroutine.
		this.buttonState = this.uiButton.state;
		this.Enable = true;
	}

	// Update is called once per frame
	protected virtual void LateUpdate() {
		if (Enable
		    && this.gameObject.activeSelf
		    )
		{
			// A new coroutine may overlap one still running; each one only copies the current
			// color.
			if (this.buttonState != this.uiButton.state)
			{
				//btn.duration > 0の場合、コルーチンで丁度いい数値まで微妙に変化させる
				this.StartCoroutine(this.ChangeColorOfSpritesRoutine());
				
				this.buttonState = this.uiButton.state;
			}
		}
	}

	private IEnumerator ChangeColorOfSpritesRoutine()
	{
		Action onUpdate = () => { this.UpdateColorOfSprites(); };
		float time = this.uiButton.duration;

		// For example, a duration of 0.2 at 60 fps loops about 12 frames; a duration of 0 skips
		// the loop.
		while (time > 0)
		{
			time -= Time.deltaTime;
			onUpdate();
			yield return null;
		}
		// This final copy catches the color once the button's transition has ended.
		onUpdate();
	}

	public void UpdateColorOfSprites() {
		Array.ForEach(this.targetSprites, (UIBasicSprite sprite) => {
			sprite.color = this.buttonWidget.color;
			sprite.MarkAsChanged();
		});
	}

	public void AddTargetSprite(UIBasicSprite targetSprite) {
		bool exist = false;
		// A linear search; a sprite that is already listed is not added again.
		foreach (var sprite in this.targetSprites) {
			if (targetSprite == sprite) {
				exist = true;
				break;
			}
		}
		if (exist == false) {
			var sprites = new List<UIBasicSprite>(this.targetSprites);
			sprites.Add(targetSprite);
			this.targetSprites = sprites.ToArray();
		}
	}

	public void RemoveTargetSprite(UIBasicSprite targetSprite) {
		var sprites = new List<UIBasicSprite>(this.targetSprites);
		// Every occurrence is removed; an absent sprite leaves the contents unchanged.
		sprites.RemoveAll((UIBasicSprite sprite) =>
		{
			return sprite == targetSprite;
		});
		this.targetSprites = sprites.ToArray();
	}
}
}
