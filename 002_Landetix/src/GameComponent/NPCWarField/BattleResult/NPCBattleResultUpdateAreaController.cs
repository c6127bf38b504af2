/*
 * Animates the unlocked-area count rising on the battle result. Initialize splits the before and
 * after values into digits starting from the ones place. It right-aligns the digit slots and the
 * two side labels by shifting them, assigns digit sprites and records which digits change, leaving
 * each touched object inactive. ShowNumbers then reveals the labels and digits with fade-ins.
 * MoveNumber plays the change clip only on digits that differ, and StartAnimation drives the
 * container's own clip. IsFinished reports whether OnFinishShow has been called.
 */
using UnityEngine;
using System.Collections;
using System;
using Landetix.GameComponent.Common.Sound;
using System.Collections.Generic;

namespace Landetix.GameComponent.NPCWarField.BattleResult
{
    /// <summary>
    /// 解放済みエリア数上昇アニメーションの管理クラス
    /// </summary>
    public class NPCBattleResultUpdateAreaController : GameBehaviour
    {
        /// <summary>
        /// Shift computed by Initialize: dai moves right by this amount, while jin and each used
        /// digit move left by it.
        /// </summary>
        float offsetPosX;
        /// <summary>
        /// Number of digit slots; offsetNum is the width of one digit in local units.
        /// </summary>
        int maxDigit = 5;
        float offsetNum = 42.0f;

        #region Refer to objects

        [SerializeField]
        private GameObject dai;

        [SerializeField]
        private GameObject jin;

        [SerializeField]
        private GameObject firstDigit;

        [SerializeField]
        private GameObject secondDigit;

        [SerializeField]
        private GameObject thirdDigit;

        [SerializeField]
        private GameObject fourthDigit;

        [SerializeField]
        private GameObject fifthDigit;

        #endregion

        /// <summary>
        /// Once areaNumBefore reaches this value, both before and after show as "9999+" and no
        /// digit animates.
        /// </summary>
        private uint maxAreaNum = 9999;

        private bool isFinished = false;

        /// <summary>
        /// Animations of the digits whose before and after values differ; MoveNumber plays only
        /// these.
        /// </summary>
        private List<Animation> animList = new List<Animation>();
        /// <summary>
        /// Digit slots used by the current values; ShowNumbers activates them together.
        /// </summary>
        private List<GameObject> targetObj = new List<GameObject>();

