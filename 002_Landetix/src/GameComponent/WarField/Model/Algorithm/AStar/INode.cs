/*
 * Describes a search-graph node: its neighbors, the step cost to one of them, and an estimated
 * cost to a goal.
 */
using System.Collections.Generic;

namespace Landetix.GameComponent.WarField.Model.Algorithm.AStar
{
    public interface INode
    {
        List<INode> Neighbors { get; set; }
        float GetCost(INode neighbor);
        float GetHeuristicCost(INode dst);
    }
}
