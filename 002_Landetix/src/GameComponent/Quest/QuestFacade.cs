/*
 * Reports cleared quests to the platform games service. SendCurrentResult goes straight to the
 * callback when the player is not signed in. Otherwise it builds every quest model, collects the
 * platform keys of the cleared ones, and passes them in one Achieve call, polling the result each
 * frame. The quest model builder comes from the public Initialize or, if that was never called,
 * from a default set of builders created lazily.
 */
using System.Collections;
using TeldaRel;
using Landetix.Library;
using Landetix.Model;
using Landetix.Model.Character;
using Landetix.Model.Scenario;
using Landetix.Model.WarField;
using Landetix.Model.Quest;
using Landetix.Model.World;

namespace Landetix.GameComponent.Quest
{
    public class QuestFacade : GameBehaviour
    {
        /// <summary>
        /// Set by the public Initialize, so the private overload does not replace a builder
        /// supplied by the caller.
        /// </summary>
        private bool isInititalized = false;
        private QuestModelBuilder questModelBuilder;

        public void Initialize(WorldModelBuilder worldModelBuilder, 
                                UserModel userModel, 
                                CharacterDictionaryStatisticBuilder characterDictionaryStatisticBuilder)
        {
            var questConditionModelBuilder = new QuestConditionModelBuilder(worldModelBuilder, userModel, characterDictionaryStatisticBuilder);
            questModelBuilder = new QuestModelBuilder(questConditionModelBuilder, DeviceInformation.GetPlatform());
            isInititalized = true;
        }

        public void SendCurrentResult(System.Action callback)
        {
            if (PlatformGamesManager.IsSignIn == false)
            {
                callback();
                return;
            }

            // Ensures questModelBuilder exists before the coroutine uses it.
            Initialize();
            StartCoroutine(SendToPlatformServerEnumerator(callback));
        }

        private IEnumerator SendToPlatformServerEnumerator(System.Action callback)
        {
            var questModels = questModelBuilder.BuildAll();

            var clearedKeys = new System.Collections.Generic.List<string>();
            foreach(var questModel in questModels)
            {
                if (questModel.IsCleared())
                {
                    clearedKeys.Add(questModel.GetPlatformQuestKey());
                }
                // Yields after every quest, so evaluating many quests is spread over several
                // frames.
                yield return null;
            }

            string[] keys = clearedKeys.ToArray();

            // With no cleared quest nothing is sent, and the callback runs at once.
            if (keys.Length == 0)
            {
                if (callback != null)
                {
                    callback();
                }
                yield break;
            }

            var asyncResult = PlatformGamesManager.Achieve(keys);

            while (asyncResult.IsDone == false)
            {
                yield return null;
            }

            // An error is logged as warnings and still ends with the callback, so callers continue
            // after a failed send.
            if (asyncResult.ErrorObj != null)
            {
                global::Debug.LogWarning("ErrorCode: " + asyncResult.ErrorObj.ErrorCode);
                global::Debug.LogWarning("ErrorMessage: " + asyncResult.ErrorObj.ErrorMessage);
                if (callback != null)
                {
                    callback();
                }
                yield break;
            }

            if (asyncResult.IsSuccess)
            {
                global::Debug.Log("Quest Send Success");
                if (callback != null)
                {
                    callback();
                }
                yield break;
            }
        }

        /// <summary>
        /// Builds default world and character builders, takes the current UserModel from
        /// ModelFacade, and then delegates to the public Initialize.
        /// </summary>
        private void Initialize()
        {
            if (isInititalized)
            {
                return;
            }

            var warFieldBuilder = new WarFieldModelBuilder();
            var scenarioModelBuilder = new ScenarioModelBuilder();
            var scenarioListBuilder = new ScenarioListModelBuilder(scenarioModelBuilder);
            var worldBuilder = new UserWorldModelBuilder();
            var worldModelBuilder = new WorldModelBuilder(warFieldBuilder, scenarioModelBuilder, scenarioListBuilder, worldBuilder);
            var characterBuilder = new CharacterDictionaryStatisticBuilder();

            Initialize(worldModelBuilder, ModelFacade.Get<UserModel>(), characterBuilder);
        }

        private void Start()
        {
        
        }

        private void Update()
        {
        }
    }
}
