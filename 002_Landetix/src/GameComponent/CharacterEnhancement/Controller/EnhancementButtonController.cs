/*
 * Switches the enhancement button between mature and training modes. It sets the localized label
 * text and shows one of two sprites by setting its alpha to 1 and the other's to 0.
 */
using UnityEngine;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;

namespace Landetix.GameComponent.CharacterEnhancement.Controller
{
    public class EnhancementButtonController : GameBehaviour
    {
	    [SerializeField] private UILabel enhanceLabel;
	    [SerializeField] private UISprite enhance;
	    [SerializeField] private UISprite mature;
	    
	    public void ChangeEnhanceButton(bool canMatureMore){
		    // When true, the button shows the mature text and sprite. Otherwise it shows the
		    // training text and the enhance sprite.
		    if (canMatureMore) {
				this.enhanceLabel.text = TeldaRel.Localize.Text.Get("character_reinforce.ui.character_enhanced_mature");
				this.enhance.alpha = 0;
				this.mature.alpha = 1;
			}else{
				this.enhanceLabel.text = TeldaRel.Localize.Text.Get("character_reinforce.ui.character_enhanced_training");
				this.enhance.alpha = 1;
				this.mature.alpha = 0;
			}		    
	    }
    }
}
