/*
 * Shows the wave announcement in infinite challenge. Open sets the wave text, makes the panel
 * visible and plays tween group 1, and DeleyCutScene plays group 2. Hide rewinds every child tween
 * collected in Awake before hiding the panel.
 */
using UnityEngine;
public class InfiniteChallengePreviewHandle : MonoBehaviour
{
    public UILabel ChallengeWave;
    public UIPlayTween CutScenePlayTween;

    /// <summary>
    /// Collected once in Awake from active children only, since GetComponentsInChildren skips
    /// inactive objects by default.
    /// </summary>
    private UITweener[] _cutSceneTweener;

    private static InfiniteChallengePreviewHandle _instance;

    public static InfiniteChallengePreviewHandle Instance
    {
        get
        {
            if (_instance == null)
			{
				_instance = (InfiniteChallengePreviewHandle)FindObjectOfType(typeof(InfiniteChallengePreviewHandle));
			}
			return _instance;
        }
    }

    public void OpenInfiniteChallengePreviewUI(int wave)
    {
        // Uses the same localized format string 3303 as the top-right challenge title, filled with
        // the wave number.
        ChallengeWave.text = string.Format(UIUtil.GetUILocalizeMsg(3303), wave);
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_ICPreview, true);
        CutScenePlayTween.tweenGroup = 1;
        CutScenePlayTween.Play(true);
    }

    public void HideInfiniteChallengePreviewUI()
    {
        for (int i = 0; i < _cutSceneTweener.Length; i++)
        {
            _cutSceneTweener[i].ResetToBeginning();
        }

        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_ICPreview, false);
    }

    public void DeleyCutScene()
    {
        CutScenePlayTween.tweenGroup = 2;
        CutScenePlayTween.Play(true);
    }

    // Use this for initialization
    void Awake()
    {
        _instance = this;
        _cutSceneTweener = gameObject.GetComponentsInChildren<UITweener>();
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnDestroy()
    {
    }
}
