/*
 * Draws a battle character portrait through a UITexture with its own shader material, tints it by
 * HP state and plays a sweeping highlight over it. SetCharaTexture builds the material and binds
 * the textures. SetHpStatus picks Normal, LittleHp or Dead and drives a TweenColorRGB component
 * toward a target color. Every LateUpdate multiplies the widget color by the color stored through
 * ColorSetToWidgetsRGB and writes the result to the texture. ShotSpecular runs a coroutine that
 * fills specularAnimeParam each frame, and OnRenderCharaImageUITexture copies those values into
 * the material when the texture renders.
 */
using System.Collections;
using System;
using UnityEngine;
using Landetix.GameComponent.Common;
using Landetix.Library.Resource;

namespace Landetix.GameComponent.Battle
{
    /// <summary>
    /// RequireComponent makes Unity add a UIWidget to this object, and the dummuyWidget fallback
    /// relies on that widget.
    /// </summary>
    [RequireComponent(typeof(UIWidget))]
    public class BattleStatusPartsChara : BattleStatusFramePartsBase {
        /// <summary>
        /// この比率よりもHPが少なかったら瀕死扱いになる。
        /// </summary>
        const float LittleHpRateThreshold = 0.2f;

        /// <summary>
        /// Share of the character texture's pixel size that CalcUVRect treats as the drawn size. It
        /// is not used when chara2ndMaskTex is set, because that case uses the full UV rect.
        /// </summary>
        [SerializeField]
        float TexSizeScale = 0.75f;

        /// <summary>
        /// Widget whose color carries the HP tint. When it is left unassigned, dummuyWidget fills
        /// it from this object's own UIWidget.
        /// </summary>
        [SerializeField]
        UIWidget dummuyWidgetCache;
        [SerializeField]
        UITexture charaUITex;

        // マスクが別テクスチャのときはこっちを有効にしてやってよー 
        [SerializeField]
        Texture2D chara2ndMaskTex;

        /// <summary>
        /// Highlight texture. SetCharaTexture binds it and hooks OnRenderCharaImageUITexture only
        /// when it is set, so without it the values ShotSpecular computes never reach the material.
        /// </summary>
        [SerializeField]
        Texture2D specularTex;

        // 鏡面反射の色だよ 
        [SerializeField]
        public Color specularColor = Color.white;

        [Serializable]
        class SpecularEffectParam {
            public float specularTimes = 3.9f; //特殊効果の走査回数だよ 
            public float specularTexScale = 0.5f; // 特殊効果に使うテクスチャをちょっと拡大する。  
            public float specularTexStartOffset = 0.8f; // 特殊効果テクスチャの入射始点の調整用　オフセットを使ってるので－方向にしかいじれな色だよ 
            public float specularDuration = 1.25f; // 特殊効果の長さだよ 
            public float wholeSpecularWeight = 0.75f; // 画像全体をふわっと光らせる特殊効果の大きさだよ 
        }

        /// <summary>
        /// Not marked SerializeField, so the inspector cannot change it and the highlight runs with
        /// the defaults above.
        /// </summary>
        SpecularEffectParam specularEffectParam = new SpecularEffectParam();

        // 鏡面反射に確率がかかったものかどうか。 
        // trueのときはマスクとかえす必要があるよ 
        [SerializeField]
        private bool IsSpecularWithMask = true;

        /// <summary>
        /// Added on the first SetColorRGB or SetBlinkColorRGB call and destroyed by ClearColor.
        /// Both setters reuse this one instance, so a new HP state overrides the running tween
        /// instead of adding a second one.
        /// </summary>
        TweenColorRGB tweenColorRGB = null;

        // ちょっとした特殊効果の設定だよー
        class SpecularAnimeParam {
            /// <summary>
            /// The RGB is the highlight color and the alpha is its intensity. AdditiveColor repeats
            /// the same RGB and carries the whole-image glow amount in its alpha.
            /// </summary>
            public Color color = Color.black;
            public Vector2 offset = Vector2.zero;
            public Color AdditiveColor = Color.black;
        }
        //鏡面ハイライトのアニメーション用情報だよ 
        SpecularAnimeParam specularAnimeParam = new SpecularAnimeParam();

