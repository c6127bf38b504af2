/*
 * Keeps one turn's deployment records for a unit, with one record per character, each holding a
 * position index. A PositionIndex of -1 means the character is listed but not placed. Deploy and
 * DeployToFreePosition both go through GetOrCreateDeploymentInfo, so deploying a character again
 * moves its record instead of adding a second one. Validate, IsPositionEmpty and Find read the
 * same list, and Sort reorders that list in place.
 */
using System;
using System.Collections.Generic;

namespace Landetix.Model.Battle
{
    public class OneTurnCharaOrder : IOneTurnCharaOrder
    {
        List<DeploymentInfo> deploymentInfoList = new List<DeploymentInfo>();

        public OneTurnCharaOrder() { }

        public List<DeploymentInfo> DeploymentInfoList
        {
            get { return deploymentInfoList; }
        }

        public List<IDeploymentInfo> DeploymentInfoListInFrontIF
        {
            get
            {
                List<IDeploymentInfo> ret = new List<IDeploymentInfo>();
                List<DeploymentInfo> frontInfos = FindAll((DeploymentInfo x) =>
                {
                    return DeploymentInfo.IsInFront(x);
                });
                foreach (var r in frontInfos)
                {
                    ret.Add(r);
                }
                return ret;
            }
        }

        public DeploymentInfo Deploy(BattleChara charaToDeploy, int positionIndex)
        {
            DeploymentInfo deploymentInfo = GetOrCreateDeploymentInfo(charaToDeploy);
            deploymentInfo.PositionIndex = positionIndex;
            return deploymentInfo;
        }

        /// <summary>
        /// Swaps the bounds if they are reversed and takes the first index in the inclusive range
        /// that is free or that the character already holds. For example, with 0 taken by someone
        /// else, 1 empty and a range of 2..0, the character goes to 1. If nothing fits, it is set
        /// to -1 and stays listed but not deployed.
        /// </summary>
        public DeploymentInfo DeployToFreePosition(BattleChara charaToDeploy, int startIndex, int endIndex)
        {
            DeploymentInfo deploymentInfo = GetOrCreateDeploymentInfo(charaToDeploy);
            if (startIndex > endIndex)
            {
                int temp = startIndex;
                startIndex = endIndex;
                endIndex = temp;
            }
            int positionIndex = -1;
            for (int i = startIndex; i <= endIndex; i++)
            {
                if (IsPositionEmpty(i) || deploymentInfo.PositionIndex == i)
                {
                    positionIndex = i;
                    break;
                }
            }
            deploymentInfo.PositionIndex = positionIndex;
            return deploymentInfo;
        }

        public void Clear(Predicate<DeploymentInfo> cond = null)
        {
            if (cond == null)
            {
                deploymentInfoList.Clear();
            }
            else
            {
                deploymentInfoList.RemoveAll(cond);
            }
        }

        /// <summary>
        /// Compares every pair of records, so the cost grows with the square of the count. Records
        /// at -1 or other negative indices are ignored, and each clashing pair logs its own
        /// warning.
        /// </summary>
        public bool Validate()
        {
            bool isValid = true;
            for (int i = 0; i < deploymentInfoList.Count - 1; i++)
            {
                DeploymentInfo x = deploymentInfoList[i];
                for (int j = i + 1; j < deploymentInfoList.Count; j++)
                {
                    DeploymentInfo y = deploymentInfoList[j];
                    if (x.PositionIndex >= 0 && y.PositionIndex >= 0 && x.PositionIndex == y.PositionIndex)
                    {
                        Debug.LogWarning("diffrent 2 objects located in the same position index of " + x.PositionIndex);
                        isValid = false;
                    }
                }
            }
            return isValid;
        }

        public bool IsDeployed(IBattleChara chara)
        {
            DeploymentInfo deploymentInfo = this.Find(chara);
            return
                (deploymentInfo == null) ? false :
                (deploymentInfo.PositionIndex == -1) ? false : true;
        }

        public bool IsPositionEmpty(int inPositionIndex)
        {
            // A negative index is never empty, so callers cannot place a character at -1 by way of
            // this check.
            if (inPositionIndex >= 0)
            {
                return (this.Find(inPositionIndex) == null) ? true : false;
            }
            else
            {
                return false;
            }
        }

        public bool IsFrontPositionEmpty()
        {
            // Positions 0, 1 and 2 are checked; the method returns true as soon as one of them is
            // free.
            for (int i = 0; i < 3; ++i)
            {
                if (IsPositionEmpty(i))
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsAlive(Predicate<DeploymentInfo> cond = null)
        {
            // Passing no condition asks whether any listed character is alive, placed or not.
            DeploymentInfo deploymentInfo = deploymentInfoList.Find(n => (cond == null || cond(n)) && n.Chara.IsAlive());
            return (deploymentInfo != null) ? true : false;
        }

        public DeploymentInfo Find(IBattleChara chara)
        {
            // Matches by reference identity through object casts, so any == overload on the
            // character type is bypassed.
            DeploymentInfo deploymentInfo = deploymentInfoList.Find(n => (object)n.Chara == (object)chara);
            return deploymentInfo;
        }

        public DeploymentInfo Find(int inPositionIndex)
        {
            DeploymentInfo deploymentInfo = deploymentInfoList.Find(n => n.PositionIndex == inPositionIndex);
            return deploymentInfo;
        }

        public IDeploymentInfo FindIF(int inPositionIndex)
        {
            return Find(inPositionIndex);
        }

        public DeploymentInfo Find(Predicate<DeploymentInfo> cond)
        {
            DeploymentInfo deploymentInfo = deploymentInfoList.Find(cond);
            return deploymentInfo;
        }

        public List<DeploymentInfo> FindAll(Predicate<DeploymentInfo> cond)
        {
            List<DeploymentInfo> deploymentInfoArray = deploymentInfoList.FindAll(cond);
            return deploymentInfoArray;
        }

        public void Sort(Comparer<DeploymentInfo> comp)
        {
            // Sorts the stored list in place, unlike SortAndCopy, which sorts a shallow copy and
            // leaves the order here unchanged.
            deploymentInfoList.Sort(comp);
        }

        public List<DeploymentInfo> SortAndCopy(Comparer<DeploymentInfo> comp)
        {
            List<DeploymentInfo> deploymentInfoArray = new List<DeploymentInfo>(deploymentInfoList);
            deploymentInfoArray.Sort(comp);
            return deploymentInfoArray;
        }

        DeploymentInfo GetOrCreateDeploymentInfo(BattleChara chara)
        {
            DeploymentInfo deploymentInfo = this.Find((IBattleChara)chara);
            if (deploymentInfo == null)
            {
                deploymentInfo = new DeploymentInfo();
                deploymentInfo.Chara = chara;
                deploymentInfoList.Add(deploymentInfo);
            }
            return deploymentInfo;
        }

        public void Dump()
        {
            Debug.Log("dump deployment information list. count=" + deploymentInfoList.Count);
            foreach (DeploymentInfo deploymentInfo in deploymentInfoList)
            {
                deploymentInfo.Dump();
            }
        }
    }
}
