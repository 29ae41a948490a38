using UnityEngine;

/// <summary>
/// Shows the SystemMessage text of its key on the label.
/// </summary>
public class LabelLocalize : MonoBehaviour
{
    public UILabel Label;

    private int _localizeKey;

    public int LocalizeKey
    {
        get { return _localizeKey; }
        set
        {
            _localizeKey = value;
            Label.text = UIUtil.GetUILocalizeMsg((uint)value);
        }
    }
}
