/*
 * Builds a dialog of character type buttons: a subclass calls Initialize with the original type
 * and the full list, and each button's view model has its Tapped event wired to
 * SetSelectedViewModel. Selecting moves the selection between models, refreshes the name, category
 * and explanation labels, moves the marker over the chosen button, then calls the
 * CharacterTypeChanged hook. Closing, by call or by cancel, hides the dialog and raises Closed.
 */
namespace Landetix.GameComponent.Character.Controller
{
    using TeldaRel.AssetBundle;
	using Landetix.GameComponent.Common.UI;
    using Landetix.Library.Resource;
	using Landetix.Model.Character.CharacterType;
    using System;
	using System.Collections.Generic;
	using UnityEngine;

	public abstract class AbstractCharacterTypeDialogController : FullScreenDialogBase
	{
		[SerializeField]
		private GameObject specialCharacterTypePrefab;

		[SerializeField]
		protected UILabel characterTypeNameLabel;

		[SerializeField]
		protected UILabel characterTypeTypeLabel;

		[SerializeField]
		protected UILabel explanationLabel;

		[SerializeField]
		protected GameObject basePlacer;

		[SerializeField]
		protected GameObject[] placers;

		[SerializeField]
		private GameObject selectedSpritePlacer;

		/// <summary>
		/// Backing field for SelectedViewModel; null blanks the labels and hides the marker.
		/// </summary>
		protected ICharacterTypeViewModel selectedViewModel;

		protected IList<ICharacterTypeViewModel> viewModels;

		/// <summary>
		/// UpdateSelectedSprite looks the selected ID up here, so a selected model must have had a
		/// button built by InitializeButton; a repeated ID replaces the earlier entry.
		/// </summary>
		protected IDictionary<uint, CharacterTypeButtonController> characterTypeButtonControllerMap;

		protected ICharacterTypeViewModel SelectedViewModel
		{
			get
			{
				return this.selectedViewModel;
			}

			set
			{
				this.SetSelectedViewModel(value);
			}
		}

		/// <summary>
		/// Starts with an empty handler so OnCloseDialog can raise it with no subscribers.
		/// </summary>
		public event Action Closed = () => { };

		/// <summary>
		/// Detaches only from the models in the list given to Initialize, and does nothing if
		/// Initialize never ran.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (this.viewModels != null)
			{
				foreach (var viewModel in this.viewModels)
				{
					viewModel.Tapped -= this.SetSelectedViewModel;
					viewModel.Selected -= this.OnSelectedViewModel;
					viewModel.Deselected -= this.OnDeselectedViewModel;
				}
			}
		}

		public void OnCloseDialog()
		{
			this.Close();
			this.Closed();
		}

		/// <summary>
		/// Cancel takes the same path as an explicit close, so Closed is raised in both cases.
		/// </summary>
		protected override void OnCancel()
		{
			base.OnCancel();
			this.OnCloseDialog();
		}

		protected override void OnOpen()
		{
			base.OnOpen();
		}

		protected void Initialize(ICharacterTypeViewModel originalTypeViewModel, IList<ICharacterTypeViewModel> viewModels)
		{
			if (originalTypeViewModel == null)
			{
				throw new ArgumentNullException("originalTypeViewModel");
			}

			this.viewModels = viewModels;
			this.InitializeCharacterTypes(originalTypeViewModel);
		}

		/// <summary>
		/// List entries with the original's ID are skipped so its button is not built twice, and
		/// the rest fill placers in list order, e.g. list [A, B, C] with original B puts A in
		/// placers[0] and C in placers[1]; placers needs one slot per non-original entry.
		/// </summary>
		protected void InitializeCharacterTypes(ICharacterTypeViewModel originalTypeViewModel)
		{
			this.characterTypeButtonControllerMap = new Dictionary<uint, CharacterTypeButtonController>();
			this.InitializeButton(this.basePlacer, originalTypeViewModel);

			var i = 0;
			foreach (var viewModel in this.viewModels)
			{
				if (viewModel.ID == originalTypeViewModel.ID)
				{
					continue;
				}

				this.InitializeButton(this.placers[i], viewModel);
				i++;
			}
		}

