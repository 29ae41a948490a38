/*
 * Shows a world boss banner in one of two modes and acts on it when hidden. OpenWorldBossTipsUI
 * sets the localized text for Ready or BossDead, shows the panel and plays cutscene group 1;
 * DeleyCutScene plays group 2 at once. HideWorldBossTipsUI rewinds the child tweeners and hides
 * the panel. It then either resets the boss timer and ends the world boss over the network, or
 * enables the boss fight, according to the mode stored at open.
 */
using UnityEngine;
using Zenlebex.Sqs.Common;

public class WorldBossTipsHandle : MonoBehaviour
{
    public enum Mode
    {
        Ready,
        BossDead,
    }

    public UILabel Tips;
    public UIPlayTween CutScenePlayTween;
    /// <summary>
    /// Collected once in Awake; GetComponentsInChildren skips children that are inactive at that
    /// moment.
    /// </summary>
    private UITweener[] _cutSceneTweener;
    /// <summary>
    /// Holds Ready until OpenWorldBossTipsUI sets it.
    /// </summary>
    private Mode _mode;
    #region Sigleton
    private static WorldBossTipsHandle _instance;
    public static WorldBossTipsHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(WorldBossTipsHandle)) as WorldBossTipsHandle;
            }

            return _instance;
        }
    }
    #endregion

    #region Function
    public void OpenWorldBossTipsUI(Mode mode)
    {
        _mode = mode;
        if (mode == Mode.Ready)
            Tips.text = UIUtil.GetUILocalizeMsg(3213u);
        else
            Tips.text = UIUtil.GetUILocalizeMsg(3218u);
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_WBTips, true);

        CutScenePlayTween.tweenGroup = 1;
        CutScenePlayTween.Play(true);
    }

    public void HideWorldBossTipsUI()
    {
        // Rewound before hiding so the next open plays from the start.
        for (var i = 0; i < _cutSceneTweener.Length; i++)
            _cutSceneTweener[i].ResetToBeginning();

        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_WBTips, false);
        if (_mode == Mode.BossDead)
        {
            // When the timer is null its calls are skipped, but EndWorldBoss still runs.
            if (StageManager.Instance.WorldBossTimer != null)
            {
                StageManager.Instance.WorldBossTimer.Destroy();
                StageManager.Instance.WorldBossTimer.ResetTimer();
            }
            GameNetwork.EndWorldBoss();
        }
        else if (_mode == Mode.Ready)
            StageManager.Instance.EnableWorldBoss();
    }

    public void DeleyCutScene()
    {
        CutScenePlayTween.tweenGroup = 2;
        CutScenePlayTween.Play(true);
    }
    #endregion

    #region MonoBehavior
    void Awake()
    {
        _instance = this;
        _cutSceneTweener = gameObject.GetComponentsInChildren<UITweener>();
    }

    void Start()
    {

    }

    void Update()
    {

    }

    void OnDestroy()
    {

    }
    #endregion
}
