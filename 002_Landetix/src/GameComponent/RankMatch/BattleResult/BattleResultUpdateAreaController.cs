/*
 * Shows an area number changing from a before value to an after value, using up to five digit
 * objects that each have a Before and an After sprite, plus two flanking objects, dai and jin.
 * Initialize shifts the objects by the digit count, sets the sprites and collects animations for
 * digits that change. After that, ShowNumbers fades everything in, StartAnimation plays
 * "UpdateNumber" on this object, and MoveNumber plays "MoveNumber" on the changed digits.
 * IsFinished becomes true only when OnFinishShow is called.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

using Landetix.GameComponent.Common.Sound;

namespace Landetix.GameComponent.RankMatch.BattleResult
{
    public class BattleResultUpdateAreaController : GameBehaviour
    {
        float offsetPosX = 0f;

        public bool IsFinished
        {
            get { return isFinished; }
        }

        #region Game Object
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

        private bool isFinished;

        // 桁数
        int maxDigit = 5;

        // 階級表示位置の補正値
        float offsetNum = 42.0f;

        // エリア表示の最大値
        uint maxAreaNum = 9999;

        // ポイントのアニメ
        List<Animation> animList = new List<Animation>();

        // 表示する桁のオブジェクト
        List<GameObject> targetObj = new List<GameObject>();

        /// <summary>
        /// Positions are adjusted relative to their current values and animList is never cleared,
        /// so each call shifts the objects again and keeps earlier animations.
        /// </summary>
        public void Initialize(uint areaNumBefore, uint areaNumAfter)
        {
            string areaCurrent;
            string areaNext;

            // The check is strict, so a before value of 9999 itself also shows "9999+" for both
            // values.
            if (areaNumBefore < maxAreaNum)
            {
                areaCurrent = areaNumBefore.ToString();
                areaNext = areaNumAfter.ToString();
            }
            else
            {
                // 最大値以上は9999+で表示します
                areaCurrent = maxAreaNum.ToString() + "+";
                areaNext = maxAreaNum.ToString() + "+";
            }


            targetObj = new List<GameObject>();

            char[] arrayCurrentPoints = areaCurrent.ToCharArray();
            char[] arrayNextPoints = areaNext.ToCharArray();

            // Reversed so that index 0 is the ones digit and maps to firstDigit. For example, 98
            // becomes "89" and 102 becomes "201".
            Array.Reverse(arrayCurrentPoints);
            Array.Reverse(arrayNextPoints);

            // Shift for the unused digit places, based on the longer number. For 98 to 102 the
            // longer has 3 chars, so (5 - 3) * 42 = 84. For "9999+" it is 0, and a 6-digit after
            // value gives -42.
            offsetPosX
                = (maxDigit - Mathf.Max(arrayCurrentPoints.Length, arrayNextPoints.Length)) * offsetNum;

            dai.SetActive(true);

            dai.transform.localPosition
                = new Vector3(dai.transform.localPosition.x + offsetPosX, dai.transform.localPosition.y);

            dai.SetActive(false);


            jin.SetActive(true);

            jin.transform.localPosition
                = new Vector3(jin.transform.localPosition.x - offsetPosX, jin.transform.localPosition.y);

            jin.SetActive(false);

            // Only the after value's length drives the loop. For 100 to 99, only the two lower
            // digits are set and the current "1" in the hundreds place is not placed. A sixth
            // digit falls into default and is dropped.
            for (int i = 0; i < arrayNextPoints.Length; i++)
            {
                string nextPoint = arrayNextPoints[i].ToString();
                // 現在の数値は欠けていたら、
                // 0で補間する
                string currentPoint
                    = (arrayCurrentPoints.Length > i) ? arrayCurrentPoints[i].ToString() : 0.ToString();

                switch (i + 1)
                {
                    case 1:
                        SetNumber(currentPoint, nextPoint, firstDigit);
                        targetObj.Add(firstDigit);
                        break;
                    case 2:
                        SetNumber(currentPoint, nextPoint, secondDigit);
                        targetObj.Add(secondDigit);
                        break;
                    case 3:
                        SetNumber(currentPoint, nextPoint, thirdDigit);
                        targetObj.Add(thirdDigit);
                        break;
                    case 4:
                        SetNumber(currentPoint, nextPoint, fourthDigit);
                        targetObj.Add(fourthDigit);
                        break;
                    case 5:
                        SetNumber(currentPoint, nextPoint, fifthDigit);
                        targetObj.Add(fifthDigit);
                        break;
                    default:
                        break;
                }



            }


        }

        void SetNumber(string numBefore, string numAfter, GameObject target)
        {
            target.SetActive(true);

            // Moves each used digit left by offsetPosX, the opposite direction from dai.
            float posX = target.transform.localPosition.x - offsetPosX;
            target.transform.localPosition = new Vector3(posX, target.transform.localPosition.y);

            UISprite spriteBefore = target.transform.FindChild("Before").gameObject.GetComponentInChildren<UISprite>();
            if (numBefore == "+")
            {
                spriteBefore.spriteName = "plus";
            }
            else
            {
                spriteBefore.spriteName = numBefore;
            }

            // After is activated only while its sprite is set and is then hidden again, leaving
            // the digit showing Before.
            target.transform.FindChild("After").gameObject.SetActive(true);

            UISprite spriteAfer = target.transform.FindChild("After").gameObject.GetComponentInChildren<UISprite>();
            if (numAfter == "+")
            {
                spriteAfer.spriteName = "plus";
            }
            else
            {
                spriteAfer.spriteName = numAfter;
            }

            target.transform.FindChild("After").gameObject.SetActive(false);

            // Only digits that really change get an animation queued; a "+" never does. So "9999+"
            // queues none, while 98 to 102 queues all three digits.
            if ((numBefore != "+" && numAfter != "+") && int.Parse(numBefore) != int.Parse(numAfter))
            {
                Animation animation = target.GetComponent<Animation>();
                animList.Add(animation);
            }

            // The digit stays inactive until ShowNumbers turns it on.
            target.SetActive(false);
        }

        public void MoveNumber()
        {
            StartCoroutine(MoveNumberCoroutine());
            
        }

        /// <summary>
        /// Starts every queued digit animation in the same frame and returns without waiting for
        /// them.
        /// </summary>
        private IEnumerator MoveNumberCoroutine()
        {
            foreach (var anim in animList)
            {
                anim.Play("MoveNumber");
            }
            
            yield break;
        }

        public void StartAnimation()
        {

            StartCoroutine(StartAnimationCoroutine());
        }

        private IEnumerator StartAnimationCoroutine()
        {
            Animation anim = GetComponent<Animation>();
            anim.Play("UpdateNumber");

            while (anim.isPlaying)
            {
                yield return null;
            }
        }

        public void OnFinishShow()
        {
            isFinished = true;
        }

        public void ShowNumbers() {

            DeALAudio deal = DeALAudio.Instance;

            deal.Play("Common3DSE", "Drum2");

            dai.SetActive(true);
            ShowNumbersInternal(dai.transform.FindChild("Dai").gameObject);

            jin.SetActive(true);
            ShowNumbersInternal(jin.transform.FindChild("Jin").gameObject);

            // Turns on exactly the digits that Initialize filled in.
            foreach (GameObject targetGO in targetObj)
            {
                targetGO.SetActive(true);
            }

            // firstDigit is always filled, because the after value has at least one character. The
            // activeSelf checks below then select the other digits that are now on.
            ShowNumbersInternal(firstDigit.transform.FindChild("Before").gameObject);
            if (secondDigit != null && secondDigit.activeSelf)
                ShowNumbersInternal(secondDigit.transform.FindChild("Before").gameObject);
            if (thirdDigit != null && thirdDigit.activeSelf)
                ShowNumbersInternal(thirdDigit.transform.FindChild("Before").gameObject);
            if (fourthDigit != null && fourthDigit.activeSelf)
                ShowNumbersInternal(fourthDigit.transform.FindChild("Before").gameObject);
            if (fifthDigit != null && fifthDigit.activeSelf) 
                ShowNumbersInternal(fifthDigit.transform.FindChild("Before").gameObject);
        }

        void ShowNumbersInternal(GameObject target)
        {
            target.GetComponent<Animation>().Play("FadeIn");
        }
    }
}
