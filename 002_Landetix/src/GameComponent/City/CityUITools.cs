/*
 * Static helpers for the city screens: they spawn prefabs under a parent, turn TimeSpans into
 * duration text built from Text.Get unit words, build and load facility sprite and texture paths
 * through the shared resource cache, fit a UI2DSprite to a facility image, and run animation and
 * frame-delay coroutines. The path methods feed the loaders: a model overload looks up the level's
 * TextureIndex, an index overload builds the string, and GetSprite/GetTexture fetch the asset.
 */
using TeldaRel.Localize;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common;
using Landetix.Model.City;
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using UnityEngine;

namespace Landetix.GameComponent.City
{
    public static class CityUITools
    {
        /// <summary>
        /// Text keys for FormattedMailTimeReceived; each is passed to Text.Get with a whole-number
        /// count.
        /// </summary>
        private static readonly string LocalizeStringDaysBefore = "days_before";
        private static readonly string LocalizeStringHoursBefore = "hours_before";
        private static readonly string LocalizeStringMinutesBefore = "minutes_before";
        /// <summary>
        /// Maps each ASCII digit to its full-width form for NumericStringHalfToFull.
        /// </summary>
        static Dictionary<char,char> HalfToFullDict = new Dictionary<char,char>() {
        	{'0','０'},
        	{'1','１'},
        	{'2','２'},
        	{'3','３'},
        	{'4','４'},
        	{'5','５'},
        	{'6','６'},
        	{'7','７'},
        	{'8','８'},
        	{'9','９'},
        };

        /// <summary>
        /// Creates an unparented copy at the world origin with no rotation; every other overload
        /// starts from this one.
        /// </summary>
        public static GameObject SpawnPrefab(GameObject prefab)
        {
            GameObject spawnedObject = UnityEngine.Object.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
            return spawnedObject;
        }


        public static GameObject SpawnPrefab(GameObject prefab, Transform spawnParent)
        {
            GameObject spawnedObject = SpawnPrefab(prefab, Vector3.zero, Vector3.one, spawnParent);
            return spawnedObject;
        }


        public static GameObject SpawnPrefab(GameObject prefab, Vector3 spawnPos, Transform spawnParent)
        {
            GameObject spawnedObject = SpawnPrefab(prefab, spawnPos, Vector3.one, spawnParent);
            return spawnedObject;
        }


        /// <summary>
        /// Assigning transform.parent keeps the clone's world transform, so local position and
        /// scale are set only after reparenting; set before, Unity would recompute them against the
        /// new parent. Rotation is not reset.
        /// </summary>
        public static GameObject SpawnPrefab(GameObject prefab, Vector3 spawnPos, Vector3 scale, Transform spawnParent)
        {
            GameObject spawnedObject = SpawnPrefab(prefab);
            spawnedObject.transform.parent = spawnParent;
            spawnedObject.transform.localPosition = spawnPos;
            spawnedObject.transform.localScale = scale;			// undo prefab scale being applied to child
            return spawnedObject;
        }

        /// <summary>
        /// Joins every nonzero unit from days down to seconds, each followed by its unit text; zero
        /// units are skipped and a zero span returns an empty string. The first unit is unpadded
        /// and later ones get two digits: 1 day 2 h 0 min 5 s gives
        /// "1"+days+"02"+hours+"05"+seconds.
        /// </summary>
        public static string FormattedShortTimeString(TimeSpan timeSpan)
        {
            string formattedTime = string.Empty;
            int days = timeSpan.Days;
            int hours = timeSpan.Hours;
            int minutes = timeSpan.Minutes;
            int seconds = timeSpan.Seconds;

            if(days > 0)
            {
                formattedTime += days + Text.Get("days");
            }

            if (hours > 0)
            {
                formattedTime += (formattedTime != string.Empty) ? hours.ToString("D2") : hours.ToString();
                formattedTime += Text.Get("hours");
            }

            if (minutes > 0)
            {
                formattedTime += (formattedTime != string.Empty) ? minutes.ToString("D2") : minutes.ToString();
                formattedTime += Text.Get("minutes");
            }

            if (seconds > 0)
            {
                formattedTime += (formattedTime != string.Empty) ? seconds.ToString("D2") : seconds.ToString();
                formattedTime += Text.Get("seconds");
            }

            return formattedTime;
        }


