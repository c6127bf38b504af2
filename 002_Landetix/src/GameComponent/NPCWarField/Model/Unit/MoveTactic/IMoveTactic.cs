namespace Landetix.GameComponent.NPCWarField.Model.Unit.MoveTactic
{
	/// <summary>
	/// SelectArea picks the next area to move to, usually on the way toward TargetArea.
	/// </summary>
	public interface IMoveTactic
	{
		/// <summary>
		/// 目標エリア.
		/// </summary>
		IArea TargetArea { get; }

		/// <summary>
		/// 移動先のエリアを選択する.
		/// </summary>
		IArea SelectArea();
	}
}
