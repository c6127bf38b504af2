// Stand-in for the UI toolkit plug-in (NGUI): runs its onClick list when its object is clicked.
using System.Collections.Generic;
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
    public static UIEventTrigger current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    private void OnClick()
    {
        if (current != null) return;
        current = this;
        EventDelegate.Execute(onClick);
        current = null;
    }
}
