/*
 * Shows the VIP panel: once the server returns the player's deposit record, it fills in the
 * current level, a progress bar towards the next level and the amount still to deposit. It then
 * lists the perks of a previewed level in a looping scroll view. The previewed level is kept in
 * _previewLv, which DisplayVIPList sets and the previous and next buttons step down or up by one.
 * Perks come from VIPAttributeData for that level, with item and character names looked up in
 * their own data tables, and each becomes a BaseVIPInfo row. Opening the panel hides the lobby's
 * upper function list, and the deposit and close buttons both show it again before switching to
 * another UI.
 */
using UnityEngine;
using System.Collections;

using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;

public class VIPMainHandle : MonoBehaviour
{
    /// <summary>
    /// 当前VIP等级
    /// </summary>
    public UILabel CurrentVIP;
    /// <summary>
    /// 当前经验及下一级VIP所需经验
    /// </summary>
    public UIProgressBarHandle MoneyEXP;
    /// <summary>
    /// 前往充值按钮
    /// </summary>
    public GameObject DepositBtn;
    /// <summary>
    /// 充值提示标签
    /// </summary>
    public GameObject DepositComment;
    /// <summary>
    /// 还需充值xx前往VIPxx标签
    /// </summary>
    public UILabel NeedCash;
    public UILabel NextVIP;
    /// <summary>
    /// VIP权限列表标题
    /// </summary>
    public UILabel VIPListTitle;
    /// <summary>
    /// VIPList scrollview panel
    /// </summary>
    public UIPanel ScrollViewPanel;
    public UILoopScrollView LoopSV;
    /// <summary>
    /// 上一VIP权限按钮
    /// </summary>
    public GameObject VIPListPreviousBtn;
    public UILabel VIPPreviousTitle;
    /// <summary>
    /// 下一VIP权限按钮
    /// </summary>
    public GameObject VIPListNextBtn;
    public UILabel VIPNextTitle;
    public GameObject CloseBtn;

    /// <summary>
    /// Level whose perk list is on screen; DisplayVIPList sets it and the navigation buttons step
    /// from it.
    /// </summary>
    private int _previewLv;