        /// <summary>
        /// Handle of the running highlight coroutine, kept so that CancelSpecular can stop it with
        /// StopCoroutine.
        /// </summary>
        IEnumerator specularAnime;

        /// <summary>
        /// Normal is 0.5 gray because ApplyColorRGBToCharaImage doubles the product. With a white
        /// custom color, 0.5 × 2 gives 1, so a Normal character shows its texture unchanged. The
        /// Dead color likewise becomes (0.32, 0.08, 0.08).
        /// </summary>
        readonly Color normalColorRGB = new Color(0.5f, 0.5f, 0.5f); // 通常の色 #808080 
        readonly Color deadColorRGB = new Color(0.16f, 0.04f, 0.04f); // 瀕死の色 #290a0a 
        readonly Color littleHpColorFromRGB = new Color(0.4f, 0.3f, 0.3f); // HPとと点滅させるときのデフォルトの色 #664c4c 
        readonly Color littleHpColorToRGB = new Color(0.4f, 0.15f, 0.15f); // #663426

        // 瀕死点滅の時間 
        const float blinkDuration = 0.4f;

        public enum ColorStatus
        {
            Normal,
            LittleHp,
            Dead
        }

        /// <summary>
        /// SetCharaTexture compares against this value to skip reloading the same character.
        /// </summary>
        uint currentCharaID = 0;

        public ColorStatus CurrentColorStatus
        {
            get { return currentColorStatus; }
        }

        /// <summary>
        /// Last status applied by SetHpStatus. It starts as Normal, and Initilize and ClearColor
        /// leave it untouched, so after them only a changed status or forceSet recolors.
        /// </summary>
        ColorStatus currentColorStatus = ColorStatus.Normal;

        UIWidget dummuyWidget
        {
            get
            {
                // Filled once. RequireComponent on the class makes sure GetComponent finds a
                // widget here.
                if (dummuyWidgetCache == null)
                {
                    // デフォルトカラーをゼロにされては困るよー 
                    dummuyWidgetCache = gameObject.GetComponent<UIWidget>();
                }
                return dummuyWidgetCache;
            }
        }

        /// <summary>
        /// Color handed in through ColorSetToWidgetsRGB. Multiplying by the default white leaves
        /// the widget color as it is.
        /// </summary>
        Color customCharaImageColorRGB = Color.white;

        /// <summary>
        /// Recomputing every frame keeps the texture color in step with the widget color while a
        /// tween is changing it.
        /// </summary>
        void LateUpdate()
        {
            // UI描画のほうにCustomColorを渡すよー
            ApplyColorRGBToCharaImage();
        }
        /// <summary>
        /// Multiplies the custom color by the widget color, doubles the result and keeps
        /// charaUITex's own alpha. For example, white with the Dead widget color (0.16, 0.04, 0.04)
        /// gives (0.32, 0.08, 0.08). The widget's alpha takes part in the product but is then
        /// replaced.
        /// </summary>
        private void ApplyColorRGBToCharaImage()
        {
            // 元の調合色を保持保持 
            float currentAlpha = charaUITex.color.a;

            // カスタムカラー
            var customColor = customCharaImageColorRGB;

            // ダミーウィジェットの色と
            var wc = dummuyWidget.color;

            // カスタムカラーを掛け合わせるよー
            customColor *= wc;

            // 結果の色（エフェクトカラー）を加算（特殊効果で全体的に白く光らせるとかできるよ） 
            Color c = customColor * 2f; // 1 / 0.5 = 2

            // アルファだけは元に戻す 
            c.a = currentAlpha;

            // UI描画のほうにCustomColorを渡すよー
            charaUITex.color = c;
        }

        /// <summary>
        /// Only stores the color. It reaches charaUITex on the next ApplyColorRGBToCharaImage call,
        /// which comes from LateUpdate or Initilize.
        /// </summary>
        protected override void ColorSetToWidgetsRGB(Color setColorRGB)
        {
            customCharaImageColorRGB = setColorRGB;
        }


        /// <summary>
        /// キャラクターIDを指定して初期化します。
        /// </summary>
        /// <param name="charaID">Character I.</param>
        public void Initilize(uint charaID)
        {
            // Loads the textures and builds the material first. ClearColor then destroys any HP
            // tween and resets the widget to normal gray before ResetColorRGB(0) runs.
            SetCharaTexture(charaID);

            ClearColor();
            ResetColorRGB(0);

            // Zeroes the highlight and the glow so that effect values left from a previous
            // character are not drawn.
            _ClearSpecular();

            // 背景パネルのエフェクトルーチンを一回呼んでおこう 
            ApplyColorRGBToCharaImage();

        }

