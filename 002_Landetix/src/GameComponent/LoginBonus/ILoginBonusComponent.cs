using System;
using System.Collections.Generic;
using Landetix.Model.LoginBonus;

namespace Landetix.GameComponent.LoginBonus
{
    /// <summary>
    /// Set up by Initialize before Open is called; the close callback is how the caller learns the
    /// dialog has ended.
    /// </summary>
    public interface ILoginBonusComponent
    {
        /// <summary>
        /// 初期化.
        /// </summary>
        /// <param name="loginBonusModel">ログインボーナスのモデル.</param>
        /// <param name="dialogCloseCallback">ダイアログ終了時のコールバック</param>
        void Initialize(LoginBonusModel loginBonusModel, Action dialogCloseCallback);

        /// <summary>
        /// 表示処理.
        /// </summary>
        void Open();
    }

    /// <summary>
    /// リクエスト通信成功時のコールバック
    /// </summary>
    /// <param name='loginBonusModels'>
    /// Login bonus models.
    /// </param>
    public delegate void LoginBonusRequestSuccessCallback(List<LoginBonusModel> loginBonusModels);

    /// <summary>
    /// リクエスト通信エラー時のコールバック
    /// </summary>
    public delegate void LoginBonusRequestErrorCallback();
}
