/*
 * Polls the server for marquee announcements and plays them one at a time as a two-stage tweened
 * banner. While the queue is empty, Refresh runs every 5 seconds and requests entries newer than
 * the highest mid seen so far. That mid is stored in PlayerPrefs for each member. Parsed entries
 * go into _marquees, and NextMarquee, run every 3 seconds, turns each one into a message text in
 * _cutSceneMsg. ShowMsg opens the panel, and Play runs tween group 1. When group 1 finishes, group
 * 2 runs, and when group 2 finishes, the next message plays or the panel closes.
 */
using UnityEngine;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;

public class MarqueeHandle : MonoBehaviour
{
    public UIPanel Panel;
    public UILabel Label;
    public UIPlayTween CutScenePlayTween;

    /// <summary>
    /// Highest marquee mid known so far. It is sent with each request and saved under
    /// GetMarqueeKey.
    /// </summary>
    private ulong _marqueeMidID;
    private Queue<MarqueeData> _marquees = new Queue<MarqueeData>();
    /// <summary>
    /// Message texts waiting to be shown. They are filled by NextMarquee and drained by Play.
    /// </summary>
    private Queue<string> _cutSceneMsg = new Queue<string>();
    private int _marqueeLength = 16;

    private UITweener[] _cutSceneTweener;
    private bool _isPlayingCutscene;

