using UnityEngine;

namespace Landetix.GameComponent.Common
{
	/// <summary>
	/// Keeps an effect object for reuse: LifeTimeSec seconds after it is shown it is hidden again,
	/// not destroyed, so it can be shown anew; at zero or below it stays shown.
	/// </summary>
	public class GameObjectCacher : GameBehaviour
	{
		[SerializeField]
		private float lifeTimeSec = -1f;

		private float elapsedTime;

		public float LifeTimeSec
		{
			get { return lifeTimeSec; }
			set { lifeTimeSec = value; }
		}

		private void OnEnable()
		{
			elapsedTime = 0f;
		}

		private void Update()
		{
			if (lifeTimeSec <= 0f)
			{
				return;
			}
			elapsedTime += Time.deltaTime;
			if (elapsedTime >= lifeTimeSec)
			{
				gameObject.SetActive(false);
			}
		}
	}
}
