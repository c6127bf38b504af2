/*
 * Shows the characters that levelled up one at a time, moving on when OnPress is called.
 * Initialize queues only the view models whose IsLevelUp is true, fades in the base and attaches
 * the particle effect. ShowLevelUpCharasters then dequeues one character, fills in the labels and
 * texture and runs StartAnimation, or fades the whole view out when the queue is empty. The stat
 * field decides what a tap does: during Start it skips to the final state, during End it hides the
 * current character and moves on, and in Init, Skip or Next it is ignored. Each character's
 * texture is disposed when the next character replaces it or when it is hidden.
 */
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;
using Landetix.Model.WarFieldResult;
using UnityEngine;

namespace Landetix.GameComponent.WarFieldResult {

    /// <summary>
    /// レベルアップ表示のコントローラ
    /// </summary>
    public class LimitBreakLevelUpController : GameBehaviour {

        [SerializeField]
        private UISprite backGround;
        [SerializeField]
        private UISprite levelUpBase;
        [SerializeField]
        private UILabel characterNameX;
        [SerializeField]
        private UILabel characterNameY;
        [SerializeField]
        private UILabel characterNameXY;
        [SerializeField]
        private UISprite lv;
        [SerializeField]
        private UISpriteNumber beforeLevel;
        [SerializeField]
        private UISprite arrow;
        [SerializeField]
        private UITexture characterTexture;
        [SerializeField]
        private UISprite levelUp;
        [SerializeField]
        private UISpriteNumber currentLevel;
        [SerializeField]
        private string levelUpEffectName;

        /// <summary>
        /// Characters still waiting to be shown, in list order. Initialize fills it and
        /// ShowLevelUpCharasters drains it.
        /// </summary>
        private Queue<LimitBreakResultUserCharacterViewModel> displayCharacters;
        /// <summary>
        /// The character currently on screen, kept so its texture can be disposed when it is
        /// replaced or hidden.
        /// </summary>
        private LimitBreakResultUserCharacterViewModel displaying;
        private IEnumerator startAnimation;
        private ParticleSystem levelUpEffect;

        private AnimationState stat;

