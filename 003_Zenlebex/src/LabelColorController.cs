using UnityEngine;

/// <summary>
/// The fixed text colours of the UI: green for gains and met needs, reds and pink for losses and
/// shortages, dark yellow for unchanged values.
/// </summary>
public static class LabelColorController
{
    public enum LabelColor
    {
        Green,
        Red,
        DepthRed,
        Pink,
        DepthYellow,
    }

    private static readonly Color32[] _colors =
    {
        new Color32(51, 150, 51, 255),
        new Color32(230, 40, 40, 255),
        new Color32(150, 20, 20, 255),
        new Color32(240, 110, 160, 255),
        new Color32(190, 140, 0, 255),
    };

    public static void SetLabelColor(UILabel label, LabelColor color)
    {
        label.color = _colors[(int)color];
    }
}
