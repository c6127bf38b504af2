/*
 * Frame-based sprite animator for one city resident. Start loads the sprite sheet at resourcePath
 * into a name-keyed dictionary, binds the matching mask texture, and starts a coroutine that swaps
 * the sprite every switchMillSeconds. Frames are found by names of the form
 * action_direction_NN.png. CurrentAnimType chooses the looping action, and PlayOneTimeAction
 * temporarily overrides it, reporting completion or cancellation through a callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using TeldaRel;
using TeldaRel.AssetBundle;
using Landetix.GameComponent.Common;

namespace Landetix
{
	namespace GameComponent
	{
		namespace City
		{
			public class ResidentAnimation : GameBehaviour
			{
				public enum AnimationType
				{
					walk,
					run,
					standing,
					build,
					bow
				}
		
				[SerializeField]
				string resourcePath;
				[SerializeField]
				int switchMillSeconds;
				[SerializeField]
				AnimationType defaultAnimationType;
				public AnimationType DefaultAnimationType { get { return defaultAnimationType; } }
				[SerializeField]
				AnimationType waitAnimationType;
				public AnimationType WaitAnimationType { get { return waitAnimationType; } }
				[SerializeField]
				string[] oneTimeActions;
				
				string currentOneTimeAction;
				Action<bool> oneTimeActionCallback;
				
				/// <summary>
				/// True while a one-time action is queued or playing; the coroutine clears it when
				/// that action runs out of frames.
				/// </summary>
				public bool IsPlayingOneTimeAction { get { return !string.IsNullOrEmpty(currentOneTimeAction); } }
				
				AnimationType currentAnimType;
				// 現在のアニメーションのシーケンス番号
				int animationIndex;
		
				// 向きのインデックス。
				//  0: 南
				//  1: 南東
				//	2: 東
				//	3: 北東
				//	4: 北
				// 東西ルートはFlip XLocalScaleで対応する
				int directionIndex;
		
		
				SpriteRenderer spriteRenderer;
		
				Dictionary<string, Sprite> spritesDictionary = new Dictionary<string, Sprite>();
		
				public AnimationType CurrentAnimType
				{
					get { return currentAnimType; }
					set
					{
						currentAnimType = value;
						// Setting the type restores a positive X scale, undoing the mirroring that
						// SwitchDireciton applies for directions 5 to 7.
						if (value != AnimationType.walk || value != AnimationType.run)
						{
							gameObject.transform.localScale = new Vector3(Mathf.Abs(gameObject.transform.localScale.x), gameObject.transform.localScale.y, gameObject.transform.localScale.z);
						}
					}
				}
				
				void Start()
				{
					Sprite[] sprites = AssetBundleLoader.LoadAll<Sprite>(string.Format("{0}.png", resourcePath));
		
					// If no sprites load, or the object has no SpriteRenderer, the resident object
					// is destroyed instead of animated.
					if (sprites != null && (sprites.Length > 0))
					{
						spritesDictionary.Clear();
						foreach (Sprite sprite in sprites) {
							spritesDictionary.Add (sprite.name, sprite);
						}
		
						spriteRenderer = GetComponent<SpriteRenderer>();
						if (spriteRenderer != null)
						{
							spriteRenderer.sprite = sprites [0];
							spriteRenderer.material.SetTexture (
								"_MaskTex", 
								Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(string.Format("{0}_mask.png", resourcePath))
							);
							this.StartCoroutine(AnimationUpdate());
						}
						else
						{
							Destroy(gameObject);
						}
					}
					else
					{
						Destroy(gameObject);
					}
				}
		
				public void SwitchDireciton(int direction)
				{
					// Input comes from GetDirectionIndex, which returns 8 for a heading just to
					// the right of due south; that value wraps to 0.
					if (direction > 7)
					{
						// 0(東西に入る)
						direction = 0;
					}
					// Directions 5, 6 and 7 reuse rows 3, 2 and 1 (8 minus the direction) and are
					// drawn mirrored below; e.g. 6 uses row 2 with a negative X scale.
					directionIndex = direction < 5 ? direction : 8 - direction;
		
					if (direction < 5)
					{
						gameObject.transform.localScale = new Vector3(Mathf.Abs(gameObject.transform.localScale.x), gameObject.transform.localScale.y, gameObject.transform.localScale.z);
						
					}
					else
					{
						gameObject.transform.localScale = new Vector3(-Mathf.Abs(gameObject.transform.localScale.x), gameObject.transform.localScale.y, gameObject.transform.localScale.z);
					}
				}
		
				public void PlayOneTimeAction(Action<bool> callback, bool isForWait)
				{
					// With no one-time actions configured the call does nothing, and the callback
					// is never invoked, even for a wait request.
					if (oneTimeActions.Length > 0)
					{
						if (!string.IsNullOrEmpty(currentOneTimeAction) && oneTimeActionCallback != null)
						{
							// 再生中の場合は強制キャンセル
							oneTimeActionCallback(false);
						}
						oneTimeActionCallback = callback;
						if (!isForWait)
						{
							int index = UnityEngine.Random.Range(0, oneTimeActions.Length);
							currentOneTimeAction = oneTimeActions[index];
						}
						else
						{
							// A wait request plays the waitAnimationType sequence once as a
							// one-time action, instead of a random entry from oneTimeActions.
							currentOneTimeAction = GetAnimationName(waitAnimationType);
						}
						animationIndex = 0;
					}
				}
		
				IEnumerator AnimationUpdate()
				{
					string prefix = string.Empty;
					string spriteName = string.Empty;
					while (true)
					{
						// Frame interval in seconds; e.g. switchMillSeconds 100 waits 0.1 s. The
						// integer is divided by a float, so values under 1000 do not truncate to
						// zero.
						yield return new WaitForSeconds(switchMillSeconds / 1000.0f);
		
						prefix = string.Empty;
						if (string.IsNullOrEmpty(currentOneTimeAction))
						{
							// Standing and building sheets are looked up only in direction 0, so
							// the stored direction is overwritten.
							if (currentAnimType == AnimationType.standing || currentAnimType == AnimationType.build)
							{
								directionIndex = 0;
							}
							prefix += GetAnimationName(currentAnimType) + "_" + directionIndex;
							
					}
					else
					{
						prefix = currentOneTimeAction + "_" + directionIndex;
						spriteName = prefix + "_" + animationIndex.ToString("D2") + ".png";
						// A one-time action with no frames for the current direction falls back to
						// direction 0, and that reset persists for later frames.
						if (!spritesDictionary.ContainsKey(spriteName))
						{
							directionIndex = 0;
						}
						prefix = currentOneTimeAction + "_" + directionIndex;
					}
			
					spriteName = prefix + "_" + animationIndex.ToString("D2") + ".png";
					// A missing frame marks the end of the sequence. The index wraps to 00, and a
					// one-time action is cleared and its callback is told true.
					if (!spritesDictionary.ContainsKey(spriteName))
					{
						animationIndex = 0;
		
						if (!string.IsNullOrEmpty(currentOneTimeAction))
						{
							currentOneTimeAction = string.Empty;
							if (oneTimeActionCallback != null)
							{
								oneTimeActionCallback(true);
							}
						}
					}
					// Looked up again so the wrapped index shows frame 00; if even that is absent,
					// only a log line is written and the previous sprite stays.
					spriteName = prefix + "_" + animationIndex.ToString("D2") + ".png";
					if (spritesDictionary.ContainsKey(spriteName))
					{
						spriteRenderer.sprite = spritesDictionary[spriteName];
					}
					else
					{
						Debug.Log(prefix + "_" + animationIndex.ToString("D2") + ".png not found");
					}
					animationIndex++;
			
				}
			}
			
					/// <summary>
					/// Maps an animation type to the sheet's name prefix; build uses "construct",
					/// and any unlisted value falls back to "run".
					/// </summary>
					string GetAnimationName(AnimationType type)
					{
			
						switch (type)
						{
						case AnimationType.walk:
							return "walk";
						case AnimationType.run:
							return "run";
						case AnimationType.build:
							return "construct";
						case AnimationType.standing:
							return "standing";
						case AnimationType.bow:
							return "bow";
						default:
							return "run";
						}
					}
				}
			}
		}
	}