    private static MarqueeHandle _instance;
    public static MarqueeHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                var panel = UIManager.Instance.GetPanel(UIManager.UIPanelType.Common_Marquee);
                _instance = panel.GetComponent<MarqueeHandle>();
                panel.SetActive(false);
            }

            return _instance;
        }
    }

    public void OnCutsecen1Finished()
    {
        CutScenePlayTween.tweenGroup = 2;
        CutScenePlayTween.Play(true);
    }

    /// <summary>
    /// When no message is left, the tweens are reset and the panel is hidden. The repeating
    /// NextMarquee call is cancelled only when no raw marquee data is waiting either. Otherwise,
    /// the next queued message plays right away.
    /// </summary>
    public void OnCutsecen2Finished()
    {
        if (_cutSceneMsg.Count == 0)
        {
            for (int i = 0; i < _cutSceneTweener.Length; i++)
            {
                _cutSceneTweener[i].ResetToBeginning();
            }

            if (_marquees.Count <= 0)
            {
                CancelInvoke("NextMarquee");
                Label.text = string.Empty;
            }

            _cutSceneMsg.Clear();
            UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Common_Marquee, false);
            _isPlayingCutscene = false;
        }
        else
        {
            Play(_cutSceneMsg.Dequeue());
        }
    }

    /// <summary>
    /// The key combines the configured web address and the member ID, so each server and player
    /// keeps its own last mid.
    /// </summary>
    private string GetMarqueeKey()
    {
        return Zenlebex.Framework.ConfigManager.WebIPAddress + "/MarqueeMID/" + Server.Agent.MemberID;
    }

    void Awake()
    {
        _cutSceneTweener = gameObject.GetComponentsInChildren<UITweener>();

        if (PlayerPrefs.HasKey(GetMarqueeKey()))
        {
            _marqueeMidID = ulong.Parse(PlayerPrefs.GetString(GetMarqueeKey()));
        }

        // A stored value of ulong.MaxValue is turned back into zero before it is used in a
        // request.
        if (_marqueeMidID == ulong.MaxValue)
        {
            _marqueeMidID = 0;
        }

        InvokeRepeating("Refresh", 0, 5);
    }

    void Start()
    {
        // The panel starts hidden unless a cut scene has already been started.
        gameObject.SetActive(_isPlayingCutscene);
    }

    /// <summary>
    /// Reports whether thismid is already in _marquees, and returns the larger of curMaxMid, the
    /// queued mids and thismid. For example, with curMaxMid 10, queued mids 12 and 15, and thismid
    /// 14, it returns false and a max of 15. If thismid is found, the max falls back to curMaxMid.
    /// </summary>
    bool CheckIDExistAndFindMax(ulong curMaxMid, ulong thismid, out ulong maxMid)
    {
        bool existed = false;
        maxMid = curMaxMid;
        foreach (var item in _marquees)
        {
            if (item.Mid > maxMid)
            {
                maxMid = item.Mid;
            }

            if (item.Mid == thismid)
            {
                maxMid = curMaxMid;
                existed = true;
                break;
            }
        }

        if (!existed)
        {
            if (thismid > maxMid)
            {
                maxMid = thismid;
            }
        }

        return existed;
    }

    private void Refresh()
    {

        // Only asks the server when nothing is queued, so entries already waiting are not
        // requested again.
        if (_marquees.Count <= 0)
        {
            Zenlebex.Framework.Singleton<EasyWWW>.Instance.Get("main/?class=marquee&op=request&mid=" + _marqueeMidID, (ok, rs) =>
            {
                if (ok)
                {
                    try
                    {
                        MarqueeData[] list = JsonMapper.ToObject<MarqueeData[]>(rs);
                        if (list.Length > 0)
                        {
                            // Higher Type values come first. Duplicate mids in the response are
                            // then skipped, because each accepted entry is queued before the next
                            // entry is checked.
                            Array.Sort<MarqueeData>(list, (x, y) =>
                            {
                                return y.Type.CompareTo(x.Type);
                            });

                            for (int i = 0; i < list.Length; i++)
                            {
                                if (!CheckIDExistAndFindMax(_marqueeMidID, list[i].Mid, out _marqueeMidID))
                                {
                                    _marquees.Enqueue(list[i]);
                                }
                            }
                            PlayerPrefs.SetString(GetMarqueeKey(), _marqueeMidID.ToString());
                            InvokeRepeating("NextMarquee", 0, 3);
                        }
                    }
                    catch (Exception ex)
                    {
                        Zenlebex.Framework.Logging.CommonLogger.Warn("Failed to parse json format. ex = " + ex.Message + " result = " + rs);
                    }
                }
            });
        }
    }

    private void NextMarquee()
    {
        if (_marquees.Count > 0)
        {
            MarqueeData data = _marquees.Dequeue();
            // Each value is Base64-encoded UTF-8 text, split on commas with empty parts dropped.
            // The parts are the parameters for the message template of that marquee type.
            string[] paramData = ASCIIEncoding.UTF8.GetString(Convert.FromBase64String(data.Value)).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var cutSceneMsg = Zenlebex.Sqs.Common.AttributeDatas.MarqueeAttributeData.GetMarqueeMessage((MarqueeTypes)data.Type, paramData);
            if (!string.IsNullOrEmpty(cutSceneMsg))
            {
                _cutSceneMsg.Enqueue(
                    Zenlebex.Sqs.Common.AttributeDatas.MarqueeAttributeData.GetMarqueeMessage((MarqueeTypes)data.Type, paramData));
            }
            else
            {
                Zenlebex.Framework.Logging.CommonLogger.Warn("MarqueeHandle.NextMarquee Msg can't be Null or Empty.");
            }
            // While the panel is active, new messages just wait in the queue. The end-of-tween
            // handler plays them in turn.
            if (!gameObject.activeSelf && _cutSceneMsg.Count > 0)
            {
                ShowMsg();
            }
        }
    }

    private void ShowMsg()
    {
        // The panel is made transparent before it is shown. It stays invisible if playback has to
        // wait for the lottery cut scene, and Play makes it visible again.
        if (Panel.alpha == 1)
        {
            Panel.alpha = 0;
        }
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Common_Marquee, true);
        if (!_isPlayingCutscene)
        {
            _isPlayingCutscene = true;
            if (!LotteryManager.IsPlayingCutscene)
            {
                Play(_cutSceneMsg.Dequeue());
            }
            else
            {
                StartCoroutine(DelayPlayTips());
            }
        }
    }

    void Play(string content)
    {
        if (Panel.alpha == 0)
        {
            Panel.alpha = 1;
        }

        for (int i = 0; i < _cutSceneTweener.Length; i++)
        {
            _cutSceneTweener[i].ResetToBeginning();
        }

        Label.text = content;
        CutScenePlayTween.tweenGroup = 1;
        CutScenePlayTween.Play(true);
    }

    /// <summary>
    /// Checks each frame until the lottery cut scene ends, then plays the next message.
    /// </summary>
    IEnumerator DelayPlayTips()
    {
        while (LotteryManager.IsPlayingCutscene)
        {
            yield return null;
        }
        Play(_cutSceneMsg.Dequeue());


    }

}
