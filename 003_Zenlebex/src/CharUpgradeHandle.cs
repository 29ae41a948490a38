/*
 * Runs a character upgrade cutscene on a UI panel. A caller passes the before and after character
 * IDs and the materials to SetData, then calls PlayCutscene, which plays the UIPlayTween from
 * tween group 1. Each time a group finishes, OnPlayTweenFinish starts that group's effects or
 * coroutines and moves to the next group, until the result group is reached or a click asks for a
 * skip. A click after the result plays the close group, which reopens the enhance UI and fires the
 * finish callbacks. Disabling the panel clears the tween callbacks and resets the state flags, so
 * SetData can be called again.
 */
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;
using Zenlebex.Sqs.Common;
using Zenlebex.Sqs.Common.AttributeDatas;
using Zenlebex.Sqs.Common.Class;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharUpgradeHandle : MonoBehaviour
{
    /// <summary>
    /// Describes one material icon to show: its item type and base table ID, both passed on to
    /// SimpleIconCardHandle.SetData.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 1)]
    public struct MaterialInfo
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="attrID">Base table ID</param>
        public MaterialInfo(ItemType type, uint attrID)
        {
            Type = type;
            AttrID = attrID;
        }

        public ItemType Type { get; private set; }

        public uint AttrID { get; private set; }
    }

    /// <summary>
    /// Index n holds the layout for n + 1 materials, so SetMaterials picks a group by count; three
    /// materials select MatGroups[2].
    /// </summary>
    public GameObject[] MatGroups = new GameObject[5];

    public GameObject WhiteLight;

    public UIPlayTween TweenPlayer;

    public UnityEngine.Transform TopLeft;

    public UnityEngine.Transform BottomRight;

    public GameObject CharModel;

    public UILabel Comment;

    /// <summary>
    /// Tween group indices that OnPlayTweenFinish compares against TweenPlayer.tweenGroup. The
    /// close branch there is reached only when the finished group is above
    /// IndexOfCutsceneResultGroup, so IndexOfCloseCutscene has to be greater than it.
    /// </summary>
    public int IndexOfBookShow = 1;

    public int IndexOfCutsceneResultGroup;

    public int IndexOfCloseCutscene;

    public int IndexOfWhiteLight;

    /// <summary>
    /// Delays and durations in seconds, used with WaitForSeconds in the coroutines below.
    /// </summary>
    public float ShowNewChar = 0.7f;

    public float DelayEffectCutsceneTime = 0.7f;

    public float DelayHideCharModel;

    public float CharShowUpTime = 3f;

    public float AnimTimeOutShift = 0.4f;

    public float DelaySpeedLine = 0.2f;

    public float DelayLightGather = 1.1f;

    /// <summary>
    /// Callbacks passed to PlayCutscene pile up here and run once when the close group finishes,
    /// after which the field is cleared.
    /// </summary>
    private Action _onCutsceneFinished;

    /// <summary>
    /// Built in Awake: each material group mapped to its icon handles, inactive children included.
    /// </summary>
    private Dictionary<GameObject, List<SimpleIconCardHandle>> _materialTable = new Dictionary<GameObject, List<SimpleIconCardHandle>>();
    private List<LMOGameSystem.CoroutineMethod> _cutsceneMethods = new List<LMOGameSystem.CoroutineMethod>();

    private int _indexOfMatGroups;

    private AnimationController _animController;

    private uint _beforeChar;

    private uint _afterChar;

    private bool _isPlaying;

    private bool _isSkip;

    private bool _isSetData;

    private UITweener[] _tweener;

    private EffectController _particleController;

    private static CharUpgradeHandle _instance;

    public static CharUpgradeHandle Instance
    {
        get
        {
            // Before Awake has run there is no instance, so the component is taken from the
            // upgrade panel and the panel is hidden.
            if (_instance == null)
            {
                var systemPanel = UIManager.Instance.GetPanel(UIManager.UIPanelType.Lobby_Upgrade);
                _instance = systemPanel.GetComponent<CharUpgradeHandle>();
                systemPanel.SetActive(false);
            }

            return _instance;
        }
    }

    /// <summary>
    /// Only the first call after a reset takes effect; later calls just log a warning until
    /// OnDisable runs InitValue. This call registers OnPlayTweenFinish, so the tween steps only
    /// advance after data is set.
    /// </summary>
    public void SetData(uint beforeCharID, uint afterCharID, MaterialInfo[] materials)
    {
        if (!_isSetData)
        {
            _isSetData = true;
            _isPlaying = true;

            _beforeChar = beforeCharID;
            _afterChar = afterCharID;

            TweenPlayer.onFinished.Add(new EventDelegate(OnPlayTweenFinish));

            this.SetMaterials(materials);
        }
        else
        {
            CommonLogger.Warn("[CharUpgradeHandle.SetData] already set data.");
        }
    }

    public void SetComment(string comment)
    {
        this.Comment.text = comment;
    }

    /// <summary>
    /// Starts at group 1. Without data, the current UI is closed and the callback runs at once, so
    /// the caller still gets its finish signal.
    /// </summary>
    public void PlayCutscene(Action finishCallback = null)
    {
        if (_isSetData)
        {
            if (finishCallback != null)
            {
                _onCutsceneFinished += finishCallback;
            }

            TweenPlayer.tweenGroup = 1;
            TweenPlayer.Play(true);
        }
        else
        {
            CommonLogger.Error("[CharUpgradeHandle.PlayCutscene] must set data before play.");
            UIManager.Instance.CloseCurrentUI();
            if (finishCallback != null)
            {
                finishCallback();
            }
        }
    }

    /// <summary>
    /// Called by the tween each time a group finishes. Almost every branch starts the next group,
    /// so this method is what carries the cutscene forward step by step.
    /// </summary>
    public void OnPlayTweenFinish()
    {
        if (TweenPlayer.tweenGroup == IndexOfCutsceneResultGroup)
        {
            _isPlaying = false;
        }
        else if (TweenPlayer.tweenGroup < IndexOfCutsceneResultGroup)
        {
            // A pending skip and reaching the group just before the result both go to
            // SkipToResult. For example, with a result group of 6, finishing group 5 reveals the
            // result.
            if (!_isSkip && TweenPlayer.tweenGroup != IndexOfCutsceneResultGroup - 1)
            {
                if (TweenPlayer.tweenGroup == IndexOfBookShow)
                {
                    // With a before character, its model appears in Idle, and the next group
                    // starts only after CharShowUpTime. The return keeps the increment below from
                    // also running. With ID 0, the cutscene advances at once.
                    if(_beforeChar != 0)
                    {
                        Instance.StartCoroutine(this.ShowChar(
                        this.CharShowUpTime,
                        () =>
                        {
                            SetCharModel(_beforeChar, MotionIDType.Idle);
                        },
                        () =>
                        {
                            TweenPlayer.tweenGroup++;
                            TweenPlayer.Play(true);
                        }));
                        return;
                    }                    
                }
                else if (TweenPlayer.tweenGroup == 2)
                {
                    StartCoroutine(AnimCoroutine(this.DelaySpeedLine, () =>
                    {
                        EffectManager.Instance.StartUIEffect(this.CharModel, "UI_SpeedLine", LayerMask.NameToLayer("NGUI3"));
                    }));
                }
                else if (TweenPlayer.tweenGroup == 3)
                {
                    StartCoroutine(AnimCoroutine(this.DelayLightGather, () =>
                    {
                        EffectManager.Instance.StartUIEffect(this.CharModel, "UI_LightGather", LayerMask.NameToLayer("NGUI3"));
                    }));
                }
                else if (TweenPlayer.tweenGroup == IndexOfWhiteLight)
                {
                    // The old model is hidden and the change effect played only when the character
                    // actually changes.
                    if (_beforeChar != _afterChar)
                    {
                        Instance.StartCoroutine(this.DelayHideChar(this.DelayHideCharModel, this.ShowNewChar));
                    }

                    EffectManager.Instance.StartUIEffect(this.CharModel, "UI_LightBurst", LayerMask.NameToLayer("NGUI3"));
                }

                TweenPlayer.tweenGroup++;
                TweenPlayer.Play(true);
            }
            else
            {
                this.SkipToResult();
            }
        }
        else if (TweenPlayer.tweenGroup == IndexOfCloseCutscene)
        {
            LobbyUpperFunctionListHandle.Instance.gameObject.SetActive(true);
            
            if (_particleController != null)
            {
                EffectManager.Instance.StopEffect(_particleController);
            }

            UIManager.Instance.OpenUI(UIManager.SystemUIType.CharacterEnhance, false);
            if (this.gameObject.activeSelf)
            {
                this.gameObject.SetActive(false);
            }

            if (_onCutsceneFinished != null)
            {
                _onCutsceneFinished();
                _onCutsceneFinished = null;
            }
        }
    }

    /// <summary>
    /// Registers this as the instance, maps each material group to its icons, and hides all groups.
    /// It also collects every tweener so OnDisable can rewind them.
    /// </summary>
    private void Awake()
    {
        _instance = this;

        for (int i = 0; i < MatGroups.Length; i++)
        {
            // The check skips a group that appears twice in MatGroups, so its icons are only
            // collected once.
            if (!_materialTable.ContainsKey(MatGroups[i]))
            {
                var TotalDataList = MatGroups[i].GetComponentsInChildren<SimpleIconCardHandle>(true);

                if (TotalDataList != null)
                {
                    _materialTable[MatGroups[i]] = new List<SimpleIconCardHandle>(TotalDataList);
                }
            }

            MatGroups[i].SetActive(false);
        }

        _tweener = _instance.GetComponentsInChildren<UITweener>(true);
    }

    private void Start()
    {
        NGUITools.SetLayer(WhiteLight, LayerMask.NameToLayer("NGUI3"));
    }

    /// <summary>
    /// The lobby upper bar stays hidden while this panel is active; OnDisable and the close group
    /// turn it back on.
    /// </summary>
    void OnEnable()
    {
        LobbyUpperFunctionListHandle.Instance.gameObject.SetActive(false);
    }

    void Update()
    {

    }

    /// <summary>
    /// During playback a click only sets a skip flag, and only after the book show group; the skip
    /// takes effect at the next tween finish. Once the result has played, a click closes the
    /// cutscene.
    /// </summary>
    private void OnClick()
    {
        if (_isPlaying)
        {
            if (TweenPlayer.tweenGroup > IndexOfBookShow)
            {
                _isSkip = true;
            }
        }
        else
        {
            PlayCloseCutscene();
        }
    }

    /// <summary>
    /// Clearing onFinished here is why PlayCloseCutscene adds the handler again when the list is
    /// empty.
    /// </summary>
    void OnDisable()
    {
        TweenPlayer.onFinished.Clear();

        this.InitValue();

        for (int i = 0; i < _tweener.Length; i++)
        {
            _tweener[i].ResetToBeginning();   
        }

        LobbyUpperFunctionListHandle.Instance.gameObject.SetActive(true);
    }

    /// <summary>
    /// The materials array must hold between 1 and MatGroups.Length entries; an empty one gives
    /// index -1. Slots past the count keep their earlier data and scale.
    /// </summary>
    private void SetMaterials(MaterialInfo[] materials)
    {
        // Find Group by materials count
        _indexOfMatGroups = materials.Length - 1;
        MatGroups[materials.Length - 1].SetActive(true);

        for (int i = 0; i < _materialTable[MatGroups[materials.Length - 1]].Count; i++)
        {
            // Set material
            if (i < materials.Length)
            {
                _materialTable[MatGroups[materials.Length - 1]][i].SetData(materials[i].AttrID, materials[i].Type);
                _materialTable[MatGroups[materials.Length - 1]][i].transform.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// Hides the old character texture, then after a second delay plays the change effect on the
    /// character layer.
    /// </summary>
    private IEnumerator DelayHideChar(float hideCharTime, float showCharTime)
    {
        yield return new WaitForSeconds(hideCharTime);
        UIManager.Instance.HideCharacterTexture();
        yield return new WaitForSeconds(showCharTime);

        EffectManager.Instance.StartUIEffect(CharModel, "System_Change", LayerMask.NameToLayer("UICharacterTexture"));
    }

    /// <summary>
    /// Runs showChar at once, then afterCharShowUp after the delay; callers use it to hold the next
    /// tween group until the model has been shown.
    /// </summary>
    private IEnumerator ShowChar(float showCharActionTime, Action showChar, Action afterCharShowUp)
    {
        showChar();
        yield return new WaitForSeconds(showCharActionTime);
        afterCharShowUp();
    }

    /// <summary>
    /// Jumps directly to the close group and hides the 3D character texture.
    /// </summary>
    private void PlayCloseCutscene()
    {
        if (TweenPlayer.onFinished.Count == 0)
        {
            TweenPlayer.onFinished.Add(new EventDelegate(this.OnPlayTweenFinish));
        }

        TweenPlayer.tweenGroup = IndexOfCloseCutscene;
        TweenPlayer.Play(true);

        UIManager.Instance.HideCharacterTexture();
    }

    /// <summary>
    /// Hides the material icons and reveals the result. If the character changes to a nonzero ID,
    /// the new model is loaded in Dash. Otherwise Dash replays on the current model. After
    /// CharShowUpTime, the particles start and the result group plays; its finish sets _isPlaying
    /// to false.
    /// </summary>
    private void SkipToResult()
    {
        MatGroups[_indexOfMatGroups].SetActive(false);

        if (_afterChar != 0 && _beforeChar != _afterChar)
        {
            Instance.StartCoroutine(this.ShowChar(
                    this.CharShowUpTime,
                    () =>
                    {
                        UIManager.Instance.HideCharacterTexture();
                        SetCharModel(_afterChar, MotionIDType.Dash, OnSpecialMotionStop);
                    },
                    () =>
                    {
                        _particleController = EffectManager.Instance.StartUIEffect(this.CharModel, "UI_Particle", LayerMask.NameToLayer("NGUI3"));
                        TweenPlayer.tweenGroup = IndexOfCutsceneResultGroup;
                        TweenPlayer.Play(true);
            }));            

        }
        else
        {
            Instance.StartCoroutine(this.ShowChar(
                this.CharShowUpTime,
                () =>
                {
                    this.OnAnimationFinished(_animController, MotionIDType.Dash, OnSpecialMotionStop);
                },
                () =>
                {
                    _particleController = EffectManager.Instance.StartUIEffect(this.CharModel, "UI_Particle", LayerMask.NameToLayer("NGUI3"));
                    TweenPlayer.tweenGroup = IndexOfCutsceneResultGroup;
                    TweenPlayer.Play(true);
                }));
        }
    }

    private void OnSpecialMotionStop()
    {
        if (_animController != null)
        {
            _animController.PlayMotion(MotionIDType.Idle);
        }
    }

    /// <summary>
    /// Builds the 3D texture for the ID and keeps it hidden while the change effect plays. After
    /// DelayEffectCutsceneTime the model is shown. Without a callback it plays the motion; with
    /// one, it plays the motion and returns to Idle once the motion ends. An unknown ID is only
    /// logged.
    /// </summary>
    private void SetCharModel(uint charAttrID, MotionIDType motionType, Action callback = null)
    {
        CharactersAttributeData charData;
        if (BaseData<uint, CharactersAttributeData>.Data.TryGetValue(charAttrID, out charData))
        {
            _animController = UIManager.Instance.Set3DTexture(charData.Model, TopLeft, BottomRight, charData.IconHeight);
            _animController.gameObject.SetActive(false);

            EffectManager.Instance.StartUIEffect(CharModel, "System_Change", LayerMask.NameToLayer("UICharacterTexture"));

            Instance.StartCoroutine(EffectCoroutine(() => 
            {
                _animController.gameObject.SetActive(true);

                if (callback == null)
                {
                    _animController.PlayMotion(motionType);
                }
                else
                {
                    this.OnAnimationFinished(_animController, motionType, OnSpecialMotionStop);
                }
            }));
        }
        else
        {
            CommonLogger.Error("[CharUpgradeHandle.SetCharModel] can't find attribute data on ID : " + charAttrID);
        }

    }

    private IEnumerator EffectCoroutine(Action action)
    {
        yield return new WaitForSeconds(DelayEffectCutsceneTime);
        action();
    }

    /// <summary>
    /// Returns every field set during a run to its start value; OnDisable calls this so the next
    /// SetData is accepted.
    /// </summary>
    private void InitValue()
    {
        _animController = null;
        _particleController = null;
        _indexOfMatGroups = 0;
        _beforeChar = 0;
        _afterChar = 0;
        _isPlaying = false;
        _isSkip = false;
        _isSetData = false;
    }

    /// <summary>
    /// Play character's motion and callback when motion's ended
    /// </summary>
    /// <param name="controller">called Character controller</param>
    /// <param name="type"> type of motion</param>
    /// <param name="callback"> called control interact with animation</param>
    private void OnAnimationFinished(AnimationController controller, MotionIDType type, Action callback)
    {
        // The motion length is read before playing so the callback can wait exactly that long.
        float animationTime = controller.GetMotionLength(type);

        controller.PlayMotion(type);

        StartCoroutine(AnimCoroutine(animationTime, callback));
    }

    /// <summary>
    /// Shared delay helper: waits the given seconds, then runs the callback once.
    /// </summary>
    private IEnumerator AnimCoroutine(float time, Action callback)
    {
        yield return new WaitForSeconds(time);
        callback();
    }
}
