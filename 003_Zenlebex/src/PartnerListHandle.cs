using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Sqs.Common;

/// <summary>
/// Partner choice before a PvE stage: friends and NPC friends whose help cooldown is over can be
/// taken along; the start button enters the stage with the chosen partner.
/// </summary>
public class PartnerListHandle : MonoBehaviour
{
    /// <summary>
    /// Raised with the new partner, or EmptyData when the partner is dropped.
    /// </summary>
    public static Action<FriendInfoData> OnPartnerChangedCallback = (data) => { };

    public UILoopScrollView LoopSV;
    public GameObject StartButton;
    /// <summary>
    /// Hours before a friend can help again.
    /// </summary>
    public int CDHours = 24;

    public FriendInfoData PartnerData { get; private set; }

    /// <summary>
    /// No partner: FriendID 0.
    /// </summary>
    public FriendInfoData EmptyData
    {
        get { return default(FriendInfoData); }
    }

    public TimeSpan DefaultCDTime
    {
        get { return TimeSpan.FromHours(CDHours); }
    }

    private static PartnerListHandle _instance;
    public static PartnerListHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject panel = UIManager.Instance.GetPanel(UIManager.UIPanelType.Lobby_Partner);
                _instance = panel.GetComponent<PartnerListHandle>();
                panel.SetActive(false);
            }
            return _instance;
        }
    }

    /// <summary>
    /// Fetches the friend list, then lists friends followed by NPC friends; no partner is chosen.
    /// </summary>
    public void OpenPartnerListUI()
    {
        SetPartner(EmptyData);
        FriendManager.GetFriendListFromServer(() =>
        {
            List<FriendInfoData> list = new List<FriendInfoData>(FriendManager.GetFriendsListData());
            list.AddRange(FriendManager.GetNPCFriendsData());
            LoopSV.SetDatas(new ArrayList(list));
        });
    }

    public void SetPartner(FriendInfoData data)
    {
        PartnerData = data;
        OnPartnerChangedCallback(data);
    }

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        UIEventListener.Get(StartButton).onClick += StartButtonOnClick;
    }

    void OnDestroy()
    {
        UIEventListener.Get(StartButton).onClick -= StartButtonOnClick;
    }

    private void StartButtonOnClick(GameObject go)
    {
        PvEManager.EnterGame(PartnerData.FriendID);
    }
}
