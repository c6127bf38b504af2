/*
 * An empty game behaviour: its constructor and its Start and Update methods contain no code.
 */
using TeldaRel.Touch;
using UnityEngine;

namespace Landetix.GameComponent.City
{
	public class CarpenterIndicator : GameBehaviour
	{
		public CarpenterIndicator()
		{
		}

        [SerializeField]
        void Start()
        {
            
        }
        
        void Update()
        {
        
        }
    }
}