        public LimitBreakLevelUpController() {
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="vmList">レベルアップが発生したキャラクターのリスト</param>
        public void Initialize(List<LimitBreakResultUserCharacterViewModel> vmList) {

            displayCharacters = new Queue<LimitBreakResultUserCharacterViewModel>();
            displaying = null;
            startAnimation = null;
            // Set to Start rather than Init so that the guard in ShowLevelUpCharasters lets the
            // first call through.
            stat = AnimationState.Start;

            GetComponent<AnimatedAlpha>().alpha = 1.0f;

            foreach (LimitBreakResultUserCharacterViewModel vm in vmList) {
                // レベルアップが発生したキャラクターのみフィルタリング
                if (vm.IsLevelUp) {
                    displayCharacters.Enqueue(vm);
                }
            }

            FadeinComponents(new List<Component>() { levelUpBase });
            // The effect prefab is added as a child of the levelUp sprite's object. Its path is a
            // fixed folder plus the name set in the inspector.
            levelUpEffect = ParticlePrefabManager.AddChild(levelUp.gameObject, "Prefabs/V6.0/Effects/" + levelUpEffectName).GetComponent<ParticleSystem>();
            ShowLevelUpCharasters();
        }

        /// <summary>
        /// レベルアップしたキャラクターを表示する
        /// </summary>
        private void ShowLevelUpCharasters() {
            // Re-entry guard: a second call made while a character is being set up returns at
            // once. The state stays Init until StartAnimation sets Start.
            if (stat == AnimationState.Init) {
                return;
            }
            stat = AnimationState.Init;

            if (displayCharacters.Count > 0) {

                // With two characters queued, the tap after the first one's End shows the second.
                // The tap after the second one's End finds the queue empty and fades out.
                SetCharacterInfomation(displayCharacters.Dequeue());

                startAnimation = StartAnimation();
                StartCoroutine(startAnimation);
            } else {
                // When the queue is empty the state stays Init, so any tap after the fade-out does
                // nothing.
                StartCoroutine(FadeoutIter());
            }
        }

        /// <summary>
        /// レベルアップキャラクターの情報をセットする
        /// </summary>
        private void SetCharacterInfomation(LimitBreakResultUserCharacterViewModel vm) {
            // The previous character's texture is disposed before the switch. When
            // ShowAllInfomation passes the same view model again, its own texture is disposed
            // here, and UpdateCharacterSprite re-reads it if either texture is then null.
            if (displaying != null) {
                displaying.DisposeCharacterTexture();
            }

            displaying = vm;

            SetDuplicateLabelText(vm.CharacterName);
            beforeLevel.Number = vm.BeforeLevel;
            currentLevel.Number = vm.Level;
            UpdateCharacterSprite(vm);
        }

        /// <summary>
        /// 開始アニメーション
        /// </summary>
        /// <returns></returns>
        private IEnumerator StartAnimation() {
            // From this point until End, a tap skips the animation.
            stat = AnimationState.Start;
            FadeinComponents(new List<Component>() { characterNameX, characterNameY, characterNameXY, lv, beforeLevel, arrow, characterTexture });

            // Only the character texture clip is waited on; the name and level clips start
            // together with it but are not checked.
            while (characterTexture.GetComponent<Animation>().isPlaying) {
                yield return null;
            }
            yield return null;

            FadeinComponents(new List<Component>() { levelUp, currentLevel });
            levelUpEffect.Play();
            Singleton<DeALAudio>.Instance.Play("CommonEffortSE", "Levelup", null);
            // Taps can only advance after this half-second, when the state becomes End.
            yield return new WaitForSeconds(0.5f);

            stat = AnimationState.End;
        }

        /// <summary>
        /// キャラクター画像を更新する
        /// </summary>
        /// <param name="vm"></param>
        private void UpdateCharacterSprite(LimitBreakResultUserCharacterViewModel vm) {

            // The previous material is destroyed before a new one is assigned, so switching
            // characters does not leave materials behind.
            Material oldMaterial = characterTexture.material;
            if (oldMaterial != null) {
                Destroy(oldMaterial);
            }
            characterTexture.mainTexture = null;

            // Textures are loaded only when needed. If either is still null after
            // ReadCharacterTexture, the texture stays empty and no new material is set.
            if (vm.BaseTexture == null || vm.MaskTexture == null) {
                vm.ReadCharacterTexture();
            }
            if (vm.BaseTexture != null && vm.MaskTexture != null) {
                Material material = new Material(characterTexture.shader);
                characterTexture.mainTexture = vm.BaseTexture;
                material.SetTexture("_BaseTex", vm.BaseTexture);
                material.SetTexture("_MaskTex", vm.MaskTexture);
                characterTexture.material = material;
            }
        }

        /// <summary>
        /// コンポーネントのフェードイン
        /// </summary>
        /// <param name="comps">フェードインさせたいコンポーネントのリスト</param>
        private void FadeinComponents(List<Component> comps) {

            foreach (Component comp in comps) {
                // Every component passed in must have an Animation with a "Fadein" clip; otherwise
                // GetComponent returns null and the call throws.
                comp.GetComponent<Animation>().Play("Fadein");
            }
        }

        /// <summary>
        /// 全てのコンポーネントを隠す
        /// </summary>
        private void DisappearAllComponents() {

            // levelUpBase is not in this list, so the base stays visible between characters.
            List<Component> comps = new List<Component>() { levelUp, lv, beforeLevel, arrow, currentLevel, characterTexture, characterNameX, characterNameY, characterNameXY };
            foreach (Component comp in comps) {
                comp.GetComponent<Animation>().Play("Disappear");
            }
            if (displaying != null) {
                displaying.DisposeCharacterTexture();
            }
        }

        /// <summary>
        /// フェードアウトする
        /// </summary>
        /// <returns></returns>
        public IEnumerator FadeoutIter() {
            // Stops the effect and hides the whole view through its AnimatedAlpha; Initialize sets
            // that alpha back to 1.
            levelUpEffect.Stop();
            GetComponent<AnimatedAlpha>().alpha = 0.0f;
            yield return null;
        }

        /// <summary>
        /// 全てのラベルに値を変更する
        /// </summary>
        /// <param name="text">変更する値</param>
        private void SetDuplicateLabelText(string text) {
            characterNameX.text = text;
            characterNameY.text = text;
            characterNameXY.text = text;
        }

        /// <summary>
        /// 押下されたときの処理
        /// </summary>
        public void OnPress() {
            switch (stat) {
                case AnimationState.Start:
                    // Skip is set before the coroutine starts, so further taps fall through to
                    // default until SkipAnimation sets End.
                    stat = AnimationState.Skip;
                    StartCoroutine(SkipAnimation());
                    break;

                case AnimationState.End:
                    // Next likewise blocks taps until ShowLevelUpCharasters sets Init and
                    // StartAnimation sets Start.
                    stat = AnimationState.Next;
                    StartCoroutine(DisplayNextCharacter());
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// アニメーションをスキップする
        /// </summary>
        /// <returns></returns>
        private IEnumerator SkipAnimation() {
            if (startAnimation != null) {
                StopCoroutine(startAnimation);
            }

            StopAllAnimations();
            ShowAllInfomation();

            yield return new WaitForSeconds(0.5f);
            stat = AnimationState.End;
        }

        /// <summary>
        /// 全てのアニメーションを中止する
        /// </summary>
        private void StopAllAnimations() {

            levelUpEffect.Stop();

            // Includes levelUpBase, whose alpha ShowAllInfomation then sets back to 1.
            List<Component> comps = new List<Component>() { levelUpBase, levelUp, lv, beforeLevel, arrow, currentLevel, characterTexture, characterNameX, characterNameY, characterNameXY };
            foreach (Component comp in comps) {
                comp.GetComponent<Animation>().Stop();
            }
        }

        /// <summary>
        /// 全ての情報を表示する
        /// </summary>
        private void ShowAllInfomation() {
            // Re-applies the current character, then forces every element to full alpha,
            // overriding whatever state the stopped clips left. The effect and sound play again
            // here because a skip can stop StartAnimation before it reaches them.
            SetCharacterInfomation(displaying);
            levelUpBase.alpha = 1;
            lv.alpha = 1;
            beforeLevel.GetComponent<UIWidget>().alpha = 1;
            arrow.alpha = 1;
            characterTexture.alpha = 1;
            levelUp.alpha = 1;
            currentLevel.GetComponent<UIWidget>().alpha = 1;
            characterNameX.alpha = 1;
            characterNameY.alpha = 1;
            characterNameXY.alpha = 1;

            levelUpEffect.Play();
            Singleton<DeALAudio>.Instance.Play("CommonEffortSE", "Levelup", null);
        }

        /// <summary>
        /// 次のキャラクターを表示する
        /// </summary>
        /// <returns></returns>
        private IEnumerator DisplayNextCharacter() {
            DisappearAllComponents();

            // Waits only on the name label's clip before showing the next character.
            while (characterNameXY.GetComponent<Animation>().isPlaying) {
                yield return null;
            }

            ShowLevelUpCharasters();
        }

        /// <summary>
        /// Init while a character is being set up, Start during its animation, Skip while a skip
        /// settles, End while waiting for a tap, and Next while the old character disappears.
        /// </summary>
        private enum AnimationState {
            None,
            Init,
            Start,
            Skip,
            End,
            Next
        }
    }
}