        /// <summary>
        /// アニメーションが終了しているかどうかのフラグ
        /// </summary>
        public bool IsFinished
        {
            get { return isFinished; }
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="areaNumBefore">上がる前の数字</param>
        /// <param name="areaNumAfter">上がった後の数字</param>
        public void Initialize(uint areaNumBefore, uint areaNumAfter)
        {
            string tempStrBefore;
            string tempStrAfter;
            // Only the before value is tested here; for example, 9998 rising to 10000 still shows
            // plain numbers.
            if (areaNumBefore < maxAreaNum)
            {
                tempStrBefore = areaNumBefore.ToString();
                tempStrAfter = areaNumAfter.ToString();
            }
            else
            {
                tempStrBefore = maxAreaNum + "+";
                tempStrAfter = maxAreaNum + "+";
            }
            targetObj = new List<GameObject>();
            char[] befores = tempStrBefore.ToCharArray();
            char[] afters = tempStrAfter.ToCharArray();
            // Reversed so that index 0 is the ones digit, which lets numbers of different lengths
            // line up from the right.
            Array.Reverse(befores);
            Array.Reverse(afters);

            // 桁揃えのために設定し直す
            offsetPosX = ((float)(maxDigit - Mathf.Max(befores.Length, afters.Length))) * offsetNum;

            dai.SetActive(true);
            // Positions are offset from their current values, so calling Initialize again shifts
            // them again.
            dai.transform.localPosition = new Vector3(dai.transform.localPosition.x + offsetPosX, dai.transform.localPosition.y);
            dai.SetActive(false);

            jin.SetActive(true);
            jin.transform.localPosition = new Vector3(jin.transform.localPosition.x - offsetPosX, jin.transform.localPosition.y);
            jin.SetActive(false);

            // 数値
            for (int i = 0; i < afters.Length; i++)
            {
                string after = afters[i].ToString();
                // Where after has more digits than before, the missing before digit is "0"; for 98
                // to 102, the hundreds slot goes from 0 to 1. Before digits beyond the length of
                // after are not shown.
                string before = (befores.Length > i) ? befores[i].ToString() : 0.ToString();

                // Slot i + 1 counts from the ones place; positions past the fifth match no case
                // and get no object.
                switch (i + 1)
                {
                    case 1:
                        this.SetNumber(before, after, this.firstDigit);
                        this.targetObj.Add(this.firstDigit);
                        break;
                    case 2:
                        this.SetNumber(before, after, this.secondDigit);
                        this.targetObj.Add(this.secondDigit);
                        break;
                    case 3:
                        this.SetNumber(before, after, this.thirdDigit);
                        this.targetObj.Add(this.thirdDigit);
                        break;
                    case 4:
                        this.SetNumber(before, after, this.fourthDigit);
                        this.targetObj.Add(this.fourthDigit);
                        break;
                    case 5:
                        this.SetNumber(before, after, this.fifthDigit);
                        this.targetObj.Add(this.fifthDigit);
                        break;
                }
            }
        }

        /// <summary>
        /// 数字の初期化処理(桁ごとに初期化処理を呼ぶ)
        /// </summary>
        /// <param name="numBefore">上がる数値(桁揃え前)</param>
        /// <param name="numAfter">上がった数値(桁揃え前)</param>
        /// <param name="target">表示物</param>
        private void SetNumber(string numBefore, string numAfter, GameObject target)
        {
            // Activated so that GetComponentInChildren, which skips inactive objects by default,
            // can find the sprites; the target is deactivated again at the end.
            target.SetActive(true);

            // 桁揃え
            float x = target.transform.localPosition.x - offsetPosX;
            target.transform.localPosition = new Vector3(x, target.transform.localPosition.y);

            //数値をタグに記述するのは変なので、数字に応じたスプライトを表示するようにしました
            UISprite before = target.transform.FindChild("Before").gameObject.GetComponentInChildren<UISprite>();
            if (numBefore == "+")
            {
                before.spriteName = "plus";
            }
            else
            {
                before.spriteName = numBefore;
            }

            // After is activated only for the sprite lookup and then hidden again, so only the
            // before digit is visible at first.
            target.transform.FindChild("After").gameObject.SetActive(true);
            UISprite after = target.transform.FindChild("After").gameObject.GetComponentInChildren<UISprite>();
            if (numAfter == "+")
            {
                after.spriteName = "plus";
            }
            else
            {
                after.spriteName = numAfter;
            }
            target.transform.FindChild("After").gameObject.SetActive(false);

            // The '+' checks come first so int.Parse only sees digit characters. For 98 to 102,
            // all three digits differ and animate; for "9999+", none does.
            if ((numBefore != "+") && (numAfter != "+") && int.Parse(numBefore) != int.Parse(numAfter))
            {
                Animation anim = target.GetComponent<Animation>();
                this.animList.Add(anim);

            }
            target.SetActive(false);
        }

        /// <summary>
        /// NumberをMoveさせるコルーチンを呼ぶ
        /// </summary>
        public void MoveNumber()
        {
            this.StartCoroutine(MoveNumberCoroutine());
        }

        /// <summary>
        /// 数字をスライドアウトさせて、更新後の数字に変更した後、もう一度スライドインさせる
        /// </summary>
        /// <returns></returns>
        private IEnumerator MoveNumberCoroutine()
        {
            for (int i = 0; i < this.animList.Count; i++)
            {
                Animation anim = animList[i] as Animation;
                anim.Play("MoveNumber");
            }
            // Every changed digit starts its clip in the same frame, and the coroutine does not
            // wait for the clips to finish.
            yield break;
        }

        /// <summary>
        /// エリア開放数の上昇処理(アニメーションを走らせる処理)
        /// </summary>
        public void StartAnimation()
        {
            StartCoroutine(this.StartAnimationCoroutine());
        }

        /// <summary>
        /// エリア開放数の上昇処理(アニメーションを走らせる処理)
        /// </summary>
        private IEnumerator StartAnimationCoroutine()
        {
            var targetAnimation = this.GetComponent<Animation>();
            targetAnimation.Play("UpdateNumber");

            // Polls the container's UpdateNumber clip one frame at a time until it stops.
            while (targetAnimation.isPlaying)
                yield return null;

            yield break;

        }

        public void OnFinishShow()
        {
            // The only place isFinished becomes true; nothing here resets it.
            this.isFinished = true;
        }

        /// <summary>
        /// 「解放エリア数」などの数字以外のところを表示する初期化処理(先に表示したくないのでAnimationの一番最後に呼ぶようにする)
        /// </summary>
        public void ShowNumbers()
        {
            DeALAudio.Instance.Play("Common3DSE", "Drum2");


            // dai and jin are activated before their inner children start fading in.
            this.dai.SetActive(true);
            ShowNumbersInternal(this.dai.transform.FindChild("Dai").gameObject);

            this.jin.SetActive(true);
            ShowNumbersInternal(this.jin.transform.FindChild("Jin").gameObject);

            foreach (GameObject target in this.targetObj)
            {
                target.SetActive(true);
            }

            // firstDigit is faded unconditionally because Initialize always fills the ones slot,
            // and a uint always has at least one digit. The activeSelf checks below pass for the
            // slots that targetObj just activated.
            ShowNumbersInternal(this.firstDigit.transform.FindChild("Before").gameObject);
            if (this.secondDigit != null && this.secondDigit.activeSelf) ShowNumbersInternal(this.secondDigit.transform.FindChild("Before").gameObject);
            if (this.thirdDigit != null && this.thirdDigit.activeSelf) ShowNumbersInternal(this.thirdDigit.transform.FindChild("Before").gameObject);
            if (this.fourthDigit != null && this.fourthDigit.activeSelf) ShowNumbersInternal(this.fourthDigit.transform.FindChild("Before").gameObject);
            if (this.fifthDigit != null && this.fifthDigit.activeSelf) ShowNumbersInternal(this.fifthDigit.transform.FindChild("Before").gameObject);
        }

        /// <summary>
        /// AnimationControllerを担っている部分(見やすさなどのために別メソッドに分けています)
        /// </summary>
        /// <param name="target">フェードインさせる表示物</param>
        private void ShowNumbersInternal(GameObject target)
        {
            target.GetComponent<Animation>().Play("FadeIn");
        }
    }
}
