/*
 * Handles the pause between one enemy unit and the next in a multi-unit battle, then always moves
 * on to the "pre_deploy" phase. If the battle reports a next enemy unit, it does the following in
 * order: clears the friendly squads, fades or keeps the music, and releases or preloads character
 * textures and voice banks using set differences. It then plays the transition cut-in and HUD
 * updates, resumes the music, and reconciles sound-effect banks. Resource work is split around
 * Operator.SwitchNextEnemyUnit. The character-ID sets and Side B's attributes and skill prefab
 * paths are captured before the switch, and Side B is read again afterwards to get the incoming
 * unit. Music state passes from CheckBGMChage to SwitchToNextBGM through the shared bgmChangeData
 * field.
 */
namespace Landetix.GameComponent.Battle {
    using TeldaRel;
    using TeldaRel.DeAL;
    using Landetix.GameComponent.Common;
    using Landetix.GameComponent.Common.Sound;
    using Landetix.GameComponent.Common.UI;
    using Landetix.Library.Resource;
    using Landetix.Model.Battle;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class BattlePhaseCheckNextUnit : BattlePhase {
        /// <summary>
        /// Reused on every run of this phase. CheckBGMChage rewrites isChangeBGM each time, and
        /// SwitchToNextBGM reads isNextBankLoaded only when isChangeBGM is true, so a stale loaded
        /// flag is never consulted.
        /// </summary>
        private BGMChangeData bgmChangeData = new BGMChangeData();

        public BattlePhaseCheckNextUnit() {
            this.stateName = "next_unit";
        }

        protected override bool IsBackkeyAcceptable() {
            return true;
        }

        protected override void OnBeginState(string previousPhase) {
        }

        protected override void OnEndState(string nextPhase) {
        }

        protected override IEnumerator Coroutine() {
            // The whole switch runs to completion first. When no next enemy unit exists it returns
            // immediately, and the phase still proceeds to pre_deploy.
            yield return base.StartCoroutine(this.TrySwitchNextEnemyUnit());
            yield return this.SwitchPhaseRoutine("pre_deploy");
        }

        private IEnumerator CheckBGMChage() {
            // The same 0.3 seconds serves as the fade-out length and as the plain wait in the
            // no-change branch, so both branches take about the same time.
            float fadeTime = 0.3f;
            // EnemyIndex + 1 is the index being moved to, and the bank changes only when it equals
            // 3. For example, EnemyIndex 2 gives 3 and switches to DefaultBossBattleBgmBank, while
            // EnemyIndex 0 gives 1 and keeps the current music.
            if ((BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.EnemyIndex + 1) == 3) {
                this.bgmChangeData.isChangeBGM = true;
                this.bgmChangeData.isNextBankLoaded = false;
                this.bgmChangeData.nextBgmBankName = BattleBGMBankData.DefaultBossBattleBgmBank;
                // The current bank name is captured before stopping, so the bank that was actually
                // playing is the one unloaded after the fade.
                this.bgmChangeData.unloadBgmBankName = BattleSoundUtil.GetCurrentBGMBankName();
                BattleSoundUtil.StopBGM(fadeTime);
                yield return new WaitForSeconds(fadeTime);
                // Unloading waits until the fade time has passed, so the fading track is not cut
                // off by releasing its bank.
                BattleSoundUtil.UnloadBGMBank(this.bgmChangeData.unloadBgmBankName);
                // Loading finishes asynchronously. The callback flips isNextBankLoaded, which
                // SwitchToNextBGM polls before playing the new bank.
                BattleSoundUtil.LoadBGMBank(this.bgmChangeData.nextBgmBankName, () => { this.bgmChangeData.isNextBankLoaded = true; });
            } else {
                this.bgmChangeData.isChangeBGM = false;
                yield return new WaitForSeconds(fadeTime);
            }
        }

        private IEnumerator SwitchToNextBGM() {
            if (this.bgmChangeData.isChangeBGM) {
                // Waits at most 5 seconds of frame time for the load callback. After that, PlayBGM
                // is called whether or not loading has finished.
                float maxElapsedTime = 5f;
                while (!this.bgmChangeData.isNextBankLoaded) {
                    maxElapsedTime -= Time.deltaTime;
                    if (maxElapsedTime <= 0f) {
                        break;
                    }
                    yield return null;
                }
                BattleSoundUtil.PlayBGM(this.bgmChangeData.nextBgmBankName);
            }
        }

        private IEnumerator TrySwitchNextEnemyUnit() {
            // With no next enemy unit, nothing is undeployed, reloaded or transitioned.
            if (!BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.IsSwitchableNextEnemyUnit()) {
                yield break;
            }
            // Every friendly squad slot is emptied before the switch, so characters are deployed
            // again against the incoming unit.
            foreach (BattleSquad squad in BattleSceneSingletonBase<BattleGameInfo>.Instance.FriendUnit.Squads) {
                BattlePhaseCommand.UndepolyBattleCharaFromSquad(squad.SquadIndex, Side.A);
            }
            yield return base.StartCoroutine(this.CheckBGMChage());
            // Runs before NextUnitTransition, so Side B and EnemyIndex still describe the outgoing
            // enemy while the removable and new character-ID sets are built.
            this.ClearCacheAndPreloadVoiceBank();
            HashSet<PawnAttribute> oldEnemyAttrs = new HashSet<PawnAttribute>();
            HashSet<string> oldEnemySkillPrefabPathes = new HashSet<string>();
            // Snapshot of the outgoing enemy's attributes and skill prefab paths. After the
            // switch, UnloadAndPreloadSEBank compares it with both sides to decide which
            // sound-effect banks can go.
            this.GetCurrentUnitAttrsAndSkillPrefabPathes(Side.B, ref oldEnemyAttrs, ref oldEnemySkillPrefabPathes);
            yield return base.StartCoroutine(this.NextUnitTransition());
            yield return base.StartCoroutine(this.SwitchToNextBGM());
            // Runs after the switch, so reading Side B inside it now yields the incoming enemy.
            this.UnloadAndPreloadSEBank(oldEnemyAttrs, oldEnemySkillPrefabPathes);
            BattleSceneSingletonBase<BattleHUD>.Instance.CharaStatus.UpdateSkillAvailableEffect();
            yield return new WaitForSeconds(0.3f);
            // Frees assets left without references, including textures dropped from ResourceCache
            // in UnloadCharacterTexture.
            Resources.UnloadUnusedAssets();
        }

        private IEnumerator NextUnitTransition() {
            // Advances the battle model to the next enemy unit. The returned unit feeds the HUD
            // re-initialisation below.
            IBattleUnit nextUnit = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.Operator.SwitchNextEnemyUnit();
            // One flag is reused for three callback-driven steps: cut-in, HUD progress and status
            // re-initialisation. Each step is awaited by polling once per frame, and the flag is
            // reset before the next step starts.
            bool finished = false;
            BattleSceneSingletonBase<BattleCutScene>.Instance.PlayNpc3ContinuousCutin(BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.EnemyIndex, () => {
                finished = true;
            });
            while (!finished) {
                yield return null;
            }
            finished = false;
            BattleSceneSingletonBase<BattleHUD>.Instance.MainHudPanel.ProgressNpc3(() => {
                finished = true;
            });
            while (!finished) {
                yield return null;
            }
            finished = false;
            BattleSceneSingletonBase<BattleHUD>.Instance.MainHudPanel.ReInitializeCharaStatusInfo(nextUnit, () => {
                finished = true;
            });
            while (!finished) {
                yield return null;
            }
            // When Side A is damage boosted, the friendly unit is fully recovered between enemy
            // units, with a 0.3-second pause before and after.
            if (BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.IsDamageBoosted(Side.A)) {
                yield return BattleTapSpeedupUtil.WaitTimeDouble(0.3f);
                HelperAppearanceInfo helperAppearInfo = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.Operator.RecoverUnitAll(Side.A);
                // Only a non-null result leads to the helper HUD animations. Status recovery still
                // runs either way.
                if (helperAppearInfo != null) {
                    yield return base.StartCoroutine(this.RevertAppearHelpChara(helperAppearInfo));
                }
                BattleSceneSingletonBase<BattleHUD>.Instance.CharaStatus.RecoverStatusAll(Side.A);
                yield return BattleTapSpeedupUtil.WaitTimeDouble(0.3f);
            }
        }

        private IEnumerator RevertAppearHelpChara(HelperAppearanceInfo helperAppearanceInfo) {
            // Both characters are required for the HUD swap, and if either is null nothing is
            // animated. The selector-button animation and then the helper-icon animation run one
            // after the other, each awaited by polling its completion flag.
            if ((helperAppearanceInfo.HelperChara != null) && (helperAppearanceInfo.ReplacedChara != null)) {
                bool hasFinishedSelectorButtonAnimation = false;
                BattleSceneSingletonBase<BattleHUD>.Instance.CharaStatus.ReplaceDeadCharaWithHelperChara(helperAppearanceInfo.HelperChara, helperAppearanceInfo.ReplacedChara, () => hasFinishedSelectorButtonAnimation = true);
                while (!hasFinishedSelectorButtonAnimation) {
                    yield return null;
                }
                bool hasFinishedHelperIconAnimation = false;
                BattleSceneSingletonBase<BattleHUD>.Instance.PlayHelperIconRecoveryAnimation(() => hasFinishedHelperIconAnimation = true);
                while (!hasFinishedHelperIconAnimation) {
                    yield return null;
                }
            }
        }

        private void ClearCacheAndPreloadVoiceBank() {
            // Three sets are built: friendly IDs (plus the helper), the current enemy's IDs, and
            // the IDs of the unit at progress index EnemyIndex + 1.
            HashSet<uint> userUnitCharacterIds = this.GetUserUnitCharacterIds();
            HashSet<uint> currentEnemyUnitCharacterIds = this.GetCurrentEnemyUnitCharacterIds();
            uint nextProgressIndex = (uint) (BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.EnemyIndex + 1);
            HashSet<uint> nextEnemyUnitCharacterIds = this.GetNextEnemyUnitCharacterIds(nextProgressIndex);
            // Removable means current-enemy IDs used by neither the friendly side nor the next
            // enemy. New means next-enemy IDs used by neither the friendly side nor the current
            // enemy. For example, user {1}, current {2,3} and next {3,4} give removable {2} and
            // new {4}, so character 3's assets stay loaded.
            HashSet<uint> removableCharacterIds = this.GetRemovableCharacterId(userUnitCharacterIds, currentEnemyUnitCharacterIds, nextEnemyUnitCharacterIds);
            HashSet<uint> newCharacterIds = this.GetNewCharacterId(userUnitCharacterIds, currentEnemyUnitCharacterIds, nextEnemyUnitCharacterIds);
            this.UnloadCharacterTexture(removableCharacterIds);
            this.UnloadAndPreloadVoiceBank(removableCharacterIds, newCharacterIds);
            BattleSceneSingletonBase<BattleEffect>.Instance.ClearCache();
        }

        /// <summary>
        /// Clears both sets first, then fills them with the distinct attributes and skill prefab
        /// paths of one side's characters. For Side A, when HelperCharacterData is set, the helper
        /// is included as well.
        /// </summary>
        private void GetCurrentUnitAttrsAndSkillPrefabPathes(Side side, ref HashSet<PawnAttribute> unitAttrs, ref HashSet<string> unitSkillPrefabPathes) {
            unitAttrs.Clear();
            unitSkillPrefabPathes.Clear();
            IList<IBattleChara> charas = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.GetUnitIF(side).GetCharasIF();
            foreach (IBattleChara chara in charas) {
                if (!unitAttrs.Contains(chara.GetAttribute())) {
                    unitAttrs.Add(chara.GetAttribute());
                }
                IList<string> skillPrefabPathes = BattleSEData.GetSkilDirectionPrefabPathes(chara);
                foreach (string skillPrefabPath in skillPrefabPathes) {
                    if (!unitSkillPrefabPathes.Contains(skillPrefabPath)) {
                        unitSkillPrefabPathes.Add(skillPrefabPath);
                    }
                }
            }
            if ((side == Side.A) && (BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.HelperCharacterData != null)) {
                // A chara is built from the helper's data only to read its attribute and skill
                // prefab paths.
                IBattleChara helperChara = BattleCharaBuilder.BuildByCharacterData(BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.HelperCharacterData);
                if (!unitAttrs.Contains(helperChara.GetAttribute())) {
                    unitAttrs.Add(helperChara.GetAttribute());
                }
                IList<string> helperSkillPrefabPathes = BattleSEData.GetSkilDirectionPrefabPathes(helperChara);
                foreach (string helperSkillPrefabPath in helperSkillPrefabPathes) {
                    if (!unitSkillPrefabPathes.Contains(helperSkillPrefabPath)) {
                        unitSkillPrefabPathes.Add(helperSkillPrefabPath);
                    }
                }
            }
        }

        /// <summary>
        /// An old-enemy bank is unloaded only if neither the incoming enemy nor Side A (with
        /// helper) still uses that attribute or skill prefab path. Afterwards, every bank of the
        /// incoming enemy is preloaded. For example, old attributes {X, Y}, next {Y} and friendly
        /// {Z} unload only X's bank.
        /// </summary>
        private void UnloadAndPreloadSEBank(HashSet<PawnAttribute> oldEnemyUnitAttrs, HashSet<string> oldEnemyUnitSkillPrefabPathes) {
            HashSet<PawnAttribute> attrsOfNextEnemyUnit = new HashSet<PawnAttribute>();
            HashSet<string> skillPrefabPathesOfNextEnemyUnit = new HashSet<string>();
            this.GetCurrentUnitAttrsAndSkillPrefabPathes(Side.B, ref attrsOfNextEnemyUnit, ref skillPrefabPathesOfNextEnemyUnit);
            HashSet<PawnAttribute> unitAttrs = new HashSet<PawnAttribute>();
            HashSet<string> unitSkillPrefabPathes = new HashSet<string>();
            this.GetCurrentUnitAttrsAndSkillPrefabPathes(Side.A, ref unitAttrs, ref unitSkillPrefabPathes);
            HashSet<PawnAttribute> allUnitAttrs = new HashSet<PawnAttribute>();
            allUnitAttrs.UnionWith(attrsOfNextEnemyUnit);
            allUnitAttrs.UnionWith(unitAttrs);
            HashSet<string> allSkillPrefabPathes = new HashSet<string>();
            allSkillPrefabPathes.UnionWith(skillPrefabPathesOfNextEnemyUnit);
            allSkillPrefabPathes.UnionWith(unitSkillPrefabPathes);
            foreach (PawnAttribute attribute in oldEnemyUnitAttrs) {
                if (!allUnitAttrs.Contains(attribute)) {
                    BattleSoundUtil.UnloadSEBankByAttr(attribute);
                }
            }
            foreach (string skillPrefabPath in oldEnemyUnitSkillPrefabPathes) {
                if (!allSkillPrefabPathes.Contains(skillPrefabPath)) {
                    BattleSoundUtil.UnloadSEBankBySkillPrefab(skillPrefabPath);
                }
            }
            // Preloading covers every incoming attribute and path, not only those that were absent
            // from the outgoing enemy.
            foreach (PawnAttribute nextAttribute in attrsOfNextEnemyUnit) {
                BattleSoundUtil.PreloadSEBankByAttr(nextAttribute);
            }
            foreach (string nextSkillPrefabPath in skillPrefabPathesOfNextEnemyUnit) {
                BattleSoundUtil.PreloadSEBankBySkillPrefab(nextSkillPrefabPath);
            }
        }

        /// <summary>
        /// For each removable character, up to four textures are handled: bust-up still, its mask,
        /// deck main and its mask. Each is taken out of ResourceCache and unloaded, and any key
        /// absent from CachedResourceList is skipped.
        /// </summary>
        private void UnloadCharacterTexture(HashSet<uint> removableCharacterIds) {
            foreach (uint characterId in removableCharacterIds) {
                string bustUpStillKey = Path.Character.BustUpStill(characterId);
                if (Singleton<CachedResourceManager>.Instance.ResourceCache.CachedResourceList.Contains(bustUpStillKey)) {
                    // The texture is fetched before DisposeResource, so a reference is still held
                    // to pass to Resources.UnloadAsset.
                    Texture2D bustUpStill = Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(bustUpStillKey);
                    Singleton<CachedResourceManager>.Instance.ResourceCache.DisposeResource(bustUpStillKey);
                    Resources.UnloadAsset(bustUpStill);
                }
                string bustUpStillMaskKey = Path.Character.BustUpStillMask(characterId);
                if (Singleton<CachedResourceManager>.Instance.ResourceCache.CachedResourceList.Contains(bustUpStillMaskKey)) {
                    Texture2D bustUpStillMask = Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(bustUpStillMaskKey);
                    Singleton<CachedResourceManager>.Instance.ResourceCache.DisposeResource(bustUpStillMaskKey);
                    Resources.UnloadAsset(bustUpStillMask);
                }
                string deckMainKey = Path.Character.DeckMain(characterId);
                if (Singleton<CachedResourceManager>.Instance.ResourceCache.CachedResourceList.Contains(deckMainKey)) {
                    Texture2D deckMain = Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(deckMainKey);
                    Singleton<CachedResourceManager>.Instance.ResourceCache.DisposeResource(deckMainKey);
                    Resources.UnloadAsset(deckMain);
                }
                string deckMainMaskKey = Path.Character.DeckMainMask(characterId);
                if (Singleton<CachedResourceManager>.Instance.ResourceCache.CachedResourceList.Contains(deckMainMaskKey)) {
                    Texture2D deckMainMask = Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(deckMainMaskKey);
                    Singleton<CachedResourceManager>.Instance.ResourceCache.DisposeResource(deckMainMaskKey);
                    Resources.UnloadAsset(deckMainMask);
                }
            }
        }

        /// <summary>
        /// All unloads happen before any preload.
        /// </summary>
        private void UnloadAndPreloadVoiceBank(HashSet<uint> removableCharacterIds, HashSet<uint> newCharacterIds) {
            foreach (uint removableCharacterId in removableCharacterIds) {
                BattleSoundUtil.UnloadVoiceBank(removableCharacterId);
            }
            foreach (uint newCharacterId in newCharacterIds) {
                BattleSoundUtil.PreloadVoiceBank(newCharacterId);
            }
        }

        /// <summary>
        /// Distinct IDs of the friendly unit's characters, cast to uint, plus the helper's
        /// CharacterID when HelperCharacterData is set.
        /// </summary>
        private HashSet<uint> GetUserUnitCharacterIds() {
            HashSet<uint> set = new HashSet<uint>();
            IBattlePlayerBase playerIF = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.GetPlayerIF(Side.A);
            foreach (IBattleChara chara in playerIF.GetUnitIF().GetCharasIF()) {
                uint charaId = (uint) chara.GetCharaId();
                if (!set.Contains(charaId)) {
                    set.Add(charaId);
                }
            }
            if (BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.HelperCharacterData != null) {
                uint characterID = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.HelperCharacterData.CharacterID;
                if (!set.Contains(characterID)) {
                    set.Add(characterID);
                }
            }
            return set;
        }

        /// <summary>
        /// Distinct IDs of the characters currently in Side B's unit.
        /// </summary>
        private HashSet<uint> GetCurrentEnemyUnitCharacterIds() {
            HashSet<uint> set = new HashSet<uint>();
            IBattlePlayerBase playerIF = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.GetPlayerIF(Side.B);
            foreach (IBattleChara chara in playerIF.GetUnitIF().GetCharasIF()) {
                uint charaId = (uint) chara.GetCharaId();
                if (!set.Contains(charaId)) {
                    set.Add(charaId);
                }
            }
            return set;
        }

        /// <summary>
        /// Finds the init-parameter unit whose Index equals nextProgressIndex. A missing list or a
        /// missing entry is logged and yields an empty set. In that case GetNewCharacterId returns
        /// nothing, and GetRemovableCharacterId treats every current-enemy ID not used by the
        /// friendly side as removable.
        /// </summary>
        private HashSet<uint> GetNextEnemyUnitCharacterIds(uint nextProgressIndex) {
            HashSet<uint> set = new HashSet<uint>();
            List<BattleInitParam.ThreeContinuousBattleUnit> enemyThreeUnitDatas = BattleSceneSingletonBase<BattleGameInfo>.Instance.initParam.GetEnemyThreeUnitDatas();
            if (enemyThreeUnitDatas == null) {
                global::Debug.LogError("threeUnitData is null");
                return set;
            }
            BattleInitParam.ThreeContinuousBattleUnit unit = enemyThreeUnitDatas.Find(x => x.Index == nextProgressIndex);
            if (unit == null) {
                global::Debug.LogError("nextUnitData of nextProgressIndex [" + nextProgressIndex + "] is null");
                return set;
            }
            foreach (CharacterData data in unit.UnitData.UnitCharacters) {
                if (!set.Contains(data.CharacterID)) {
                    set.Add(data.CharacterID);
                }
            }
            return set;
        }

        private HashSet<uint> GetNewCharacterId(HashSet<uint> userUnitCharacterIds, HashSet<uint> currentEnemyUnitCharacterIds, HashSet<uint> nextEnemyUnitCharacterIds) {
            HashSet<uint> remainingCharacterIds = new HashSet<uint>();
            remainingCharacterIds.UnionWith(userUnitCharacterIds);
            remainingCharacterIds.UnionWith(currentEnemyUnitCharacterIds);
            HashSet<uint> newCharacterIds = new HashSet<uint>();
            foreach (uint characterId in nextEnemyUnitCharacterIds) {
                if (!((remainingCharacterIds.Contains(characterId) || newCharacterIds.Contains(characterId)))) {
                    newCharacterIds.Add(characterId);
                }
            }
            return newCharacterIds;
        }

        private HashSet<uint> GetRemovableCharacterId(HashSet<uint> userUnitCharacterIds, HashSet<uint> currentEnemyUnitCharacterIds, HashSet<uint> nextEnemyUnitCharacterIds) {
            HashSet<uint> remainingCharacterIds = new HashSet<uint>();
            remainingCharacterIds.UnionWith(userUnitCharacterIds);
            remainingCharacterIds.UnionWith(nextEnemyUnitCharacterIds);
            HashSet<uint> removableCharacterIds = new HashSet<uint>();
            foreach (uint characterId in currentEnemyUnitCharacterIds) {
                if (!((remainingCharacterIds.Contains(characterId) || removableCharacterIds.Contains(characterId)))) {
                    removableCharacterIds.Add(characterId);
                }
            }
            return removableCharacterIds;
        }

        /// <summary>
        /// Music-switch state for one run. isChangeBGM decides whether SwitchToNextBGM acts at all,
        /// isNextBankLoaded is set by the load callback, and the two names record which bank to
        /// drop and which to play.
        /// </summary>
        private class BGMChangeData {
            public bool isChangeBGM;
            public bool isNextBankLoaded;
            public string unloadBgmBankName = string.Empty;
            public string nextBgmBankName = string.Empty;
        }
    }
}
