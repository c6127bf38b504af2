using System;

namespace Landetix.GameComponent.NPCWarField.Controller.ParticleEffect
{
	/// <summary>
	/// Play and PlayWithoutLoopPart report completion through a callback; a null delay on the loop
	/// methods means no delay at all, unlike zero which is an explicit value.
	/// </summary>
	public interface IParticleEffectController
	{
		/// <summary>
		/// パーティクルを再生する.
		/// </summary>
		/// <param name='callback'>
		/// パーティクルが終わったときの処理
		/// </param>
		void Play(Action callback);

		/// <summary>
		/// ループで見せる部分のみ再生.
		/// </summary>
		/// <param name='startDuration'>
		/// Play開始遅延時間(s)<br />
		/// nullの場合はないものとする
		/// </param>
		void PlayLoopPart(float? startDuration);

		/// <summary>
		/// アニメ-ションしたのち、ループしないでアニメーション終了する
		/// </summary>
		/// <param name='stopDuration'>
		/// Play終了までの遅延時間(s)<br />
		/// nullの場合はないものとする
		/// </param>
		/// <param name='callback'>
		/// 表示終了時のコールバック
		/// </param>
		void PlayWithoutLoopPart(float? stopDuration, Action callback);

		/// <summary>
		/// パーティクル停止（オブジェクトの挙動は死ぬ直前まで作動する)
		/// </summary>
		/// <param name='duration'>
		/// Duration(停止にかかる時間)
		/// </param>
		/// <param name='callback'>
		/// Callback(停止後の処理)
		/// </param>
		void Stop(float duration, Action callback);
	}
}
