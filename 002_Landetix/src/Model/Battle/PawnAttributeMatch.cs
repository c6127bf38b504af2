/*
 * Decides how well one pawn attribute fares against another and turns the result into a random
 * damage multiplier. A fixed 5×5 table is indexed by the attacker's and defender's enum values
 * minus one and holds a shared MatchParam for each pair. Each MatchParam draws its scale from a
 * range set by its match type. A reverse lookup, built lazily from the same table on first use,
 * lists for each of four defender attributes the attackers that are weak, strong or even against
 * it.
 */
using System.Collections.Generic;

namespace Landetix.Model.Battle
{
    public class PawnAttributeMatch
    {
        /// <summary>
        /// Each range is a centre value plus or minus 10%: 0.9–1.1 around 1.0, 1.26–1.54 around 1.4
        /// and 0.63–0.77 around 0.7.
        /// </summary>
        private const float evenScaleMin = 0.9f;
        private const float evenScaleMax = 1.1f;
        private const float strongScaleMin = 1.26f;
        private const float strongScaleMax = 1.54f;
        private const float weakScaleMin = 0.63f;
        private const float weakScaleMax = 0.77f;

        public class MatchParam
        {
            public PawnAttributeMatchType type;

            public MatchParam(PawnAttributeMatchType type)
            {
                this.type = type;
            }

            public float GetDamageScale(BattleRandom rand)
            {
                // A type outside the three handled cases gets a scale of exactly 1.0, with no
                // random draw.
                float retVal = 1.0f;
                switch (this.type) {
                    case PawnAttributeMatchType.Even:
                        retVal = rand.Range(evenScaleMin, evenScaleMax);
                        break;
                    case PawnAttributeMatchType.Strong:
                        retVal = rand.Range(strongScaleMin, strongScaleMax);
                        break;
                    case PawnAttributeMatchType.Weak:
                        retVal = rand.Range(weakScaleMin, weakScaleMax);
                        break;
                    default:
                        break;
                }
                return retVal;
            }
        }

        BattleRandom rand;

        /// <summary>
        /// Rows are attackers and columns are defenders, both indexed by enum value minus one. For
        /// example, row 1, column 3 is Weak, so attacker value 2 against defender value 4 is weak,
        /// and row 2, column 3 is Strong. Row 0 and column 0 are all Even.
        /// </summary>
        MatchParam[][] matchTbl = new MatchParam[][]{
            new MatchParam[]{
                new MatchParam(PawnAttributeMatchType.Even),
                new MatchParam(PawnAttributeMatchType.Even),
                new MatchParam(PawnAttributeMatchType.Even),
                new MatchParam(PawnAttributeMatchType.Even),
                new MatchParam(PawnAttributeMatchType.Even),
            },
            new MatchParam[]{
                new MatchParam(PawnAttributeMatchType.Even),
                new MatchParam(PawnAttributeMatchType.Even),
                new MatchParam(PawnAttributeMatchType.Even),
                new MatchParam(PawnAttributeMatchType.Weak),
                new MatchParam(PawnAttributeMatchType.Strong),
            },
            new MatchParam[]{
                new MatchParam(PawnAttributeMatchType.Even),
                new MatchParam(PawnAttributeMatchType.Even),
                new MatchParam(PawnAttributeMatchType.Even),
                new MatchParam(PawnAttributeMatchType.Strong),
                new MatchParam(PawnAttributeMatchType.Weak),
            },
            new MatchParam[]{
                new MatchParam(PawnAttributeMatchType.Even),
                new MatchParam(PawnAttributeMatchType.Strong),
                new MatchParam(PawnAttributeMatchType.Weak),
                new MatchParam(PawnAttributeMatchType.Even),
                new MatchParam(PawnAttributeMatchType.Even),
            },
            new MatchParam[]{
                new MatchParam(PawnAttributeMatchType.Even),
                new MatchParam(PawnAttributeMatchType.Weak),
                new MatchParam(PawnAttributeMatchType.Strong),
                new MatchParam(PawnAttributeMatchType.Even),
                new MatchParam(PawnAttributeMatchType.Even),
            },
        };

        /// <summary>
        /// The constructor is private, so instances are created through Build.
        /// </summary>
        PawnAttributeMatch()
        {
        }

        private Dictionary<PawnAttribute, Dictionary<PawnAttributeMatchType, List<PawnAttribute>>> _matchReverseLookup = null;
        Dictionary<PawnAttribute, Dictionary<PawnAttributeMatchType, List<PawnAttribute>>> matchReverseLookup
        {
            get
            {
                if (_matchReverseLookup == null)
                {
                    InitializeMatchReverseLookup();
                }
                return _matchReverseLookup;
            }
        }

        public static PawnAttributeMatch Build()
        {
            return new PawnAttributeMatch( );
        }

