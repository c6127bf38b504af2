using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent
{
	/// <summary>
	/// Shakes the local position of its game object: the offset swings at the given frequency on
	/// each axis, is damped by attenuationRate per second, and the object goes back to where it
	/// stood when the shake ends or is stopped.
	/// </summary>
	public class GameObjectShaker : GameBehaviour
	{
		private IEnumerator currentShake;

		private Vector3 restPosition;

		public void Shake(float horizontalMagnitude, float verticalMagnitude, float frequency, float duration, float attenuationRate, Action onFinished = null)
		{
			StopShaking();
			restPosition = transform.localPosition;
			currentShake = ShakeRoutine(horizontalMagnitude, verticalMagnitude, frequency, duration, attenuationRate, onFinished);
			StartCoroutine(currentShake);
		}

		public void StopShaking()
		{
			if (currentShake == null)
			{
				return;
			}
			StopCoroutine(currentShake);
			currentShake = null;
			transform.localPosition = restPosition;
		}

		private IEnumerator ShakeRoutine(float horizontalMagnitude, float verticalMagnitude, float frequency, float duration, float attenuationRate, Action onFinished)
		{
			float time = 0f;
			while (time < duration)
			{
				float damping = (float)Math.Exp(-attenuationRate * time);
				float phase = time * frequency * Mathf.PI * 2f;
				transform.localPosition = restPosition + new Vector3(Mathf.Sin(phase) * horizontalMagnitude * damping, Mathf.Cos(phase * 1.5f) * verticalMagnitude * damping, 0f);
				yield return null;
				time += Time.deltaTime;
			}
			transform.localPosition = restPosition;
			currentShake = null;
			if (onFinished != null)
			{
				onFinished();
			}
		}
	}
}
