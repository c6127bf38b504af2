/*
 * Builds and animates a multi-digit damage or recovery number out of BattleDamageDigit children.
 * Play, also run from Start when PlayOnStart is set, destroys any earlier digits, splits Damage
 * into decimal places, instantiates one prefab per place styled by the type's TypeParam, lays them
 * out right to left centred on the object, and moves the object to the NGUI position of
 * Position3D, optionally pushed fully onto the screen. A coroutine then staggers each digit's own
 * animation, hides higher places while a counted-up value has not reached them, reveals all, plays
 * the object's rising tween and, when AutoDestroy is set, destroys the object once finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.City;

namespace Landetix.GameComponent.Battle
{
    public class BattleDamageNumber : GameBehaviour
    {
        /// <summary>
        /// Cloned once per digit; only clones carrying a BattleDamageDigit are kept in the digits
        /// list.
        /// </summary>
        [SerializeField]
        private BattleDamageDigit digitPrefab;
        [SerializeField]
        private int digitDepth;
        /// <summary>
        /// When set, CreateDigits passes the number's size and the two target screen sizes to
        /// ForceEntireWidgetInScreen so the whole number stays on screen.
        /// </summary>
        [SerializeField]
        public bool isReviseInScreen;
        [SerializeField]
        public float TargetScreenWidth;
        [SerializeField]
        public float TargetScreenHeight;
        [SerializeField]
        private BattleDamageNumber.DamageTextColorType damageType;
        [SerializeField]
        private int damageValue;
        [SerializeField]
        private float tweenPosUp = 100f;
        /// <summary>
        /// Delay between the starts of successive digits' animations.
        /// </summary>
        [SerializeField]
        private float digitAnimeInterval = 0.03f;
        [SerializeField]
        private float digitAnimeDuration = 0.2f;
        [SerializeField]
        private float digitAnimeScale = 1.2f;
        [SerializeField]
        private float digitAnimeOffsetScale = 7f;
        [SerializeField]
        private float digitYOffset = -10f;
        /// <summary>
        /// Fraction of the digit width each following digit is shifted by; 0.85 makes neighbours
        /// overlap by 15 percent.
        /// </summary>
        [SerializeField]
        private float digitWidthMarginScale = 0.85f;
        [SerializeField]
        private int fontSize = 50;
        [SerializeField]
        private bool PlayOnStart = true;
        [SerializeField]
        private bool AutoDestroy = true;
        [SerializeField]
        private List<BattleDamageNumber.TypeParam> typeParams = new List<BattleDamageNumber.TypeParam>();
        [SerializeField]
        private Vector3 position3D;
        /// <summary>
        /// Ordered least significant first, like DivideToDigit's output; null before CreateDigits
        /// and after DeleteDigits.
        /// </summary>
        private List<BattleDamageDigit> digits;
        /// <summary>
        /// Extra multiplier applied to the font size together with the type's fontSizeScale.
        /// </summary>
        private float fontScale = 1f;

        public BattleDamageNumber.DamageTextColorType Weakness
        {
            get
            {
                return this.damageType;
            }
            set
            {
                this.damageType = value;
            }
        }

        public int Damage
        {
            get
            {
                return this.damageValue;
            }
            set
            {
                this.damageValue = value;
            }
        }

        public Vector3 Position3D
        {
            get
            {
                return this.position3D;
            }
            set
            {
                this.position3D = value;
            }
        }

        public float FontScale
        {
            get
            {
                return this.fontScale;
            }
            set
            {
                this.fontScale = value;
            }
        }

        /// <summary>
        /// Returns the decimal places least significant first: 305 gives [5, 0, 3] and 0 gives [0].
        /// A negative value skips the loop and yields an empty list, so no digits are created. The
        /// break is needed because value 0 still satisfies the loop condition and would loop
        /// forever.
        /// </summary>
        private List<int> DivideToDigit(int value)
        {
            List<int> intList = new List<int>();
            while (value >= 0)
            {
                int digit = value % 10;
                intList.Add(digit);
                value /= 10;
                if (value == 0)
                    break;
            }
            return intList;
        }

        /// <summary>
        /// Does nothing while the list is null, so calling it before any digits exist or twice in a
        /// row is fine.
        /// </summary>
        private void DeleteDigits()
        {
            if (this.digits != null)
            {
                foreach (BattleDamageDigit battleDamageDigit in this.digits)
                    Object.Destroy(battleDamageDigit.gameObject);
                this.digits.Clear();
                this.digits = null;
            }
        }

        private BattleDamageNumber.TypeParam GetTypeParam(BattleDamageNumber.DamageTextColorType damageType)
        {
            // Takes the first entry with the matching type; when none exists an error is logged
            // and a default TypeParam (Equal, white, scale 1) is used.
            BattleDamageNumber.TypeParam typeParam = this.typeParams.Find(x => x.type == damageType);
            if (typeParam == null)
            {
                Debug.LogError(string.Format("typeParam of damageType [{0}] is not found", damageType));
                typeParam = new BattleDamageNumber.TypeParam();
            }
            return typeParam;
        }

        private void CreateDigits(Vector3 position3D, int damageValue, BattleDamageNumber.DamageTextColorType damageType)
        {
            BattleDamageDigit.DigitSize digitSize = this.GetDigitSize(damageType);
            List<BattleDamageDigit> battleDamageDigitList = new List<BattleDamageDigit>();
            BattleDamageNumber.TypeParam typeParam = this.GetTypeParam(damageType);
            List<int> digitValues = this.DivideToDigit(damageValue);
            foreach (int number in digitValues)
            {
                GameObject digitObject = NGUITools.AddChild(this.gameObject, this.digitPrefab.gameObject);
                if (digitObject != null)
                {
                    BattleDamageDigit digit = digitObject.GetComponent<BattleDamageDigit>();
                    if (digit != null)
                    {
                        digit.Size = digitSize;
                        digit.Number = number;
                        // Font size is the base size times both scales, truncated: 50 × 1.2 × 1
                        // gives 60.
                        digit.FontSize = (int)((float)this.fontSize * typeParam.fontSizeScale * this.FontScale);
                        digit.Depth = this.digitDepth;
                        digit.FontColorRGB = typeParam.fontColorRGB;
                        battleDamageDigitList.Add(digit);
                    }
                }
            }
            this.digits = battleDamageDigitList;
            // Both start at 100, so the smallest width and height among the digits, capped at 100,
            // drive all spacing below.
            float digitWidth = 100f;
            float digitHeight = 100f;
            foreach (BattleDamageDigit battleDamageDigit in this.digits)
            {
                digitWidth = Mathf.Min((float)battleDamageDigit.Width, digitWidth);
                digitHeight = Mathf.Min((float)battleDamageDigit.Height, digitHeight);
            }
            // Width of n digits of width w, each overlapping the previous by (1 - margin) × w: n =
            // 3, w = 40, margin 0.85 gives 120 - 2 × 6 = 108.
            float totalWidth = (float)((double)this.digits.Count * (double)digitWidth - ((double)this.digits.Count - 1.0) * (double)digitWidth * (1.0 - (double)this.digitWidthMarginScale));
            float posX = 0.0f;
            foreach (BattleDamageDigit battleDamageDigit in this.digits)
            {
                // Shifts the row by half its width minus half a digit to centre it; for the
                // example the ones digit sits at 34, the tens at 0 and the hundreds at -34.
                float centerOffset = (float)((double)totalWidth * 0.5 - (double)digitWidth * 0.5);
                battleDamageDigit.transform.localPosition = new Vector3(posX + centerOffset, this.digitYOffset, 0.0f);
                posX -= digitWidth * this.digitWidthMarginScale;
            }
            Vector3 targetNGUIPos = IconFollowTarget.Convert3DPosToNGUIPos(position3D);
            if (this.isReviseInScreen)
            {
                Vector2 widgetSize = new Vector2(totalWidth, digitHeight);
                // Moves the reference point half the width left and one digit height up before
                // clamping, then the offset is removed again so the object keeps its own anchor.
                Vector3 cornerOffset = new Vector3(widgetSize.x * -0.5f, widgetSize.y, 0.0f);
                targetNGUIPos = IconFollowTarget.ForceEntireWidgetInScreen(widgetSize, targetNGUIPos + cornerOffset, 20, this.TargetScreenWidth, this.TargetScreenHeight);
                targetNGUIPos -= cornerOffset;
            }
            this.transform.localPosition = targetNGUIPos;
            this.transform.localScale = Vector3.one;
            // Starts the reveal only after every digit is created, positioned and the object
            // placed.
            this.StartCoroutine(this.PlayAnimeMain());
        }

        private IEnumerator PlayAnimeMain()
        {
            // Makes the object's own widget, if it has one, fully opaque before the digits
            // animate.
            if (this.GetComponent<UIWidget>() != null)
                this.GetComponent<UIWidget>().alpha = 1f;
            // Staggered starts: the ones digit begins first, then each higher place one interval
            // later, e.g. 0, 0.03 and 0.06 seconds.
            float animeStartDelay = 0.0f;
            foreach (BattleDamageDigit digit in this.digits)
            {
                digit.tweenPosXOffsetScale = this.digitAnimeOffsetScale;
                digit.tweenScaleXY = this.digitAnimeScale;
                digit.PlayAnime(this.digitAnimeDuration, animeStartDelay);
                animeStartDelay += this.digitAnimeInterval;
            }
            // Count-up length: 0.2 × 1.5 + 0.03 × 3 digits = 0.39 seconds.
            float animationTime = this.digitAnimeDuration * 1.5f + this.digitAnimeInterval * (float)this.digits.Count;
            float elapsedTime = 0.0f;
            // The time check happens before elapsedTime grows, so one last pass runs at the full
            // value and then breaks without yielding.
            while ((double)animationTime > 0.0)
            {
                bool toBeBreak = false;
                if ((double)elapsedTime > (double)animationTime)
                    toBeBreak = true;
                float interpValue = Mathf.Clamp01(elapsedTime / animationTime);
                // Counts up from 0 to the damage: for 305, at 50 percent the value is 152 (three
                // places, none hidden), at 10 percent it is 30 (two places, so the hundreds digit
                // gets alpha 0).
                int digitValue = (int)Mathf.Lerp(0.0f, (float)this.damageValue, interpValue);
                List<int> intList = this.DivideToDigit(digitValue);
                int count = intList.Count;
                // Hides the places above the counted value's length, i.e. the higher digits it has
                // not reached yet.
                for (int index = count; index < this.digits.Count; ++index)
                    this.digits[index].Alpha = 0.0f;
                elapsedTime += Time.deltaTime;
                if (!toBeBreak)
                    yield return null;
                else
                    break;
            }
            // After the count every digit is shown at full alpha.
            foreach (BattleDamageDigit digit in this.digits)
                digit.Alpha = 1f;
            TweenPosition tweenPos = this.GetComponent<TweenPosition>();
            if (tweenPos != null)
            {
                tweenPos.from = this.transform.localPosition;
                // Rises by tweenPosUp from where the number was placed.
                tweenPos.to = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y + this.tweenPosUp, this.transform.localPosition.z);
            }
            UIPlayTween playTween = this.GetComponent<UIPlayTween>();
            if (playTween != null)
            {
                playTween.Play(true);
                // The finish callback is added after Play; without a UIPlayTween the finish runs
                // immediately.
                playTween.onFinished.Add(new EventDelegate(new EventDelegate.Callback(this.OnAnimationFinish)));
            }
            else
                this.OnAnimationFinish();
        }

        /// <summary>
        /// With AutoDestroy off, the object and its digits stay, and Play can rebuild them later.
        /// </summary>
        private void OnAnimationFinish()
        {
            if (!this.AutoDestroy)
                return;
            this.DeleteDigits();
            Object.Destroy(this.gameObject);
        }

        /// <summary>
        /// Maps a damage type to a digit size; any value outside the four cases falls back to
        /// Medium.
        /// </summary>
        public BattleDamageDigit.DigitSize GetDigitSize(BattleDamageNumber.DamageTextColorType type)
        {
            BattleDamageDigit.DigitSize digitSize;
            switch (type)
            {
                case BattleDamageNumber.DamageTextColorType.Weak:
                    digitSize = BattleDamageDigit.DigitSize.Small;
                    break;
                case BattleDamageNumber.DamageTextColorType.Strong:
                    digitSize = BattleDamageDigit.DigitSize.Large;
                    break;
                case BattleDamageNumber.DamageTextColorType.Equal:
                    digitSize = BattleDamageDigit.DigitSize.Medium;
                    break;
                case BattleDamageNumber.DamageTextColorType.Recover:
                    digitSize = BattleDamageDigit.DigitSize.Recover;
                    break;
                default:
                    digitSize = BattleDamageDigit.DigitSize.Medium;
                    break;
            }
            return digitSize;
        }

        /// <summary>
        /// Rebuilds from the current Damage, Weakness and Position3D, replacing any digits from an
        /// earlier call.
        /// </summary>
        public void Play()
        {
            this.DeleteDigits();
            this.CreateDigits(this.Position3D, this.Damage, this.Weakness);
        }

        private void Start()
        {
            if (!this.PlayOnStart)
                return;
            this.Play();
        }

        public enum DamageTextColorType
        {
            Weak,
            Strong,
            Equal,
            Recover,
        }

        /// <summary>
        /// Per-type style looked up by GetTypeParam; its defaults are also the fallback when a type
        /// has no entry.
        /// </summary>
        [System.Serializable]
        private class TypeParam
        {
            public BattleDamageNumber.DamageTextColorType type = BattleDamageNumber.DamageTextColorType.Equal;
            public Color fontColorRGB = Color.white;
            public float fontSizeScale = 1f;
        }
    }
}
