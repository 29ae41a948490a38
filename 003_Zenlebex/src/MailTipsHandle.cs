/*
 * Shows a popup with gold, gem and heart amounts. It fades the popup in with its tweens and can
 * fade it back out after a delay. The first access to Instance creates the panel through
 * UIManager, finds the component and hides it, and Awake also records itself as the instance.
 * IsPlaying follows whether the object is enabled.
 */
using UnityEngine;
using System.Collections;

public class MailTipsHandle : MonoBehaviour
{
    public UILabel TipsTitleLabel;
    public UILabel GemValueLabel;
    public UILabel GoldValueLabel;
    public UILabel HeartValueLabel;
    public TweenAlpha Cutscene;

    private UITweener[] _cutsceneTweener;

    private static MailTipsHandle _instance;
    public static MailTipsHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                UIManager.Instance.CreatePanel(UIManager.UIPanelType.Lobby_MailTips);
                _instance = FindObjectOfType(typeof(MailTipsHandle)) as MailTipsHandle; _instance.gameObject.SetActive(false);
            }
            return _instance;
        }
    }
    public bool IsPlaying
    {
        get;
        private set;
    }
    /// <summary>
    /// The tweeners on this object are fetched once and then reset on every call. That way, a popup
    /// reopened mid-fade starts from the beginning again. Note that the arguments are given in the
    /// order gold, gem, heart.
    /// </summary>
    public void OpenMailTipsUI(string goldValue, string gemValue, string heartValue)
    {
        if (_cutsceneTweener == null)
        {
            _cutsceneTweener = gameObject.GetComponents<UITweener>();
        }
        for (int i = 0; i < _cutsceneTweener.Length; i++)
        {
            _cutsceneTweener[i].ResetToBeginning();
        }

        GoldValueLabel.text = goldValue;
        GemValueLabel.text = gemValue;
        HeartValueLabel.text = heartValue;
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Lobby_MailTips, true);
        Cutscene.PlayForward();

    }

    public void HideMailTipsUI()
    {
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.Lobby_MailTips, false);
    }

    /// <summary>
    /// Reverses the cut-scene tween two seconds after the call, which fades the popup out.
    /// </summary>
    public void CutSceneDelay()
    {
        StartCoroutine(Delay(2));
    }

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        TipsTitleLabel.text = UIUtil.GetUILocalizeMsg(1129);
    }
    void OnEnable()
    {
        IsPlaying = true;
    }
    void Update()
    {
    }

    void OnDisable()
    {
        IsPlaying = false;
    }

    IEnumerator Delay(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        Cutscene.PlayReverse();
    }


}
