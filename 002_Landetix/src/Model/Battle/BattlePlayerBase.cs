/*
 * Holds one side's state during a battle: the active unit, which side it plays, this turn's
 * deployment order and an optional weighted table for the starting skill gauge. Subclasses supply
 * the selection logic, the turn reset and a clone. The constructor and SwitchUnit both clone the
 * incoming unit and call SetPlayer on it, so the player always holds its own unit copy that points
 * back to it. Side is a small value class with two playable instances and one Invalid marker;
 * equality goes by index, so clones compare equal.
 */
using System.Collections.Generic;

namespace Landetix.Model.Battle {

    public abstract class BattlePlayerBase : IBattlePlayerBase {
        BattleUnitModel unit;
        Side side;
        protected InitialSkillGaugeProbData initialSkillGaugeProbData;

        /// <summary>
        /// Replaced with a fresh order on construction and on every unit switch, so deployment
        /// never carries across units.
        /// </summary>
        protected OneTurnCharaOrder deploymentInfo;
        protected bool isReadyOneTurn;

        public abstract BattlePlayerBase Clone();

        public BattlePlayerBase(BattleUnitModel unit, Side side)
        {
            // The unit and side are cloned so that changes during battle touch only this player's
            // copies; SetPlayer is called last, on the clone.
            this.unit = unit.Clone();
            this.side = side.Clone();
            this.Name = string.Empty;
            this.initialSkillGaugeProbData = null;

            this.deploymentInfo = new OneTurnCharaOrder();
            this.isReadyOneTurn = false;
            this.unit.SetPlayer(this);
        }
        public string Name
        {
            get;
            set;
        }

        public OneTurnCharaOrder DeploymentInfo
        {
            get
            {
                return this.deploymentInfo;
            }
        }
        public IOneTurnCharaOrder DeploymentInfoIF
        {
            get
            {
                return this.deploymentInfo;
            }
        }
        public BattleUnitModel GetUnit()
        {
            return this.unit;
        }
        public IBattleUnit GetUnitIF()
        {
            return this.unit;
        }
        public Side GetSide()
        {
            return this.side;
        }
        public OneTurnCharaOrder GetOrder()
        {
            return this.deploymentInfo;
        }
        public bool IsReadyOneTurn() {
            return this.isReadyOneTurn;
        }
        public void SetLocationSkill(BattleLocationSkill locationSkill)
        {
            this.unit.SetLocationSkill(locationSkill);
        }
        public BattleLocationSkill GetLocationSkill()
        {
            return this.unit.GetLocationSkill();
        }
        public void SetBattleRandom(BattleRandom battleRandom)
        {
            this.unit.SetBattleRandom(battleRandom);
        }

        /// <summary>
        /// Gives every character in the current unit its own independent draw from the gauge table.
        /// If no table was set, the characters' gauge rates are left as they are.
        /// </summary>
        public void LotInitialialSkillGaugeRate(BattleRandom random)
        {
            if (this.initialSkillGaugeProbData != null) {
                List<BattleChara> charaList = this.GetUnit().GetCharas();
                foreach (BattleChara chara in charaList) {
                    chara.SetSkillGaugeRate(this.initialSkillGaugeProbData.Lot(random));
                }
            }
        }
        /// <summary>
        /// The two arrays are paired by index; see InitialSkillGaugeProbData for what happens when
        /// they are null or of unequal length.
        /// </summary>
        public void SetInitialSkillGaugeProbData(uint[] _gaugeRateArray, uint[] _weightedProbArray)
        {
            this.initialSkillGaugeProbData = new InitialSkillGaugeProbData(_gaugeRateArray, _weightedProbArray);
        }
        public InitialSkillGaugeProbData GetInitialSkillGaugeProbData()
        {
            return this.initialSkillGaugeProbData;
        }

        /// <summary>
        /// Throws if there is no current unit. The location skill is read from the old unit before
        /// it is replaced and then moved to the new one.
        /// </summary>
        public BattleUnitModel SwitchUnit(BattleUnitModel switchUnit, BattleRandom random, bool invalidateAI)
        {
            if (this.unit == null) {
                throw new System.Exception("unit is null. in IBattleUnit.SwitchUnit()");
            }
            BattleLocationSkill locationSkill = this.unit.GetLocationSkill();

            this.unit = switchUnit.Clone();
            // The deployment order and the ready flag are reset because they described characters
            // of the old unit.
            this.deploymentInfo = new OneTurnCharaOrder();
            this.isReadyOneTurn = false;
            this.unit.SetPlayer(this);
            // The random source is passed in again, since only the location skill is carried over
            // from the old unit.
            this.unit.SetBattleRandom(random);
            this.unit.SetLocationSkill(locationSkill);
            if (invalidateAI) {
                this.unit.InvalidateAI();
            }
            return this.unit;
        }

        public abstract void SelectChara(Battle battle);
        public abstract void ResetOneTurn();
    }

    [System.Serializable]
    public class Side {
        /// <summary>
        /// Serialized so that Unity can store the side; index 1 is A, 2 is B and 0 is Invalid.
        /// </summary>
        [UnityEngine.SerializeField]
        private int index;
        private Side(int index)
        {
            this.index = index;
        }

        public static readonly Side A = new Side(1);
        public static readonly Side B = new Side(2);
        public static readonly Side Invalid = new Side(0);
        private static readonly Side[] _validSides = new Side[] { A, B };

        private static bool isValidIndex(int index)
        {
            bool ret = false;
            foreach (Side target in _validSides)
            {
                if (target.GetIndex() == index)
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }

        public static Side IndexToSide(int index)
        {
            foreach (Side target in _validSides)
            {
                if (target.GetIndex() == index)
                {
                    return target;
                }
            }
            return Invalid;
        }

        public bool IsValid
        {
            get
            {
                // Only index 0 counts as invalid here; any other stored index is treated as valid.
                return (this.index == Invalid.index) ? false : true;
            }
        }
        public int GetIndex()
        {
            return this.index;
        }
        public Side GetOppositeSide()
        {
            if (!this.IsValid)
            {
                return Invalid;
            }
            // The == operator compares by index, so this also works on cloned sides. For example,
            // a clone of A yields B.
            return (this == A) ? B : A;
        }

        //----------------------------------------------
        // 比較メソッド（override）
        //--------------------------------------------
        public override string ToString()
        {
            if (!this.IsValid)
            {
                return "Invalid";
            }
            return (this == A) ? "A" : "B";
        }
        public bool Equals(Side side)
        {
            if ((object)side == null)
            {
                return false;
            }
            return this.GetIndex() == side.GetIndex();
        }
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            Side side = obj as Side;
            if ((object)side == null)
            {
                return false;
            }
            return this.GetIndex() == side.GetIndex();
        }
        public override int GetHashCode()
        {
            // Uses the index as the hash, which agrees with Equals, so clones of the same side
            // hash alike.
            return this.GetIndex();
        }
        public Side Clone()
        {
            return new Side(this.index);
        }
        public static bool operator ==(Side side1, Side side2)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(side1, side2))
            {
                return true;
            }
            // If one is null, but not both, return false.
            if (((object)side1 == null) || ((object)side2 == null))
            {
                return false;
            }           
            return side1.GetIndex() == side2.GetIndex();
        }
        public static bool operator !=(Side side1, Side side2)
        {
            // If both are null, or both are same instance, return false.
            if (System.Object.ReferenceEquals(side1, side2))
            {
                return false;
            }
            // If one is null, but not both, return true.
            if (((object)side1 == null) || ((object)side2 == null))
            {
                return true;
            }
            return side1.GetIndex() != side2.GetIndex();
        }
    }
}
