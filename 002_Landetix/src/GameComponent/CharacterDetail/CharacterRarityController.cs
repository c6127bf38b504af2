/*
 * Shows a character's rarity as stars. Initialize takes the character's Rarity as the target and
 * starts a coroutine that sets both the maximum and the current rarity of the rarity widget to
 * that value at once, then yields one frame.
 */
using System.Collections;
using UnityEngine;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common;
using Landetix.Model.Character;
using TeldaRel;
using TeldaRel.DeAL;

namespace Landetix.GameComponent.CharacterDetail
{

    public class CharacterRarityController : GameBehaviour
    {
        [SerializeField]
        private CharacterDetailUIRarity rarity;
        
        /// <summary>
        /// Stays 1 if GrowStar runs before Initialize.
        /// </summary>
        private int targetRarity = 1;      //目標レア度
  
        void Start()
        {
        }

        void Update()
        {
        }

        public void Initialize(CharacterModel cm)
        {
            targetRarity = (int)cm.Rarity;
            GrowStar();
        }


        public void GrowStar()
        {
            StartCoroutine(GrowStarAnimation());
        }


        IEnumerator GrowStarAnimation()
        {
            rarity.MaxRarity = targetRarity;
            rarity.Rarity = targetRarity;
            yield return 0;
        }


    }
}
