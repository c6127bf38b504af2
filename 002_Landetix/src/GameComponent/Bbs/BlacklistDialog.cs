/*
 * Shows the player's blacklist one page at a time inside a dialog. Initialize sets page 1 and
 * starts a chain of steps: request that page, read it back from BbsModel, fetch player data for
 * the listed IDs, then spawn a BlacklistScrollView and update the page label, the remaining-slot
 * label and the page buttons. Paging and removing an entry both go through the Refresh coroutine.
 * Refresh closes the current scroll view, waits until its object is destroyed, and then runs the
 * chain again. The isPlayInfoAnimation flag pairs the hide-info and show-info animations across
 * that round trip.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaRel.Localize;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Dao.MutableDao;
using Landetix.Model;
using Landetix.Model.Bbs;

namespace Landetix.GameComponent.Bbs {

public class BlacklistDialog : GameDialogBase {
	
	/// <summary>
	/// Entries per page, used only to turn the total blacklist count into a page count.
	/// </summary>
	const int NumBlacklistPerPage = 30;
	
	[SerializeField] Animation dialogAnimation;
	[SerializeField] UILabel ableToRegisterLabel;
	[SerializeField] UILabel pageNumLabel;
	[SerializeField] GameObject pagePrevButton;
	[SerializeField] GameObject pageFwdButton;
	[SerializeField] GameObject prefabBlacklistScrollView;
	
	BbsModel bbsModel;
	int currentPage;
	int pageNum;
	
	GameObject blacklistScrollViewObj;
	BlacklistScrollView blacklistScrollView;
	/// <summary>
	/// When true, Refresh plays the hide-info animation and UpdateContents plays the show-info
	/// animation and then clears the flag, so plain paging skips both animations.
	/// </summary>
	bool isPlayInfoAnimation;
	
	public Action OnCloseButtonClickAcion = () => {};
	
	public void Initialize() {
		bbsModel = ModelFacade.Get<BbsModel>();
		
		currentPage = 1;
		isPlayInfoAnimation = true;
		
		StartCommunication();
	}
	
	void StartCommunication() {
		GetBlacklist();
	}
	
	void GetBlacklist() {
		Action cbFunc = delegate() {
			GetPlayerData();
		};
		
		// The callback goes on to GetPlayerData, which reads the blacklist from bbsModel rather
		// than from this call.
		TeldaRel.Singleton<BbsComCaller>.Instance.GetBlacklist(currentPage, cbFunc);
	}
	
	void GetPlayerData() {
		List<BlacklistDataEntry> blacklist = bbsModel.GetBlacklist();
		// On an empty or missing page only the scroll view's nothing message appears, and
		// UpdateContents is skipped, so the labels and page buttons keep their earlier state.
		if (blacklist == null || (blacklist != null && blacklist.Count == 0)) {
			SpawnScrollView();
			return;
		}
		
		List<int> playerIDList = new List<int>();
		foreach (BlacklistDataEntry e in blacklist) {
			playerIDList.Add(e.PlayerID);
		}
		
		Action cbFunc = delegate() {
			SpawnScrollView();
			UpdateContents();
		};
		
		TeldaRel.Singleton<BbsComCaller>.Instance.GetPlayerDataForBlacklist(playerIDList.ToArray(), cbFunc);
	}
	
	void SpawnScrollView() {
		blacklistScrollViewObj = BbsUtil.SpawnPrefab(prefabBlacklistScrollView, this.gameObject.transform);
		UIMisc.ToForefront(blacklistScrollViewObj);
		
		blacklistScrollView = blacklistScrollViewObj.GetComponent<BlacklistScrollView>();
		blacklistScrollView.Initialize();
		// A removal changes the list, so the dialog goes back to page 1 and replays the info
		// animation.
		blacklistScrollView.OnRemovedFromBlacklist = delegate() {
			isPlayInfoAnimation = true;
			StartCoroutine(Refresh(true));
		};
	}
	
	IEnumerator Refresh(bool isResetCurrentPage = false) {
		TouchGuardManager.Guard("BlacklistDialog.Refresh");
		
		if (isPlayInfoAnimation) {
			dialogAnimation.Play("BlacklistDialogHideInfo");
		}
		// Close moves the view into its Out state, which destroys the object once its rows and
		// animation finish. The loop relies on Unity's null comparison for destroyed objects, so
		// two views never coexist. The touch guard blocks input during the wait.
		blacklistScrollView.Close();
		while (blacklistScrollViewObj != null) {
			yield return null;
		}
		
		TouchGuardManager.Unguard("BlacklistDialog.Refresh");
		
		if (isResetCurrentPage) {
			currentPage = 1;
		}
		
		StartCommunication();
	}
	
	void UpdateContents() {
		UpdatePageNum();
		UpdateAbleToRegister();
		UpdatePageButtonStatus();
		
		if (isPlayInfoAnimation) {
			dialogAnimation.Play("BlacklistDialogShowInfo");
			isPlayInfoAnimation = false;
		}
	}

	void UpdateAbleToRegister() {
		if (bbsModel.AbleToRegisterToBlacklistNum == 0) {
			ableToRegisterLabel.text = Text.Get("blacklist.max");
		} else {
			ableToRegisterLabel.text = Text.Get("blacklist.able_to_register", bbsModel.AbleToRegisterToBlacklistNum);
		}
	}
	
	void UpdatePageNum() {
		// Ceiling division: 61 entries gives 61/30 = 2 with remainder 1, so 3 pages; 60 gives 2
		// pages; 0 gives 0 pages.
		pageNum = bbsModel.PlayerBlacklistCount / NumBlacklistPerPage;
		int numMod = bbsModel.PlayerBlacklistCount % NumBlacklistPerPage;
		if (numMod > 0) {
			pageNum += 1;
		}
		pageNumLabel.text = Text.Get("blacklist.page_num", currentPage, pageNum);
	}
	
	void UpdatePageButtonStatus() {
		// Otherwise prev is hidden on page 1 and forward on the last page; with a single page both
		// are hidden.
		if (bbsModel.PlayerBlacklistCount == 0) {
			pagePrevButton.SetActive(false);
			pageFwdButton.SetActive(false);
			return;
		}
		
		pagePrevButton.SetActive(currentPage != 1);
		pageFwdButton.SetActive(currentPage != pageNum);
	}
	
	public void OnPagePrevButtonClick() {
		// Keeps currentPage within 1..pageNum only because UpdatePageButtonStatus hides the
		// buttons at either end.
		currentPage -= 1;
		StartCoroutine(Refresh());
	}
		
	public void OnPageFwdButtonClick() {
		currentPage += 1;
		StartCoroutine(Refresh());
	}
	
	public void OnCloseButtonClick() {
		// Starts the scroll view's fade-out, closes the dialog, then notifies the owner; Back
		// takes this same path.
		blacklistScrollView.Close();
		Close();
		
		if (OnCloseButtonClickAcion != null) {
			OnCloseButtonClickAcion();
		}
	}
	
	public override void Back() {
		OnCloseButtonClick();
	}
}

}
