/*
 * Holds the inspector-set opponent layout patterns and shows the one that matches the pattern
 * number of the opponent collection. Initialize stores the collection and initializes every
 * pattern controller with the cache. OpponentCount and both pattern lookups read the stored
 * collection, so they need Initialize first.
 */
using Landetix.GameComponent.Pvp.Model;
using Landetix.Library.Resource;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpOpponentLayoutPatternCollectionController : GameBehaviour
    {
        [SerializeField]
        private PvpOpponentLayoutPatternController[] opponentLayoutPatternControllers;

        private IPvpOpponentCollection opponentCollection;
        private bool _active = false;

        /// <summary>
        /// Setting Active updates the flag and the GameObject's active state together; the getter
        /// returns the flag, not activeSelf.
        /// </summary>
        public bool Active
        {
            get
            {
                return this._active;
            }
            set
            {
                this._active = value;
                this.gameObject.SetActive(value);
            }
        }

        public int OpponentCount
        {
            get { return this.opponentCollection.Opponents.Count; }
        }

        public PvpOpponentLayoutPatternController CurrentOpponentLayoutPatternController
        {
            get
            {
                // Pattern 0 falls back to the first array entry's pattern, so the array must not
                // be empty. Array.Find returns the first matching controller or null; for example,
                // pattern 3 with controllers for patterns 1 and 2 gives null.
                int pattern = this.opponentCollection.OpponentLayoutPattern;
                if (pattern == 0)
                {
                    // コレクションに対戦者が存在しない時は、対戦者のレイアウトが合っていないため、
                    // デフォルトのレイアウトパターンを参照するようにする
                    pattern = this.opponentLayoutPatternControllers[0].Pattern;
                }
                return System.Array.Find(this.opponentLayoutPatternControllers, opponentLayoutPatternController =>
                {
                    return opponentLayoutPatternController.Pattern == pattern;
                });
            }
        }

        public void Initialize(IPvpOpponentCollection opponentCollection, IResourceCache resourceCache)
        {
            this.opponentCollection = opponentCollection;
            System.Array.ForEach(this.opponentLayoutPatternControllers, opponentLayoutPatternController => { opponentLayoutPatternController.Initialize(resourceCache); });
        }

        /// <summary>
        /// Applies the same fallback as the property, then activates each controller whose pattern
        /// matches and inactivates the rest, so controllers that share a pattern all become active.
        /// </summary>
        public void ActivateCurrentOpponentLayoutPatternController()
        {
            int pattern = this.opponentCollection.OpponentLayoutPattern;
            if( pattern == 0 )
            {
                // コレクションに対戦者が存在しない時は、対戦者のレイアウトが合っていないため、
                // デフォルトのレイアウトパターンを参照するようにする
                pattern = this.opponentLayoutPatternControllers[0].Pattern;
            }
            System.Array.ForEach(this.opponentLayoutPatternControllers, opponentLayoutPatternController =>
            {
                if (opponentLayoutPatternController.Pattern == pattern)
                {
                    opponentLayoutPatternController.Activate();
                }
                else
                {
                    opponentLayoutPatternController.Inactivate();
                }
            });
        }

        public void InactivateOpponentLayoutPatterns()
        {
            System.Array.ForEach(this.opponentLayoutPatternControllers, opponentLayoutPatternController =>
            {
                opponentLayoutPatternController.Inactivate();
            });
        }
    }
}
