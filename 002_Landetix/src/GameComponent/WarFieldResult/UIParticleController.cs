/*
 * On Start, sets the material render queue of this object's renderer and of each direct child's
 * renderer to the serialized value, 4000 by default.
 */
using UnityEngine;

namespace Landetix.GameComponent.WarFieldResult
{
	public class UIParticleController : MonoBehaviour {

		[SerializeField] private int _RenderQueue = 4000;

		public int RenderQueue
		{
			get
			{
				return _RenderQueue; 
			}
		}

		// Use this for initialization
		void Start()
		{
			GetComponent<Renderer>().material.renderQueue = _RenderQueue;

			Transform trans = transform;
			for (int i = 0;i < trans.childCount;i++)
			{
				trans.GetChild(i).gameObject.GetComponent<Renderer>().material.renderQueue = _RenderQueue;
			}
		}
	}
}
