using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model;

namespace Landetix.GameComponent.NPCWarField.Model
{
	/// <summary>
	/// A route between two areas built on graph nodes and edges; StartArea and EndArea are the
	/// concrete Area type, not IArea.
	/// </summary>
	public interface IRoute : IModelBase
	{
		/// <summary>
		/// Route ID.
		/// </summary>
		uint ID { get; }

		/// <summary>
		/// 開始ノード.
		/// </summary>
		Graph.Node StartNode { get; }

		/// <summary>
		/// 終了ノード.
		/// </summary>
		Graph.Node EndNode { get; }

		/// <summary>
		/// エッジのリスト.
		/// </summary>
		List<Graph.Edge> Edges { get; }

		/// <summary>
		/// ノードのリスト.
		/// </summary>
		List<Graph.Node> Nodes { get; }

		/// <summary>
		/// 開始エリア.
		/// </summary>
		Area StartArea { get; }

		/// <summary>
		/// 終了エリア.
		/// </summary>
		Area EndArea { get; }
	}
}
