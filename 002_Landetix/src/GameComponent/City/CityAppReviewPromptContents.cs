/*
 * Shows a loading animation in place of the invitation code each time the object is enabled, then
 * after a frame and a second fills in a fixed code and swaps in the copy button. If any of the
 * three references is unassigned, nothing is changed and no loading starts.
 */
using System;
using System.Collections;
using Landetix.Dao.MutableDao;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Item;
using UnityEngine;
using TeldaRel.Transaction;

namespace Landetix.GameComponent.City
{
	public class CityAppReviewPromptContents : GameBehaviour
  {
    [SerializeField] private InvitationCodeButton invitationCodeButton = new InvitationCodeButton();

    private void OnEnable()
    {
      // Initialize returns false when a reference is missing, which also keeps the coroutine from
      // touching null objects.
      if (invitationCodeButton.Initialize())
      {
        StartCoroutine(invitationCodeButton.LoadInvitationCode());
      }
    }

    [Serializable]
    public class InvitationCodeButton
    {
      public GameObject loadingAnimation;
      public GameButton copyButton;
      public UILabel invitationCode;

      public bool IsInvalid
      {
        get
        {
          return (
              loadingAnimation == null ||
              copyButton == null ||
              invitationCode == null);
        }
      }

      public bool Initialize()
      {
        if (IsInvalid)
        {
          return false;
        }

        SetCopyButtonActive(false);
        invitationCode.text = string.Empty;

        return true;
      }

      public IEnumerator LoadInvitationCode()
      {
        // The frame wait plus the one-second wait keep the loading animation on screen before the
        // code appears.
        yield return null;

        yield return new WaitForSeconds(1);
        invitationCode.text = "LANDETIX01";
        SetCopyButtonActive(true);
      }

      private void SetCopyButtonActive(bool shows)
      {
        // The loading animation and the copy button are always shown opposite to each other.
        this.loadingAnimation.SetActive(!shows);
        this.copyButton.gameObject.SetActive(shows);
      }
    }
  }
}
