using UnityEngine;

/// <summary>
/// Full-screen guide mask; its colour and scale are set by UIManager.SetGuideMaskVisible.
/// </summary>
public class MaskHandle : MonoBehaviour
{
    public UISprite MaskSprite;

    public Color MaskColor
    {
        get { return MaskSprite.color; }
        set { MaskSprite.color = value; }
    }

    public Vector3 Scale
    {
        get { return MaskSprite.transform.localScale; }
        set { MaskSprite.transform.localScale = value; }
    }
}
