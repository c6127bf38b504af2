/*
 * Validates the user's nickname with the server after login. While the server answers that a
 * correction is required, it shows a rename dialog and asks again. Touch input is guarded during
 * each request. The dialog is created once and reused across retries. Any other error is logged
 * and ends the loop, so login continues.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.PlayerRegister;
using Landetix.Model;
using Landetix.TransactionObject;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Landetix.GameComponent.Login 
{
	public class UserNameValidationJob
	{
		public static IEnumerator Process() 
		{
			ChangeNicknameController dlg = null;

			// Loops until the name passes or another error occurs. Each pass re-reads UserModel,
			// so the name entered in the dialog is what gets validated next.
			while (true) {
				var user = ModelFacade.Get<UserModel>();
				if (user == null) {
					throw new Exception("usermodel hasn't initialized yet.");
				}

				TouchGuardManager.Guard(typeof(UserNameValidationJob).Name);
				var nicknameToValidate = new Dictionary<string, string> {{"nickname", user.Name}};
				var transactionObj = new SakashoValidate(nicknameToValidate, null, null);
				var transactionJob = new TransactionJob(transactionObj, "UserNameValidation");
				JobManager.Run(transactionJob);
				while (!transactionJob.IsDone) {
					yield return null;
				}
				TouchGuardManager.Unguard(typeof(UserNameValidationJob).Name);

				//validation OK
				if (transactionObj.ErrorObj == null) {
					break;
				} 
				//validation NG
				else if (transactionObj.ErrorObj.ErrorId == SakashoErrorId.ErrorValidationCorrectionRequired) {

					if (dlg == null) {
						var dlgPrefab = Resources.Load("Prefabs/Profile/LoginChangeName") as GameObject;
						if (dlgPrefab == null) {
							throw new Exception(
								"failed to find prefab of UserNameCorrectionDialog");
						}
						var go = Object.Instantiate(dlgPrefab) as GameObject;
						if (go == null) {
							throw new Exception("failed to instantiate UserNameCorrectionDialog");
						}
						dlg = go.GetComponent<ChangeNicknameController>();
						if (dlg == null) {
							throw new Exception(
								"failed to find the component of ChangeNicknameController");
						}

						dlg.transform.parent = UIMisc.GetUIRoot("2DUI").transform;
						dlg.transform.localScale = Vector3.one;
						dlg.Initialize(user, false, null, false);
					}
					// The NGUI guard keys are copied first so the same keys can be guarded again
					// after the dialog closes.
					var nguiTouchGuardKey = new HashSet<string>(TouchGuardManager.NguiKeys);

					foreach (var key in nguiTouchGuardKey) {
						TouchGuardManager.UnguardNGUI(key);
					}

					// The loading indicator is hidden while the dialog is shown and reactivated
					// afterwards.
					var indicator = Object.FindObjectOfType<LoadingIndicator>();
					if( indicator != null)
					{
						indicator.gameObject.SetActive( false );
					}

					// wait for dialog closed
					bool bClosed = false;
					// Confirm is reassigned on every retry, so each wait is released by the
					// current confirm.
					dlg.Confirm = delegate { bClosed = true; };
					dlg.Show();

					//有効化直後に2Dカメラを最前面にする
					var dialogGO = dlg.gameObject;
					if (dialogGO != null) {
						UIMisc.ToForefront(dialogGO, false);
					}

					while (!bClosed) {
						yield return null;
					}

					if( indicator != null)
					{
						indicator.gameObject.SetActive( true );
					}

					foreach (var key in nguiTouchGuardKey) {
						TouchGuardManager.GuardNGUI(key);
					}
				}
				//他にエラーがある場合は、ここで処理するべきではない。
				else {
					// Errors other than a required correction stop the loop here and are only
					// logged.
					Debug.LogWarning("----------- unhandled error occured. ErrorID:" +
					                 transactionObj.ErrorObj.ErrorMessage);
					break;
				}
			}

			// The dialog exists only if a correction was requested, so it is null when the first
			// validation passes.
			if (dlg != null) {
				Object.Destroy(dlg);
			}
		}
	}
}
