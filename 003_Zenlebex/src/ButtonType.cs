/// <summary>
/// Buttons whose clicks EventManager raises; none are raised yet.
/// </summary>
public enum ButtonType
{
}
