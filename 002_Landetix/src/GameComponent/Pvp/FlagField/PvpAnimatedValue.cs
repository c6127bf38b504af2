/*
 * Each LateUpdate, in play and edit mode, writes mAnimatedValue into the float property
 * PropertyName. While playing it writes to a per-renderer material copy, otherwise to the shared
 * material.
 */
namespace Landetix.GameComponent.Pvp.FlagField
{
	using UnityEngine;
	[RequireComponent(typeof(UnityEngine.Renderer))]
	[ExecuteInEditMode]
	public class PvpAnimatedValue : MonoBehaviour
	{
		[SerializeField]
		public float mAnimatedValue = 0;

		[SerializeField]
		public string PropertyName = "_Value";

		void LateUpdate()
		{
			if( Application.isPlaying )
			{
				GetComponent<Renderer>().material.SetFloat( PropertyName, mAnimatedValue );
			}
			else
			{
				GetComponent<Renderer>().sharedMaterial.SetFloat( PropertyName, mAnimatedValue );
			}
		}
	}
}
