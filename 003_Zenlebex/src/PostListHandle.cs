using System;
using System.Collections;
using UnityEngine;
using Zenlebex.Sqs.Common.AttributeDatas;

/// <summary>
/// Notice board of the lobby: the posts of the schedule table that are not over yet, one entry
/// each with title, time and explanation.
/// </summary>
public class PostListHandle : MonoBehaviour
{
    public UILoopScrollView LoopSV;
    public GameObject CloseButton;

    private static PostListHandle _instance;
    public static PostListHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = UIManager.Instance.GetPanel(UIManager.UIPanelType.Lobby_Post).GetComponent<PostListHandle>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Opens over the lobby. A dated post shows from PostPreDay days before its start until its
    /// end; repeating posts always show.
    /// </summary>
    public void OpenUI()
    {
        UIManager.Instance.OpenUI(UIManager.SystemUIType.Post, false);
        DateTime now = ClientTimeService.CurrentServerTime;
        ArrayList posts = new ArrayList();
        foreach (ScheduleDataAttributeData data in ScheduleDataAttributeData.Data.Values)
        {
            if (string.IsNullOrEmpty(data.PostTitle))
            {
                continue;
            }
            if (data.ScheduleType == Schedule_Types.Date
                && (now < data.StartDateDateTime.AddDays(-data.PostPreDay) || now > data.EndDateDateTime))
            {
                continue;
            }
            posts.Add(data.PostTitle + "\n" + data.TimeExplain + "\n" + data.PostExplain);
        }
        LoopSV.SetDatas(posts);
    }

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        UIEventListener.Get(CloseButton).onClick += CloseButtonOnClick;
    }

    void OnDestroy()
    {
        UIEventListener.Get(CloseButton).onClick -= CloseButtonOnClick;
    }

    private void CloseButtonOnClick(GameObject go)
    {
        UIManager.Instance.CloseCurrentUI();
    }
}
