/*
 * Runs the lobby's left button panel. Each click opens one system UI through UIManager and tells
 * that system to open. Three badges mark new missions and changed sell rates in the shopping and
 * gacha malls. Mall handlers are subscribed and both malls initialised in Awake, and every enable
 * asks both malls to check for a sell-rate change. The mission badge is restored from
 * MissionSystem.NewChanged in Start and written back in OnDestroy, so the next lobby instance
 * shows the same state.
 */
using UnityEngine;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;


using Zenlebex.Framework.Logging;
using Zenlebex.Framework;

public class LobbyButtonLeftFuntionListHandle : MonoBehaviour
{
    public GameObject FriendButton;
    public UILabel FriendTitle;

    public GameObject BookButtonGameObject;
    public UILabel BookTitle;

    public GameObject MissionButtonGameObject;
    public GameObject NewMissionTips;
    public UILabel MissionTitle;

    public GameObject PartyButtonGameObject;
    public UILabel PartyTitle;

    public GameObject ShoppingMallButtonGameObject;
    public GameObject NewShoppingItemSellRate;
    public UILabel ShoppingMallTitle;

    public GameObject GachaMallButtonGameObject;
    public GameObject NewGachaItemSellRate;
    public UILabel GachaMallTitle;

    void Awake()
    {
        // Subscribed before Init and before the check in OnEnable, so any change either reports
        // reaches the badges.
        ShoppingMallHandle.Instance.SellRateChangeHandler += OnShoppingMallSellRateChange;
        GachaMallHandle.Instance.SellRateChangeHandler += OnGachaMallSellRateChange;

        ShoppingMallHandle.Instance.Init();
        GachaMallHandle.Instance.Init();
    }

    void OnEnable()
    {
        // Re-checks each time the lobby is shown, not only once.
        ShoppingMallHandle.Instance.CheckSellRateChange();
        GachaMallHandle.Instance.CheckSellRateChange();
    }

    // Use this for initialization
    void Start()
    {
        MissionSystem.NewStateDelegate += OnMissionStatusChange;
        // Starts from the shared flag, which OnDestroy of an earlier instance may have set from
        // its own badge.
        NewMissionTips.SetActive(MissionSystem.NewChanged);

        UIEventListener.Get(FriendButton).onClick += FriendButtonOnClick;
        UIEventListener.Get(BookButtonGameObject).onClick += BookButtonOnClick;
        UIEventListener.Get(MissionButtonGameObject).onClick += MissionButtonOnClick;
        UIEventListener.Get(PartyButtonGameObject).onClick += PartyButtonOnClick;
        UIEventListener.Get(ShoppingMallButtonGameObject).onClick += ShoppingMallButtonOnClick;
        UIEventListener.Get(GachaMallButtonGameObject).onClick += GachaMallButtonOnClick;
    }

    void OnDestroy()
    {
        ShoppingMallHandle.Instance.SellRateChangeHandler -= OnShoppingMallSellRateChange;
        GachaMallHandle.Instance.SellRateChangeHandler -= OnGachaMallSellRateChange;

        MissionSystem.NewStateDelegate -= OnMissionStatusChange;
        // Stores whether the badge is still shown, so a badge cleared by a click stays cleared for
        // the next Start.
        MissionSystem.NewChanged = NewMissionTips.activeSelf;

        UIEventListener.Get(FriendButton).onClick -= FriendButtonOnClick;
        UIEventListener.Get(BookButtonGameObject).onClick -= BookButtonOnClick;
        UIEventListener.Get(MissionButtonGameObject).onClick -= MissionButtonOnClick;
        UIEventListener.Get(PartyButtonGameObject).onClick -= PartyButtonOnClick;
        UIEventListener.Get(ShoppingMallButtonGameObject).onClick -= ShoppingMallButtonOnClick;
        UIEventListener.Get(GachaMallButtonGameObject).onClick -= GachaMallButtonOnClick;
    }
    
    private void FriendButtonOnClick(GameObject gameObject)
    {
        UIManager.Instance.OpenUI(UIManager.SystemUIType.FriendSystem, true);
        FriendSystemHandle.Instance.OpenFriendSystemUI();
    }

    private void BookButtonOnClick(GameObject gameObject)
    {
        // Book and party also set the upper list's system status before opening their UI.
        LobbyUpperFunctionListHandle.Instance.SetSystemStatus(LobbyUpperFunctionListHandle.LobbySystemType.CharacterBook);

        UIManager.Instance.OpenUI(UIManager.SystemUIType.CharacterBook, true);
        CollectionHandle.Instance.OpenCollectionUI();

    }

    void OnMissionStatusChange()
    {
        // Only a new-state report that comes while the badge is off shows it and asks the mission
        // handler to recheck; later reports change nothing until a click hides it.
        if (MissionSystem.NewChanged && !NewMissionTips.activeSelf)
        {
            NewMissionTips.SetActive(true);
            MissionHandle.Instance.IsNeedCheckStatus = true;
        }
    }

    private void MissionButtonOnClick(GameObject gameObject)
    {
        // Opening missions counts as seeing them, so the badge is cleared before the UI opens.
        if (NewMissionTips.activeSelf)
        {
            NewMissionTips.SetActive(false);
        }
        UIManager.Instance.OpenUI(UIManager.SystemUIType.Missions, true);
        MissionHandle.Instance.OpenMissionUI();
    }

    private void PartyButtonOnClick(GameObject gameObject)
    {
        LobbyUpperFunctionListHandle.Instance.SetSystemStatus(LobbyUpperFunctionListHandle.LobbySystemType.TeamEdit);

        UIManager.Instance.OpenUI(UIManager.SystemUIType.TeamEdit, true);
    }

    private void ShoppingMallButtonOnClick(GameObject gameObject)
    {
        // Opening the mall clears its sell-rate badge; the next reported change turns it on again.
        if (NewShoppingItemSellRate.activeSelf)
        {
            NewShoppingItemSellRate.SetActive(false);
        }

        UIManager.Instance.OpenUI(UIManager.SystemUIType.ShoppingMall, true);
        ShoppingMallHandle.Instance.OpenShoppingMallUI();
    }


    private void OnShoppingMallSellRateChange()
    {
        if (!NewShoppingItemSellRate.activeSelf)
        {
            NewShoppingItemSellRate.SetActive(true);
        }
    }

    private void GachaMallButtonOnClick(GameObject gameObject)
    {
        if (NewGachaItemSellRate.activeSelf)
        {
            NewGachaItemSellRate.SetActive(false);
        }

        UIManager.Instance.OpenUI(UIManager.SystemUIType.GachaMall, true);
        GachaMallHandle.Instance.OpenGachaMallUI();
    }

    private void OnGachaMallSellRateChange()
    {
        // Shows the badge only if it is off, so repeated change reports leave it on.
        if (!NewGachaItemSellRate.activeSelf)
        {
            NewGachaItemSellRate.SetActive(true);
        }
    }
}