    private static VIPMainHandle _instance;
    public static VIPMainHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                // Takes the VIP panel, keeps its handle, and hides the panel until OpenVIPMainUI is
                // called.
                GameObject vipMainUI = UIManager.Instance.GetPanel(UIManager.UIPanelType.Lobby_VIP);
                _instance = vipMainUI.GetComponent<VIPMainHandle>();
                vipMainUI.SetActive(false);
            }
            return _instance;
        }
    }
    public void OpenVIPMainUI()
    {
        // All widgets are filled only inside the callback, after the deposit record has arrived,
        // so the DepositRecord read below is the value just fetched.
        GameNetwork.LocalPlayer.GetDepositRecordFromServer(() =>
        {
            CurrentVIP.text = "VIP " + GameNetwork.LocalPlayer.VIPLv;

            // At the highest level there is no next threshold, so the bar is full and shows MAX
            // instead of a ratio.
            if (GameNetwork.LocalPlayer.VIPLv == VIPAttributeData.GetMaxVIPLv())
            {
                MoneyEXP.SetRatio(1, 1);
                MoneyEXP.SetText("MAX");
                DepositComment.SetActive(false);
            }
            else
            {
                VIPAttributeData vipAttributeData;
                // Progress is measured against the next level's Money. With DepositRecord 300 and
                // a Money of 500, the bar reads '300 / 500' and NeedCash shows 200. If the next
                // level has no data, only a warning is logged and those widgets keep their old
                // values.
                if (VIPAttributeData.Data.TryGetValue(GameNetwork.LocalPlayer.VIPLv + 1, out vipAttributeData) == true)
                {
                    MoneyEXP.SetRatio(GameNetwork.LocalPlayer.DepositRecord, vipAttributeData.Money);
                    MoneyEXP.SetText(GameNetwork.LocalPlayer.DepositRecord + " / " + vipAttributeData.Money);
                    NeedCash.text = (vipAttributeData.Money - GameNetwork.LocalPlayer.DepositRecord).ToString();
                    NextVIP.text = "VIP" + vipAttributeData.VIPLv;
                }
                else
                {
                    CommonLogger.Warn("[VIPMainHandle.OpenVIPMainUI] can't find VIPAttributeData : " + (GameNetwork.LocalPlayer.VIPLv + 1));
                }
            }
            // The preview restarts at the player's own level each time the panel is opened.
            DisplayVIPList(GameNetwork.LocalPlayer.VIPLv);
            // Hidden while the VIP panel is open; DepositBtnOnClick and CloseBtnOnClick are where
            // it is shown again.
            LobbyUpperFunctionListHandle.Instance.gameObject.SetActive(false);
        });
    }
    void Awake()
    {
        // Registers itself so that Instance returns this handle without fetching and hiding the
        // panel again.
        _instance = this;
    }
    // Use this for initialization
    void Start()
    {
        UIEventListener.Get(DepositBtn).onClick += DepositBtnOnClick;

        UIEventListener.Get(VIPListPreviousBtn).onClick += VIPListPreviousBtnOnClick;
        UIEventListener.Get(VIPListNextBtn).onClick += VIPListNextBtnOnClick;

        UIEventListener.Get(CloseBtn).onClick += CloseBtnOnClick;

        ScrollViewPanel.depth = 56;//56 > top floated ui depth
    }
    // Update is called once per frame
    void Update()
    {

    }
    void OnDestroy()
    {
    }
    private void DepositBtnOnClick(GameObject go)
    {
        // Restores the upper function list hidden by OpenVIPMainUI, then switches to the shopping
        // mall opened with ItemAttributeData.MallPointID.
        LobbyUpperFunctionListHandle.Instance.gameObject.SetActive(true);
        UIManager.Instance.OpenUI(UIManager.SystemUIType.ShoppingMall, true);
        ShoppingMallHandle.Instance.OpenShoppingMallUI(ItemAttributeData.MallPointID);
    }
    private void VIPListPreviousBtnOnClick(GameObject go)
    {
        // Steps the preview one level down; the button is hidden at level 0, so button clicks stay
        // at or above 0.
        DisplayVIPList(_previewLv - 1);
    }
    private void VIPListNextBtnOnClick(GameObject go)
    {
        // Steps the preview one level up; the button is hidden at the maximum level, so button
        // clicks never go past it.
        DisplayVIPList(_previewLv + 1);
    }
    private void CloseBtnOnClick(GameObject go)
    {
        LobbyUpperFunctionListHandle.Instance.gameObject.SetActive(true);
        // Returns to whichever UI UIManager recorded as the last one.
        UIManager.Instance.OpenUI(UIManager.Instance.LastUI, true);
    }
    private void DisplayVIPList(int lv)
    {
        // Stored first, so the navigation buttons step from this level even if its data is missing
        // below.
        _previewLv = lv;

        // Hides the next button at the maximum level and the previous button at level 0. The
        // previous and next titles are still written with lv - 1 and lv + 1.
        VIPListNextBtn.SetActive(lv == VIPAttributeData.GetMaxVIPLv() ? false : true);
        VIPListPreviousBtn.SetActive(lv == 0 ? false : true);

        VIPListTitle.text = "VIP " + lv + " " + UIUtil.GetUILocalizeMsg(2226);
        VIPPreviousTitle.text = UIUtil.GetUILocalizeMsg(2227) + "\nVIP" + (lv - 1);
        VIPNextTitle.text = UIUtil.GetUILocalizeMsg(2227) + "\nVIP" + (lv + 1);

        VIPAttributeData vipAttributeData;
        // A level without data logs a warning and leaves the scroll view showing the rows of the
        // previously displayed level.
        if (VIPAttributeData.Data.TryGetValue(lv, out vipAttributeData) == true)
        {
            // Rows are added in a fixed order: one-time items and characters, then the instant
            // counts, then the threshold flags with the D_ rewards, and finally the percentage
            // bonuses. LoopSV shows them in that order.
            ArrayList vipInfos = new ArrayList();

            #region getItems
            if (vipAttributeData.GetItems != null && vipAttributeData.GetItems.Count > 0)
            {
                for (int i = 0; i < vipAttributeData.GetItems.Count; i++)
                {
                    ItemAttributeData itemAttributeData;
                    // GetItems and GetItemValues are parallel lists: the amount for GetItems[i] is
                    // GetItemValues[i]. An item missing from ItemAttributeData is logged and
                    // skipped, while the rest are still listed.
                    if (ItemAttributeData.Data.TryGetValue(vipAttributeData.GetItems[i], out itemAttributeData) == true)
                    {
                        BaseVIPInfo vipInfoDetail = new BaseVIPInfo(UIUtil.GetUILocalizeMsg(2208), itemAttributeData.Name + " x " + vipAttributeData.GetItemValues[i], UIUtil.GetUILocalizeMsg(2231));
                        vipInfos.Add(vipInfoDetail);
                    }
                    else
                    {
                        CommonLogger.Warn("[VIPMainHandle.DisplayVIPList] can't find ItemAttributeData : " + vipAttributeData.GetItems[i]);
                    }
                }
            }
            #endregion
            #region getCharacters
            if (vipAttributeData.GetCharacters != null && vipAttributeData.GetCharacters.Count > 0)
            {
                for (int i = 0; i < vipAttributeData.GetCharacters.Count; i++)
                {
                    CharactersAttributeData charactersAttributeData;
                    // Same pattern for characters, with GetCharacterValues giving the count for
                    // each entry.
                    if (CharactersAttributeData.Data.TryGetValue(vipAttributeData.GetCharacters[i], out charactersAttributeData) == true)
                    {
                        BaseVIPInfo vipInfoDetail = new BaseVIPInfo(UIUtil.GetUILocalizeMsg(2209), charactersAttributeData.Name + " x " + vipAttributeData.GetCharacterValues[i], UIUtil.GetUILocalizeMsg(2232));
                        vipInfos.Add(vipInfoDetail);
                    }
                    else
                    {
                        CommonLogger.Warn("[VIPMainHandle.DisplayVIPList] can't find CharactersAttributeData : " + vipAttributeData.GetCharacters[i]);
                    }
                }
            }
            #endregion
            #region instant
            // Each count gets a row only when positive; zero or negative counts are left out.
            if (vipAttributeData.EnergyCount > 0)
            {
                BaseVIPInfo vipInfoDetail = new BaseVIPInfo(UIUtil.GetUILocalizeMsg(2210), vipAttributeData.EnergyCount.ToString(), UIUtil.GetUILocalizeMsg(2229));
                vipInfos.Add(vipInfoDetail);
            }
            if (vipAttributeData.GoldCount > 0)
            {
                BaseVIPInfo vipInfoDetail = new BaseVIPInfo(UIUtil.GetUILocalizeMsg(2211), vipAttributeData.GoldCount.ToString(), UIUtil.GetUILocalizeMsg(2229));
                vipInfos.Add(vipInfoDetail);
            }
            if (vipAttributeData.PVPCount > 0)
            {
                BaseVIPInfo vipInfoDetail = new BaseVIPInfo(UIUtil.GetUILocalizeMsg(2212), vipAttributeData.PVPCount.ToString(), UIUtil.GetUILocalizeMsg(2229));
                vipInfos.Add(vipInfoDetail);
            }
            if (vipAttributeData.WorldBossCount > 0)
            {
                BaseVIPInfo vipInfoDetail = new BaseVIPInfo(UIUtil.GetUILocalizeMsg(2213), vipAttributeData.WorldBossCount.ToString(), UIUtil.GetUILocalizeMsg(2229));
                vipInfos.Add(vipInfoDetail);
            }
            if (vipAttributeData.InfinityCount > 0)
            {
                BaseVIPInfo vipInfoDetail = new BaseVIPInfo(UIUtil.GetUILocalizeMsg(2214), vipAttributeData.InfinityCount.ToString(), UIUtil.GetUILocalizeMsg(2229));
                vipInfos.Add(vipInfoDetail);
            }
            #endregion
            #region thresHold
            // Flags carry no amount, so these rows use the same localized texts, 2228 and 2230,
            // for value and suffix.
            if (vipAttributeData.PVPCDReset)
            {
                BaseVIPInfo vipInfoDetail = new BaseVIPInfo(UIUtil.GetUILocalizeMsg(2215), UIUtil.GetUILocalizeMsg(2228), UIUtil.GetUILocalizeMsg(2230));
                vipInfos.Add(vipInfoDetail);
            }
            if (vipAttributeData.InfinityAuto)
            {
                BaseVIPInfo vipInfoDetail = new BaseVIPInfo(UIUtil.GetUILocalizeMsg(2216), UIUtil.GetUILocalizeMsg(2228), UIUtil.GetUILocalizeMsg(2230));
                vipInfos.Add(vipInfoDetail);
            }

            if (vipAttributeData.QuickClear)
            {
                BaseVIPInfo vipInfoDetail = new BaseVIPInfo(UIUtil.GetUILocalizeMsg(2217), UIUtil.GetUILocalizeMsg(2228), UIUtil.GetUILocalizeMsg(2230));
                vipInfos.Add(vipInfoDetail);
            }
            // Same positive-only rule as the instant counts, but with localized suffix 2231, like
            // the one-time items.
            if (vipAttributeData.D_GetMoney > 0)
            {
                BaseVIPInfo vipInfoDetail = new BaseVIPInfo(UIUtil.GetUILocalizeMsg(2218), vipAttributeData.D_GetMoney.ToString(), UIUtil.GetUILocalizeMsg(2231));
                vipInfos.Add(vipInfoDetail);
            }
            if (vipAttributeData.D_GetGold > 0)
            {
                BaseVIPInfo vipInfoDetail = new BaseVIPInfo(UIUtil.GetUILocalizeMsg(2219), vipAttributeData.D_GetGold.ToString(), UIUtil.GetUILocalizeMsg(2231));
                vipInfos.Add(vipInfoDetail);
            }
            if (vipAttributeData.D_GetItems != null && vipAttributeData.D_GetItems.Count > 0)
            {
                for (int i = 0; i < vipAttributeData.D_GetItems.Count; i++)
                {
                    ItemAttributeData itemAttributeData;
                    // D_GetItems pairs with D_GetItemValues by index, exactly like GetItems.
                    if (ItemAttributeData.Data.TryGetValue(vipAttributeData.D_GetItems[i], out itemAttributeData) == true)
                    {
                        BaseVIPInfo vipInfoDetail = new BaseVIPInfo(UIUtil.GetUILocalizeMsg(2220), itemAttributeData.Name + " x " + vipAttributeData.D_GetItemValues[i], UIUtil.GetUILocalizeMsg(2231));
                        vipInfos.Add(vipInfoDetail);
                    }
                    else
                    {
                        CommonLogger.Warn("[VIPMainHandle.DisplayVIPList] can't find ItemAttributeData : " + vipAttributeData.D_GetItems[i]);
                    }
                }
            }
            if (vipAttributeData.D_GetCharacters != null && vipAttributeData.D_GetCharacters.Count > 0)
            {
                for (int i = 0; i < vipAttributeData.D_GetCharacters.Count; i++)
                {
                    CharactersAttributeData charactersAttributeData;
                    // D_GetCharacters pairs with D_GetCharacterValues by index.
                    if (CharactersAttributeData.Data.TryGetValue(vipAttributeData.D_GetCharacters[i], out charactersAttributeData) == true)
                    {
                        BaseVIPInfo vipInfoDetail = new BaseVIPInfo(UIUtil.GetUILocalizeMsg(2221), charactersAttributeData.Name + " x " + vipAttributeData.D_GetCharacterValues[i], UIUtil.GetUILocalizeMsg(2232));
                        vipInfos.Add(vipInfoDetail);
                    }
                    else
                    {
                        CommonLogger.Warn("[VIPMainHandle.DisplayVIPList] can't find CharactersAttributeData : " + vipAttributeData.D_GetCharacters[i]);
                    }
                }
            }
            #endregion
            #region other
            // Any nonzero value, negative too, adds a row. The stored number is divided by 100 for
            // display, so 1500 shows as '15%'.
            if (vipAttributeData.LevelGoldBonus != 0)
            {
                BaseVIPInfo vipInfoDetail = new BaseVIPInfo(UIUtil.GetUILocalizeMsg(2224), (vipAttributeData.LevelGoldBonus / 100f) + "%", string.Empty);
                vipInfos.Add(vipInfoDetail);
            }
            if (vipAttributeData.FCDTimeDown != 0)
            {
                // The sign is flipped while dividing by 100: a stored -2000 shows as '20%' and
                // 2000 as '-20%'.
                BaseVIPInfo vipInfoDetail = new BaseVIPInfo(UIUtil.GetUILocalizeMsg(2222), (vipAttributeData.FCDTimeDown / -100f) + "%", string.Empty);
                vipInfos.Add(vipInfoDetail);
            }
            #endregion

            // Hands the finished rows to the looping scroll view; when the level has no perks, an
            // empty list is passed as is.
            LoopSV.SetDatas(vipInfos);
        }
        else
        {
            CommonLogger.Warn("[VIPMainHandle.DisplayVIPList] can't find VIPAttributeData : " + lv);
        }
    }
}
