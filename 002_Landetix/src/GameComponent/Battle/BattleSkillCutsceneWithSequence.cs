/*
 * Plays a skill cutscene from an animator take found on the same GameObject. After checking that
 * the take exists and has tracks, it sets up attack effects, targets, its own camera and an
 * optional background colour. It then plays the take while matching its speed to the instigator's
 * attack speed, waits for the squad attack flag to clear, and undoes the setup in reverse order.
 * Early exits come before any setup, so they only clear isPlaying.
 */
using UnityEngine;
using System.Collections;

namespace Landetix.GameComponent.Battle
{
    public class BattleSkillCutsceneWithSequence : BattleSkillCutscene
    {
        private MateAnimatorExt.AnimatorData cutsceneData = null;
        /// <summary>
        /// Upper limit on the playing sequence's duration; a longer sequence is treated as invalid
        /// and ends the play loop early.
        /// </summary>
        private readonly float InvalidDuaration = 15.0f;
        
        [SerializeField]
        private string cutsceneTakeName = "Take1";

        protected override IEnumerator Cutscene()
        {
            cutsceneData = this.gameObject.GetComponent<MateAnimatorExt.AnimatorData>();
            if(cutsceneData == null)
            {
                Debug.LogWarning("cutscene data couldn't be found. do nothing.");
                isPlaying = false;
                yield break;
            }
            
            if(!IsPlayableAnimatorData(cutsceneData, this.cutsceneTakeName))
            {
                Debug.LogWarning(string.Format("cutscene data [{0}]:take name [{1}] is not playable, this has no traks or no such take name."
                            , cutsceneData.gameObject.name
                            , cutsceneTakeName));
                isPlaying = false;
                yield break;
            }

            SetOverrideAttackEffectAndSE();
            SetTarget(true);
            SetActiveOwnCamera(true);

            if (BGColorSetting.isUseThis)
            {
                SetBGColor(BGColorSetting.bgColor, BGColorSetting.setTime);
            }

            // Set before Play and again each frame below, so attack-speed changes during the
            // cutscene change its playback rate.
            cutsceneData.animScale = SkillInfo.Instigator.AttackSpeed;

            // 演出
            cutsceneData.Play(this.cutsceneTakeName, false);
            while (cutsceneData.isPlaying)
            {
                if (!IsValidPlayingAnimatorData(cutsceneData))
                {
                    Debug.LogWarning(string.Format("cutscene data [{0}] is no playing vaidately", cutsceneData.gameObject.name));
                    break;
                }
                cutsceneData.animScale = SkillInfo.Instigator.AttackSpeed;
                yield return null;
            }

            // ここから Animation の処理とは別で 攻撃開始が立っているかをフォローする
            //  ダメージ発生した瞬間が not playing なのでそれまで phase を変えないでおく
            while (IsSquadAttacking)
            {
                yield return null;
            }

            IsSquadAttacking = false;

            // 演出終了
            if (BGColorSetting.isUseThis)
            {
                SetBGColorDefault(BGColorSetting.setTime);
            }
            // Teardown mirrors setup in reverse: background, then camera, then targets, then
            // effect overrides, and only after that is isPlaying cleared.
            SetActiveOwnCamera(false);
            SetUntarget(true);
            ClearOverriseAttackEffectAndSE();
            isPlaying = false;
        }

        /// <summary>
        /// Checks the take named by cutsceneTakeName and searches children, inactive ones included,
        /// for tracks; a take with no tracks counts as unplayable.
        /// </summary>
        bool IsPlayableAnimatorData(MateAnimatorExt.AnimatorData animatorData, string takeName)
        {
            if(animatorData == null)
            {
                return false;
            }

            if(!animatorData.TakeExists(this.cutsceneTakeName))
            {
                return false;
            }

            var tracks = animatorData.GetComponentsInChildren<MateAnimatorExt.AMTrack>(true);
            if(tracks.Length == 0)
            {
                return false;
            }

            return true;
        }

        bool IsValidPlayingAnimatorData(MateAnimatorExt.AnimatorData animatorData)
        {
            if (animatorData.currentPlayingSequence.duration > InvalidDuaration)
            {
                return false;
            }
            return true;
        }
    }
}
