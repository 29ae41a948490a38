/*
 * Builds one button for each legal info entry, and a click opens the shared info dialog with that
 * entry's title and text. Each enum value is the localization ID of its title, and the value plus
 * 3 is the ID of its content, for example 2034 gives title 2034 and content 2037. Awake fills
 * _infoInfos first because InitItems builds the buttons from its keys.
 */
using System.Collections.Generic;
using UnityEngine;

public class GamesettingInfoHandle : MonoBehaviour
{
    public enum InfoType
    {
        Legislation1 = 2034,
        Legislation2 = 2035,
        Legislation3 = 2036,
    }

    public struct ItemInfo
    {
        public string Title;
        public string Content;

        public ItemInfo(string title, string content)
        {
            Title = title;
            Content = content;
        }
    }

    #region Members
    [SerializeField]
    private GameObject _infoBtnObj;
    [SerializeField]
    private UIGrid _btnGrid;
    Dictionary<GameObject, InfoType> _items = new Dictionary<GameObject, InfoType>();

    #endregion

    #region Property

    private Dictionary<InfoType, ItemInfo> _infoInfos = new Dictionary<InfoType, ItemInfo>();

    #endregion

    #region Protected Methods

    void Awake()
    {
        InitInfos();
        InitItems();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Raises the click item event.
    /// </summary>
    /// <param name="go">Go.</param>
    private void OnClickItem(GameObject go)
    {
        InfoType type;
        ItemInfo info;
        
        // A click from an object that was not registered as a button is ignored.
        if (_items.TryGetValue(go, out type) && _infoInfos.TryGetValue(type, out info))
        {
            CommonInfoHandle.Instance.OpenCommonInfoUI(info.Title, info.Content, CommonInfoHandle.SettingType.OnlyCancel, null);
        }
    }

    /// <summary>
    /// Inits the info text.
    /// </summary>
    private void InitInfos()
    {
        _infoInfos.Add(InfoType.Legislation1, new ItemInfo(UIUtil.GetUILocalizeMsg((uint)InfoType.Legislation1), UIUtil.GetUILocalizeMsg((uint)(InfoType.Legislation1 + 3))));
        _infoInfos.Add(InfoType.Legislation2, new ItemInfo(UIUtil.GetUILocalizeMsg((uint)InfoType.Legislation2), UIUtil.GetUILocalizeMsg((uint)(InfoType.Legislation2 + 3))));
        _infoInfos.Add(InfoType.Legislation3, new ItemInfo(UIUtil.GetUILocalizeMsg((uint)InfoType.Legislation3), UIUtil.GetUILocalizeMsg((uint)(InfoType.Legislation3 + 3))));
    }

    /// <summary>
    /// Inits the items.
    /// </summary>
    private void InitItems()
    {
        foreach (InfoType type in _infoInfos.Keys)
        {
            // The first entry uses the template object itself, and later entries are cloned as
            // children of the grid.
            GameObject btn = _items.Count > 0 ? NGUITools.AddChild(_btnGrid.gameObject, _infoBtnObj) : _infoBtnObj;
            if (btn != null)
            {
                // The name starts with the zero-padded button index: 00, 01, 02.
                btn.name = string.Format("{0:00}{1}", _items.Count, UIUtil.GetUILocalizeMsg((uint)type));
                UIEventListener.Get(btn).onClick += OnClickItem;
                LabelLocalize label = btn.GetComponentInChildren<LabelLocalize>();
                if (label != null)
                {
                    label.LocalizeKey = (int)type;
                }

                _items.Add(btn, type);
            }
        }

        // Lays out the grid once, after all buttons exist.
        _btnGrid.Reposition();
    }
    #endregion
}
