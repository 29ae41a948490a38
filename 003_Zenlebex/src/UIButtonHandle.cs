using UnityEngine;

/// <summary>
/// Tab or toggle button drawn by one sprite: SetPress shows the pressed sprite, SetNormal the normal one.
/// </summary>
public class UIButtonHandle : MonoBehaviour
{
    public UISprite ButtonSprite;
    public string NormalSpriteName;
    public string PressedSpriteName;

    public void SetPress()
    {
        ButtonSprite.spriteName = PressedSpriteName;
    }

    public void SetNormal()
    {
        ButtonSprite.spriteName = NormalSpriteName;
    }
}
