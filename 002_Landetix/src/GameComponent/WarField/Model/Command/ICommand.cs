/*
 * A unit of work stepped as a coroutine through Process, with an IsProcessing flag and its Unity
 * GameObject.
 */
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Model.Command
{
    public interface ICommand
    {
        IEnumerator Process();
        bool IsProcessing { get; }
        GameObject GetGameObject();
    }
}
