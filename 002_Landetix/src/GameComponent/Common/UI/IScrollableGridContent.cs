using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
	/// <summary>
	/// One entry of a UIScrollableGrid. The grid shows only the entries in view: it hands an entry a
	/// cell object when it scrolls in (Initialize) and takes the cell back when it scrolls out
	/// (BeforeDetach). An entry with its own object (HasOriginalContent) is shown as that object.
	/// </summary>
	public interface IScrollableGridContent
	{
		bool HasOriginalContent { get; }

		GameObject OriginalContent { get; }

		void Initialize(GameObject gameObject);

		void BeforeDetach(GameObject gameObject);
	}
}
