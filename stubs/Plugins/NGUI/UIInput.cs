// Stand-in for the UI toolkit plug-in (NGUI): a text field. There is no keyboard here: its value
// is set by code and shown on its label; a change runs onChange, selecting runs onSelect and
// onDeselect.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public static UIInput current;
    public static UIInput selection;

    public UILabel label;
    public int characterLimit = 0;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public List<EventDelegate> onSelect = new List<EventDelegate>();
    public List<EventDelegate> onDeselect = new List<EventDelegate>();

    [System.NonSerialized] private string mValue = "";

    public string value
    {
        get { return mValue; }
        set
        {
            string v = value ?? "";
            if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
            if (mValue == v) return;
            mValue = v;
            if (label != null) label.text = v;
            Run(onChange);
        }
    }

    public bool isSelected
    {
        get { return selection == this; }
        set
        {
            if (value == isSelected) return;
            if (value)
            {
                if (selection != null) selection.isSelected = false;
                selection = this;
                Run(onSelect);
            }
            else
            {
                selection = null;
                Run(onDeselect);
            }
        }
    }

    private void OnSelect(bool isSelected) { this.isSelected = isSelected; }

    private void OnDisable()
    {
        if (isSelected) isSelected = false;
    }

    private void Run(List<EventDelegate> list)
    {
        UIInput before = current;
        current = this;
        EventDelegate.Execute(list);
        current = before;
    }
}