        /// <summary>
        /// Only detaches the texture and the material from charaUITex through DestroyMaterial.
        /// </summary>
        public void Destroy()
        {
            DestroyMaterial();
        }


        /// <summary>
        /// Restarts the highlight from its beginning and plays the start sound. Any running run is
        /// stopped and cleared first, so two coroutines never write specularAnimeParam at the same
        /// time.
        /// </summary>
        public void ShotSpecular()
        {
            CancelSpecular();
            specularAnime = UpdateSpecular(specularEffectParam.specularDuration, specularEffectParam.specularTimes, specularColor);
            StartCoroutine(specularAnime);
            BattleSoundUtil.PlaySE("BattleSkillCommonSE", "AuraStartGather");
        }
        public void CancelSpecular()
        {
            if (specularAnime != null)
            {
                StopCoroutine(specularAnime);
                specularAnime = null;
            }

            // Clears even when nothing was running, which leaves the highlight at zero intensity.
            _ClearSpecular();

        }
        /// <summary>
        /// 特殊効果
        /// </summary>
        /// <returns>The specular.</returns>
        /// <param name="duration">演出時間.</param>
        /// <param name="specularColor">Specular color.</param>
        IEnumerator UpdateSpecular(float duration, float times, Color specularColor)
        {
            // Time.deltaTime is added only after each frame is set, so the first frame draws the
            // effect at factor 0.
            float elapsedTime = 0f;
            while (true)
            {
                // 特殊効果の演出時間を0～1に正規
                float factor = 1f;
                // With a zero or negative duration, factor stays 1. The effect is then set once at
                // its end state and cleared in the same call without yielding.
                if (duration > 0f)
                {
                    factor = elapsedTime / duration;
                }
                // On the last frame the raw factor can pass 1. The formulas use the clamped value,
                // but the exit check uses the raw one.
                float factor01 = Mathf.Clamp01(factor);

                // Highlight alpha stays at 1 for the whole run and only its position moves. The
                // glow below makes two sine pulses: it is 0 at factor01 0, 0.5 and 1, and it peaks
                // at wholeSpecularWeight (0.75 by default) at 0.25 and 0.75.
                float specularIntensity = 1f;

                // 全体がやわっと光る演出用
                float wholeIntensity = (Mathf.Sin(factor01 * Mathf.PI * 2 * 2 - Mathf.PI * 0.5f) * 0.5f + 0.5f) * specularEffectParam.wholeSpecularWeight;

                // 特殊効果テクスチャの位置をずらすオフセットを求める
                float offset = specularEffectParam.specularTexStartOffset - factor01 * times;

                // The x offset runs from specularTexStartOffset toward negative values. With the
                // defaults it is 0.8 at the start, 0.8 − 0.5 × 3.9 = −1.15 halfway and −3.1 at the
                // end, before _SetSpecular passes each axis through _ClampTexOffset.
                _SetSpecular(specularColor, specularIntensity, new Vector2(offset, 0), wholeIntensity);

                // Checked after setting the values, so the last frame shows factor01 = 1, with the
                // glow back at 0, before the effect is cleared.
                if (factor >= 1f)
                    break;

                elapsedTime += Time.deltaTime;

                yield return null;
            }
            // 特殊効果を解除する。
            _ClearSpecular();
        }

        /// <summary>
        /// Shifts an out-of-range offset by one texture period, only once. For example, 1.3 becomes
        /// 0.3 and −1.15 becomes −0.15, while exactly 1 or −1 passes unchanged.
        /// </summary>
        float _ClampTexOffset(float offset)
        {
            //オフセット値が1を超えたらひけばよし  
            if (offset > 1f)
            {
                offset -= 1f;
            }
            else if (offset < -1f)
            {
                offset += 1f;
            }

            return offset;
        }

