/*
 * Shows a one-shot appeal message for one gacha content entry. Initialize anchors the widget,
 * copies the entry's AppealMessageA into the label, plays the default animation and starts a
 * coroutine that destroys the whole GameObject once the animation stops. GachaContentMasterEntry
 * must be assigned before Initialize, which reads it; fxParent is not used.
 */
#pragma warning disable 0414

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.FeaturedContent;

namespace Landetix.GameComponent.FeaturedContent
{
    public class GachaContentAppealMessage : FeaturedContentObject, IFeaturedGachaContentObject, IFeaturedGachaContentParts
    {
               
        #region Serialized Field
        
        [SerializeField] private UIWidget anchorWidget;
        [SerializeField] private Animation appealMessageAnimation;
        
        [SerializeField] private UILabel appealMessage;
        #endregion

        #region implemented abstract members of FeaturedContentObject
        
        public void Initialize(Transform anchorTransform, Transform[] fxParent)
        {
        	// アンカーの設定
            anchorWidget.SetAnchor(anchorTransform);
            
            appealMessage.text = GachaContentMasterEntry.AppealMessageA;
            
            // アニメーションの再生
            appealMessageAnimation.Play();

            // Started after Play, so isPlaying is already true when the coroutine first checks it.
            StartCoroutine(ObserveAnimation());
        }
        
        #endregion
        
        #region IUseFeaturedContentObject implementation

        public FeaturedContentModel FeaturedContentModel {
            get; 
            set;
        }

        public FeaturedGachaContentMasterEntry GachaContentMasterEntry {
            get; 
            set;
        }
        
        #endregion

        #region Private Method
        
        /// <summary>
        /// アニメーション監視コルーチン
        /// </summary>
        private IEnumerator ObserveAnimation()
        {
            // Checked once per frame; as soon as isPlaying turns false, the message removes
            // itself.
            while (appealMessageAnimation.isPlaying) {
                yield return null;
            }
            
            // 自分自身を消す
            Destroy(gameObject);
        }
        #endregion
    }
}
