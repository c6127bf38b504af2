/*
 * Lays out and animates an area number that changes from a before value to an after value, using
 * up to five digit objects with the dai object on one side and the jin object on the other.
 * Initialize turns both numbers into reversed digit strings and shifts the flanking objects and
 * each used digit by an amount that grows as the number gets shorter. It then writes the digit
 * sprites and records which digits change. ShowNumbers reveals and fades in what Initialize
 * prepared, MoveNumber plays the change clip on the recorded digits, and StartAnimation plays this
 * object's own UpdateNumber clip. Initialize must run before the others, because they read the
 * lists it fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.DeAL;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.BattleResult
{
        public class PvpBattleResultUpdateAreaController : GameBehaviour
        {
                [SerializeField]
                private GameObject dai = null;

                [SerializeField]
                private GameObject jin = null;

                [SerializeField]
                private GameObject firstDigit = null;

		[SerializeField]
		private GameObject secondDigit = null;

		[SerializeField]
		private GameObject thirdDigit = null;

		[SerializeField]
		private GameObject fourthDigit = null;

		[SerializeField]
		private GameObject fifthDigit = null;

                /// <summary>
                /// Number of digit slots; offsetPosX is based on how many of these slots a number
                /// leaves unused.
                /// </summary>
                private int maxDigit = 5;

                private float offsetPosX;

                /// <summary>
                /// Horizontal distance per unused digit slot. For a three-character number, two
                /// slots are unused, so offsetPosX = 2 * 42 = 84.
                /// </summary>
                private float offsetNum = 42;

                /// <summary>
                /// Cap: when areaNumBefore is at or above this value, both numbers are shown as
                /// "9999+".
                /// </summary>
                private uint maxAreaNum = 9999;

                /// <summary>
                /// Animations of the digits whose before and after values differ. SetNumber
                /// collects them and MoveNumber plays them.
                /// </summary>
                private List<Animation> animList = new List<Animation>();

                /// <summary>
                /// Digit objects in use, ones digit first. ShowNumbers activates each of them.
                /// </summary>
                private List<GameObject> targetObj = new List<GameObject>();

                private bool isFinished = false;

                public bool IsFinished
                {
                        get { return this.isFinished; }
                }

                /// <summary>
                /// targetObj is recreated on each call, while animList keeps whatever earlier calls
                /// added.
                /// </summary>
                public void Initialize(uint areaNumBefore, uint areaNumAfter)
                {
                    string stringAreaNumBefore;
                    string stringAreaNumAfter;
                    // Only areaNumBefore decides the cap. Below it, areaNumAfter is written as it
                    // is, whatever its size.
                    if (areaNumBefore < maxAreaNum)
                    {
                        stringAreaNumBefore = areaNumBefore.ToString();
                        stringAreaNumAfter = areaNumAfter.ToString();
                    }
                    else
                    {
                        stringAreaNumBefore = maxAreaNum.ToString() + "+";
                        stringAreaNumAfter = maxAreaNum.ToString() + "+";
                    }

                    this.targetObj = new List<GameObject>();

                    char[] charsBefore = stringAreaNumBefore.ToCharArray();
                    char[] charsAfter = stringAreaNumAfter.ToCharArray();
                    // Reversing puts the ones digit at index 0, so index i maps to firstDigit,
                    // secondDigit and so on. For "9999+", the reversed array starts with '+', so
                    // the plus sign lands in firstDigit.
                    Array.Reverse(charsBefore);
                    Array.Reverse(charsAfter);

                // The width comes from the longer of the two strings. Example: 98 becomes 102, the
                // lengths are 2 and 3, and the offset is (5 - 3) * 42 = 84.
                this.offsetPosX = (this.maxDigit - Mathf.Max(charsBefore.Length, charsAfter.Length)) * this.offsetNum;

                    this.dai.SetActive(true);
                    // The position is shifted relative to its current value, so each Initialize
                    // call adds another offset. The two-argument Vector3 sets z to 0.
                    this.dai.transform.localPosition = new Vector3(this.dai.transform.localPosition.x + this.offsetPosX, this.dai.transform.localPosition.y);
                    this.dai.SetActive(false);

                    this.jin.SetActive(true);
                    // jin moves the opposite way from dai by the same amount, and both are left
                    // inactive until ShowNumbers.
                    this.jin.transform.localPosition = new Vector3(this.jin.transform.localPosition.x - this.offsetPosX, this.jin.transform.localPosition.y);
                    this.jin.SetActive(false);

                    // The loop runs over the after string only, so before digits beyond its length
                    // are never placed.
                    for (int i = 0; i < charsAfter.Length; i++)
                   {
                          string strAfter = charsAfter[i].ToString();
                          // A before digit that is missing because the after number is longer
                          // reads as "0". For 98 becoming 102, the pairs are 8→2, 9→0 and 0→1.
                          string strBefore = charsBefore.Length > i ? charsBefore[i].ToString() : 0.ToString();

                          // Only indexes 0 to 4 have slots, so characters beyond the fifth are not
                          // placed.
                          switch (i + 1)
                          {
                                case 1:
                                             this.SetNumber(strBefore, strAfter, firstDigit);
                                             this.targetObj.Add(this.firstDigit);
                                        break;
                                case 2:
                                             this.SetNumber(strBefore, strAfter, secondDigit);
                                             this.targetObj.Add(this.secondDigit);
                                        break;
                                case 3:
                                             this.SetNumber(strBefore, strAfter, thirdDigit);
                                             this.targetObj.Add(this.thirdDigit);
                                        break;
                                 case 4:                                             
                                             this.SetNumber(strBefore, strAfter, fourthDigit);
                                             this.targetObj.Add(this.fourthDigit);
                                        break;
                                case 5:
                                             this.SetNumber(strBefore, strAfter, fifthDigit);
                                             this.targetObj.Add(this.fifthDigit);
                                        break;
                          }
                   }
           }

       /// <summary>
       /// Writes one before/after character pair into a digit slot. It shifts the slot left by
       /// offsetPosX, sets both sprites, and queues the slot's Animation when the value changes.
       /// </summary>
       private void SetNumber(string numBefore, string numAfter, GameObject target)
           {
             // The slot is activated first because GetComponentInChildren without includeInactive
             // skips inactive objects. The After child is toggled below for the same reason.
             target.SetActive(true);

             float posX = target.transform.localPosition.x - this.offsetPosX;
             target.transform.localPosition = new Vector3(posX, target.transform.localPosition.y);

            var before = target.transform.FindChild("Before").gameObject.GetComponentInChildren<UISprite>();
            // "+" maps to the sprite "plus"; any other character is used directly as the sprite
            // name.
            before.spriteName = numBefore == "+" ? "plus" : numBefore;

             target.transform.FindChild("After").gameObject.SetActive(true);
             var after = target.transform.FindChild("After").gameObject.GetComponentInChildren<UISprite>();
            after.spriteName = numAfter == "+" ? "plus" : numAfter;
             target.transform.FindChild("After").gameObject.SetActive(false);

             // Only changed digits animate. For 105 becoming 108, only the ones digit is queued.
             // The "+" checks keep the plus sign away from int.Parse.
             if (numBefore != "+" && numAfter != "+" && int.Parse(numBefore) != int.Parse(numAfter))
             {
                    Animation animation = target.GetComponent<Animation>();
                    animList.Add(animation);
             }

            // Left hidden; ShowNumbers activates it again through targetObj.
            target.SetActive(false);
      }

      public void MoveNumber()
      {
             StartCoroutine(MoveNumberCoroutine());
      }

      /// <summary>
      /// All queued clips start in the same frame, and the coroutine ends at once without waiting
      /// for them to finish.
      /// </summary>
      private IEnumerator MoveNumberCoroutine()
      {
             foreach (Animation animation in animList)
             {
                    animation.Play("MoveNumber");
             }
             yield break;
      }     

      public void StartAnimation()
      {
             StartCoroutine(this.StartAnimationCoroutine());
      }

      /// <summary>
      /// Yields each frame until UpdateNumber stops. StartAnimation discards the coroutine, so its
      /// caller does not wait.
      /// </summary>
      private IEnumerator StartAnimationCoroutine()
      {
          var anim = GetComponent<Animation>();
          anim.Play("UpdateNumber");
          while( anim.isPlaying )
          {
             yield return null;
          }
          yield break;
       }

      /// <summary>
      /// IsFinished becomes true only here, and nothing in this class sets it back.
      /// </summary>
      public void OnFinishShow()
      {
            this.isFinished = true;
      }

      /// <summary>
      /// Plays the drum sound, activates dai and jin and fades in their Dai and Jin children. It
      /// then activates every digit in targetObj and fades in each active digit's Before child.
      /// </summary>
      public void ShowNumbers()
      {
                    DeALAudio.Instance.Play("Common3DSE", "Drum2", null);

                    this.dai.SetActive(true);
                    this.ShowNumbersInternal(this.dai.transform.FindChild("Dai").gameObject);
                    this.jin.SetActive(true);
                    this.ShowNumbersInternal(this.jin.transform.FindChild("Jin").gameObject);
                    foreach (GameObject activateObj in this.targetObj)
                    {
                           activateObj.SetActive(true);
                     }
                    // firstDigit is faded in without a check because every number string has at
                    // least one character, so it is always in targetObj. The other slots fade only
                    // when active, which includes each one just activated from targetObj.
                    this.ShowNumbersInternal(this.firstDigit.transform.FindChild("Before").gameObject);
                   if (this.secondDigit != null && this.secondDigit.activeSelf)
                    {
                          this.ShowNumbersInternal(this.secondDigit.transform.FindChild("Before").gameObject);
                    }
                   if(this.thirdDigit != null && this.thirdDigit.activeSelf)
                   {
                          this.ShowNumbersInternal(this.thirdDigit.transform.FindChild("Before").gameObject);
                    }
                    if (this.fourthDigit != null && this.fourthDigit.activeSelf)
                    {
                          this.ShowNumbersInternal(this.fourthDigit.transform.FindChild("Before").gameObject);
                    }
                   if (this.fifthDigit != null && this.fifthDigit.activeSelf)
                   {
                          this.ShowNumbersInternal(this.fifthDigit.transform.FindChild("Before").gameObject);
                   }
        }

       private void ShowNumbersInternal(GameObject target)
       {
             target.GetComponent<Animation>().Play("FadeIn");
        }
   }
}