        /// <summary>
        /// Sets a black color with zero intensity and zero glow at offset zero.
        /// </summary>
        void _ClearSpecular()
        {
            _SetSpecular(Color.black, 0f, Vector2.zero, 0f);
        }
        /// <summary>
        /// 特殊効果を入力
        /// </summary>
        /// <param name="specularColorRGB"></param>
        /// <param name="specularIntensity"></param>
        /// <param name="offset"></param>
        /// <param name="wholeIntensity"></param>
        void _SetSpecular(Color specularColorRGB, float specularIntensity, Vector2 offset, float wholeIntensity)
        {
            // Both axes are wrapped, though UpdateSpecular only moves x and always passes y as 0.
            Vector2 o = new Vector2();
            o.x = _ClampTexOffset(offset.x);
            o.y = _ClampTexOffset(offset.y);

            // Highlight intensity travels in the alpha of the highlight color, and the glow amount
            // travels in the alpha of the additive color, so each pair fits in one color property.
            Color color = specularColorRGB;
            color.a = specularIntensity;

            Color c = specularColorRGB;
            c.a = wholeIntensity;

            // These values are only stored here. OnRenderCharaImageUITexture pushes them into the
            // material at render time.
            specularAnimeParam.color = color;
            specularAnimeParam.offset = o;
            specularAnimeParam.AdditiveColor = c;
        }


        /// <summary>
        /// Resolves the shader property names to integer IDs once, so the render callback can call
        /// SetColor with IDs.
        /// </summary>
        class SpecularShaderPropatyIndex {
            public int _SpecularParamIndex;

            public int _SpecularTexIndex;

            public int _AdditiveParamIndex;

            public SpecularShaderPropatyIndex() {
                _SpecularParamIndex = Shader.PropertyToID("_SpecularParam");
                _SpecularTexIndex = Shader.PropertyToID("_SpecularTex");
                _AdditiveParamIndex = Shader.PropertyToID("_AdditiveParam");

            }

        }
        /// <summary>
        /// Built on first access from the render callback.
        /// </summary>
        SpecularShaderPropatyIndex _shaderPropatyIndexCache = null;
        SpecularShaderPropatyIndex shaderPropatyIndex {
            get {
                if (_shaderPropatyIndexCache == null) {
                    _shaderPropatyIndexCache = new SpecularShaderPropatyIndex();
                }
                return _shaderPropatyIndexCache;
            }
        }


        /// <summary>
        /// SetCharaTexture installs this as charaUITex.onRender. Each time the texture renders, it
        /// copies the latest specularAnimeParam values and the fixed specularTexScale into the
        /// material.
        /// </summary>
        void OnRenderCharaImageUITexture(Material mat)
        {
            // シェーダーに特殊効果の情報を用意してあげるよー
            if (specularAnimeParam != null)
            {
                mat.SetColor(shaderPropatyIndex._SpecularParamIndex, specularAnimeParam.color);
                mat.SetTextureOffset("_SpecularTex", specularAnimeParam.offset); // これはテクスチャとして渡すよー
                // テクスチャの拡大を指定
                mat.SetTextureScale("_SpecularTex", new Vector2(specularEffectParam.specularTexScale, specularEffectParam.specularTexScale));

                mat.SetColor(shaderPropatyIndex._AdditiveParamIndex, specularAnimeParam.AdditiveColor);
            }
        }

