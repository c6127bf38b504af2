using UnityEngine;

namespace Landetix.GameComponent.CharacterBanishment
{
	/// <summary>
	/// Covers the banishment scene's character list while the scene opens, then slides away by
	/// moveOffset to reveal it and hides itself.
	/// </summary>
	public class MaskForItemList : GameBehaviour
	{
		[SerializeField]
		private Vector3 moveOffset = new Vector3(0f, -640f, 0f);

		[SerializeField]
		private float moveDuration = 0.3f;

		private Vector3? coveringPosition;

		/// <summary> Puts the mask back over the list, where it stood when first set up. </summary>
		public void Setup()
		{
			if (!coveringPosition.HasValue)
			{
				coveringPosition = transform.localPosition;
			}
			transform.localPosition = coveringPosition.Value;
			NGUITools.SetActive(gameObject, true);
		}

		public void MoveStart()
		{
			TweenPosition tween = TweenPosition.Begin(gameObject, moveDuration, coveringPosition.Value + moveOffset);
			EventDelegate.Set(tween.onFinished, () => NGUITools.SetActive(gameObject, false));
		}
	}
}
