/*
 * A route between a start area and an end area, made of nodes and edges from the NPC war field
 * graph, with its start and end nodes and its GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.NPCWarField.Model.Graph;

namespace Landetix.GameComponent.WarField.Model
{
    public interface IRoute
    {
        uint ID { get; }
        Node StartNode { get; }
        Node EndNode { get; }
        List<Edge> Edges { get; }
        List<Node> Nodes { get; }
        Area StartArea { get; }
        Area EndArea { get; }

        GameObject GetGameObject();
    }
}
