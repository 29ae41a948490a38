/*
 * Shows a newly obtained character. OpenLotteryNewCharUI fills the title, name, stars and 2D
 * character texture, makes the panel visible and plays tween group 1. A tap while group 1 runs
 * only sets _isSkip, so the closing group 2 starts when group 1 finishes; a tap after that starts
 * group 2 at once. When group 2 finishes, the panel is hidden and the stored callback runs.
 * OnDisable clears the tween listeners and flags and rewinds every child tweener, so the next
 * opening starts from the first frame.
 */
using System;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using UnityEngine;

public class LotteryNewCharHandle : MonoBehaviour
{
    public float CenterPositionXOfStars = 12.6f;
    public UILabel PanelTitle;
    public GameObject TouchArea;
    public GameObject MagicCircle;

    /// <summary>
    /// Passed by ref to UIUtil.SetStarNumber, so that call may replace the array.
    /// </summary>
    public GameObject[] StarGameObject = new GameObject[5];
    public UILabel CharName;
    public UIWidget StarAreaWidget;
    public Vector3 StarCountIconPosition;
    public UILabel StarCountValue;

    public float CameraShift = -0.5f;

    public Transform Character3DTo2DLeftTop;
    public Transform Character3DTo2DRightButton;

    public UIPlayTween playtween;

    private UITweener[] _cutSceneTweener;

    /// <summary>
    /// Starts as an empty action so HideLotteryNewCharUI can invoke it even when no callback was
    /// given.
    /// </summary>
    private Action _playAnimeFinish = () => { };

    private bool _isSetChar;
    private bool _isSkip;
    private bool _isPlaying;
    private bool _isClosing;

    private static LotteryNewCharHandle _instance;
    public static LotteryNewCharHandle Instance
    {
        get
        {
            // The first access fetches the panel from UIManager and leaves it inactive until
            // OpenLotteryNewCharUI shows it.
            if (_instance == null)
            {
                var panel = UIManager.Instance.GetPanel(UIManager.UIPanelType.Lobby_LotteryGetNew);
                _instance = panel.GetComponent<LotteryNewCharHandle>();
                panel.SetActive(false);
            }
            return _instance;
        }
    }

    public void OpenLotteryNewCharUI(CharactersAttributeData attributeData, Action finishCallback)
    {
        _isPlaying    = true;
        // A null callback keeps the one already stored, which after a hide is the empty action.
        if (finishCallback != null)
        {
            _playAnimeFinish = finishCallback;
        }
        PanelTitle.text     = UIUtil.GetUILocalizeMsg(1421);
        CharName.text       = attributeData.Name;
        SetStars(attributeData.Stars);
        SetCharacter3DTo2D(attributeData.UID, attributeData.Element);
        _isSetChar          = true;
        // _isSetChar is already true at this point, so the OnEnable warning stays quiet on this
        // path.
        if (!gameObject.activeSelf)
        {
            UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Lobby_LotteryGetNew, true);
        }
        // The tween group set next decides which branch of OnPlayTweenFinished runs when playback
        // ends.
        playtween.onFinished.Add(new EventDelegate(OnPlayTweenFinished));
        playtween.tweenGroup = 1;
        playtween.Play(true);
    }

    public void HideLotteryNewCharUI()
    {
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Lobby_LotteryGetNew, false);
        if (_playAnimeFinish != null)
        {
            // Cleared before the call, which may open the panel again with a new callback.
            Action finish = _playAnimeFinish;
            _playAnimeFinish = () => { };
            finish();
        }   
    }

    public void OnPlayTweenFinished()
    {
        if (playtween.tweenGroup == 1)
        {
            _isPlaying = false;
            // _isClosing keeps a tap that already started group 2 from starting it a second time.
            if (_isSkip && !_isClosing)
            {
                PlayCutscenePart2();
            }
        }          
        else if (playtween.tweenGroup == 2)
        {
            HideLotteryNewCharUI();
        }
    }

    void Awake()
    {
        _instance = this;
        _cutSceneTweener = gameObject.GetComponentsInChildren<UITweener>(true);
    }

    void OnEnable()
    {
        if (!_isSetChar)
        {
            CommonLogger.Warn("[LotteryNewCharHandle] : Plz set character before open this UI.");
        }
    }

    // Use this for initialization
    void Start ()
	{
	    UIEventListener.Get(TouchArea).onClick += TouchAreaOnClick;
	}
	
	// Update is called once per frame
	void Update ()
	{
        
	}

    void OnDisable()
    {
        // Drops the listener added by OpenLotteryNewCharUI, so it does not stay on playtween for
        // later openings.
        playtween.onFinished.Clear();
        _isSetChar      = false;
        _isSkip         = false;
        _isClosing      = false;
        for (int i = 0; i < _cutSceneTweener.Length; i++)
        {
            _cutSceneTweener[i].ResetToBeginning();
        }
    }

    void OnDestroy()
	{
		UIEventListener.Get(TouchArea).onClick -= TouchAreaOnClick;
	}

	void TouchAreaOnClick(GameObject go)
	{
        if (_isPlaying)
        {
            _isSkip         = true;
        }
	    else if(!_isClosing)
	    {
            PlayCutscenePart2();
	    }
	}

	private void PlayCutscenePart2()
	{
	    // Set before playing so further taps and the group 1 finish handler do not start group 2
	    // again.
	    _isClosing          = true;
        playtween.tweenGroup    = 2;
        playtween.Play(true);
	    UIManager.Instance.HideCharacterTexture();
	}

    private void SetStars(int numbers)
    {
        UIUtil.SetStarNumber(numbers, StarAreaWidget, StarCountIconPosition, StarCountValue, CenterPositionXOfStars, ref StarGameObject);
    }

    private void SetCharacter3DTo2D(uint attributeID, int elementType)
    {
        UIManager.Instance.SetCharacterTexture(attributeID, Character3DTo2DLeftTop, Character3DTo2DRightButton, elementType);
    }
}
