using UnityEngine;

/// <summary>
/// Simple script that applies an animatable height to a UISprite.
/// </summary>
[ExecuteInEditMode]
public class AnimatedSpriteHeight : MonoBehaviour
{
	UISprite mSprite;
	public float height = 100f;
	
	/// <summary>
	/// Runs LateUpdate at once so the sprite takes the height on enable, not a frame later.
	/// </summary>
	void OnEnable () { mSprite = GetComponent<UISprite>(); LateUpdate(); }

	/// <summary>
	/// Copies the height value to the sprite every frame.
	/// </summary>

	void LateUpdate ()
	{
		if (mSprite != null)
		{
            // The float is truncated toward zero, so 99.9 becomes 99.
            mSprite.height = (int)this.height;
		}
	}
}
