namespace Landetix.GameComponent.Pvp.Model
{
	/// <summary>
	/// Pass true to get the texture path no matter what the current battle state is, for example
	/// when the background changes after the state has moved on to post-battle.
	/// </summary>
	public interface IPvpBackground
	{
		/// <summary>
		/// 現在設定されている背景絵のテクスチャのパスを取得します。
		/// </summary>
		/// <returns>The current background texture path.</returns>
		/// <param name="ignoreBattleState">
		/// バトルステートを確認して戻り値を決定するか否か。<br />
		/// 戦闘準備終了後背景変更をしたい時に、バトルステートの条件によって戻り値を返さないのを回避したい場面等に利用する。
		/// 例： 前の戦闘シーケンスが終了して、バトルステートを戦闘後の状態にしてから背景を変える場合
		/// </param>
		string GetCurrentTexturePath(bool ignoreBattleState);
	}
}