        /// <summary>
        /// Returns value/unit pairs for at most two adjacent units, starting with the largest that
        /// is at least one. Once a unit is printed, hitCount forces the next unit even when zero.
        /// Example: 1 day 0 h 30 min gives ["1", days, "00", hours]; 90 s gives ["1", minutes,
        /// "30", seconds].
        /// </summary>
        public static List<string> FormattedTimeStrings(TimeSpan timeSpan, bool showZero = false)
        {
            int hitCount = 0;

            List<string> formattedTime = new List<string>();
            if (timeSpan != TimeSpan.Zero)
            {
                if (timeSpan.Days >= 1)
                {
                    formattedTime.Add(timeSpan.Days.ToString());
                    formattedTime.Add(Text.Get("days"));
                    ++hitCount;
                }

                if (timeSpan.TotalHours >= 1 || hitCount > 0)
                {
                    if (hitCount < 2)
                    {
                        // An empty format gives the plain number for the first unit; "00" pads a
                        // follow-on unit, so 5 becomes "05".
                        formattedTime.Add(timeSpan.Hours.ToString(hitCount > 0 ? "00" : string.Empty));
                        formattedTime.Add(Text.Get("hours"));
                        ++hitCount;
                    }
                }

                if (timeSpan.TotalMinutes >= 1 || hitCount > 0)
                {
                    if (hitCount < 2)
                    {
                        formattedTime.Add(timeSpan.Minutes.ToString(hitCount > 0 ? "00" : string.Empty));
                        formattedTime.Add(Text.Get("minutes"));
                        ++hitCount;
                    }
                }

                if (timeSpan.TotalSeconds >= 1 || hitCount > 0)
                {
                    if (hitCount < 2)
                    {
                        formattedTime.Add(timeSpan.Seconds.ToString(hitCount > 0 ? "00" : string.Empty));
                        formattedTime.Add(Text.Get("seconds"));
                        ++hitCount;
                    }
                }
            }

            // 0秒時の対処
            if (hitCount == 0)
            {
                // hitCount stays zero for a zero span, a span under one second or a negative span,
                // since every check above needs at least one whole unit. showZero picks "0" plus
                // the seconds text; otherwise a lone "-" is returned.
                if (showZero == true)
                {
                    formattedTime.Add("0");
                    formattedTime.Add(Text.Get("seconds"));
                }
                else
                {
                    formattedTime.Add("-");
                }
            }

            return formattedTime;
        }


        /// <summary>
        /// Joins the pieces with no separator and the default showZero of false, so a span under
        /// one second comes back as "-".
        /// </summary>
        public static string FormattedTimeInJapanese(TimeSpan timeSpan)
        {
            List<string> texts = CityUITools.FormattedTimeStrings(timeSpan);
            string dateString = string.Empty;
            for (int i = 0; i < texts.Count; ++i)
            {
                dateString += texts[i];
            }
            return dateString;
        }

        /// <summary>
        /// Picks the largest unit the span strictly exceeds and truncates the count: 36 h gives the
        /// days key with 1, 90 min the hours key with 1. Because the tests are strict, exactly 24 h
        /// gives hours with 24, exactly 1 h gives minutes with 60, and under one minute is reported
        /// as 1.
        /// </summary>
        public static string FormattedMailTimeReceived(TimeSpan timespan)
        {
            if (timespan.TotalDays > 1)
            {
                return Text.Get(LocalizeStringDaysBefore, (int)timespan.TotalDays);
            }
            if (timespan.TotalHours > 1)
            {
                return Text.Get(LocalizeStringHoursBefore, (int)timespan.TotalHours);
            }
            return Text.Get(LocalizeStringMinutesBefore, (int)timespan.TotalMinutes > 0 ? (int)timespan.TotalMinutes : 1);
        }

