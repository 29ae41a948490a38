/*
 * Shows or hides the guide mask through UIManager in black, with the alpha taken from
 * Transparency. A shared flag records whether a mask is shown so that Reset and Remove can hide
 * it.
 */
using System.Xml;
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Sqs.Common;

public class MaskAction : BaseAction
{
    /// <summary>
    /// Half-transparent black, unless Transparency overrides the alpha.
    /// </summary>
    private Color _maskColor = new Color(0.0f, 0.0f, 0.0f, 0.5f);
    private bool _isEnable;
    
    public MaskAction(BaseEvent ownEvent)
        : base(ownEvent)
    {
        // Empty
    }
    
    private static bool _isMasked = false;

    public override BaseAction FromXml(XmlNode node)
    {
        foreach (XmlAttribute attribute in node.Attributes)
        {
            switch (attribute.Name)
            {
                case "Transparency":
                    // Parsed with the invariant culture so "0.8" reads the same under any locale.
                    // Only the alpha can be configured.
                    _maskColor = new Color(0.0f, 0.0f, 0.0f, float.Parse(attribute.Value, System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case "IsEnable":
                    _isEnable = bool.Parse(attribute.Value);
                    break;
                default:
                    break;
            }
        }

        return base.FromXml(node);
    }

    public override void ProcessAction()
    {
        // Without a UIManager instance nothing happens and the action does not finish.
        if (UIManager.Instance != null)
        {
            UIManager.Instance.SetGuideMaskVisible(_isEnable, _maskColor);
            _isMasked = _isEnable;

            IsFinish = true;
        }
    }

    public override void Reset()
    {
        if (_isMasked && UIManager.Instance != null)
        {
            UIManager.Instance.SetGuideMaskVisible(false, _maskColor);
            _isMasked = false;
        }

        IsFinish = false;
    }

    public override void Remove()
    {
        if (_isMasked && UIManager.Instance != null)
        {
            UIManager.Instance.SetGuideMaskVisible(false, _maskColor);
            _isMasked = false;
        }

        base.Remove();
    }
}
