/*
 * Immutable record of the chosen tip and its prefab, stored by SceneTransitionModel in HeapManager
 * for the transition screen to read.
 */
using UnityEngine;

namespace Landetix.Model.SceneTransition
{
public class TransitionTipsParameter {
	/// <summary>
	/// IllustName defaults to an empty string when the caller omits it.
	/// </summary>
	public TransitionTipsParameter(
		string prefabName, string title, string tips, bool hasIllust, string illustName = ""
		)
	{
		PrefabName = prefabName;
		Title = title;
		Tips = tips;
		HasIllust = hasIllust;
		IllustName = illustName;
	}
	
	public string	PrefabName {
		get; private set;
	}
	public string	Title {
		get; private set;
	}
	public string	Tips {
		get; private set;
	}
	public bool		HasIllust {
		get; private set;
	}
	public string	IllustName {
		get; private set;
	}
}
}
