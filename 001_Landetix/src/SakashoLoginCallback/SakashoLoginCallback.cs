/*
 * Three delegates without parameters: login-confirm success, login-confirm cancel and logout
 * cancel.
 */
namespace SakashoLoginCallback
{
    public delegate void OnMakeSureLoginSuccess ();
    public delegate void OnTryToLogoutCancel ();
    public delegate void OnMakeSureLoginCancel ();
}
