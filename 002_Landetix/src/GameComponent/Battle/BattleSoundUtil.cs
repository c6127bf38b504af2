/*
 * Routes battle audio requests to the scene's BattleSound singleton and drives special-action
 * cutscenes. BattleSoundUtil is a static facade covering bank loading, SE, BGM and voice. Each of
 * its calls first checks that BattleSound exists and otherwise does nothing, though Initialize and
 * LoadActiveSkillBank still run their finish callback. BattleVoicePlayer creates one
 * DeALAudioVoicePlayer component per character id on demand and keeps it in a list. Voice requests
 * with a delay are queued, and UpdatePlayer counts them down each frame.
 * BattleSpecialActionStarter adds a BattleSpecialActionCutscenePlayer to its own object; that
 * player clones the cutscene template as a child, waits until the clone stops playing and then
 * destroys it. The starter, the cutscene player and the cutscene each put off Play until Start
 * when their object is inactive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Landetix.Model.Battle;
using Landetix.Model.Character;
using Landetix.Model.Character.Trait;
using Landetix.GameComponent.Common.Sound;

namespace Landetix.GameComponent.Battle
{
    /// <summary>
    /// バトル時のサウンドを扱うユーティリティクラス
    /// </summary>
    public static class BattleSoundUtil
    {
        /// <summary>
        /// サウンドコンポーネントの存在チェック
        /// </summary>
        /// <param name="onDestroyCheck">Destroy中かどうかをチェック trueであればサウンドコンポーネントがDestroy中ではない状態をチェック</param>
        /// <returns>存在する</returns>
        private static bool CheckSoundExist( bool onDestroyCheck = false )
        {
            // With onDestroyCheck true the check reads DoseExist instead of touching Instance. In
            // the shown code only Destroy passes true; every other caller uses the Instance null
            // test.
            if ( onDestroyCheck )
            {
                if ( BattleSceneSingletonBase<BattleSound>.DoseExist )
                {
                    return true;
                }
            }
            else if ( BattleSceneSingletonBase<BattleSound>.Instance != null )
            {
                return true;
            }
            // Both branches end here when the singleton is missing, so every public method below
            // becomes a no-op or returns a default value.
            return false;
        }

        #region バトル共用サウンド

        /// <summary>
        /// データベース・バトル共用サウンド関連の初期化
        /// </summary>
        public static void Initialize( BattleInitParam initParam, System.Action finishCallback )
        {
            // Without a BattleSound the finish callback still runs at once. A caller that chains
            // its init steps on the callback therefore keeps going even when no sound system is
            // present. A null callback is simply skipped.
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.PreLoadBanks( initParam, finishCallback );
            }
            else if ( finishCallback != null )
            {
                finishCallback();
            }
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public static void Destroy()
        {
            // Uses the DoseExist form of the check, so teardown only calls UnloadBanks while the
            // BattleSound is still reported as existing.
            if ( CheckSoundExist( true ) )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.UnloadBanks();
            }
        }

        /// <summary>
        /// アクティブスキル用バンクロード
        /// </summary>
        /// <param name="battleSkill">バトルスキルデータ</param>
        /// <param name="finishCallback">ロード完了時コールバック</param>
        public static void LoadActiveSkillBank( BattleSkill battleSkill, System.Action finishCallback )
        {
            // Same fallback as Initialize: when there is no BattleSound, finishCallback is invoked
            // synchronously so the skill flow waiting on the bank load is not left hanging.
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.LoadActiveSkillBank( battleSkill, finishCallback );
            }
            else if ( finishCallback != null )
            {
                finishCallback();
            }
        }

        #endregion

        #region バトル共用SE

        /// <summary>
        /// Waits until every delayed SE has been played.
        /// </summary>
        public static IEnumerator WaitSE()
        {
            // Coroutine that yields one frame at a time while the SE player reports delayed SE
            // still pending. Existence is checked again on each pass, so the wait ends at once if
            // BattleSound is missing or disappears mid-wait. Start it with StartCoroutine or yield
            // on it from another coroutine.
            while ( CheckSoundExist() && BattleSceneSingletonBase<BattleSound>.Instance.SE.IsWaitingDelaySE )
            {
                yield return null;
            }
        }

        /// <summary>
        /// バトル共有バンクから共用SE再生
        /// </summary>
        /// <param name="bankName">対象バンク名</param>
        /// <param name="eventName">対象イベント名</param>
        public static void PlaySE( string bankName, string eventName )
        {
            // Plays through the shared SE player. The request is silently dropped when BattleSound
            // is absent, and the same guard applies to each play method below.
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.SE.Play( bankName, eventName );
            }
        }

        /// <summary>
        /// 通常ダメージヒット音 再生
        /// </summary>
        public static void PlayNormalDamageHit( BattlePawn victim, BattleDamageInfo damageInfo )
        {
            // Forwards the victim and damage info unchanged; choosing the actual hit sound is left
            // to the SE player.
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.SE.PlayNormalDamageHit( victim, damageInfo );
            }
        }

        /// <summary>
        /// とどめダメージヒット音 再生
        /// </summary>
        public static void PlayFinishDamageHit( BattlePawn victim, BattleDamageInfo damageInfo )
        {
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.SE.PlayFinishDamageHit( victim, damageInfo );
            }
        }

        /// <summary>
        /// 衝突部隊登場 再生
        /// </summary>
        /// <param name="squad">登場部隊</param>
        /// <param name="delay">再生までのディレイ</param>
        public static void PlaySquadAppear( BattleSquad squad, float delay = 0f )
        {
            // The delay, 0 by default, is passed straight through, so the wait before playback is
            // handled by the SE player and not here.
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.SE.PlaySquadAppear( squad, delay );
            }
        }


        /// <summary>
        /// 衝突部隊攻撃移動 再生
        /// </summary>
        /// <param name="squad">移動部隊</param>
        /// <param name="delay">再生までのディレイ</param>
        public static void PlaySquadAttackMove( BattleSquad squad, float delay = 0f )
        {
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.SE.PlaySquadAttackMove( squad, delay );
            }
        }


        /// <summary>
        /// 衝突部隊攻撃 再生
        /// </summary>
        /// <param name="squad">攻撃部隊</param>
        /// <param name="delay">再生までのディレイ</param>
        public static void PlaySquadAttack( BattleSquad squad, float delay = 0f )
        {
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.SE.PlaySquadAttack( squad, delay );
            }
        }


        /// <summary>
        /// 衝突部隊消失 再生
        /// </summary>
        /// <param name="squad">消失部隊</param>
        /// <param name="delay">再生までのディレイ</param>
        public static void PlaySquadDisapper( BattleSquad squad, float delay = 0f )
        {
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.SE.PlaySquadDisapper( squad, delay );
            }
        }


        /// <summary>
        /// 衝突部隊戦闘不能 再生
        /// </summary>
        /// <param name="squad">戦闘不能部隊</param>
        /// <param name="delay">再生までのディレイ</param>
        public static void PlaySquadDown( BattleSquad squad, float delay = 0f )
        {
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.SE.PlaySquadDown( squad, delay );
            }
        }


        /// <summary>
        /// BS付加耐性 再生
        /// </summary>
        public static void PlayAbnormalStateResist( float delay = 0f )
        {
            // Takes only a delay and no state id, unlike PlayAbnormalStateAdd below.
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.SE.PlayAbnormalStateResist( delay );
            }
        }


        /// <summary>
        /// BS付加 再生
        /// </summary>
        public static void PlayAbnormalStateAdd( AbnormalStateID stateID, float delay = 0f )
        {
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.SE.PlayAbnormalStateAdd( stateID, delay );
            }
        }


        /// <summary>
        /// バフ付加 再生
        /// </summary>
        public static void PlayBufAdd( BufID bufID, float delay = 0f )
        {
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.SE.PlayBufAdd( bufID, delay );
            }
        }

        /// <summary>
        /// スキルの攻撃時SE再生
        /// </summary>
        /// <param name="attackSquad">攻撃者</param>
        public static void PlaySkillAttackSE( BattleSquad attackSquad, SkillSEParam seParam, float delay = 0f )
        {
            // Passes the attacking squad and its SkillSEParam through unchanged. The hit variant
            // below takes the same arguments.
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.SE.PlaySkillAttackSE( attackSquad, seParam, delay );
            }
        }

        /// <summary>
        /// スキルの被弾時SE再生
        /// </summary>
        /// <param name="attackSquad">攻撃者</param>
        public static void PlaySkillHitSE( BattleSquad attackSquad, SkillSEParam seParam, float delay = 0f )
        {
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.SE.PlaySkillHitSE( attackSquad, seParam, delay );
            }
        }

        /// <summary>
        /// 助っ人アピアランスカットインSE再生
        /// </summary>
        /// <param name="delay">再生までのディレイ</param>
        public static void PlayHelperAppearanceCutin( float delay = 0f )
        {
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.SE.PlayHelperAppearanceCutin( delay );
            }
        }

        /// <summary>
        /// 助っ人カードセット SE再生
        /// </summary>
        /// <param name="delay">再生までのディレイ</param>
        public static void PlayHelperCardSet( float delay = 0f )
        {
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.SE.PlayHelperCardSet( delay );
            }
        }

        /// <summary>
        /// アタッチすべきバンク名をプリロード(指定したattrのみ行われる)
        /// </summary>
        /// <param name="attr">属性</param>
        public static void PreloadSEBankByAttr( PawnAttribute attr )
        {
            // Preload and unload by attribute come as a pair; a bank preloaded here for an
            // attribute is released through UnloadSEBankByAttr with the same attribute.
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.PreloadSEBankByAttr( attr );
            }
        }

        /// <summary>
        /// アタッチすべきバンク名をアンロード(指定したattrのみ行われる)
        /// </summary>
        /// <param name="attr">属性</param>
        public static void UnloadSEBankByAttr( PawnAttribute attr )
        {
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.UnloadSEBankByAttr( attr );
            }
        }

        /// <summary>
        /// アタッチすべきバンク名をプリロード(指定したpath以下のみ行われる)
        /// </summary>
        /// <param name="skillPrefabPath">Prefabのパス</param>
        public static void PreloadSEBankBySkillPrefab( string skillPrefabPath )
        {
            // Counterpart of UnloadSEBankBySkillPrefab; pass the same prefab path to both so the
            // same banks are loaded and released.
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.PreloadSEBankBySkillPrefab( skillPrefabPath );
            }
        }

        /// <summary>
        /// アタッチすべきバンク名をアンロード(指定したpath以下のみ行われる)
        /// </summary>
        /// <param name="skillPrefabPath">Prefabのパス</param>
        public static void UnloadSEBankBySkillPrefab( string skillPrefabPath )
        {
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.UnloadSEBankBySkillPrefab( skillPrefabPath );
            }
        }

        #endregion

        #region バトル共用BGM

        /// <summary>
        /// BGM再生
        /// </summary>
        public static void PlayBGM()
        {
            // The parameterless overload calls BGM.Play() without a bank name, while the string
            // overload below names the bank to play.
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.BGM.Play();
            }
        }

        /// <summary>
        /// BGMをロードする
        /// </summary>
        /// <param name="bankName">対象バンク名</param>
        public static void LoadBGMBank( string bankName, System.Action onFinish )
        {
            // Unlike Initialize, onFinish is not invoked when BattleSound is absent. A caller that
            // waits for it will never be notified in that case.
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.BGM.LoadBank( bankName, onFinish );
            }
        }

        /// <summary>
        /// BGM指定再生
        /// </summary>
        /// <param name="bankName">対象バンク名</param>
        public static void PlayBGM( string bankName )
        {
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.BGM.Play( bankName );
            }
        }

        /// <summary>
        /// Returns string.Empty when BattleSound is missing; otherwise it returns whatever the BGM
        /// player reports as the current bank.
        /// </summary>
        public static string GetCurrentBGMBankName()
        {
            if ( CheckSoundExist() )
            {
                return BattleSceneSingletonBase<BattleSound>.Instance.BGM.GetCurrentBGMBankName();
            }
            return string.Empty;
        }

        /// <summary>
        /// BGM停止
        /// </summary>
        public static void StopBGM( float fadeTime = 0.5f )
        {
            // fadeTime defaults to 0.5 and is handed to the BGM player's Stop unchanged; pass 0
            // for the stop call to receive a zero fade time.
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.BGM.Stop( fadeTime );
            }
        }

        /// <summary>
        /// BGMのアンロード
        /// </summary>
        /// <param name="bankName">アンロードするバンク名</param>
        public static void UnloadBGMBank( string bankName )
        {
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.BGM.UnloadBank( bankName );
            }
        }

        #endregion

        #region バトル共用ボイス

        /// <summary>
        /// Always passes a delay of 0f, so damage voices are never queued through this entry point.
        /// </summary>
        public static void PlayDamageVoice( BattleDamageInfo dm, BattleSquad victim )
        {
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.Voice.PlayDamageVoice( dm, victim, 0f );
            }
        }

        /// <summary>
        /// ボスを倒した際の声
        /// </summary>
        /// <param name="defeatedBossCharaId">倒されたボスのID</param>
        public static void PlayDefeatBossVoice( int defeatedBossCharaId, float delay = 0f )
        {
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.Voice.PlayDefeatBossVoice( defeatedBossCharaId, delay );
            }
        }

        /// <summary>
        /// キャラ選択時ボイス再生
        /// </summary>
        /// <param name="chara">再生するキャラ</param>
        public static void PlaySelectCharaVoice( IBattleChara chara, float delay = 0f )
        {
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.Voice.PlaySelectCharaVoice( chara, delay );
            }
        }

        /// <summary>
        /// The damage info is used to pick the voice situation from its Weakness, and ownerChara
        /// supplies the character id.
        /// </summary>
        public static void PlayAttackVoice( BattleDamageInfo dm, IBattleChara ownerChara, float delay = 0f )
        {
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.Voice.PlayAttackVoice( dm, ownerChara, delay );
            }
        }

        /// <summary>
        /// スペシャルスキルボイス再生
        /// </summary>
        /// <param name="chara">再生するキャラ</param>
        public static void PlaySkillVoice( IBattleChara chara, bool isSuperSkill, float delay = 0f )
        {
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.Voice.PlaySkillVoice( chara, isSuperSkill, delay );
            }
        }

        /// <summary>
        /// HPが0になったときのボイス再生
        /// </summary>
        /// <param name="charaId">対象キャラID</param>
        public static void PlayHPZeroVoice( int charaId, float delay = 0f )
        {
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.Voice.PlayHPZeroVoice( charaId, delay );
            }
        }

        /// <summary>
        /// 指定したボイスバンクを開放する
        /// </summary>
        /// <param name="charaId">キャラID</param>
        public static void UnloadVoiceBank( uint charaId )
        {
            // Ids are uint here, matching PreloadVoiceBank; BattleVoicePlayer compares them
            // against the int ids it stores.
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.Voice.UnloadVoiceBank( charaId );
            }
        }

        /// <summary>
        /// ボイスを再生する前に呼出し、対象キャラのデータファイルをロードしておく
        /// </summary>
        /// <param name="charaId"></param>
        public static void PreloadVoiceBank( uint charaId )
        {
            if ( CheckSoundExist() )
            {
                BattleSceneSingletonBase<BattleSound>.Instance.Voice.PreloadVoiceBank( charaId );
            }
        }

        #endregion
    }
}  //  end namespace


namespace Landetix.GameComponent.Battle
{

    /// <summary>
    /// バトルボイス再生するプレイヤー
    /// キャラごとにバンクが生成されるので、一つのインスタンスで全キャラのボイスを再生できます
    /// </summary>
    public class BattleVoicePlayer
    {
        /// <summary>
        /// One queued voice request. delayTime is decreased by Time.deltaTime in UpdateDelayVoice
        /// and the voice plays once it reaches zero or below.
        /// </summary>
        private class DelayVoice
        {
            public PlayVoiceSituations situation;
            public int charaId;
            public float delayTime;
        }

        /// <summary>
        /// ボイスバンクを生成する場合はこのクラスでラップしておくとわかりやすい
        /// </summary>
        private class InternalVoicePlayer
        {
            public DeALAudioVoicePlayer dealAudioVoicePlayer = null;

            /// <summary>
            /// Stays -1 only until GetVoicePlayer fills it in right after creating the component.
            /// </summary>
            public int charaId = -1;
        }

        /// <summary>
        /// ボイスを再生しない
        /// </summary>
        private bool forceNoVoice = false;
        /// <summary>
        /// When true, PlayOrAddDelay drops new requests and UpdatePlayer stops counting down.
        /// Entries already in delayVoiceList are kept and resume counting once this is set back to
        /// false.
        /// </summary>
        public bool ForceNoVoice
        {
            get { return forceNoVoice; }
            set { forceNoVoice = value; }
        }

        /// <summary>
        /// Pending delayed voices in insertion order. AddDelay appends to it and UpdateDelayVoice
        /// removes entries after playing them.
        /// </summary>
        private List<DelayVoice> delayVoiceList = new List<DelayVoice>();

        /// <summary>
        /// 生成したボイスプレイヤーを保持しておくリスト
        /// </summary>
        private List<InternalVoicePlayer> voicePlayers = new List<InternalVoicePlayer>();

        /// <summary>
        /// スペシャルスキルボイス再生
        /// </summary>
        /// <param name="chara">再生するキャラ</param>
        public void PlaySkillVoice( IBattleChara chara, bool isSuperSkill, float delay = 0f )
        {
            // A super skill maps to s_skill_a and any other skill to s_skill_b.
            var situation = ( isSuperSkill ) ?
                PlayVoiceSituations.s_skill_a : PlayVoiceSituations.s_skill_b;

            PlayOrAddDelay( situation, chara.GetCharaId(), delay );
        }

        /// <summary>
        /// 攻撃ボイス
        /// </summary>
        /// <param name="dm"></param>
        /// <param name="ownerChara"></param>
        public void PlayAttackVoice( BattleDamageInfo dm, IBattleChara ownerChara, float delay = 0f )
        {
            // Mapping from Weakness to situation: Weak gives c, Even gives a, Strong gives b. Any
            // other value keeps the default a.
            var situation = PlayVoiceSituations.s_normal_attack_a;
            switch ( dm.Weakness )
            {
                case PawnAttributeMatchType.Weak:
                    situation = PlayVoiceSituations.s_normal_attack_c;
                    break;
                case PawnAttributeMatchType.Even:
                    situation = PlayVoiceSituations.s_normal_attack_a;
                    break;
                case PawnAttributeMatchType.Strong:
                    situation = PlayVoiceSituations.s_normal_attack_b;
                    break;
                default:
                    break;
            }

            PlayOrAddDelay( situation, ownerChara.GetCharaId(), delay );
        }

        /// <summary>
        /// キャラ選択時ボイス再生
        /// </summary>
        /// <param name="chara">再生するキャラ</param>
        public void PlaySelectCharaVoice( IBattleChara chara, float delay = 0f )
        {
            PlayOrAddDelay( PlayVoiceSituations.s_tap, chara.GetCharaId(), delay );
        }

        /// <summary>
        /// ボスを倒した際の声
        /// </summary>
        /// <param name="defeatedBossCharaId">倒されたボスのID</param>
        public void PlayDefeatBossVoice( int defeatedBossCharaId, float delay = 0f )
        {
            // Uses the defeated boss's own id, so the line comes from the boss's voice bank.
            PlayOrAddDelay( PlayVoiceSituations.s_damage_boss, defeatedBossCharaId, delay );
        }

        /// <summary>
        /// ダメージを受けたときのボイス
        /// </summary>
        /// <param name="dm">ダメージ情報</param>
        /// <param name="victim">ダメージを受けた部隊</param>
        public void PlayDamageVoice( BattleDamageInfo dm, BattleSquad victim, float delay = 0f )
        {
            IBattleChara victimBChara = null;
            // Resolves the victim character through the current battle. SquadIndex selects the
            // slot, and friendly squads map to Side.A while others map to Side.B. If there is no
            // battle or the lookup returns null, the method returns without playing anything.
            if ( BattleSceneSingletonBase<BattleGameInfo>.Instance.battle != null )
            {
                victimBChara = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.GetCharaIF(
                    victim.SquadIndex,
                    ( victim.IsFriend ) ? Side.A : Side.B );
            }

            if ( victimBChara == null )
            {
                return;
            }

            var situation = PlayVoiceSituations.s_normal_damage_a;
            // Same letter mapping as PlayAttackVoice: Even gives a, Strong gives b, Weak gives c,
            // and any other value stays a.
            switch ( dm.Weakness )
            {
                case PawnAttributeMatchType.Even:
                    situation = PlayVoiceSituations.s_normal_damage_a;
                    break;
                case PawnAttributeMatchType.Strong:
                    situation = PlayVoiceSituations.s_normal_damage_b;
                    break;
                case PawnAttributeMatchType.Weak:
                    situation = PlayVoiceSituations.s_normal_damage_c;
                    break;
                default:
                    break;
            }

            PlayOrAddDelay( situation, victimBChara.GetCharaId(), delay );
        }

        /// <summary>
        /// HPが0になったときのボイスを再生する
        /// </summary>
        /// <param name="charaId">対象キャラID</param>
        public void PlayHPZeroVoice( int charaId, float delay = 0f )
        {
            PlayOrAddDelay( PlayVoiceSituations.s_hp_zero, charaId, delay );
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        public void UpdatePlayer()
        {
            // Delayed voices only advance while voices are allowed. This must be called every
            // frame for queued voices to play at all.
            if ( !ForceNoVoice )
            {
                UpdateDelayVoice();
            }
        }

        /// <summary>
        /// 必要なボイスバンクを事前ロード
        /// </summary>
        /// <param name="initParam">バトル初期化情報</param>
        public void PreloadVoiceBanks( BattleInitParam initParam )
        {
            // Collects each distinct character id across every player's unit plus the optional
            // helper. For example, units holding 101 and 102 plus helper 101 lead to two preloads,
            // not three.
            HashSet<uint> charaIdSet = new HashSet<uint>();

            var players = initParam.GetPlayers();
            foreach ( var player in players )
            {
                var charas = player.GetUnitIF().GetCharasIF();
                foreach ( var chara in charas )
                {
                    // Character ids are cast from int to uint for the set, then cast back to int
                    // in PreloadVoiceBank.
                    uint charaId = (uint)chara.GetCharaId();
                    if ( !charaIdSet.Contains( charaId ) )
                    {
                        charaIdSet.Add( charaId );
                    }
                }
            }

            // A helper is optional; when HelperCharacterData is null only the player units'
            // characters are preloaded.
            if ( initParam.HelperCharacterData != null )
            {
                uint helperCharaId = initParam.HelperCharacterData.CharacterID;
                if ( !charaIdSet.Contains( helperCharaId ) )
                {
                    charaIdSet.Add( helperCharaId );
                }
            }

            foreach ( var charaId in charaIdSet )
            {
                PreloadVoiceBank( charaId );
            }
        }

        /// <summary>
        /// 指定キャラのボイスを再生できるように事前にロードしておく
        /// </summary>
        /// <param name="charaId">対象キャラID</param>
        public void PreloadVoiceBank( uint charaId )
        {
            // Preloading here means making sure a DeALAudioVoicePlayer exists for the id; an
            // existing entry is reused. Use IsVoicePlayerAvailable to learn when its bank is
            // ready.
            GetVoicePlayer( (int)charaId );
        }

        /// <summary>
        /// すべてのキャラクターでボイスを再生可能な状態かどうか
        /// </summary>
        public bool IsVoicePlayerAvailableAll()
        {
            // Checks every entry without stopping early and returns true for an empty list, so it
            // reports ready before any preload has happened.
            bool isReady = true;
            foreach ( var voicePlayer in voicePlayers )
            {
                if ( !IsVoicePlayerAvailableInternal( voicePlayer.charaId ) )
                {
                    isReady = false;
                }
            }
            return isReady;
        }

        /// <summary>
        /// 指定キャラでボイスを再生可能な状態かどうか
        /// </summary>
        /// <param name="charaId">対象キャラID</param>
        public bool IsVoicePlayerAvailable( uint charaId )
        {
            return IsVoicePlayerAvailableInternal( (int)charaId );
        }

        /// <summary>
        /// 指定したボイスバンクをすべて開放する
        /// </summary>
        public void UnloadVoiceBankALL()
        {
            // For each player, the bank is unloaded and unloadBankOnDestroy is cleared before the
            // component is destroyed. The reference is then nulled because Unity defers Destroy
            // until the end of the frame.
            foreach ( var voicePlayer in voicePlayers )
            {
                voicePlayer.dealAudioVoicePlayer.UnloadBank();
                voicePlayer.dealAudioVoicePlayer.unloadBankOnDestroy = false;
                GameObject.Destroy( voicePlayer.dealAudioVoicePlayer );
                voicePlayer.dealAudioVoicePlayer = null;
            }

            voicePlayers.Clear();
        }

        /// <summary>
        /// 指定したボイスバンクを開放する
        /// </summary>
        /// <param name="charaId">キャラID</param>
        public void UnloadVoiceBank( uint charaId )
        {
            // Finds the first entry whose stored int id equals the given uint. When none matches
            // nothing happens, so unloading an unknown id is harmless.
            var voicePlayer = voicePlayers.Find( ( x => x.charaId == charaId ) ) as InternalVoicePlayer;
            if ( voicePlayer != null )
            {
                voicePlayer.dealAudioVoicePlayer.UnloadBank();
                voicePlayer.dealAudioVoicePlayer.unloadBankOnDestroy = false;
                GameObject.Destroy( voicePlayer.dealAudioVoicePlayer );
                voicePlayer.dealAudioVoicePlayer = null;

                // Removing the entry means a later play or preload for the same id creates a fresh
                // component through GetVoicePlayer.
                voicePlayers.Remove( voicePlayer );
            }
        }

        /// <summary>
        /// ボイス再生命令を送る ディレイ指定がされてるときはディレイ内部に追加する
        /// </summary>
        /// <param name="situation">再生ボイスのシチュエーション</param>
        /// <param name="charaId">ボイスの対象となるキャラのID</param>
        /// <param name="delay"></param>
        private void PlayOrAddDelay( PlayVoiceSituations situation, int charaId, float delay = 0f )
        {
            // Requests made while voices are forced off are dropped, not queued, so they do not
            // play later.
            if ( ForceNoVoice )
            {
                return;
            }

            // Only a strictly positive delay is queued; zero or a negative value plays in the same
            // call.
            if ( delay > 0f )
            {
                AddDelay( situation, charaId, delay );
            }
            else
            {
                PlayMain( situation, charaId );
            }
        }

        /// <summary>
        /// ボイスを再生
        /// </summary>
        /// <param name="situation">再生ボイスのシチュエーション</param>
        /// <param name="charaId">ボイスの対象となるキャラのID</param>
        private void PlayMain( PlayVoiceSituations situation, int charaId )
        {
            // GetVoicePlayer creates a component on demand, so playing for a character that was
            // never preloaded adds one. If its AudioBank is still null, this request is skipped
            // and not retried.
            InternalVoicePlayer ivp = GetVoicePlayer( charaId );

            if ( ivp != null && ivp.dealAudioVoicePlayer != null
                && ivp.dealAudioVoicePlayer.AudioBank != null )
            {
                Debug.Log( string.Format( "call play voice. situation:[{0}], charaId:[{1}]",
                    situation, charaId ) );

                // The situation enum value is passed to the voice player as an int.
                ivp.dealAudioVoicePlayer.Play( (int)situation );
            }
        }

        /// <summary>
        /// ディレイ内部のボイスを取り扱う
        /// </summary>
        private void UpdateDelayVoice()
        {
            // Each call subtracts this frame's Time.deltaTime from every entry. For example, a 0.5
            // second delay at a steady 60 fps (about 0.0167 per frame) reaches zero around the
            // 30th update. Entries that are due play in list order.
            List<DelayVoice> playList = new List<DelayVoice>();
            // 列挙中のリストを書き換えるとエラーになるので、再生するボイスは別リストに集めてから処理する
            foreach ( var delayVoice in delayVoiceList )
            {
                delayVoice.delayTime -= Time.deltaTime;
                if ( delayVoice.delayTime <= 0f )
                {
                    playList.Add( delayVoice );
                }
            }

            foreach ( var playVoice in playList )
            {
                PlayMain( playVoice.situation, playVoice.charaId );
                delayVoiceList.Remove( playVoice );
            }
        }

        /// <summary>
        /// ディレイ内部にボイスを追加
        /// </summary>
        /// <param name="situation">再生ボイスのシチュエーション</param>
        /// <param name="charaId">ボイスの対象となるキャラのID</param>
        /// <param name="delay">追加する時間</param>
        private void AddDelay( PlayVoiceSituations situation, int charaId, float delay )
        {
            // Stores the full delay as given; the countdown starts on the next UpdatePlayer call.
            DelayVoice dv = new DelayVoice();
            dv.situation = situation;
            dv.charaId = charaId;
            dv.delayTime = delay;
            delayVoiceList.Add( dv );
        }

        /// <summary>
        /// キャラクターに対応するボイスプレイヤーを取得
        /// </summary>
        /// <param name="charaId">キャラクターのID</param>
        /// <returns>ない場合は新規作成 生成に失敗した場合はnull</returns>
        private InternalVoicePlayer GetVoicePlayer( int charaId )
        {
            // Lookup by id returns the first match. On a miss the new component is added to
            // BattleSound's game object, so a BattleSound instance must exist whenever this runs.
            InternalVoicePlayer result = voicePlayers.Find( ( x => x.charaId == charaId ) ) as InternalVoicePlayer;
            if ( result == null )
            {
                // 生成
                DeALAudioVoicePlayer voicePlayer = BattleSceneSingletonBase<BattleSound>.Instance.gameObject.AddComponent<DeALAudioVoicePlayer>();
                // On failure an error is logged and null is returned; callers such as PlayMain
                // check for null before playing.
                if ( voicePlayer == null )
                {
                    Debug.LogError( "failed to AddComponet DeALAudioVoicePlayer to BattleSound" );
                    return null;
                }

                // The component is initialized with the id before it is listed, so list entries
                // always carry an initialized player.
                voicePlayer.Initialize( charaId );

                // リストに配置
                InternalVoicePlayer preset = new InternalVoicePlayer();
                preset.dealAudioVoicePlayer = voicePlayer;
                preset.charaId = charaId;

                voicePlayers.Add( preset );
                result = preset;
            }

            return result;
        }

        /// <summary>
        /// 内部 
        /// ロードが終わっているかどうか
        /// ボイスプレイヤーとバンクが存在して、ロードも終わっている状態を調べる
        /// </summary>
        private bool IsVoicePlayerAvailableInternal( int charaId )
        {
            // Ready means an entry exists with a player and an AudioBank, the DeALAudio singleton
            // exists and it reports that bank's name as loaded; any missing piece gives false.
            var ivp = voicePlayers.Find( ( x => x.charaId == charaId ) ) as InternalVoicePlayer;
            if ( ivp == null ||
                ivp.dealAudioVoicePlayer == null ||
                ivp.dealAudioVoicePlayer.AudioBank == null )
            {
                return false;
            }

            if ( TeldaRel.Singleton<DeALAudio>.IsInstanceExist &&
                TeldaRel.Singleton<DeALAudio>.Instance.IsBankLoaded( ivp.dealAudioVoicePlayer.AudioBank.BankName ) )
            {
                return true;
            }

            return false;
        }
    }
} // end namespace

namespace Landetix.GameComponent.Battle
{
    // 
    // スペシャルアクションサポートコンポーネント
    // 演出情報と、キャラクターデータとセリフをセットアップに必要な公開フィールドを要している。
    // Playが呼び出しされたタイミングで、Instantiateされたオブジェクトにそれらの情報はコピーされる。 
    //
    public class BattleSpecialActionStarter : GameBehaviour
    {
        /// <summary>
        /// These fields are hidden from the Inspector and are expected to be filled by code before
        /// Play is called.
        /// </summary>
        [HideInInspector]
        public BattleSpecialActionCutscene CutsceneTemplate;

        [HideInInspector]
        public BattleSquad Instigator;

        [HideInInspector]
        public BattleSpecialActionModel SpecialActionModel;

        /// <summary>
        /// Set only when Play runs on an active object. It stays null while a start is deferred, so
        /// IsPlaying reports false during that time.
        /// </summary>
        private BattleSpecialActionCutscenePlayer cutscenePlayer;
        private bool bPlayOnStart;
        /// <summary>
        /// True only while the added cutscene player reports playing; before Play or after a
        /// deferred request it is false.
        /// </summary>
        public bool IsPlaying
        {
            get { return cutscenePlayer != null && cutscenePlayer.IsPlaying; }
        }

        /// <summary>
        /// Runs a Play that was put off because the object was inactive. The flag is cleared first
        /// so Play does not defer again.
        /// </summary>
        void Start()
        {
            if ( bPlayOnStart )
            {
                bPlayOnStart = false;
                Play();
            }
        }

        /// <summary>
        /// Instigator and CutsceneTemplate are both required, and a missing one only logs a
        /// warning. Each successful call adds a new BattleSpecialActionCutscenePlayer, and
        /// cutscenePlayer then points to the latest one.
        /// </summary>
        public void Play()
        {
            if ( Instigator == null )
            {
                Debug.LogWarning( "Instigator is null." );
                return;
            }

            if ( CutsceneTemplate == null )
            {
                Debug.LogWarning( "No cutscene template specified." );
                return;
            }

            if ( gameObject.activeSelf )
            {
                // The player gets a back-reference to this starter, which the cutscene clone later
                // uses to read Instigator and SpecialActionModel.
                cutscenePlayer = gameObject.AddComponent<BattleSpecialActionCutscenePlayer>();
                cutscenePlayer.specialActionStarter = this;
                cutscenePlayer.CutsceneTemplate = CutsceneTemplate;
                cutscenePlayer.Play();
            }
            else
            {
                // Inactive objects cannot start coroutines, so playback waits for Start after the
                // object is activated.
                bPlayOnStart = true;
            }
        }

        /// <summary>
        /// Destroys both the template's object and this object; CutsceneTemplate must be non-null
        /// when this is called.
        /// </summary>
        public void Dispose()
        {
            GameObject.Destroy( CutsceneTemplate.gameObject );
            GameObject.Destroy( gameObject );
        }
    }
} // end namespace

namespace Landetix.GameComponent.Battle
{
    // 
    // スペシャルアクションカットシーンのインスタンスを実体化して実行するためのコンポーネント。
    // <remarks>
    // BattleSpecialActionStarterに付与される。
    // </remarks>
    // 
    public class BattleSpecialActionCutscenePlayer : GameBehaviour
    {
        [HideInInspector]
        public BattleSpecialActionStarter specialActionStarter;

        [HideInInspector]
        public BattleSpecialActionCutscene CutsceneTemplate;

        /// <summary>
        /// Set true when MainLoop starts and false once every cutscene clone has stopped playing.
        /// </summary>
        protected bool isPlaying;
        private bool bPlayOnStart;

        private List<BattleSpecialActionCutscene>
            cutsceneInstances = new List<BattleSpecialActionCutscene>();

        /// <summary>
        /// Also counts a deferred start as playing, so callers keep waiting between Play on an
        /// inactive object and its Start.
        /// </summary>
        public bool IsPlaying
        {
            get { return bPlayOnStart || isPlaying; }
        }

        public void Play()
        {
            if ( gameObject.activeSelf )
            {
                if ( CutsceneTemplate == null )
                {
                    Debug.LogWarning( "cutsceneTemplate is null." );
                    return;
                }

                isPlaying = true;
                // The coroutine is started by its string name, so renaming MainLoop breaks this
                // call without a compile error.
                StartCoroutine( "MainLoop" );
            }
            else
            {
                bPlayOnStart = true;
            }
        }

        void Start()
        {
            if ( bPlayOnStart == true )
            {
                bPlayOnStart = false;
                Play();
            }
        }

        private IEnumerator MainLoop()
        {
            // Creating the clone can return null; then the list stays empty and the wait loop
            // below ends at once.
            var cutsceneInstance = CreateCutscene( CutsceneTemplate );
            if ( cutsceneInstance != null )
            {
                // The starter reference must be set before Play, because the clone's Play reads
                // the instigator's barycenter from it.
                cutsceneInstance.specialActionStarter = specialActionStarter;
                cutsceneInstance.Play();
                cutsceneInstances.Add( cutsceneInstance );
            }

            // Polls once per frame until no clone reports IsPlaying.
            while ( cutsceneInstances.Find( n => n.IsPlaying ) != null )
            {
                yield return null;
            }

            isPlaying = false;

            // Each clone's game object is destroyed and its slot nulled before the list is
            // cleared, so nothing is reused on a later Play.
            for ( int i = 0; i < cutsceneInstances.Count; ++i )
            {
                GameObject.Destroy( cutsceneInstances[i].gameObject );
                cutsceneInstances[i] = null;
            }

            cutsceneInstances.Clear();
            yield break;
        }

        private BattleSpecialActionCutscene CreateCutscene( BattleSkillCutscene template )
        {
            // Clones the CutsceneTemplate field's game object.
            GameObject go = Instantiate( CutsceneTemplate.gameObject ) as GameObject;
            if ( go == null )
            {
                Debug.LogWarning(
                    "couldn't create cutscene gameobject of " + CutsceneTemplate.name );
                return null;
            }

            // The clone is parented under this object, which ties its lifetime to the starter. It
            // is activated here, so an inactive template can still be played.
            go.transform.parent = this.gameObject.transform;
            go.SetActive( true );

            // A clone without a BattleSpecialActionCutscene component is destroyed at once and
            // null is returned.
            var cs = go.GetComponent<BattleSpecialActionCutscene>();
            if ( cs == null )
            {
                Debug.LogWarning(
                    "couldn't find BattleSpecialActionCutscene component in " + go );

                Object.Destroy( go );
                return null;
            }

            return cs;
        }
    }
} // end namespace

namespace Landetix.GameComponent.Battle
{
    // 
    // BattleSpecialActionCutscenePlayerによって子の形で生成される実体オブジェクト。
    // 
    public class BattleSpecialActionCutscene : BattleSkillCutscene
    {
        /// <summary>
        /// Name of the take passed to the animator data; it must exist on that data or the cutscene
        /// ends without playing.
        /// </summary>
        [SerializeField]
        private string cutsceneTakeName = "Take1";

        [HideInInspector]
        public BattleSpecialActionStarter specialActionStarter;

        private MateAnimatorExt.AnimatorData cutsceneData;
        private int textWindowOpenedCount;
        /// <summary>
        /// Upper limit for the playing sequence's duration, checked every frame in Cutscene.
        /// </summary>
        private readonly float InvalidDuaration = 15f;

        public override void Play()
        {
            // The attack flag is reset, and the clone is moved to the instigator's barycenter with
            // identity rotation before playback starts.
            isSquadAttacking = false;
            transform.position = specialActionStarter.Instigator.BaryCenter;
            transform.rotation = Quaternion.identity;

            if ( gameObject.activeSelf )
            {
                isPlaying = true;
                // Started by string name, so the override must keep the name Cutscene.
                StartCoroutine( "Cutscene" );
            }
            else
            {
                bPlayOnStart = true;
            }
        }

        protected override IEnumerator Cutscene()
        {
            // The AnimatorData must sit on this same object; without it the cutscene ends right
            // away with isPlaying false.
            cutsceneData = gameObject.GetComponent<MateAnimatorExt.AnimatorData>();
            if ( cutsceneData == null )
            {
                Debug.LogWarning( "cutscene data couldn't be found. do nothing." );
                isPlaying = false;
                yield break;
            }

            // Checks the take and the tracks before playing, so a bad take name ends the cutscene
            // instead of running an empty sequence.
            if ( !IsPlayableAnimatorData( cutsceneData, cutsceneTakeName ) )
            {
                Debug.LogWarning(
                    string.Format(
                    "cutscene data [{0}]:take name [{1}] is not playable, " +
                    "this has no traks or no such take name.",
                    cutsceneData.gameObject.name,
                    cutsceneTakeName ) );

                isPlaying = false;
                yield break;
            }

            // The background color is changed only when the setting is enabled, and the same
            // setting restores it at the end with the same setTime.
            if ( BGColorSetting.isUseThis )
            {
                SetBGColor( BGColorSetting.bgColor, BGColorSetting.setTime );
            }

            cutsceneData.Play( cutsceneTakeName );

            // Waits while the sequence plays. The loop is left early once the sequence duration
            // exceeds the limit, and cleanup below still runs.
            while ( cutsceneData.isPlaying )
            {
                if ( !IsValidPlayingAnimatorData( cutsceneData ) )
                {
                    Debug.LogWarning(
                        string.Format(
                        "cutscene data [{0}] is no playing vaidately",
                        cutsceneData.gameObject.name ) );

                    break;
                }

                yield return null;
            }

            // After the animation, waits for any squad attack started during it to finish before
            // the cutscene reports done.
            while ( IsSquadAttacking )
            {
                yield return null;
            }

            IsSquadAttacking = false;

            if ( BGColorSetting.isUseThis )
            {
                SetBGColorDefault( BGColorSetting.setTime );
            }

            isPlaying = false;
            yield break;
        }

        /// <summary>
        /// Playable means the take exists and at least one AMTrack is found among the children,
        /// inactive ones included.
        /// </summary>
        private bool IsPlayableAnimatorData(
            MateAnimatorExt.AnimatorData animatorData,
            string takeName )
        {
            if ( animatorData == null )
            {
                return false;
            }

            if ( !animatorData.TakeExists( cutsceneTakeName ) )
            {
                return false;
            }

            if ( animatorData.GetComponentsInChildren<MateAnimatorExt.AMTrack>( true ).Length == 0 )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// With the 15 limit, a duration of 20 is rejected while exactly 15 still counts as valid.
        /// </summary>
        private bool IsValidPlayingAnimatorData(
            MateAnimatorExt.AnimatorData animatorData )
        {
            if ( animatorData.currentPlayingSequence.duration > InvalidDuaration )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shows the special action message in the log window next to the instigator's character.
        /// It then focuses that character's status card once and hides any leftover skill-input
        /// effect. A null model or a missing status card only logs an error.
        /// </summary>
        protected void ShowBattleDialog()
        {
            if ( specialActionStarter.SpecialActionModel == null )
            {
                Debug.LogError( "special action model is null" );
                return;
            }

            string dialogText = specialActionStarter.SpecialActionModel.Message;
            var instigatorBChara = specialActionStarter.Instigator.GetThisBattleChara();

            BattleSceneSingletonBase<BattleHUD>.Instance.MainHudPanel.LogWindow.ShowBattleTextWithChara(
                dialogText, instigatorBChara );

            // スキルカードのフォーカス
            var statusBase = BattleSceneSingletonBase<BattleHUD>.Instance.GetCharacterStatusBase( instigatorBChara.GetId() );
            if ( statusBase != null )
            {
                statusBase.SetForcusOnce();

                //不要な入力エフェクトを表示してる場合があるので消しておく
                statusBase.HideSkillInputedEffectDirect();
            }
            else
            {
                Debug.LogError(
                    string.Format(
                    "failed to Get BattleCharaStatusBase of battleCharaId[{0}], name[{1}]",
                    instigatorBChara.GetId(), instigatorBChara.GetName() ) );
            }
        }

        /// <summary>
        /// Reads the bank and event names from OffenseSEParam and plays them through
        /// BattleSoundUtil.PlaySE, so nothing plays when BattleSound is absent.
        /// </summary>
        protected void PlayOffenseSE()
        {
            var bankName = OffenseSEParam.skillSEParam.bankName;
            var eventName = OffenseSEParam.skillSEParam.seName;

            BattleSoundUtil.PlaySE( bankName, eventName );
        }
    }
} // end namespace
