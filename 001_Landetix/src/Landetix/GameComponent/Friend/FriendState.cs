/*
 * Base state for a state machine, with empty Enter, Execute and Exit hooks that subclasses
 * override to act on the owner passed in.
 */
using System;
using UnityEngine;
using TeldaRel;
using TeldaRel.Scene;
using TeldaRel.Transaction;

namespace Landetix.GameComponent.Friend
{
	public class FriendState<T> : IBackKeyAcceptable
	{
		protected T owner;

		public FriendState ( T owner )
		{
			this.owner = owner;
			
			Name = GetType().Name;
		}
		
		public string Name { get; protected set; }
		
		public virtual void Enter()
		{
		}
		
		public virtual void Execute()
		{
		}
		
		public virtual void Exit()
		{
		}

		/// <summary>
		/// Back throws unless a subclass overrides it.
		/// </summary>
		public virtual void Back(){
			throw new NotImplementedException();
		}
	}
}