        public void SetCharaTexture(uint charaID) {
            // The same ID returns before anything changes, so the existing material and textures
            // stay in place.
            if (charaID == currentCharaID) {
                //同じIDでテクスチャの呼び出しは行わない。
                return;
            }

            // UITextureの描画にシェーダーを使うと毎回生成しちゃうのでここで作ったものをキャッシュするよー
            DestroyMaterial();

            {// シェーダーのアセットをプログラムから読み込むよー
                // If the shader is missing, the method returns after DestroyMaterial has run,
                // which leaves charaUITex with no material and no main texture.
                Shader shader = Shader.Find("Landetix/Battle/UI/BattleCharaImageUI");
                if (shader == null)
                {
                    Debug.LogError(string.Format("failed to find shader : Landetix/Battle/UI/BattleCharaImageUI"));
                    return;
                }

                // マテリアル（↑シェーダーを取り込んだもの）を作ってテクスチャを入れてくよー
                Material material = new Material(shader);
                if (material == null) {
                    Debug.LogError("failed to create material with shader : Landetix/Battle/UI/BattleCharaImageUI");
                    return;
                }
                // マテリアルはUITextureに突っ込む
                charaUITex.material = material;
            }

            Texture2D charaMainTex = null;
            Texture2D maskTex = null;

            // キャラクターのメインテクスチャとマスクのテクスチャを取得して足していくよー
            var texPath = Path.Character.DeckMain(charaID);
            // Main and mask textures come from the shared resource cache, on paths built from
            // charaID. A missing texture only logs a warning.
            charaMainTex = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>(texPath);
            if (charaMainTex == null) {
                Debug.LogWarning("failed to get base tex from CachedResourceManager: " + texPath);
            }
            var maskTexPath = Path.Character.DeckMainMask(charaID);
            maskTex = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>(maskTexPath);
            if (maskTex == null) {
                Debug.LogWarning("failed to get mask tex from CachedResourceManager: " + maskTexPath);
            }

            // メインテクスチャとマスクが取れたらテクスチャもマテリアルも持たせる
            if (charaMainTex != null &&
                maskTex != null) {
                // Textures are bound only when both were found. Otherwise the new material stays
                // on charaUITex without them.
                var material = charaUITex.material;

                // Also set as the UITexture's own mainTexture. CalcUVRect below reads this
                // texture's width and height.
                charaUITex.mainTexture = charaMainTex;
                // 描画に使うシェーダーにテクスチャを持たせるよー
                material.SetTexture("_BaseTex", charaMainTex);
                material.SetTexture("_MaskTex", maskTex);
                // A second mask switches to the full 0–1 UV rect. Without one, CalcUVRect crops
                // the rect using TexSizeScale.
                if (chara2ndMaskTex != null) {
                    // マスク画像が別にあるときはencodeしちゃってることになるからこっち使ってやって 
                    material.SetTexture("_Mask2ndTex", chara2ndMaskTex);
                    // テクスチャのアスペクト調整用
                    charaUITex.uvRect = new Rect(0f, 0f, 1f, 1f);
                } else {
                    // 端が欠けないようにちょっとスケールを調整するよー
                    charaUITex.uvRect = CalcUVRect(charaMainTex.width, charaMainTex.height, TexSizeScale);
                }

                // 特殊効果の鏡面反射 
                if (specularTex != null) {
                    // _Mask1stWithAdditive is written as 1 or 0 from IsSpecularWithMask, and
                    // onRender is hooked only in this branch.
                    material.SetTexture("_SpecularTex", specularTex);
                    // 特殊効果を確率でだすときはここの値を書き換える
                    material.SetFloat("_Mask1stWithAdditive", IsSpecularWithMask ? 1f : 0f);

                    // レンダラーをフックして特殊効果を載せる
                    charaUITex.onRender = OnRenderCharaImageUITexture;
                }
            }
        }

        /// <summary>
        /// w and h are the widget size divided by the scaled texture size, and uc and vc center the
        /// rect. Example: a widget 300 wide, a texture 512 wide and scale 0.75 give 300 / 384 =
        /// 0.78125 wide, starting at (1 − 0.78125) / 2 = 0.109375. A widget larger than the scaled
        /// texture gives a width above 1 and a negative start.
        /// </summary>
        Rect CalcUVRect(int texWidth, int texHeight, float scale) {
            // UITextureの大きさが画像にスケール（TexSizeScale）分だけ足りないとき、足りない画像成分と不透明範囲を削る。 

            // ウィジェットのスケールに対するテクスチャの割合を求めておいて   
            float w = this.charaUITex.width / (texWidth * scale);
            float h = this.charaUITex.height / (texHeight * scale);

            // ウィジェットのスケールに合わせてテクスチャをずらしとくよー
            float uc = (1f - w) * 0.5f;
            float vc = (1f - h) * 0.5f;

            return new Rect(uc, vc, w, h);
        }

        // マテリアルを破棄するよー
        void DestroyMaterial() {
            // マテリアルがなくなると表示も消えちゃうのでちゃんと外しておくよー 
            charaUITex.mainTexture = null;
            // マテリアルは参照破棄中
            charaUITex.material = null;
        }

