/*
 * Drives the PvP reward screen: a mission list with two tabs and a claim-all button. Opening it
 * fetches missions from the server and then refreshes, and each MissionSystem update event
 * refreshes it again. A refresh replays the click on the current tab. That reloads the looping
 * list from the tab's missions and sets which tab button looks pressed. It then colours the
 * claim-all button by whether a competition reward can be claimed. Start subscribes the event and
 * button handlers, and OnDestroy removes the same ones.
 */
using UnityEngine;
using System.Collections;
using Zenlebex.Sqs.Common;
using Zenlebex.Framework.Logging;

public class PVPRewardHandle: MonoBehaviour
{
    public UILabel PanelTitle;
    public UIButtonHandle RepeatedCompetition;
    public UILabel RepeatedCompetitionTitle;
    public UIButtonHandle Competition;
    public UILabel CompetitionTitle;
    public UISprite RecieveAll;
    public UILabel RecieveAllTitle;
    public GameObject CloseButton;
    public UILabel CloseTitle;
    public UIPanel ScrollViewPanel;
    public UILoopScrollView LoopSV;
    public string RedBtnSpriteName;
    public string GreyBtnSpriteName;

    /// <summary>
    /// The tab GameObject whose missions are listed; set to the repeated-competition tab in Awake,
    /// updated by each tab click and read by RefreshList.
    /// </summary>
    private GameObject _currentTab;

    private static PVPRewardHandle _instance;
    public static PVPRewardHandle Instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType(typeof(PVPRewardHandle)) as PVPRewardHandle;
            return _instance;
        }
    }
    public void OpenPVPRewardUI()
    {
        MissionSystem.GetMissionFromServer(() =>
        {
            RefreshList();
        });
    }
    #region MONO

    // Awake is called just once in beginning.
    void Awake()
    {
        _instance = this;

        _currentTab = RepeatedCompetition.gameObject;
    }

    // Use this for initialization
    void Start()
    {
        MissionSystem.MissionSystemUpdateDelegate += OnMissionUpdate;

        UIEventListener.Get(RepeatedCompetition.gameObject).onClick += RepeatedCompetitionOnClick;
        UIEventListener.Get(Competition.gameObject).onClick += CompetitionOnClick;
        UIEventListener.Get(RecieveAll.gameObject).onClick += RecieveAllOnClick;
        UIEventListener.Get(CloseButton).onClick += CloseButtonOnClick;
        ScrollViewPanel.depth = 74;
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnDestroy()
    {
        MissionSystem.MissionSystemUpdateDelegate -= OnMissionUpdate;

        UIEventListener.Get(RepeatedCompetition.gameObject).onClick -= RepeatedCompetitionOnClick;
        UIEventListener.Get(Competition.gameObject).onClick -= CompetitionOnClick;
        UIEventListener.Get(RecieveAll.gameObject).onClick -= RecieveAllOnClick;
        UIEventListener.Get(CloseButton).onClick -= CloseButtonOnClick;
    }

    #endregion //MONO

    private void OnMissionUpdate()
    {
        RefreshList();
    }

    private void RepeatedCompetitionOnClick(GameObject go)
    {
        _currentTab = go;
        // The mission list is copied into a new ArrayList, which is the form SetDatas takes.
        LoopSV.SetDatas(new ArrayList(MissionSystem.GetMissions(MissionType.RepeatedCompetition)));
        RepeatedCompetition.SetPress();
        Competition.SetNormal();
    }
    private void CompetitionOnClick(GameObject go)
    {
        _currentTab = go;
        LoopSV.SetDatas(new ArrayList(MissionSystem.GetMissions(MissionType.Competition)));
        RepeatedCompetition.SetNormal();
        Competition.SetPress();
    }

    private void RecieveAllOnClick(GameObject go)
    {
        // The sprite name works as the enabled flag: only the red sprite set by RefreshList lets
        // the claim go through. The callback only writes a debug log, and nothing here refreshes
        // the list directly.
        if (RecieveAll.spriteName == RedBtnSpriteName)
        {
            MissionSystem.GetAllReward(() =>{
                CommonLogger.Debug("[MissionHandle.RecieveAllOnClick] Callback");
            });

        }
    }
    private void CloseButtonOnClick(GameObject go)
    {
        UIManager.Instance.CloseCurrentUI();
    } 

    private void RefreshList()
    {
        // Any current tab other than the repeated-competition one is treated as the competition
        // tab.
        if (_currentTab == RepeatedCompetition.gameObject)
            RepeatedCompetitionOnClick(RepeatedCompetition.gameObject);
        else
            CompetitionOnClick(Competition.gameObject);
        
        // Red marks a claimable reward and grey marks none, which RecieveAllOnClick relies on.
        if (MissionSystem.CanGetCompetitionReward)
        {
            RecieveAll.spriteName = RedBtnSpriteName;
        }
        else
        {
            RecieveAll.spriteName = GreyBtnSpriteName;
        }
    }
}
