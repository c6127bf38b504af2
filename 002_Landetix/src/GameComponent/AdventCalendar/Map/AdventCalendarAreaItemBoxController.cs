/*
 * Shows one map area's treasure box. Initialize copies the opened and openable flags from the area
 * model, gives each of the three box images its own material with per-state textures, and draws
 * the view. UpdateView shows one of three box types: 0 when the box cannot be opened (gray title),
 * 1 when it can be opened but is still closed (white title), and 2 when it is opened (brown
 * title). The done marker is shown on top of any type. Taps are passed to OnTapCallback.
 * OpenItemBox and ShowDone change only this component's flags and redraw; they do not write back
 * to the model.
 */
using System.Collections;
using UnityEngine;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Model.AdventCalendar;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.AdventCalendar.Map
{
	/// <summary>
	/// 宝箱のコントローラー
	/// </summary>
	public class AdventCalendarAreaItemBoxController : GameBehaviour
	{
		[SerializeField] private GameObject scaleObject;
		[SerializeField] private GameObject disableBoxObject;
		[SerializeField] private GameObject enableBoxObject;
		[SerializeField] private GameObject opendBoxObject;
		[SerializeField] private GameObject doneObject;
		[SerializeField] private AnimatedAlpha titleAlpha;
		[SerializeField] private GameObject titleGrayObject;
		[SerializeField] private GameObject titleWhiteObject;
		[SerializeField] private GameObject titleBrownObject;
		[SerializeField] private GameObject unselectableObject;
		[SerializeField] private BoxCollider buttonCollider;

		/// <summary>
		/// Starts as an empty lambda, so OnTap can call it with no null check.
		/// </summary>
		public System.Action<AdventCalendarAreaItemBoxController> OnTapCallback = (AdventCalendarAreaItemBoxController a) => {};
		public bool IsOpened {
			get;
			private set;
		}
		public bool IsDone {
			get;
			private set;
		}
		public bool IsEnableOpen {
			get;
			private set;
		}

		private bool isShowingUnselectable;
		public AdventAreaModel AreaModel {
			get;
			private set;
		}

		public void Initialize(AdventAreaModel areaModel)
		{
			AreaModel = areaModel;
			IsOpened = AreaModel.IsOpened;
			IsEnableOpen = AreaModel.IsEnableOpen;
			// IsDone starts from the model's opened flag, so an area that is already opened shows
			// the done marker at once.
			IsDone = AreaModel.IsOpened;
			// The unselectable label starts fully transparent until its "Show" animation plays.
			unselectableObject.GetComponent<AnimatedAlpha>().alpha = 0f;
			SetupTexture();
			UpdateView();
		}

		public void SetScale(float scale)
		{
			scaleObject.transform.localScale = new Vector3(scale, scale, 1f);
		}

		public void SetTitleAlpha(float alpha)
		{
			titleAlpha.alpha = alpha;
		}

		/// <summary>
		/// 選択状態にできないエリアを押されたら、表示する。
		/// </summary>
		public void ShowUnselectableLabel()
		{
			if(!isShowingUnselectable)
			{
				// The flag keeps a second tap from restarting the animation while it plays.
				StartCoroutine(ShowUnselectableLabelIter());
			}
		}

		private IEnumerator ShowUnselectableLabelIter()
		{
			isShowingUnselectable = true;
			Animation anim = unselectableObject.GetComponent<Animation>();
			anim.Play("Show");
			// Waits one frame at a time until the animation stops, then allows it to be shown
			// again.
			while(anim.isPlaying)
			{
				yield return null;
			}
			isShowingUnselectable = false;
		}

		/// <summary>
		/// 状態テクスチャの読み込み
		/// </summary>
		private void SetupTexture()
		{
			UITexture disableTexture = disableBoxObject.GetComponent<UITexture>(); // 空
			UITexture enableTexture = enableBoxObject.GetComponent<UITexture>();// 開けられる
			UITexture opendTexture = opendBoxObject.GetComponent<UITexture>(); // 開けた後
			uint boxID = AreaModel.ItemBoxID;
			// State IDs 0, 1 and 2 match the types returned by GetItemBoxType.
			disableTexture.material = ReplaceMaterial(disableTexture.material, boxID, 0);
			enableTexture.material = ReplaceMaterial(enableTexture.material, boxID, 1);
			opendTexture.material = ReplaceMaterial(opendTexture.material, boxID, 2);
		}

		/// <summary>
		/// 表示状態を更新する
		/// </summary>
		public void UpdateView()
		{
			// 初期化
			titleGrayObject.SetActive(true);
			// All three titles are enabled first, because GetComponentInChildren skips inactive
			// objects by default and would not find their labels.
			titleWhiteObject.SetActive(true);
			titleBrownObject.SetActive(true);
			// テキストの設定
			titleGrayObject.GetComponentInChildren<UILabel>().text = AreaModel.Title;
			titleWhiteObject.GetComponentInChildren<UILabel>().text = AreaModel.Title;
			titleBrownObject.GetComponentInChildren<UILabel>().text = AreaModel.Title;

			int boxType = GetItemBoxType();
			switch(boxType)
			{
			case 0:
				disableBoxObject.SetActive(true);
				enableBoxObject.SetActive(false);
				opendBoxObject.SetActive(false);
				titleGrayObject.SetActive(true);
				titleWhiteObject.SetActive(false);
				titleBrownObject.SetActive(false);
				// The collider is enabled for every type, so even a box that cannot be opened
				// still receives taps.
				buttonCollider.enabled = true;
				break;
			case 1:
				disableBoxObject.SetActive(false);
				enableBoxObject.SetActive(true);
				opendBoxObject.SetActive(false);
				titleGrayObject.SetActive(false);
				titleWhiteObject.SetActive(true);
				titleBrownObject.SetActive(false);
				buttonCollider.enabled = true;
				break;
			case 2:
				disableBoxObject.SetActive(false);
				enableBoxObject.SetActive(false);
				opendBoxObject.SetActive(true);
				titleGrayObject.SetActive(false);
				titleWhiteObject.SetActive(false);
				titleBrownObject.SetActive(true);
				buttonCollider.enabled = true;
				break;
			}
			// The done marker depends only on IsDone, not on the box type.
			doneObject.SetActive(IsDone);
		}

		/// <summary>
		/// 宝箱の種類(0~2)をチェック
		/// </summary>
		/// <returns>The item box type.</returns>
		private int GetItemBoxType()
		{
			bool isOpend = IsOpened;
			bool isEnable = IsEnableOpen;
			// Openability is checked first. For example, IsEnableOpen false with IsOpened true
			// still gives type 0.
			if(!isEnable)
			{
				return 0;
			}
			else if(!isOpend)
			{
				return 1;
			}
			return 2;
		}


		/// <summary>
		/// エリアを押された
		/// </summary>
		public void OnTap()
		{
			OnTapCallback(this);
		}
		public void OpenItemBox()
		{
			// 現段階ではアニメーションしないので、状態を開いたにするだけ。
			if(!IsOpened)
			{
				IsOpened = true;
				UpdateView();
			}
		}

		public void ShowDone()
		{
			if(!IsDone)
			{
				IsDone = true;
				UpdateView();
			}
		}

		/// <summary>
		/// マテリアルを置き替える。
		/// </summary>
		/// <param name="mat">Mat.</param>
		/// <param name="itemBoxID">Item box I.</param>
		/// <param name="stateID">State I.</param>
		private Material ReplaceMaterial(Material mat, uint itemBoxID, uint stateID)
		{
			// Each box gets its own copy of the material, so setting its textures does not change
			// the shared material.
			Material newMat = new Material(mat);
			if(newMat != null)
			{
				string path = Path.AdventCalendar.ItemBoxTexturePath(itemBoxID, stateID);
				Texture2D tex = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>(path);
				string maskPath = Path.AdventCalendar.ItemBoxMaskTexturePath(itemBoxID, stateID);
				Texture2D maskTex = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>(maskPath);
				// If either texture is missing, the copy keeps its original textures and the error
				// logs only the main texture path.
				if(tex != null && maskTex != null)
				{
					// Clamp keeps the box and mask textures from repeating at their edges.
					tex.wrapMode = TextureWrapMode.Clamp;
					maskTex.wrapMode = TextureWrapMode.Clamp;
					newMat.SetTexture("_MainTex", tex);
					newMat.SetTexture("_MaskTex", maskTex);
				}
				else{
					Debug.LogError("failed to load assetbundle textue : " + path);
				}
			}
			return newMat;
		}
	}
}
