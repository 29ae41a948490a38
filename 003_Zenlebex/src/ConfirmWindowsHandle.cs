using System;
using UnityEngine;

/// <summary>
/// The common confirm window: a warning with one button, a question with confirm and cancel, or a
/// purchase question that also shows what it costs. The answer goes to the caller's callback.
/// </summary>
public class ConfirmWindowsHandle : MonoBehaviour
{
    public enum ConfirmWindowType
    {
        /// <summary>
        /// Confirm button only.
        /// </summary>
        WarningType,
        NoTipsType,
        /// <summary>
        /// Confirm and cancel, with the consume row.
        /// </summary>
        ConsumeTipsType,
    }

    /// <summary>
    /// Camera layer the window is drawn on; NGUI4 lifts it above the loading and connecting panels.
    /// </summary>
    public enum Layer
    {
        NGUI3,
        NGUI4,
    }

    /// <summary>
    /// Texts of one window; a null text hides its label.
    /// </summary>
    public class ContentFormat
    {
        public string Title;
        public string Content;
        public string Tips;
        public string ConsumeTitle;
        public string ConsumeIconSpriteName;
        public string ConsumeValue;
        public string ConsumeUnit;

        public ContentFormat(string title, string content)
            : this(title, content, null, null, null, null, null)
        {
        }

        public ContentFormat(string title, string content, string tips, string consumeTitle, string consumeIconSpriteName, string consumeValue, string consumeUnit)
        {
            Title = title;
            Content = content;
            Tips = tips;
            ConsumeTitle = consumeTitle;
            ConsumeIconSpriteName = consumeIconSpriteName;
            ConsumeValue = consumeValue;
            ConsumeUnit = consumeUnit;
        }
    }

    public UILabel TitleLabel;
    public UILabel ContentLabel;
    public UILabel TipsLabel;
    public GameObject ConsumeGroup;
    public UILabel ConsumeTitleLabel;
    public UISprite ConsumeIconSprite;
    public UILabel ConsumeValueLabel;
    public UILabel ConsumeUnitLabel;
    public GameObject ConfirmButton;
    public GameObject CancelButton;

    private Action<bool> _callback;

    private static ConfirmWindowsHandle _instance;
    public static ConfirmWindowsHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                // First access creates the panel hidden; opening shows it.
                GameObject panel = UIManager.Instance.GetPanel(UIManager.UIPanelType.Common_ConfirmWindows);
                _instance = panel.GetComponent<ConfirmWindowsHandle>();
                panel.SetActive(false);
            }
            return _instance;
        }
    }

    public static void ChangeLayer(Layer layer)
    {
        NGUITools.SetLayer(Instance.gameObject, LayerMask.NameToLayer(layer.ToString()));
    }

    public void OpenConfirmWindowsUI(ConfirmWindowType type, ContentFormat content, Action<bool> callback = null)
    {
        _callback = callback;
        SetLabel(TitleLabel, content.Title);
        SetLabel(ContentLabel, content.Content);
        SetLabel(TipsLabel, content.Tips);
        ConsumeGroup.SetActive(type == ConfirmWindowType.ConsumeTipsType);
        SetLabel(ConsumeTitleLabel, content.ConsumeTitle);
        SetLabel(ConsumeValueLabel, content.ConsumeValue);
        SetLabel(ConsumeUnitLabel, content.ConsumeUnit);
        ConsumeIconSprite.gameObject.SetActive(content.ConsumeIconSpriteName != null);
        if (content.ConsumeIconSpriteName != null)
        {
            ConsumeIconSprite.spriteName = content.ConsumeIconSpriteName;
        }
        CancelButton.SetActive(type != ConfirmWindowType.WarningType);
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Common_ConfirmWindows, true);
    }

    public void HideConfirmWindowsUI()
    {
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Common_ConfirmWindows, false);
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

    /// <summary>
    /// The window closes before the callback runs, so a callback may open the next window.
    /// </summary>
    private void Answer(bool isConfirm)
    {
        Action<bool> callback = _callback;
        _callback = null;
        HideConfirmWindowsUI();
        if (callback != null)
        {
            callback(isConfirm);
        }
    }

    private static void SetLabel(UILabel label, string text)
    {
        label.gameObject.SetActive(text != null);
        label.text = text;
    }
}
