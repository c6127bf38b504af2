/*
 * Destroys its own game object once the longest duration among the particle systems in its
 * children has passed, counted from Start by adding each frame's delta time in Update.
 */
using UnityEngine;

namespace Landetix.GameComponent.City
{
    public class AutoDestroyParticle : GameBehaviour
    {
        private float autoDestroyTime;
        private float timer;
    
        public AutoDestroyParticle()
        {

        }
    
    	// Use this for initialization
    	private void Start ()
        {
            autoDestroyTime = 0f;
	        var particles = gameObject.GetComponentsInChildren<ParticleSystem>();
	        foreach(var particle in particles)
	        {
		        if(particle.duration > autoDestroyTime)
		        {
			        autoDestroyTime = particle.duration;
		        }
	        }
	        timer = 0.0f;
    	}
    	
    	// Update is called once per frame
    	private void Update ()
        {
	        timer += Time.deltaTime;
	        // With no child particle systems the limit stays 0, so the object is destroyed on its
	        // first Update.
	        if(timer >= autoDestroyTime)
	        {
		        Destroy(this.gameObject);
		    }
    	}
    }
}
