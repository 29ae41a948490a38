/*
 * Shows a newly unlocked character while the NFC scene is active. OnEnable shows the scene
 * objects, records the upper function list's layer, and starts NFC listening, and OnDisable undoes
 * each of these. UnlockedCharacter sends an "/add_char" command to the server and then displays
 * the character. The 3D model appears as a UI texture under a mask that fades in and back out, and
 * Update waits CharSpawnTime of game time before revealing the name, the stars and the model. The
 * model then plays its MODE motion and switches to IDLE when that motion ends.
 */
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Class;
using System;
using UnityEngine;

public class NFCGetNewCardHandle : MonoBehaviour
{
    public Transform Character3DTo2DLeftTop;
    public Transform Character3DTo2DRightButton;
    public UILabel InfoLabel;
    public UILabel NameLabel;
    public UISprite NameBGSprite;
    public TweenAlpha FadeTween;

    public GameObject[] StarGameObject = new GameObject[6];
    public Vector3 ModelOffset = new Vector3(0f, 0f, 0.5f);

    public string EffectName = "System_Change";
    public float CharSpawnTime = 1;
    private float _idleSpEndTime;

    public float MaskFadeInTime = 1;
    public float MaskFadeOutTime = 0.3f;

    private AnimationController _animController;
    private GameObject charShadow;

    private static NFCGetNewCardHandle _instance;
    public static NFCGetNewCardHandle Instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType(typeof(NFCGetNewCardHandle)) as NFCGetNewCardHandle;

