/*
 * Top-level controller of the advent calendar screen. Initialize gives the title its per-campaign
 * textures, makes the back fill transparent, and initializes the rank, progress and notice child
 * controllers. The notice button's click is then routed through this class's own
 * OnClickNoticeButtonCallback, and RecalcProgressBar forwards to the progress controller. Each
 * coroutine plays a header and footer clip pair and yields until both stop. ShowAnimation and
 * HideAnimation also toggle those objects on and off, and the cut-scene variants fade the back
 * fill as well.
 */
using UnityEngine;
using System.Collections;
using System;
using Landetix.Model.AdventCalendar;
using Landetix.Library.Resource;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.AdventCalendar.UI
{
    public class AdventCalendarUIController : GameBehaviour
    {
        [SerializeField]
        private UITexture titleTexture;
        [SerializeField]
        private AdventCalendarRankController rankController;
        [SerializeField]
        private AdventCalendarProgressController progressController;
        [SerializeField]
        private AdventCalendarNoticeController noticeController;
        
        [SerializeField]
        private Animation headerAnimation;
        [SerializeField]
        private Animation footerAnimation;
        [SerializeField]
        private Animation backFillAnimation;

        private AdventCampaignModel campaignModel;

        /// <summary>
        /// Empty defaults let both callbacks be invoked without null checks; the owner replaces
        /// them.
        /// </summary>
        public Action OnShowHelpCallback = ()=>{};
        public Action<AdventNoticeModel> OnClickNoticeButtonCallback = (noticeModel)=>{};

        public void Initialize(AdventCampaignModel campaignModel)
        {
            this.campaignModel = campaignModel;
            titleTexture.material = ReplaceMaterialTitle(titleTexture.material, campaignModel.ID);
            // The back fill starts fully transparent; only the cut-scene coroutines play its Show
            // and Hide clips.
            backFillAnimation.GetComponent<AnimatedAlpha>().alpha = 0;
            rankController.Initialize();
            progressController.Initialize(campaignModel);
            noticeController.Initialize(campaignModel.NoticeModel);
            // Any listener set directly on the notice controller is overwritten here. Because
            // OnClickNoticeButton reads this class's field on each click, the owner can assign it
            // after Initialize.
            noticeController.OnClickNoticeButtonCallback = OnClickNoticeButton;
        }
        public void OnClickHelpButton()
        {
            OnShowHelpCallback();
        }
        public void OnClickNoticeButton(AdventNoticeModel noticeModel)
        {
            OnClickNoticeButtonCallback(noticeModel);
        }
        public void RecalcProgressBar()
        {
            progressController.Recalc();
        }

        public IEnumerator ShowAnimation()
        {
            // The objects are activated first because HideAnimation leaves them inactive and their
            // Show clips must play.
            headerAnimation.gameObject.SetActive(true);
            footerAnimation.gameObject.SetActive(true);
            headerAnimation.Play("Show");
            footerAnimation.Play("Show");
            while (headerAnimation.isPlaying || footerAnimation.isPlaying)
            {
                yield return null;
            }
        }

        public IEnumerator HideAnimation()
        {
            headerAnimation.Play("Hide");
            footerAnimation.Play("Hide");
            while (headerAnimation.isPlaying || footerAnimation.isPlaying)
            {
                yield return null;
            }
            // The objects are deactivated only after both Hide clips finish, so ShowAnimation must
            // run before they are seen again.
            headerAnimation.gameObject.SetActive(false);
            footerAnimation.gameObject.SetActive(false);
        }

        public IEnumerator HideForCutSceneAnimation()
        {
            headerAnimation.Play("HideCutScene");
            footerAnimation.Play("HideCutScene");
            // The back fill clip is started but not waited on; the loop watches only the header
            // and footer.
            backFillAnimation.Play("Show");
            while (headerAnimation.isPlaying || footerAnimation.isPlaying)
            {
                yield return null;
            }
        }

        public IEnumerator ShowForCutSceneAnimation()
        {
            headerAnimation.Play("ShowCutScene");
            footerAnimation.Play("ShowCutScene");
            backFillAnimation.Play("Hide");
            while (headerAnimation.isPlaying || footerAnimation.isPlaying)
            {
                yield return null;
            }
        }

        // アセットバンドル版によって変わるパス名の解決のため
        private Material ReplaceMaterialTitle(Material mat, uint campaignID)
        {
            // Same pattern as the notice banner: copy the material, then load the campaign's title
            // and mask textures into the copy.
            Material ret = new Material(mat);
            if (ret != null)
            {
                string _texture_path = Path.AdventCalendar.TitleTexturePath(campaignID);
                Texture2D main_tex = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>(_texture_path);
                string _mask_tex_path = Path.AdventCalendar.TitleMaskTexturePath(campaignID);
                Texture2D mask_tex = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>(_mask_tex_path);
                // If either texture is missing, the copy keeps the original textures and the error
                // names only the main path.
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
