/*
 * Static hub for clicks: callers raise a button or object click, and every handler attached to the
 * matching delegate receives it.
 */
using UnityEngine;

public static class EventManager
{
    public static System.Action<ButtonType> OnButtonClick = (a) => { };
    public static System.Action<string> OnObjectClick = (a) => { };

    public static void RaiseButtonClickEvent(ButtonType buttonType)
    {
        if(OnButtonClick != null)
        {
            OnButtonClick(buttonType);
        }
    }

    public static void RaiseObjectClickEvent(string objectName)
    {
        if(OnObjectClick != null)
        {
            OnObjectClick(objectName);
        }
    }
}
