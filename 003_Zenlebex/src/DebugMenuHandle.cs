/// <summary>
/// Opener of the debug menu panel (DebugUIHandle) in debug builds.
/// </summary>
public static class DebugMenuHandle
{
    public static void Open()
    {
        UIManager.Instance.SetPanelVisible(UIManager.UIPanelType.DebugUI, true);
    }
}
