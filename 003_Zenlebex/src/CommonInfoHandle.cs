using System;
using UnityEngine;

/// <summary>
/// Scrollable text window (terms, legal texts): a title, a long content and either confirm and
/// cancel or only a close button.
/// </summary>
public class CommonInfoHandle : MonoBehaviour
{
    public enum SettingType
    {
        ConfirmAndCancel,
        OnlyCancel,
    }

    public UILabel TitleLabel;
    public UILabel ContentLabel;
    public UIScrollView ContentScrollView;
    public GameObject ConfirmButton;
    public GameObject CancelButton;

    private Action<bool> _callback;

    private static CommonInfoHandle _instance;
    public static CommonInfoHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                // First access creates the panel hidden; opening shows it.
                GameObject panel = UIManager.Instance.GetPanel(UIManager.UIPanelType.Common_CommonInfo);
                _instance = panel.GetComponent<CommonInfoHandle>();
                panel.SetActive(false);
            }
            return _instance;
        }
    }

    /// <summary>
    /// The callback gets true for confirm and false for cancel; it may be null.
    /// </summary>
    public void OpenCommonInfoUI(string title, string content, SettingType type, Action<bool> callback)
    {
        _callback = callback;
        TitleLabel.text = title;
        ContentLabel.text = content;
        ConfirmButton.SetActive(type == SettingType.ConfirmAndCancel);
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Common_CommonInfo, true);
        ContentScrollView.ResetPosition();
    }

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        UIEventListener.Get(ConfirmButton).onClick += ConfirmButtonOnClick;
        UIEventListener.Get(CancelButton).onClick += CancelButtonOnClick;
    }

    void OnDestroy()
    {
        UIEventListener.Get(ConfirmButton).onClick -= ConfirmButtonOnClick;
        UIEventListener.Get(CancelButton).onClick -= CancelButtonOnClick;
    }

    private void ConfirmButtonOnClick(GameObject go)
    {
        Answer(true);
    }

    private void CancelButtonOnClick(GameObject go)
    {
        Answer(false);
    }

    private void Answer(bool isConfirm)
    {
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Common_CommonInfo, false);
        if (_callback != null)
        {
            _callback(isConfirm);
        }
    }
}