		/// <summary>
		/// The old model gets OnDeselect before the new one gets OnSelect, even when both are the
		/// same object, and the UI is refreshed before the hook runs.
		/// </summary>
		protected void SetSelectedViewModel(ICharacterTypeViewModel viewModel)
		{
			if (this.selectedViewModel != null)
			{
				this.selectedViewModel.OnDeselect();
			}

			this.selectedViewModel = viewModel;
			if (this.selectedViewModel != null)
			{
				this.selectedViewModel.OnSelect();
			}

			this.UpdateCharacterTypeName();
			this.UpdateCharacterTypeType();
			this.UpdateExplanation();
			this.UpdateSelectedSprite();

			this.CharacterTypeChanged(this.selectedViewModel);
		}

		protected void OnSelectedViewModel(ICharacterTypeViewModel viewModel)
		{
		}

		protected void OnDeselectedViewModel(ICharacterTypeViewModel viewModel)
		{

		}

		protected void UpdateExplanation()
		{
			if (this.selectedViewModel != null)
			{
				this.explanationLabel.text = this.selectedViewModel.Explanation;
			}
			else
			{
				this.explanationLabel.text = string.Empty;
			}
		}

		protected void UpdateCharacterTypeName()
		{
			if (this.selectedViewModel != null)
			{
				this.characterTypeNameLabel.text = this.selectedViewModel.Name;
			}
			else
			{
				this.characterTypeNameLabel.text = string.Empty;
			}
		}

		protected void UpdateCharacterTypeType()
		{
			if (this.selectedViewModel != null)
			{
				// The category enum name is lowercased into a key, e.g. a value printing as
				// SomeCategory gives character_type.category.somecategory, and the localized text
				// fills the dialog.type template.
				var categoryText = TeldaRel.Localize.Text.Get(string.Format("character_type.category.{0}", this.selectedViewModel.Category.ToString().ToLower()));
				this.characterTypeTypeLabel.text = TeldaRel.Localize.Text.Get("character_type.dialog.type", categoryText);
			}
			else
			{
				this.characterTypeTypeLabel.text = string.Empty;
			}
		}

		protected virtual void CharacterTypeChanged(ICharacterTypeViewModel viewModel)
		{

		}

		private void UpdateSelectedSprite()
		{
			if (this.selectedViewModel != null)
			{
				NGUITools.SetActive(this.selectedSpritePlacer, true);
				this.selectedSpritePlacer.transform.position = this.characterTypeButtonControllerMap[this.selectedViewModel.ID].gameObject.transform.position;
			}
			else
			{
				NGUITools.SetActive(this.selectedSpritePlacer, false);
			}
		}

		/// <summary>
		/// Loads the button prefab chosen by category and view type from Resources, throwing with
		/// the path if it is missing.
		/// </summary>
		private void InitializeButton(GameObject placer, ICharacterTypeViewModel viewModel)
		{
			var path = Path.Character.CharacterType.CharacterTypeButtonPath(viewModel.Category.ToString(), viewModel.ViewType.ToString());
			var prefab = Resources.Load<GameObject>(path);
			if (prefab == null)
			{
				throw new Exception(string.Format("Could not load prefab: {0}", path));
			}

			var button = NGUITools.AddChild(placer, prefab);
			var buttonController = button.GetComponentInChildren<CharacterTypeButtonController>();
			buttonController.ViewModel = viewModel;
			this.characterTypeButtonControllerMap[viewModel.ID] = buttonController;

			viewModel.Tapped += this.SetSelectedViewModel;
			viewModel.Selected += this.OnSelectedViewModel;
			viewModel.Deselected += this.OnDeselectedViewModel;
		}
	}
}
