/*
 * Shows a countdown notice for an advent calendar campaign. Initialize stores the notice model,
 * gives the banner and button their own per-campaign textures, and writes the first countdown
 * text. While the seconds left until the model's OpenedAt are positive, the banner is shown and
 * Update rewrites the label whenever that whole-second count changes. Once the count reaches zero
 * or less, the banner is swapped for the button. Clicking the button passes the stored model to
 * OnClickNoticeButtonCallback, which the parent controller replaces.
 */
using UnityEngine;
using System;
using Landetix.Library.Resource;
using Landetix.GameComponent.Common;
using Landetix.Model.AdventCalendar;
using TeldaRel;
using TeldaRel.Localize;

namespace Landetix.GameComponent.AdventCalendar.UI
{
    public class AdventCalendarNoticeController : GameBehaviour
    {
        [SerializeField]
        private UILabel leftTimeLabel;
        [SerializeField]
        private GameObject bannerObject;
        [SerializeField]
        private GameObject buttonObject;
        [SerializeField]
        private UITexture bannerTexture;
        [SerializeField]
        private UITexture buttonTexture;

        /// <summary>
        /// Null until Initialize runs; GetLeftTime then returns 0 and UpdateText does nothing.
        /// </summary>
        private AdventNoticeModel noticeModel;

        /// <summary>
        /// Defaults to an empty lambda so OnClickButton can invoke it without a null check when no
        /// listener was assigned.
        /// </summary>
        public Action<AdventNoticeModel> OnClickNoticeButtonCallback = (nModel)=>{};

        /// <summary>
        /// Last second count seen by Update; starting at -1 makes the first frame count as a change
        /// unless the left time is itself -1.
        /// </summary>
        int leftTimeCache = -1;

        public void Initialize(AdventNoticeModel noticeModel)
        {
            this.noticeModel = noticeModel;
            SetupTexture();
            UpdateText();
        }

        void SetupTexture()
        {
            bannerTexture.material = ReplaceMaterial(bannerTexture.material, noticeModel.ID, false);
            buttonTexture.material = ReplaceMaterial(buttonTexture.material, noticeModel.ID, true);

            // Banner or button is chosen here once; afterwards Update only ever switches from
            // banner to button, never back.
            int leftTime = GetLeftTime();
            if (leftTime > 0)
            {
                bannerObject.SetActive(true);
                buttonObject.SetActive(false);
            }
            else
            {
                bannerObject.SetActive(false);
                buttonObject.SetActive(true);
            }
        }

        void UpdateText()
        {
            if (noticeModel != null)
            {
                int leftTime = GetLeftTime();
                leftTimeLabel.text = GetLeftText(leftTime);
            }
        }

        /// <summary>
        /// Runs every frame but acts only when the whole-second count changes, e.g. 3600 to 3599
        /// rewrites the label. If it runs before Initialize, the count is 0, so the button is
        /// shown.
        /// </summary>
        void Update()
        {
            int leftTime = GetLeftTime();
            if (leftTimeCache != leftTime)
            {
                leftTimeCache = leftTime;
                if (leftTime > 0)
                {
                    UpdateText();
                }
                else
                {
                    bannerObject.SetActive(false);
                    buttonObject.SetActive(true);
                }
            }
        }

        public void OnClickButton()
        {
            OnClickNoticeButtonCallback(noticeModel);
        }

        /// <summary>
        /// Seconds from now until OpenedAt, negative once that moment has passed, and 0 when there
        /// is no model.
        /// </summary>
        int GetLeftTime()
        {
            int unixTime = DateUtil.UnixTimeAsSecs();
            if (noticeModel != null)
            {
                return (int)(noticeModel.OpenedAt - unixTime);
            }
            return 0;
        }

        /// <summary>
        /// Only the largest non-zero unit is shown: 90061 seconds is 1 day 1 hour 1 minute 1 second
        /// and yields LeftDays with 1, and 3599 yields LeftMinutes with 59. Negative input is
        /// clamped, so it yields LeftSeconds with 0.
        /// </summary>
        string GetLeftText(int leftTime)
        {
            leftTime = Mathf.Max(0, leftTime);
            System.TimeSpan span = System.TimeSpan.FromSeconds(leftTime);
            int days = span.Days;
            int hours = span.Hours;
            int minutes = span.Minutes;
            int seconds = span.Seconds;
            if (days != 0)
            {
                return Text.Get("AdventCalendar.Notice.LeftDays", new object[]{days});
            }
            else if (hours != 0)
            {
                return Text.Get("AdventCalendar.Notice.LeftHours", new object[]{hours});
            }
            else if (minutes != 0)
            {
                return Text.Get("AdventCalendar.Notice.LeftMinutes", new object[]{minutes});
            }
            else
            {
                return Text.Get("AdventCalendar.Notice.LeftSeconds", new object[]{seconds});
            }
        }

        // アセットバンドル版によって変わるパス名の解決のため
        private Material ReplaceMaterial(Material mat, uint campaignID, bool isOpened)
        {
            // The copy lets the textures change for this widget without editing the material asset
            // passed in.
            Material ret = new Material(mat);
            if (ret != null)
            {
                string _texture_path = Path.AdventCalendar.NoticeTexturePath(campaignID, isOpened);
                Texture2D main_tex = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>(_texture_path);
                string _mask_tex_path = Path.AdventCalendar.NoticeMaskTexturePath(campaignID, isOpened);
                Texture2D mask_tex = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>(_mask_tex_path);
                // Both the main and the mask texture must load. Otherwise the copy keeps the
                // original textures and the error names only the main path.
                if (main_tex != null && mask_tex != null)
                {
                    main_tex.wrapMode = TextureWrapMode.Clamp;
                    mask_tex.wrapMode = TextureWrapMode.Clamp;
                    ret.SetTexture("_MainTex", main_tex);
                    ret.SetTexture("_MaskTex", mask_tex);
                }
                else
                {
                    Debug.LogError("failed to load assetbundle textue : " + _texture_path);
                }
            }
            return ret;
        }
    }
}
