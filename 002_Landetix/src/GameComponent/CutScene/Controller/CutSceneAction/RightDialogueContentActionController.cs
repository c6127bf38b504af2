/*
 * Right dialogue content step, with all behavior inherited from
 * DialogueContentActionControllerBase.
 */
using UnityEngine;

namespace Landetix.GameComponent.CutScene.Controller.CutSceneAction
{
	public class RightDialogueContentActionController : DialogueContentActionControllerBase
	{
	}
}
