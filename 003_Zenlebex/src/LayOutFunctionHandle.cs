using UnityEngine;

/// <summary>
/// Title bar of a layout panel: the title label and the SystemMessage index it shows.
/// </summary>
public class LayOutFunctionHandle : MonoBehaviour
{
    public UILabel PanelTitle;

    public int TitleIndex { get; set; }
}
