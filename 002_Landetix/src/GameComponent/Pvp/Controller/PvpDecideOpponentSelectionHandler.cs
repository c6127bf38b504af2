/*
 * Handles the opponent-decided step by logging it and stopping the BGM through the
 * PvpAudioController on the same GameObject with an argument of 1, finishing in the same frame.
 */
using Landetix.GameComponent.Pvp.Model;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpDecideOpponentSelectionHandler : GameBehaviour, IPvpDecideOpponentSelectionHandler
    {
        public IEnumerator Execute(IPvpOpponent opponent)
        {
            Debug.Log("Opponent decided");
            base.GetComponent<PvpAudioController>().StopBgm(new float?(1f));
            yield break;
        }
    }
}
