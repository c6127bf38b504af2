/*
 * Makes a character's rim light pulse while it is marked, optionally with an aura effect and a
 * repeating sound. Initialize stores the renderer, creates the aura object only for generals, and
 * hides everything. Show sets the rim shader values, starts an iTween ping-pong that calls
 * SetBlinkValue each frame between the min and max values, and keeps the tween component so Hide
 * can destroy it; isShowing stops a second Show from stacking tweens.
 */
using UnityEngine;

namespace Landetix.GameComponent.Battle {
public class BattleEffectPawnAura : GameBehaviour {

    [SerializeField]
    private Renderer charaRenderer;

    [SerializeField]
    float blinkTimeInterval;

    [SerializeField]
    float blinkMinValue;

    [SerializeField]
    float blinkMaxValue;

    [SerializeField]
    Vector3 rimLightDirection;

    [SerializeField]
    float rimPower;

    [SerializeField]
    Color rimColor;

    [SerializeField]
    GameObject auraEffectInstnace;

    float nowTime = 0;

    /// <summary>
    /// Seconds between sound plays while the aura is active.
    /// </summary>
    float intervalTime = 8.5f;

    iTween blinkTweener;

    bool isShowing = false;

    /// <summary>
    /// 初期化を行います。
    /// </summary>
    /// <param name="pawn">メッシュ等のレンダーのアタッチされているゲームオブジェクト</param>
    /// <param name="charaRenderer">ボデークラス</param>
    /// <param name="isGeneral">盤面兵かどうか</param>
    public void Initialize(GameObject pawn, Renderer charaRenderer, bool isGeneral)
    {
        this.charaRenderer = charaRenderer;
        if (isGeneral)
        {
            this.auraEffectInstnace = BattleEffect.Instance.EmitCharaAuraEffect(pawn.gameObject);
        }
        this.isShowing = false;
        this.Hide();
    }

    public void Show()
    {
        if (this.isShowing)
        {
            return;
        }

        if( auraEffectInstnace != null )
        {
            auraEffectInstnace.SetActive(true);
            // Starting the timer at the full interval makes the first tween update play the sound
            // at once.
            this.nowTime = intervalTime;
        }
        this.UpdateRimParam();

        iTween.ValueTo(this.gameObject, iTween.Hash("from", blinkMinValue, 
            "to", blinkMaxValue, "time", blinkTimeInterval, "easetype", iTween.EaseType.easeInOutSine,
            "onupdate", "SetBlinkValue", "loopType", iTween.LoopType.pingPong)
        );

        if( blinkTweener == null )
        {
            // ValueTo adds an iTween component to this object; it is kept so Hide can destroy it
            // to stop the loop.
            this.blinkTweener = this.GetComponent<iTween>();
        }

        this.isShowing = true;
    }

    public void Hide()
    {
        if( auraEffectInstnace != null )
        {
            auraEffectInstnace.SetActive(false);
        }

        // The aura is deactivated first, so zeroing the rim here cannot trigger the sound.
        this.SetBlinkValue(0);

        if( this.blinkTweener != null )
        {
            Object.Destroy(this.blinkTweener);
            this.blinkTweener = null;
        }

        this.isShowing = false;
    }

    void UpdateBlinkValue(float blinkValue)
    {
        SetBlinkValue(blinkValue);
    }

    void SetBlinkValue(float blinkValue)
    {
        if (this.charaRenderer != null)
        {
            charaRenderer.material.SetFloat("_RimIntensity", blinkValue);
        }

        if(  (auraEffectInstnace != null) && (auraEffectInstnace.activeSelf == true) )
        {
            this. nowTime += Time.deltaTime;
            if( this.nowTime > intervalTime )
            {
                BattleSoundUtil.PlaySE("BattleSkillCommonSE", "PreparedSkill");
                // Subtracting keeps the overshoot, e.g. 8.52 becomes 0.02, so the sound spacing
                // does not drift.
                this.nowTime -= intervalTime;
            }
        }
    }
    
    void UpdateRimParam()
    {
        if (this.charaRenderer != null)
        {
            // Intensity starts at the tween's from value so the first frame does not jump.
            charaRenderer.material.SetFloat("_RimIntensity", blinkMinValue);
            charaRenderer.material.SetFloat("_RimPower", rimPower);
            charaRenderer.material.SetColor("_RimColor", rimColor);
            charaRenderer.material.SetVector("_RimDir", new Vector4(rimLightDirection.x, rimLightDirection.y, rimLightDirection.z, 0));
        }
    }
}

}
