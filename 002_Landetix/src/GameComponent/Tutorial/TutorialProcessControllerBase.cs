/*
 * Base component for tutorial steps. Initialize stores the process model and resource cache for
 * subclasses, while Play and PlayPostProcess are empty virtual hooks. A subclass that overrides
 * Initialize must call base.Initialize before it uses tutorialProcessModel.
 */
using System;
using UnityEngine;
using Landetix.Library.Resource;
using Landetix.Model.Tutorial;

namespace Landetix.GameComponent.Tutorial
{
	public class TutorialProcessControllerBase : GameBehaviour, ITutorialProcessController
	{
		protected TutorialProcessModel tutorialProcessModel;
		protected IResourceCache resourceCache;

		void Start()
		{

		}

		public virtual void Update()
		{
		}

		public virtual void Initialize(TutorialProcessModel tutorialProcessModel, IResourceCache resourceCache) 
		{
			this.tutorialProcessModel = tutorialProcessModel;
			this.resourceCache = resourceCache;
		}

		public virtual void Play(System.Action callback = null)
		{
		}

		public virtual void PlayPostProcess()
		{
		}
	}
}
