/*
 * Represents one path across the war field as an ordered chain of edges, with the node sequence
 * derived from those edges and the start and end areas attached later by PostInitialize.
 */
using System.Collections.Generic;
using Landetix.GameComponent.NPCWarField.Model.Graph;
namespace Landetix.GameComponent.NPCWarField.Model
{
	public class Route : ModelBase, IRoute, Landetix.GameComponent.WarField.Model.IModelBase
	{
		private List<Edge> edges;
		private List<Node> nodes;
		public uint ID
		{
			get
			{
				// The route takes the ID of its first edge.
				return this.edges[0].ID;
			}
		}
		public Node StartNode
		{
			get;
			private set;
		}
		public Node EndNode
		{
			get;
			private set;
		}
		public List<Edge> Edges
		{
			get
			{
				// Edges and Nodes return copies, so callers cannot change the route's own lists.
				return new List<Edge>(this.edges);
			}
		}
		public List<Node> Nodes
		{
			get
			{
				return new List<Node>(this.nodes);
			}
		}
		public Area StartArea
		{
			get;
			private set;
		}
		public Area EndArea
		{
			get;
			private set;
		}
		public void Initialize(List<Edge> edges)
		{
			// Requires at least one edge. Nodes are each edge's start node plus the last end node,
			// so three edges give four nodes.
			this.edges = edges;
			this.StartNode = edges[0].StartNode;
			this.EndNode = edges[this.edges.Count - 1].EndNode;
			List<Node> nodes = new List<Node>();
			edges.ForEach(delegate(Edge edge)
			{
				nodes.Add(edge.StartNode);
			});
			nodes.Add(this.EndNode);
			this.nodes = nodes;
		}
		public virtual void PostInitialize(Area startArea, Area endArea)
		{
			this.StartArea = startArea;
			this.EndArea = endArea;
		}
	}
}
