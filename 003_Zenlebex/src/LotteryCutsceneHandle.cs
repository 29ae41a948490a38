using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lottery draw cutscene: shows the drawn eggs on the chosen book and, when its tweens finish, hands
/// over to the lottery result.
/// </summary>
public class LotteryCutsceneHandle : MonoBehaviour
{
    public UISprite BookSprite;
    /// <summary>
    /// Book sprite per LotteryManager.LotteryType, in enum order.
    /// </summary>
    public string[] BookSpriteNames = new string[3];
    public UISprite[] EggSprites = new UISprite[10];
    public UIPlayTween CutscenePlayTween;

    private static LotteryCutsceneHandle _instance;
    public static LotteryCutsceneHandle Instance
    {
        get
        {
            // First access creates the panel hidden; OpenLotteryCutsceneUI shows it.
            if (_instance == null)
            {
                GameObject panel = UIManager.Instance.GetPanel(UIManager.UIPanelType.Lobby_LotteryCutscene);
                _instance = panel.GetComponent<LotteryCutsceneHandle>();
                panel.SetActive(false);
            }
            return _instance;
        }
    }

    /// <summary>
    /// One egg sprite per name; the remaining eggs are hidden.
    /// </summary>
    public void SetEggIcon(List<string> eggSpriteNames)
    {
        for (int i = 0; i < EggSprites.Length; i++)
        {
            bool isUsed = i < eggSpriteNames.Count;
            EggSprites[i].gameObject.SetActive(isUsed);
            if (isUsed)
            {
                EggSprites[i].spriteName = eggSpriteNames[i];
            }
        }
    }

    public void OpenLotteryCutsceneUI(LotteryManager.LotteryType bookType)
    {
        UIManager.Instance.OpenUI(UIManager.SystemUIType.LotteryCutscene, true);
        BookSprite.spriteName = BookSpriteNames[(int)bookType - 1];
        CutscenePlayTween.Play(true);
    }

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        EventDelegate.Add(CutscenePlayTween.onFinished, OnCutsceneFinished);
    }

    private void OnCutsceneFinished()
    {
        LotteryManager.PlayResult();
    }
}