        /// <summary>
        /// Recolors only when the status changes or forceSet is true, so repeated calls with HP in
        /// the same band leave a running blink or fade alone.
        /// </summary>
        public void SetHpStatus(float hpRate, bool forceSet = false) {
            var nextStatus = GetStatusColorFromHpRate(hpRate);
            if (nextStatus != currentColorStatus // ステータスが変化した場合 
                || forceSet // forceを強制するとき
                ) {
                switch (nextStatus) {
                    case ColorStatus.Normal:
                        SetHpNormal();
                        break;
                    case ColorStatus.Dead:
                        SetHpDead();
                        break;
                    case ColorStatus.LittleHp:
                            SetHpLittle();
                        break;
                }
                // Stored after the color is applied, so the next call compares against it.
                currentColorStatus = nextStatus;

            }
        }

        /// <summary>
        /// An hpRate of 0 or below is Dead, anything up to and including 0.2 is LittleHp, and
        /// anything above is Normal. For example, 0.2 is LittleHp and 0.21 is Normal.
        /// </summary>
        ColorStatus GetStatusColorFromHpRate(float hpRate) {
            //死んでたら
            if (hpRate <= 0) {
                return ColorStatus.Dead;
            }
            // 危険色にNGUITweenを使って変化させよう
            else if (hpRate <= LittleHpRateThreshold) {
                return ColorStatus.LittleHp;
            }
            // normals
            else {
                return ColorStatus.Normal;
            }
        }

        /// <summary>
        /// Fades to the Dead color over 0.2 seconds, passing the value of LittleHpRateThreshold as
        /// the time.
        /// </summary>
        void SetHpDead() {
            // 死んでたらいろついたら
            SetColorRGB(deadColorRGB, LittleHpRateThreshold);
        }

        void SetHpLittle() {
            // 瀕死のときはパタパタ
            SetBlinkColorRGB(littleHpColorFromRGB, littleHpColorToRGB);
        }

        /// <summary>
        /// Fades back over the same 0.2 seconds to normal gray, which doubles to an unmodulated
        /// texture.
        /// </summary>
        void SetHpNormal() {
            SetColorRGB(normalColorRGB, LittleHpRateThreshold);
        }

        /// <summary>
        /// Starts a one-shot linear tween from the widget's current color, so a fade that begins
        /// mid-blink continues from the color on screen.
        /// </summary>
        void SetColorRGB(Color color, float time = 0.2f) {
            // とりあえずアタッチしておくか
            if (tweenColorRGB == null) {
                tweenColorRGB = gameObject.AddComponent<TweenColorRGB>();
            }

            // システム生成時にセットするよー
            tweenColorRGB.from = dummuyWidget.color;
            tweenColorRGB.to = color;
            tweenColorRGB.duration = time;
            // Resetting tweenFactor restarts the tween from its from color, even if a previous run
            // had already finished.
            tweenColorRGB.tweenFactor = 0;

            tweenColorRGB.style = UITweener.Style.Once;
            tweenColorRGB.method = UITweener.Method.Linear;

            tweenColorRGB.enabled = true; // これ大事だよー

            // With no duration, the widget color is also written directly so the target shows at
            // once.
            if (time <= 0) {
                dummuyWidget.color = color;
            }
        }



        /// <summary>
        /// Ping-pongs between the two colors, 0.4 seconds each way with ease in and out. Unlike
        /// SetColorRGB, it does not reset tweenFactor.
        /// </summary>
        void SetBlinkColorRGB(Color colorFrom, Color colorTo) {
            if (tweenColorRGB == null) {
                tweenColorRGB = gameObject.AddComponent<TweenColorRGB>();
            }

            tweenColorRGB.from = colorFrom;
            tweenColorRGB.to = colorTo;
            tweenColorRGB.duration = blinkDuration;
            tweenColorRGB.style = UITweener.Style.PingPong;
            tweenColorRGB.method = UITweener.Method.EaseInOut;

            tweenColorRGB.enabled = true;
        }

        /// <summary>
        /// Object.Destroy removes the tween component at the end of the frame. The reference is
        /// dropped so the next setter adds a fresh one, and the widget is then set straight to
        /// normal gray.
        /// </summary>
        void ClearColor() {
            if (tweenColorRGB != null) {
                UnityEngine.Object.Destroy(tweenColorRGB);
                tweenColorRGB = null;
            }
            dummuyWidget.color = normalColorRGB;
        }

    }
}
