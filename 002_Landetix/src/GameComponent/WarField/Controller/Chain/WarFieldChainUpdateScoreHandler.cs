/*
 * Flushes buffered score events into the score controller under the chain and waits for the board
 * animation, provided an active controller exists.
 */
using System.Collections;
using Landetix.GameComponent.WarField.Model.Chain;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.Chain
{
	/// <summary>
	/// WarField chain update score handler
	/// </summary>
	public class WarFieldChainUpdateScoreHandler : GameBehaviour, IChainUpdateScoreHandler
	{
	    /// <summary>
	    /// Execute
	    /// </summary>
	    public IEnumerator Execute(WarFieldChain warFieldChain)
	    {
	        ScoreController scoreController = warFieldChain.GetComponentInChildren<ScoreController>();
			
			if (scoreController != null && scoreController.gameObject.activeSelf) 
			{
	            scoreController.UpdateScore();
	        	// IsChangingScore is already set when UpdateScore returns with queued entries. The
	        	// wait ends when the animations finish or after about 5 seconds.
	        	float remainingTime = 5.0f;
				while (scoreController.IsChangingScore && remainingTime > 0.0f) 
				{
                	yield return null;
					remainingTime -= Time.deltaTime;
            	}
			}

	        yield break;
	    }
	}
}
