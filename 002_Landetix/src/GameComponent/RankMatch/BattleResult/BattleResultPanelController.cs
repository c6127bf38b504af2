/*
 * Fades in a result panel and then its text, strictly in that order. The text is hidden in Awake,
 * so it only appears after the panel's fade-in has finished.
 */
using System;
using UnityEngine;
using Landetix.GameComponent;
using System.Collections;
using System.Collections.Generic;

namespace Landetix.GameComponent.RankMatch.BattleResult
{

    [Serializable]
    public class BattleResultPanelController : GameBehaviour
    {

        // NGUIコンポーネント
        [SerializeField]
        GameObject panelObject;
        [SerializeField]
        GameObject textObject;
        [SerializeField]
        GameObject offsetObject;
        [SerializeField]
        GameObject itemBasePrefab;
        [SerializeField]
        GameObject itemIconPrefab;
        [SerializeField]
        GameObject flagIconPrefab;

        List<GameObject> listLoots;

        private void Awake() {
            textObject.SetActive(false);
        }

        public void Initialize() {
        }

        /// <summary>
        /// A caller can yield this coroutine to wait for both fades; each step polls isPlaying once
        /// per frame.
        /// </summary>
        public IEnumerator StartAnimation() {
        
            Animation animPanel = panelObject.GetComponent<Animation>();
            animPanel.Play("Fadein");

            while (animPanel.isPlaying) {
                yield return null;
            }

            textObject.SetActive(true);

            Animation animText = textObject.GetComponent<Animation>();
            animText.Play("Fadein");
            while (animText.isPlaying) {
                yield return null;
            }

            yield return null;
        }
    }
}
