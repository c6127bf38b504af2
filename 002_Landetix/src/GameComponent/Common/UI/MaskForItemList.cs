using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	/// <summary>
	/// A cover laid over an item list while the list is built: Setup puts it back over the list,
	/// MoveStart slides it away by moveOffset over moveTime seconds, uncovering the items.
	/// </summary>
	public class MaskForItemList : GameBehaviour
	{
		[SerializeField]
		private Vector3 moveOffset = new Vector3(0f, -640f, 0f);

		[SerializeField]
		private float moveTime = 0.3f;

		private Vector3 coverPosition;

		private bool isSetUp;

		public void Setup()
		{
			if (!isSetUp)
			{
				coverPosition = transform.localPosition;
				isSetUp = true;
			}
			transform.localPosition = coverPosition;
			gameObject.SetActive(true);
		}

		public void MoveStart()
		{
			TweenPosition.Begin(gameObject, moveTime, coverPosition + moveOffset);
		}
	}
}
