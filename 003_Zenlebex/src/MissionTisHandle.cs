/*
 * Shows a queue of title-and-comment tips, one at a time, as a tween cutscene on a singleton
 * panel. InitTips enqueues each tip and starts playing only when no tip cutscene is running, using
 * a coroutine to wait while LotteryManager's cutscene plays. Play runs tween group 1;
 * OnCutsecen1Finished then picks group 3 when the queue is empty or group 2 when more tips wait,
 * and RecursivePlay takes the next tip. DeInit resets the tweens, empties both queues and hides
 * the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionTisHandle : MonoBehaviour 
{
    public UISprite MissionIcon;
    public UILabel MisstionTilte;
    public UILabel MissionComment;
    public UIPlayTween CutScenePlayTween;

    /// <summary>
    /// Kept in step with _tipComment: every enqueue and dequeue touches both, so the nth title
    /// pairs with the nth comment.
    /// </summary>
    private Queue<string> _tipTitle = new Queue<string>();
    private Queue<string> _tipComment = new Queue<string>();

    private UITweener[] _cutSceneTweener;
    /// <summary>
    /// Set when a tip starts and cleared only by DeInit, so tips queued meanwhile wait for the
    /// group 2 path rather than starting a second play.
    /// </summary>
    private bool _isPlayingCutscene;

    private static MissionTisHandle _instance;
    public static MissionTisHandle Instance
    {
        get 
        {
            // OnLoadUI which has setting MissionTips UIType and OnDestroy UI which has setting MissionTips
            if (_instance == null)
            {
                // Requesting the panel first brings its object into existence before the scene
                // search; Awake also assigns _instance.
                UIManager.Instance.GetPanel(UIManager.UIPanelType.Common_MissionTips);
                _instance = FindObjectOfType(typeof(MissionTisHandle)) as MissionTisHandle;
            }
            return _instance;
        }
    }

    /// <summary>
    /// 發現物件、任務達成、商品購買
    /// </summary>
    public void InitTips(string tipTitle, string tipComment)
    {
        // there are no panel which need mission tip when it is in non-lobby scene th,
        // we are disable it until needed.
        if (!gameObject.activeSelf)
        {
            UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Common_MissionTips, true);
        }
        
        // combine mission and lottery cutscene
        _tipTitle.Enqueue(tipTitle);
        _tipComment.Enqueue(tipComment);

        if (!_isPlayingCutscene)
        {
            if (!LotteryManager.IsPlayingCutscene)
            {
                _isPlayingCutscene = true;
                Play(_tipTitle.Dequeue(), _tipComment.Dequeue());
            }
            else
            {
                // Several calls during a lottery cutscene each start a coroutine; only the first
                // to resume sets the flag and plays, and the rest find it already set.
                StartCoroutine(DelayPlayTips());
            }
        }
    }

    public void OnCutsecen1Finished()
    {
        if (_tipTitle.Count == 0)
        {
            CutScenePlayTween.tweenGroup = 3;
            CutScenePlayTween.Play(isForward: true);
        }
        else
        {
            CutScenePlayTween.tweenGroup = 2;
            CutScenePlayTween.Play(isForward: true);
        }
    }

    public void RecursivePlay()
    {
        // Dequeue throws InvalidOperationException on an empty queue, so this relies on at least
        // one waiting tip.
        Play(_tipTitle.Dequeue(), _tipComment.Dequeue());
    }

    public void DeInit()
    {
        for (int i = 0; i < _cutSceneTweener.Length; ++i)
        {
            _cutSceneTweener[i].ResetToBeginning();
        }
        _tipTitle.Clear();
        _tipComment.Clear();
        _isPlayingCutscene = false;
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Common_MissionTips, false);
    }

	void Awake () 
    {
        _instance = this;
        // Collected once here; Play and DeInit reset these tweeners to their start before each
        // use.
        _cutSceneTweener = gameObject.GetComponentsInChildren<UITweener>();
	}
	
	void Start () {
        
	}
	
	void Update () {
        
	}

    private void Play(string tipTitle, string tipComment)
    {
        for (int i = 0; i < _cutSceneTweener.Length; ++i)
        {
            _cutSceneTweener[i].ResetToBeginning();
        }
        MisstionTilte.text = tipTitle;
        MissionComment.text = tipComment;
        CutScenePlayTween.tweenGroup = 1;
        CutScenePlayTween.Play(isForward: true);
    }

    IEnumerator DelayPlayTips()
    {
        while (LotteryManager.IsPlayingCutscene)
        {
            yield return null;
        }

        if (!_isPlayingCutscene)
        {
            _isPlayingCutscene = true;
            Play(_tipTitle.Dequeue(), _tipComment.Dequeue());
        }
    }
}