        /// <summary>
        /// Out-of-range attributes log an error and return null, so callers must handle a null
        /// MatchParam. Valid pairs return the shared table instance, not a copy.
        /// </summary>
        public MatchParam GetMatchParam(PawnAttribute attacker, PawnAttribute defender)
        {
            int atIdx = ((int)attacker) - 1;
            int deIdx = ((int)defender) - 1;
            if (0 > atIdx || atIdx >= matchTbl.Length)
            {
                Debug.LogError("invalid attacker attribute : " + attacker);
                return null;
            }
            if (0 > deIdx || deIdx >= matchTbl[atIdx].Length)
            {
                Debug.LogError("invalid defender attribute : " + defender);
                return null;
            }
            return matchTbl[atIdx][deIdx];
        }
        
        public List<PawnAttribute> GetAttributesByMatchType(PawnAttribute defender, PawnAttributeMatchType matchType)
        {
            // Returns a copy so callers cannot change the cached lists. A defender other than the
            // four keys added in InitializeMatchReverseLookup makes the Dictionary indexer throw.
            return new List<PawnAttribute>(matchReverseLookup[defender][matchType]);
        }
        
        private void InitializeMatchReverseLookup()
        {
            Dictionary<PawnAttribute, Dictionary<PawnAttributeMatchType, List<PawnAttribute>>> matchReverseLookup =
                new Dictionary<PawnAttribute, Dictionary<PawnAttributeMatchType, List<PawnAttribute>>>();
            matchReverseLookup.Add(PawnAttribute.Lancer, new Dictionary<PawnAttributeMatchType, List<PawnAttribute>>());
            matchReverseLookup.Add(PawnAttribute.Rider, new Dictionary<PawnAttributeMatchType, List<PawnAttribute>>());
            matchReverseLookup.Add(PawnAttribute.Archer, new Dictionary<PawnAttributeMatchType, List<PawnAttribute>>());
            matchReverseLookup.Add(PawnAttribute.Rifle, new Dictionary<PawnAttributeMatchType, List<PawnAttribute>>());
            matchReverseLookup[PawnAttribute.Lancer].Add(PawnAttributeMatchType.Weak, new List<PawnAttribute>());
            matchReverseLookup[PawnAttribute.Lancer].Add(PawnAttributeMatchType.Strong, new List<PawnAttribute>());
            matchReverseLookup[PawnAttribute.Lancer].Add(PawnAttributeMatchType.Even, new List<PawnAttribute>());
            matchReverseLookup[PawnAttribute.Rider].Add(PawnAttributeMatchType.Weak, new List<PawnAttribute>());
            matchReverseLookup[PawnAttribute.Rider].Add(PawnAttributeMatchType.Strong, new List<PawnAttribute>());
            matchReverseLookup[PawnAttribute.Rider].Add(PawnAttributeMatchType.Even, new List<PawnAttribute>());
            matchReverseLookup[PawnAttribute.Archer].Add(PawnAttributeMatchType.Weak, new List<PawnAttribute>());
            matchReverseLookup[PawnAttribute.Archer].Add(PawnAttributeMatchType.Strong, new List<PawnAttribute>());
            matchReverseLookup[PawnAttribute.Archer].Add(PawnAttributeMatchType.Even, new List<PawnAttribute>());
            matchReverseLookup[PawnAttribute.Rifle].Add(PawnAttributeMatchType.Weak, new List<PawnAttribute>());
            matchReverseLookup[PawnAttribute.Rifle].Add(PawnAttributeMatchType.Strong, new List<PawnAttribute>());
            matchReverseLookup[PawnAttribute.Rifle].Add(PawnAttributeMatchType.Even, new List<PawnAttribute>());
            // Both loops start at 1, so table row 0 and column 0 are never entered into the
            // lookup. Row i maps to attacker value i + 1, and column j maps to defender value j +
            // 1.
            for (int i = 1; i < matchTbl.Length; i++)
            {
                PawnAttribute attacker = (PawnAttribute)(i + 1);
                for (int j = 1; j < matchTbl[0].Length; j++)
                {
                    PawnAttribute defender = (PawnAttribute)(j + 1);
                    switch (matchTbl[i][j].type)
                    {
                        case PawnAttributeMatchType.Weak:
                            matchReverseLookup[defender][PawnAttributeMatchType.Weak].Add(attacker);
                            break;
                        case PawnAttributeMatchType.Strong:
                            matchReverseLookup[defender][PawnAttributeMatchType.Strong].Add(attacker);
                            break;
                        case PawnAttributeMatchType.Even:
                        default:
                            matchReverseLookup[defender][PawnAttributeMatchType.Even].Add(attacker);
                            // reverse list so self elem come first
                            if (matchReverseLookup[defender][PawnAttributeMatchType.Even].Count > 1 && attacker == defender)
                                matchReverseLookup[defender][PawnAttributeMatchType.Even].Reverse();
                            break;
                    }
                }
            }
            // The cached field is set only after the whole map is built.
            _matchReverseLookup = matchReverseLookup;
        }
    }
}
