/*
 * Static registry that maps cut-scene component type numbers to controller classes. It is built
 * once, in the static constructor. GetControllerType looks up the class by an action's
 * ComponentType. GetComponentTypeSet returns the registered numbers.
 */
using System;
using System.Collections.Generic;
using Landetix.Model.CutScene;
using UnityEngine;

namespace Landetix.GameComponent.CutScene.Controller.CutSceneAction
{
	/// <summary>
	/// カットシーンアクション処理を登録する
	/// </summary>
	public class CutSceneActionControllerType 
	{
        private static Dictionary<uint,Type> typeByComponenType;
        /// <summary>
        /// The keys fall in three ranges: 3–13, 101–108 and 401–403. Adding the same key twice
        /// would throw while the type initializes.
        /// </summary>
        static CutSceneActionControllerType()
        {
            Dictionary<uint,Type> dic = new Dictionary<uint, Type>();
            dic.Add(3u,typeof(FullScreenTouchActionController));
            dic.Add(4u,typeof(ScenarioPawnActionController));
            dic.Add(5u,typeof(ScenarioDialogActionController));
            dic.Add(6u,typeof(ScenarioArrowActionController));
            dic.Add(7u,typeof(ScenarioBackgroundActionController));
            dic.Add(8u,typeof(ScenarioFireEffectActionController));
            dic.Add(10u,typeof(ScenarioCastleActionController));
            dic.Add(11u,typeof(ScenarioBattleStartActionController));
            dic.Add(12u,typeof(ScenarioTitleActionController));
            dic.Add(13u,typeof(ScenarioSoundActionController));
			dic.Add(101u,typeof(LeftCharacterActionController));
			dic.Add(102u,typeof(RightCharacterActionController));
			dic.Add(103u,typeof(LeftDialogueActionController));
			dic.Add(104u,typeof(RightDialogueActionController));
			dic.Add(105u,typeof(LeftDialogueContentActionController));
			dic.Add(106u,typeof(RightDialogueContentActionController));
			dic.Add(107u,typeof(CenterCharacterActionController));
			dic.Add(108u,typeof(NextButtonActionController));
			dic.Add(401u,typeof(TutorialDialogueActionController));
			dic.Add(402u,typeof(TutorialVisualTipActionController));
			dic.Add(403u,typeof(TutorialSlidableVisualTipsActionController));

            typeByComponenType = dic;
        }

        public static Type GetControllerType(ICutSceneAction cutSceneAction)
        {
            // An unregistered ComponentType throws KeyNotFoundException.
            return typeByComponenType[cutSceneAction.ComponentType];
        }

		public static HashSet<uint> GetComponentTypeSet()
		{
			// Returns a new set, so callers cannot change the registry through it.
			HashSet<uint> componentTypeSet = new HashSet<uint>(typeByComponenType.Keys);
			return componentTypeSet;
		}
	}
}
