/*
 * Shows a content text and, when the confirm button is clicked, runs the last callback that was
 * set, passing it the clicked button object. With no callback set, the click does nothing.
 */
using UnityEngine;

/// <summary>
/// Lobby system window with one content label and a confirm button.
/// </summary>
public class SystemWindow02Handle : MonoBehaviour
{
    public delegate void _buttonOnClickDelegate(GameObject gameObject);

    public UILabel ContentLabel;
    public GameObject ConfirmButton;

    private _buttonOnClickDelegate _confirmCallBack;

    public void SetContent(string content)
    {
        ContentLabel.text = content;
    }

    /// <summary>
    /// A later call replaces the earlier callback, and passing null turns the click off.
    /// </summary>
    public void SetConfirmCallBack(_buttonOnClickDelegate buttonOnClickDelegate)
    {
        _confirmCallBack = buttonOnClickDelegate;
    }

    void Start()
    {
        UIEventListener.Get(ConfirmButton).onClick += ConfirmButtonOnClick;
    }

    void OnDestroy()
    {
        UIEventListener.Get(ConfirmButton).onClick -= ConfirmButtonOnClick;
    }

    private void ConfirmButtonOnClick(GameObject go)
    {
        if (_confirmCallBack != null)
        {
            _confirmCallBack(go);
        }
    }
}
