/*
 * Handles the lobby's Adventure and Challenge buttons, and hides the lobby's upper UI when this
 * panel is disabled after OpenPanel. Adventure opens the stage select UI and the PvE stage UI.
 * Challenge marks the challenge system on LobbyUpperFunctionListHandle before opening its UI.
 * OpenPanel stops any running button effect and arms _isTriggerHideUI, which OnDisable consumes by
 * calling HideLobbyUpperFuntionListUI. That method tweens out and hides the upper lobby pieces,
 * hides the three lobby character models and clears the flag.
 */
using UnityEngine;

public class LobbyStageFunctionListHandle : MonoBehaviour
{
    public GameObject AdventureButtonGameObject;
    public GameObject ChallengeButtonGameObject;
    private EffectController _adventureButtonEffectController;
    /// <summary>
    /// Set by OpenPanel and cleared by HideLobbyUpperFuntionListUI, so the hiding runs once per
    /// OpenPanel.
    /// </summary>
    private bool _isTriggerHideUI = false;
    private static LobbyStageFunctionListHandle _instance;

    /// <summary>
    /// Same lazy lookup as the center drag handler: Awake stores the instance, and FindObjectOfType
    /// covers access before Awake or after destruction.
    /// </summary>
    public static LobbyStageFunctionListHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof (LobbyStageFunctionListHandle)) as LobbyStageFunctionListHandle;
            }
            return _instance;
        }
    }

    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        UIEventListener.Get(AdventureButtonGameObject).onClick += AdventureButtonOnClick;
        UIEventListener.Get(ChallengeButtonGameObject).onClick += ChallengeButtonOnClick;
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
        // The effect is stopped and its reference dropped, so a later disable does not stop it a
        // second time.
        if (_adventureButtonEffectController != null)
        {
            UIManager.Instance.StopUIEffect(_adventureButtonEffectController);
            _adventureButtonEffectController = null;
        }
        if (_isTriggerHideUI)
        {
            HideLobbyUpperFuntionListUI();
        }
    }

    private void OnDestroy()
    {
        UIEventListener.Get(AdventureButtonGameObject).onClick -= AdventureButtonOnClick;
        UIEventListener.Get(ChallengeButtonGameObject).onClick -= ChallengeButtonOnClick;
    }

    private void AdventureButtonOnClick(GameObject gameObject)
    {
        UIManager.Instance.OpenUI(UIManager.SystemUIType.StageSelect, true);
        PveStageController.OpenPveStageUI(-1);
    }

    private void ChallengeButtonOnClick(GameObject gameObject)
    {
        LobbyUpperFunctionListHandle.Instance.SetSystemStatus(LobbyUpperFunctionListHandle.LobbySystemType.ChallengeStage);
        UIManager.Instance.OpenUI(UIManager.SystemUIType.ChallengeStage, true);
    }

    public void OpenPanel()
    {
        // Unlike OnDisable, this keeps the reference after stopping the effect.
        if (_adventureButtonEffectController != null)
        {
            UIManager.Instance.StopUIEffect(_adventureButtonEffectController);
        }
        _isTriggerHideUI = true;
    }

    private void HideLobbyUpperFuntionListUI()
    {
        LobbyUpperFunctionListHandle.Instance.PlayLeaveLobbyTween();
        LobbyUpperFunctionListHandle.Instance.PlayerInformationGroupGameObject.SetActive(false);
        LobbyUpperFunctionListHandle.Instance.HideVIPButton();
        LobbyUpperFunctionListHandle.Instance.HideNFCButton();
        LobbyUpperFunctionListHandle.Instance.HideCMsdkBtn();
        LobbyUpperFunctionListHandle.Instance.HideCalendarBtn();
        LobbyCenterDragAreaHandle.Instance.SetLobby3DModelVisible(false);
        _isTriggerHideUI = false;
    }
}
