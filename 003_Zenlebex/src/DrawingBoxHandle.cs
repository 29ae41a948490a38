using UnityEngine;
using Zenlebex.Sqs.Common;

/// <summary>
/// Treasure box cutscene after a cleared PvE stage: reveals the drawn reward and the boxes left
/// behind, then shows the stage result.
/// </summary>
public class DrawingBoxHandle : MonoBehaviour
{
    /// <summary>
    /// The drawn box, then one per remaining item.
    /// </summary>
    public SimpleIconCardHandle[] BoxIcons = new SimpleIconCardHandle[3];
    public UIPlayTween CutscenePlayTween;
    public GameObject TouchArea;

    private static DrawingBoxHandle _instance;
    public static DrawingBoxHandle Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject panel = UIManager.Instance.GetPanel(UIManager.UIPanelType.InGame_PVEDrawingBox);
                _instance = panel.GetComponent<DrawingBoxHandle>();
                panel.SetActive(false);
            }
            return _instance;
        }
    }

    public void SetData(LootInfoData lootInfo, LootInfoData[] remainItems)
    {
        BoxIcons[0].SetData(lootInfo.TypeID, lootInfo.Type);
        for (int i = 1; i < BoxIcons.Length; i++)
        {
            bool isUsed = i - 1 < remainItems.Length;
            BoxIcons[i].gameObject.SetActive(isUsed);
            if (isUsed)
            {
                BoxIcons[i].SetData(remainItems[i - 1].TypeID, remainItems[i - 1].Type);
            }
        }
    }

    public void PlayCutscene()
    {
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_PVEDrawingBox, true);
        CutscenePlayTween.Play(true);
    }

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        UIEventListener.Get(TouchArea).onClick += TouchAreaOnClick;
    }

    void OnDestroy()
    {
        UIEventListener.Get(TouchArea).onClick -= TouchAreaOnClick;
    }

    /// <summary>
    /// A touch moves on to the stage result.
    /// </summary>
    private void TouchAreaOnClick(GameObject go)
    {
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_PVEDrawingBox, false);
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.InGame_PVEResult, true);
    }
}
