/*
 * Decides whether to show the deletion alert dialog. If the user setting says to skip it, the
 * callback runs at once; otherwise the dialog is built under the given parent and the callback
 * runs when the dialog closes. When the dialog closes with its toggle on, the current time is
 * stored in the setting.
 */
using Landetix.Dao.PlayerData;
using Landetix.Model.UserSetting;
using System;
using UnityEngine;

namespace Landetix.GameComponent.Common
{
  public class ApplicationDeletionAlertDialogFacade : GameBehaviour
  {
    private GameObject parent;
    private UserSettingDataEntry userSetting;

    [SerializeField]
    private GameObject applicationDeletionDialogPrefab;

    private GameObject applicationDeletionDialogGo;
    private Action callback;

    public ApplicationDeletionAlertDialogFacade() { }

    public void Open(GameObject parent, Action callback)
    {
      this.parent = parent;
      this.callback = callback;
      this.userSetting = UserSetting.GetOrCreateUserSettingDaoEntry();

      // 次回以降は消去キー配置位置を確認するためのアラートダイアログを表示しない場合
      // 前月のスキップが指定されたタイミングから３週間を超えている場合
      var isSkipOn = userSetting.IsSkipShowingAlertApplicationDeletionDialog( DateUtil.UnixTime(), 1814400000L );
      if ( isSkipOn ) 
      {
        if (callback != null) callback();
        return;
      }

      // While a dialog built earlier still exists, a non-skipped Open call returns here without
      // opening a second dialog and without calling the callback.
      if ( applicationDeletionDialogGo != null )
        return;

      var dialog = this.Build();
      dialog.CloseAlertDialog += this.OnCloseAlertDialog;
      dialog.Open();
    }

    private ApplicationDeletionAlertDialog Build() {
      this.applicationDeletionDialogGo = NGUITools.AddChild( parent, applicationDeletionDialogPrefab );
      return this.applicationDeletionDialogGo.GetComponent<ApplicationDeletionAlertDialog>();
    }

    private void OnCloseAlertDialog( Boolean isSkipOn ) {
      if (isSkipOn) {
        // Records the time of the opt-out so the next Open can check it against the skip window.
        userSetting.SkipShowingAlertApplicationDeletionDialogUpdatedAt = DateUtil.UnixTime();
      }

      // The callback runs whether or not the toggle was on.
      if (callback != null) callback();
    }

	  void Start()
	  {
	   
	  }
	  void Update()
	  {
	   
	  }
  }
}
