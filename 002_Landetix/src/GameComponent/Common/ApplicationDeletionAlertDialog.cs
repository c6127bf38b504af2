/*
 * Dialog that reports its toggle state to the CloseAlertDialog subscribers when it closes, after
 * the base close logic runs, and plays a select sound when the setting changes.
 */
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common.Sound;
using UnityEngine;
using System;

namespace Landetix.GameComponent.Common
{
  /// <summary>
  /// アプリケーションを消却しようとした際に表示するダイアログ
  /// </summary>
  public class ApplicationDeletionAlertDialog : GameDialogBase
  {

    public Action<Boolean> CloseAlertDialog = a => { };

    #region ドラッグアンドドロップで指定するオブジェクト

    [SerializeField]
    private UIToggle toggleButton;

    #endregion

    protected override void OnClose()
    {
      base.OnClose();

      // The toggle is read at close time, so subscribers receive its final state.
      CloseAlertDialog(toggleButton.value);
    }

    public void OnChangeSettingValue()
    {
      DeALAudio.Instance.Play("CommonUISE", "Select_Normal");
    }
  }
}
