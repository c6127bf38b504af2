/*
 * Base for the NPC war field models. It implements IModelBase explicitly by forwarding
 * GetComponent and gameObject to the Unity component members.
 */
using UnityEngine;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.NPCWarField.Model
{
	public abstract class ModelBase : GameBehaviour, IModelBase
	{
        protected ModelBase () 
		{

        }

		Component IModelBase.GetComponent(System.Type type)
		{
			return base.GetComponent(type);
		}

		GameObject IModelBase.gameObject
		{
			get{return base.gameObject;}
		}
	}
}