            return _instance;
        }
    }

    CharactersAttributeData _charAttributeData;

    /// <summary>
    /// Created once in Awake so that the same delegate can be added before each fade and removed
    /// afterwards.
    /// </summary>
    private EventDelegate _tweenOnFinished;
    /// <summary>
    /// Starting x positions for rows of one to six stars. Each step lowers the start by 18, which
    /// is half the 36-unit spacing, so every row centers on x = 90.
    /// </summary>
    private Vector3[] _starPositionMap = 
    { 
        new Vector3(90, 0, 0),
        new Vector3(72, 0, 0),
        new Vector3(54, 0, 0),
        new Vector3(36, 0, 0),
        new Vector3(18, 0, 0),
        new Vector3(0, 0, 0)
    };
    bool _displaying = false;

    float _timer;
    int _upperFuntionLayer;

    private Transform[] _nfcSceneObjs;

    private int _starPositionXDistance = 36;

    void Awake()
    {
        _instance = this;
        _tweenOnFinished = new EventDelegate(OnFadeInFinished);

        // Every scene object is activated first, which makes them all reachable, and then the
        // descendants are hidden again.
        GameObject nfcSceneRoot = GameObject.Find("NfcSceneRoot");
        _nfcSceneObjs = nfcSceneRoot.GetComponentsInChildren<Transform>(true);
        for (int i = 0, iCount = _nfcSceneObjs.Length; i < iCount; ++i)
        {
            _nfcSceneObjs[i].gameObject.SetActive(true);
        }

        SetNfcSceneVisible(false);

    }

    void OnEnable()
    {
        SetNfcSceneVisible(true);
        _displaying = false;

        GameObject upperFuntionList = UIManager.Instance.GetPanel(UIManager.UIPanelType.Lobby_UpperFunctionList);
        _upperFuntionLayer = upperFuntionList.layer;

        if (!LobbyUIManager.Instance.IsNFCListeningStarted)
            LobbyUIManager.Instance.StartNFCListening();
    }

    // Use this for initialization
    void Start()
    {

    }

    void OnDisable()
    {
        if (charShadow != null)
            charShadow.SetActive(true);

        UIManager.Instance.HideCharacterTexture();

        if (LobbyUIManager.Instance.IsNFCListeningStarted)
            LobbyUIManager.Instance.StopNFCListening();

        SetNfcSceneVisible(false);

        if (FadeTween != null)
        {
            FadeTween.onFinished.Clear();
        }

        GameObject upperFuntionList = UIManager.Instance.GetPanel(UIManager.UIPanelType.Lobby_UpperFunctionList);
        upperFuntionList.layer = _upperFuntionLayer;

    }

    /// <summary>
    /// An empty name hides the background sprite. Any other name gets the localized prefix.
    /// </summary>
    private void SetName(string name)
    {
        if (name == String.Empty)
            NameBGSprite.enabled = false;
        else
        {
            NameBGSprite.enabled = true;
            name = UIUtil.GetUILocalizeMsg(304) + name;
        }

        NameLabel.text = name;
    }

    private void SetInfo(string info)
    {
        InfoLabel.text = info;
    }

    /// <summary>
    /// Places the first number stars at the mapped start plus 36 per star. With number 3, they sit
    /// at 54, 90 and 126. Zero hides all of them without touching the map.
    /// </summary>
    private void SetStarNumber(int number)
    {
        for (int i = 0; i < StarGameObject.Length; ++i)
        {
            if (i < number)
            {
                StarGameObject[i].SetActive(true);
                StarGameObject[i].transform.localPosition = new Vector3(_starPositionMap[number - 1].x + _starPositionXDistance * i, _starPositionMap[number - 1].y, _starPositionMap[number - 1].z);
            }
            else
            {
                StarGameObject[i].SetActive(false);
            }
        }
    }

    public void UnlockedCharacter(uint attributeID)
    {
        Server.Agent.ReqGMCommand("/add_char " + attributeID.ToString());
        DisplayCharacterInfo(attributeID);
    }

    /// <summary>
    /// The previous character's shadow is turned back on before it is replaced. The new model and
    /// its shadow are then hidden, so only the spawn effect shows until Update reveals the model.
    /// </summary>
    void DisplayCharacterInfo(uint attributeID)
    {
        _charAttributeData = Zenlebex.Framework.BaseData<uint, CharactersAttributeData>.Data[attributeID];

        SetName(string.Empty);
        SetInfo(string.Empty);
        SetStarNumber(0);

        if (charShadow != null)
            charShadow.SetActive(true);

        var character3DObj = UIManager.Instance.SetCharacterTexture(attributeID, Character3DTo2DLeftTop, Character3DTo2DRightButton);
        _animController = character3DObj.GetComponent<AnimationController>();

        character3DObj.transform.position += ModelOffset;
        charShadow = character3DObj.GetComponentInChildren<ShadowCreator>().gameObject;
        charShadow.SetActive(false);

        character3DObj.SetActive(false);
        Zenlebex.Framework.Singleton<EffectManager>.Instance.StartUIEffect(character3DObj, EffectName, character3DObj.layer);
        _displaying = true;
        _timer = 0;

        // The mask fades in over MaskFadeInTime. OnFadeInFinished then removes itself, switches to
        // MaskFadeOutTime and plays the tween in reverse.
        FadeTween.AddOnFinished(_tweenOnFinished);
        FadeTween.duration = MaskFadeInTime;
        FadeTween.PlayForward();
    }

    private void SetNfcSceneVisible(bool visible)
    {
        // Starts at one, because the first transform returned is the root itself, and the root
        // stays active.
        if (_nfcSceneObjs != null)
            for (int i = 1; i < _nfcSceneObjs.Length; ++i)
            {
                _nfcSceneObjs[i].gameObject.SetActive(visible);
            }

        SetName(string.Empty);
        SetInfo(UIUtil.GetUILocalizeMsg(303));
        SetStarNumber(0);
    }

    private void OnFadeInFinished()
    {
        FadeTween.RemoveOnFinished(_tweenOnFinished);
        FadeTween.duration = MaskFadeOutTime;
        FadeTween.PlayReverse();
    }


    // Update is called once per frame
    void Update()
    {
        if (_displaying)
        {
            // First phase: game time builds up until CharSpawnTime, and then the name, the stars
            // and the model are revealed. The length of the MODE motion becomes the countdown for
            // the second phase.
            if (_timer < CharSpawnTime)
            {
                _timer += Zenlebex.Sqs.Common.TimeService.GameDeltaTime;
                if (_timer >= CharSpawnTime)
                {
                    SetName(_charAttributeData.Name);
                    SetStarNumber(_charAttributeData.Stars);

                    _animController.gameObject.SetActive(true);
                    _animController.PlayMotion(MotionIDType.MODE);
                    _idleSpEndTime = _animController.GetMotionLength(MotionIDType.MODE);
                }
            }
            else
            {
                _idleSpEndTime -= Zenlebex.Sqs.Common.TimeService.GameDeltaTime;

                // When the MODE motion has run out, the model switches to IDLE and the display
                // state is reset so that Update goes quiet.
                if (_idleSpEndTime <= 0)
                {
                    _animController.PlayMotion(MotionIDType.IDLE);

                    _animController = null;
                    _idleSpEndTime = 0;
                    _timer = 0;
                    _displaying = false;
                }
            }
        }
    }
}
