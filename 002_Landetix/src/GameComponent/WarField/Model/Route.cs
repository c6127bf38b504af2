using System.Collections.Generic;
using Landetix.GameComponent.NPCWarField.Model.Graph;

namespace Landetix.GameComponent.WarField.Model
{
	/// <summary>
	/// A chain of edges from one area's node to the next area's node. Initialize needs at least one
	/// edge: the route takes its ID and start from the first.
	/// </summary>
	public class Route : ModelBase, IRoute
	{
		private List<Edge> edges;
		private List<Node> nodes;

		public uint ID
		{
			get { return edges[0].ID; }
		}

		public Node StartNode { get; private set; }

		public Node EndNode { get; private set; }

		public List<Edge> Edges
		{
			get { return new List<Edge>(edges); }
		}

		public List<Node> Nodes
		{
			get { return new List<Node>(nodes); }
		}

		public Area StartArea { get; private set; }

		public Area EndArea { get; private set; }

		/// <summary>
		/// The nodes are each edge's start and the last edge's end: edges A→B and B→C give A, B, C.
		/// </summary>
		public void Initialize(List<Edge> edges)
		{
			this.edges = edges;
			StartNode = edges[0].StartNode;
			EndNode = edges[edges.Count - 1].EndNode;
			nodes = edges.ConvertAll(edge => edge.StartNode);
			nodes.Add(EndNode);
		}

		public void PostInitialize(Area startArea, Area endArea)
		{
			StartArea = startArea;
			EndArea = endArea;
		}
	}
}
