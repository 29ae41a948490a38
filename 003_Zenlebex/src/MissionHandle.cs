/*
 * Drives the mission panel. It has four tabs, each with a "new" badge, a looping list of missions,
 * and a button that claims all rewards. Start builds the tab list and a map from tab index to
 * MissionType in the order of TabType, and subscribes OnMissionUpdate to MissionSystem's update
 * delegate. OpenMissionUI asks the server for missions and refreshes through OnMissionUpdate. That
 * method re-applies the current tab, recolors the claim-all button, and turns on the badges. The
 * button's sprite name also decides whether it can be clicked.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zenlebex.Sqs.Common;


public class MissionHandle : MonoBehaviour
{
    public enum TabType
    {
        Daily,
        Weekly,
        Activity,
        Achievement,
    }

    public UIButtonHandle DailyTab;
    public UILabel DailyTitle;
    public GameObject NewDaily;
    public UIButtonHandle WeeklyTab;
    public UILabel WeeklyTitle;
    public GameObject NewWeekly;
    public UIButtonHandle ActivityTab;
    public UILabel ActivityTitle;
    public GameObject NewActivity;
    public UIButtonHandle AchievementTab;
    public UILabel AchievementTitle;
    public GameObject NewAchievement;

    public UISprite RecieveAll;
    public UILabel RecieveAllTitle;

    public UIPanel ScrollViewPanel;
    public UILoopScrollView LoopSV;
    public string GreenBtnSpriteName;
    public string GreyBtnSpriteName;

    /// <summary>
    /// These indices match TabType. Both _tabs and _missionTypeList are filled in that order, so
    /// index i names the same tab in each.
    /// </summary>
    private List<UIButtonHandle> _tabs = new List<UIButtonHandle>();
    private Dictionary<int, MissionType> _missionTypeList = new Dictionary<int, MissionType>();
    private int _currentTabIndex = 0;

    private static MissionHandle _instance;

    public static MissionHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = UIManager.Instance.GetPanel(UIManager.UIPanelType.Lobby_Mission).GetComponent<MissionHandle>();
                _instance.gameObject.SetActive(false);
            }

            return _instance;
        }
    }

    /// <summary>
    /// Passes through to the loop scroll view's flag. When set, the next SetDatas keeps the current
    /// scroll position.
    /// </summary>
    public bool IsLoopSvStay
    {
        get { return LoopSV.IsStayInCurrentView; }
        set
        {
            LoopSV.IsStayInCurrentView = value;
        }
    }

    public bool IsNeedCheckStatus
    {
        get;
        set;
    }


    /// <summary>
    /// The list refresh waits for the server reply. A pending badge check runs right away instead.
    /// </summary>
    public void OpenMissionUI()
    {
        MissionSystem.GetMissionFromServer(() =>
        {
            OnMissionUpdate();
        });
        if (IsNeedCheckStatus)
        {
            OnMissionStatusChange();
        }
    }

    void Awake()
    {
        _instance = this;

    }

    // Use this for initialization
    void Start()
    {
        _tabs.Add(DailyTab);
        _tabs.Add(WeeklyTab);
        _tabs.Add(ActivityTab);
        _tabs.Add(AchievementTab);

        _missionTypeList.Add((int)TabType.Daily, MissionType.Daily);
        _missionTypeList.Add((int)TabType.Weekly, MissionType.Weekly);
        _missionTypeList.Add((int)TabType.Activity, MissionType.Activity);
        _missionTypeList.Add((int)TabType.Achievement, MissionType.Achievement);

        MissionSystem.MissionSystemUpdateDelegate += OnMissionUpdate;

        for (int i = 0; i < _tabs.Count; i++)
        {
            UIEventListener.Get(_tabs[i].gameObject).onClick += TabOnClick;
        }

        UIEventListener.Get(RecieveAll.gameObject).onClick += RecieveAllOnClick;
        ScrollViewPanel.depth = 34;

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnDestroy()
    {
        MissionSystem.MissionSystemUpdateDelegate -= OnMissionUpdate;

        for (int i = 0; i < _tabs.Count; i++)
        {
            UIEventListener.Get(_tabs[i].gameObject).onClick -= TabOnClick;
        }
        UIEventListener.Get(RecieveAll.gameObject).onClick -= RecieveAllOnClick;
    }

    /// <summary>
    /// Only switches badges on, for mission types that MissionSystem reports as new. Badges are
    /// switched off by TabOnClick and by claiming all rewards. The pending-check flag is cleared
    /// either way.
    /// </summary>
    private void OnMissionStatusChange()
    {
        if (!NewDaily.activeSelf && MissionSystem.GetNewState(MissionType.Daily))
        {
            NewDaily.SetActive(true);
        }

        if (!NewWeekly.activeSelf && MissionSystem.GetNewState(MissionType.Weekly))
        {
            NewWeekly.SetActive(true);
        }

        if (!NewActivity.activeSelf && MissionSystem.GetNewState(MissionType.Activity))
        {
            NewActivity.SetActive(true);
        }

        if (!NewAchievement.activeSelf && MissionSystem.GetNewState(MissionType.Achievement))
        {
            NewAchievement.SetActive(true);
        }

        IsNeedCheckStatus = false;
    }


    /// <summary>
    /// Clicking the current tab again is how the list is rebuilt with fresh mission data.
    /// </summary>
    private void OnMissionUpdate()
    {
        TabOnClick(_tabs[_currentTabIndex].gameObject);

        if (MissionSystem.CanGetReward)
        {
            RecieveAll.spriteName = GreenBtnSpriteName;
        }
        else
        {
            RecieveAll.spriteName = GreyBtnSpriteName;
        }

        OnMissionStatusChange();
    }

    private void RecieveAllOnClick(GameObject go)
    {
        // The grey sprite marks the button as disabled, so a click on it does nothing.
        if (RecieveAll.spriteName != GreyBtnSpriteName)
        {
            // Asks the list to keep its scroll position when the missions are next reloaded.
            MissionHandle.Instance.IsLoopSvStay = true;

            // The server calls run one after another, from rewards to equipment to materials and
            // then characters. Each step starts only in the callback of the one before it, and the
            // badges are cleared at the end.
            MissionSystem.GetAllReward(() =>
            {
                ItemManager.GetEquipsFromServer(() =>
                {
                    ItemManager.GetMaterialFromServer(() =>
                    {
                        CharacterManager.GetLocalPlayerCharactersFromServer();

                        NewDaily.SetActive(false);
                        NewWeekly.SetActive(false);
                        NewActivity.SetActive(false);
                        NewAchievement.SetActive(false);
                    });
                });
            });
        }
    }

    /// <summary>
    /// Marks the clicked tab as pressed and every other tab as normal. It then loads, sorts and
    /// shows that tab's missions and clears the tab's badge.
    /// </summary>
    private void TabOnClick(GameObject go)
    {
        for (int i = 0; i < _tabs.Count; i++)
        {
            if (go == _tabs[i].gameObject)
            {
                _tabs[i].SetPress();

                _currentTabIndex = i;
                if (_missionTypeList.ContainsKey(i))
                {
                    List<BaseMission> missions = MissionSystem.GetMissions(_missionTypeList[i]);
                    if (_missionTypeList[i] == MissionType.Achievement)
                    {
                        // The Achievement tab also lists character missions.
                        missions.AddRange(MissionSystem.GetMissions(MissionType.Character));
                    }

                    SortList(missions);

                    LoopSV.SetDatas(new ArrayList(missions));
                    // The stay flag applies to the SetDatas call above and is then cleared. A stay
                    // request therefore affects only one refresh.
                    IsLoopSvStay = false;
                    switch (_missionTypeList[i])
                    {
                        case MissionType.Daily:
                            NewDaily.SetActive(false);
                            break;
                        case MissionType.Weekly:
                            NewWeekly.SetActive(false);
                            break;
                        case MissionType.Activity:
                            NewActivity.SetActive(false);
                            break;
                        case MissionType.Achievement:
                            NewAchievement.SetActive(false);
                            break;
                    }
                }
                else
                {
                    Zenlebex.Framework.Logging.CommonLogger.Debug("[MissionHandle.TabOnClick] can't find mission type : " + i);
                }
            }
            else
            {
                _tabs[i].SetNormal();
            }
        }
    }

    /// <summary>
    /// Unfinished missions come first, then satisfied ones, then lower mission IDs. Take an
    /// unfinished satisfied mission with ID 5, an unfinished unsatisfied mission with ID 2, and a
    /// finished mission with ID 1. They sort in that order: 5, 2, 1.
    /// </summary>
    private void SortList(List<BaseMission> list)
    {
        list.Sort((a, b) =>
        {
            //finish
            int compareValue = a.IsFinish.CompareTo(b.IsFinish);
            if (compareValue != 0)
                return compareValue;
            //satisfied
            compareValue = a.IsSatisfied.CompareTo(b.IsSatisfied);
            if (compareValue != 0)
                return -compareValue;
            //misssion id
            return a.MissionID.CompareTo(b.MissionID);
        });
    }
}
