/*
 * Two separate switches: Active turns the whole GameObject on or off, while Visible only sets the
 * UIWidget alpha to 1 or 0 and leaves the object active.
 */
using Landetix.GameComponent.Pvp.Model;
using Landetix.Model;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpFlagFieldWidgetController : GameBehaviour
    {
	    private bool _active = false;
	    public bool Active
	    {
		    get
		    {
                return _active;
            }
            set
            {
			    _active = value;
                gameObject.SetActive(value);
            }
        }

	    private bool visible = false;
	    public bool Visible
	    {
		    get
            {
                return visible;
            }
            set
            {
			    visible = value;
                GetComponent<UIWidget>().alpha = value ? 1f : 0f;
            }
		}

        public void Initialize()
        {
            
        }
    }
}
