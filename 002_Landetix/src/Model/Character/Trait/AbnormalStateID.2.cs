namespace Landetix.Model.Character.Trait
{
	// 状態異常ID
	public enum AbnormalStateID
	{
		/// <summary>
		/// Starts at 1. Later states number up from it.
		/// </summary>
		Panic = 1, // 混乱
		Palalysis, // 麻痺
		Sleep, // 睡眠
		Poision, // 毒
		Weak, // 衰弱
		Seal, // 封印
	}
}
