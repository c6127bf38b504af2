/*
 * Switches a character's parameter display between a default panel and a special-feature panel
 * through one toggle button. In state None the button is hidden and the default panel shows. In
 * Featured and Default the button shows with its on or off sprite, next to the matching panel.
 */
using UnityEngine;
using Landetix.GameComponent.Common;
using Landetix.Model.Character;


namespace Landetix.GameComponent.CharacterDetail
{
	public class SpecialFeatureSwitchButtonController : GameBehaviour
	{
		public enum SpecialFeatureState
		{
	    	None,
	    	Default,
	    	Featured,
		}

		[SerializeField]
		UIButton switchButton;
		[SerializeField]
		GameObject defaultParameterPanelObject;
		[SerializeField]
		GameObject featuredParameterPanelObject;

		SpecialFeatureState specialFeatureState;

		public void Initialize(SpecialFeatureState state = SpecialFeatureState.None){
			this.specialFeatureState = state;
			UpdateView();
		}

		/// <summary>
		/// Every state other than None and Featured, Default included, takes the last branch.
		/// </summary>
		void UpdateView(){
			if(this.specialFeatureState == SpecialFeatureState.None){
				switchButton.gameObject.SetActive(false);
				ShowDefaultParameters();
			}
			else if(this.specialFeatureState == SpecialFeatureState.Featured){
				switchButton.gameObject.SetActive(true);
				switchButton.normalSprite = "special_feature_on";
				ShowSpecialFeatureParameters();
			}
			else{
				switchButton.gameObject.SetActive(true);
				switchButton.normalSprite = "special_feature_off";
				ShowDefaultParameters();
			}
		}

		/// <summary>
		/// A click toggles between Featured and Default; in None the state stays as it is and the
		/// view is only redrawn.
		/// </summary>
		public void OnClickSwitchButton(){
			if(this.specialFeatureState == SpecialFeatureState.None){
			}
			else if(specialFeatureState == SpecialFeatureState.Featured){
				specialFeatureState = SpecialFeatureState.Default;
			}
			else{
				specialFeatureState = SpecialFeatureState.Featured;
			}
			UpdateView();
		}

		void ShowDefaultParameters(){
			defaultParameterPanelObject.SetActive(true);
			featuredParameterPanelObject.SetActive(false);
		}

		void ShowSpecialFeatureParameters(){
			defaultParameterPanelObject.SetActive(false);
			featuredParameterPanelObject.SetActive(true);
		}


	}
}