        /// <summary>
        /// The "_diffuse" suffix ends up on both the file name and the sprite name inside it (see
        /// GetSpritePath).
        /// </summary>
        public static Sprite GetSprite(CityModel model, int facilityID, int facilityLevel)
        {
            return CityUITools.GetSprite(model, facilityID, facilityLevel, "_diffuse");
        }

        public static Sprite GetSprite(CityModel model, int facilityID, int facilityLevel, string suffix)
        {
            string path = CityUITools.GetSpritePath(model, facilityID, facilityLevel, suffix);
            Sprite sprite = CachedResourceManager.Instance.ResourceCache.GetResource<Sprite>(path);
            if (sprite == null)
            {
                Debug.LogWarning("can't find sprite of " + path);
                return null;
            }
            return sprite;
        }

        public static Texture GetTexture(CityModel model, int facilityID, int facilityLevel, string suffix)
        {
            string path = CityUITools.GetTexturePath(model, facilityID, facilityLevel, suffix);
            
            Texture texture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(path);
            if (texture == null)
            {
                Debug.LogWarning("can't find texture of " + path);
                return null;
            }
            return texture;
        }

        /// <summary>
        /// Both master entries must exist, though only the level entry's TextureIndex is used; on a
        /// miss it warns and returns null.
        /// </summary>
        public static string GetSpritePath(CityModel model, int facilityID, int facilityLevel, string suffix)
        {
            FacilityMasterEntry facilityEntry = model.GetFacilityMasterData(facilityID);
            FacilityLevelMasterEntry facilityLevelEntry = model.GetFacilityLevelMasterData(facilityID, facilityLevel);
            if (facilityEntry == null || facilityLevelEntry == null)
            {
                Debug.LogWarning("can't find facility level data facility ID:" + facilityID + ", level:" + facilityLevel);
                return null;
            }
            
            return CityUITools.GetSpritePath(facilityID, facilityLevelEntry.TextureIndex, suffix);
        }

        /// <summary>
        /// Addresses a sprite inside a texture file: texture path, ".png/", then the sprite's own
        /// name. Facility 12, index 0, suffix "_diffuse" gives
        /// Textures/City/Facility/12/12_1_diffuse.png/12_1_diffuse.
        /// </summary>
        public static string GetSpritePath(int facilityID, int index, string suffix = "")
        {
            return GetTexturePath(facilityID, index, suffix) + ".png/" + facilityID + "_" + (index + 1) + suffix;
        }

        public static string GetTexturePath(CityModel model, int facilityID, int facilityLevel, string suffix)
        {
            FacilityMasterEntry facilityEntry = model.GetFacilityMasterData(facilityID);
            FacilityLevelMasterEntry facilityLevelEntry = model.GetFacilityLevelMasterData(facilityID, facilityLevel);
            if (facilityEntry == null || facilityLevelEntry == null)
            {
                Debug.LogWarning("can't find facility level data facility ID:" + facilityID + ", level:" + facilityLevel);
                return null;
            }
            
            return CityUITools.GetTexturePath(facilityID, facilityLevelEntry.TextureIndex, suffix);
        }

        /// <summary>
        /// File names count from one while TextureIndex counts from zero, hence index + 1: facility
        /// 12, index 2 gives Textures/City/Facility/12/12_3 plus the suffix.
        /// </summary>
        public static string GetTexturePath(int facilityID, int index, string suffix = "")
        {
            string directoryPath = "Textures/City/Facility/" + facilityID.ToString() + "/";
            string path = directoryPath + facilityID + "_" + (index + 1);
            return path + suffix;
        }

