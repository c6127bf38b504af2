using UnityEngine;
using Landetix.GameComponent.Widgets;

namespace Landetix.GameComponent.CutScene.Controller.CutSceneAction
{
    /// <summary>
    /// All behaviour comes from the base class.
    /// </summary>
    public class LeftDialogueContentActionController : DialogueContentActionControllerBase
    {
    }
}
