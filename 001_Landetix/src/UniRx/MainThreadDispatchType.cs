namespace UniRx
{
	/// <summary>
	/// Values run 0 to 4 implicitly; the obsolete AfterUpdate is pinned at 5 so its number stays
	/// fixed.
	/// </summary>
	public enum MainThreadDispatchType
	{
		/// <summary>Call in ScriptableObject.Update. This is Default.</summary>
		Update,
		/// <summary>Call in ScriptableObject.FixedUpdate.</summary>
		FixedUpdate,
		/// <summary>Call in CoroutineRunner.EndOfFrame.</summary>
		EndOfFrame,
		/// <summary>Call in OnCallbackEventSender.LateUpdate</summary>
		GameObjectUpdate,
		/// <summary>Call in ScriptableObject.LateUpdate</summary>
		LateUpdate,
		/// <summary>Blocking engine main process completed(after Update/LateUpdate/FixedUpdate/YieldInstructions/uGUICanvasUpdate/RenderObjects/RenderPipeline/delayCall).</summary>
		[System.ObsoleteAttribute]
		AfterUpdate = 5,
	}
}