        /// <summary>
        /// The material is copied before _MaskTex is set, so the mask lands only on this widget and
        /// not on others sharing the original material.
        /// </summary>
        public static UI2DSprite GetFacilityUI2DSprite(UI2DSprite sprite, CityModel cityModel,
                                                       int facilityID, int facilityLevel)
        {
            sprite.sprite2D = GetSprite(cityModel, facilityID, facilityLevel);
            sprite.material = new Material(sprite.material);
            sprite.material.SetTexture("_MaskTex",
                    GetTexture(cityModel, facilityID, facilityLevel, "_diffuse_mask.png"));

            // サイズを補正する
            float aspectRatioW = sprite.sprite2D.textureRect.width / sprite.width;
            // Each ratio is image size over widget size; the axis with the larger ratio keeps its
            // widget size and the other is scaled to the image's aspect. A 200x100 image in a
            // 100x100 widget gives ratios 2 and 1, so height becomes 50 and width stays 100.
            float aspectRatioH = sprite.sprite2D.textureRect.height / sprite.height;
            if (aspectRatioW > aspectRatioH)
            {
                sprite.height = Mathf.RoundToInt(sprite.sprite2D.textureRect.height / aspectRatioW);
            }
            else
            {
                sprite.width = Mathf.RoundToInt(sprite.sprite2D.textureRect.width / aspectRatioH);
            }

            return sprite;
        }

        /// <summary>
        /// Returns a same-length string with 0-9 swapped for full-width digits, so "Lv12" becomes
        /// "Lv１２"; other characters pass through.
        /// </summary>
        public static string NumericStringHalfToFull(string text)
        {
        	char[] chars = new char[text.Length];
            for (int i = 0; i < text.Length; i++)
        	{
            	if (HalfToFullDict.ContainsKey(text[i]))
            	{
            	    chars[i] = HalfToFullDict[text[i]];
            	}
            	else
            	{
            		chars[i] = text[i];
            	}
        	}
    		return new string(chars);
        }
        
        
        //
        // Animation
        //
        
        public static IEnumerator PlayAnimation(Animation animation,
                                         string animationName, bool playBackwards,
                                         UIRect invalidateRect,
                                         Action onAnimationFinished)
        {
            // Plays one clip forward from its start or backward from its end, yielding once per
            // frame until it stops, then calls onAnimationFinished. With a null animation the
            // coroutine ends at once and the callback never runs.
            if (animation != null)
            {
                animation.Stop();
                
                AnimationState state = animation[animationName];
                if (state != null)
                {
                    if (!playBackwards)
                    {
                        state.normalizedTime = 0f;
                        state.speed = 1f;
                    }
                    else
                    {
                        state.normalizedTime = 1f;
                        state.speed = -1f;
                    }
                    state.weight = 1f;
                    state.enabled = true;
                }
                else
                {
                    // Play is still attempted after this warning.
                    Debug.LogWarning(string.Format("could not find animation with name=[{0}]", animationName));
                }

                // Sample applies the configured pose at once, so the first rendered frame already
                // shows the start (or end) pose.
                animation.Sample();
                animation.Play(animationName);
                // The rect is invalidated after Play and after every frame, so the UI refreshes
                // while the animation moves it.
                if (invalidateRect != null)
                    invalidateRect.Invalidate(true);
                while (animation.IsPlaying(animationName))
                {
                    yield return null;
                    if (invalidateRect != null)
                        invalidateRect.Invalidate(true);
                }

                if (onAnimationFinished != null)
                    onAnimationFinished();
            }
        }
        
        
        //
        // misc
        //
        public static IEnumerator FrameDelayedAction(int numFrames, Action action)
        {
            // Yields null once per frame for numFrames frames, then runs action; with numFrames
            // zero or less the action runs on the coroutine's first step.
            int i_frame = 0;
            while (i_frame < numFrames)
            {
                yield return null;
                i_frame++;
            }
            action();
        }
    }
}
