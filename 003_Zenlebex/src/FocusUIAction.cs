/*
 * Focuses a UI element for a guide step and places an arrow and a hint circle around it. If the
 * element is not yet in the scene, it waits until the element exists. ProcessAction resolves the
 * element's name and looks it up. If it is missing, it hooks Update into UpdateManager, which
 * retries every 0.2 seconds and calls ProcessAction again once the element appears. Only that
 * completed pass finishes the action. Reset and Remove hide the guide markers if the shared focus
 * flag is set, and always unhook Update.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Sqs.Common;

public class FocusUIAction : BaseAction
{
    /// <summary>
    /// Cast to int to index the four sides returned by GetSides, so the member order must match
    /// that array.
    /// </summary>
    public enum AnchorPoint
    {
        Left,
        Top,
        Right,
        Botton,
    }

    /// <summary>
    /// Seconds between lookups while waiting for the UI element.
    /// </summary>
    private const float _timeRange = 0.2f;

    private string _uiName;
    private bool _isOn;
    private bool _isFocus;
    private bool _hasArrow;
    private AnchorPoint _anchorPoint;
    private float _angle;
    private bool _hasHint;
    private string _hintSprite;

    public FocusUIAction(BaseEvent ownEvent)
        : base(ownEvent)
    {
        // empty
    }

    /// <summary>
    /// Static and shared by every FocusUIAction, so one instance's Reset hides markers shown by
    /// another.
    /// </summary>
    private static bool _isFocused = false;
    /// <summary>
    /// Static retry flag. Update does nothing unless it is set.
    /// </summary>
    private static bool _isUpdateDo;
    private float _timeFlow;
    private string _tempUIName;

    public override BaseAction FromXml(XmlNode node)
    {
        foreach (XmlAttribute attribute in node.Attributes)
        {
            switch (attribute.Name)
            {
                case "UIName":
                    // Backslashes become forward slashes so the path can later be split on '/'.
                    _uiName = attribute.Value.Replace("\\", "/");
                    break;
                case "IsOn":
                    _isOn = bool.Parse(attribute.Value);
                    break;
                case "IsFocus":
                    _isFocus = bool.Parse(attribute.Value);
                    break;
                case "HasArrow":
                    _hasArrow = bool.Parse(attribute.Value);
                    break;
                case "ArrowAnchor":
                    _anchorPoint = (AnchorPoint)Enum.Parse(typeof(AnchorPoint), attribute.Value);
                    break;
                case "ArrowRotation":
                    _angle = float.Parse(attribute.Value);
                    break;
                case "HasHint":
                    _hasHint = bool.Parse(attribute.Value);
                    break;
                case "HintSprite":
                    _hintSprite = attribute.Value;
                    break;
                default:
                    break;
            }
        }

        return base.FromXml(node);
    }

    public override void ProcessAction()
    {
        UIManager.Instance.SetGuideUIFocused(_isOn, _uiName);

        _isFocused = _isOn;

        if (!_isOn)
        {
            UIManager.Instance.SetGuideArrowVisible(false);
            UIManager.Instance.SetGuideCircleVisible(false);
        }
        else
        {
            _tempUIName = _uiName;

            // A path keeps only its last segment under the FocusUI_Panel prefix, so
            // "Main/Shop/Buy" becomes "FocusUI_Panel/Buy".
            if (_tempUIName.Contains(@"/"))
            {
                int anchor = _tempUIName.LastIndexOf(@"/");
                _tempUIName = "FocusUI_Panel" + _tempUIName.Substring(anchor);
            }

            GameObject focusUI = GameObject.Find(_tempUIName);
            if (!focusUI)
            {
                _isUpdateDo = true;
                _timeFlow = _timeRange;
                // Removing before adding keeps a single subscription when ProcessAction runs again
                // while already waiting.
                UpdateManager.Instance.OnUpdateEvent -= Update;
                UpdateManager.Instance.OnUpdateEvent += Update;
                // Returns without setting IsFinish, so the action stays open until the element is
                // found.
                return;
            }

            _isUpdateDo = false;

            if (_hasArrow)
            {
                Vector3 anchorOffset = Vector3.zero;

                UIRect widget = focusUI.GetComponent<UIRect>();
                if (widget != null)
                {
                    // The side position is relative to the element. Adding the element's local
                    // position gives the arrow's place in the parent's space.
                    anchorOffset = widget.GetSides(focusUI.transform)[(int)_anchorPoint];
                }
                else
                {
                    // An object without a UIRect gets a temporary UITexture to compute its sides,
                    // and the texture is destroyed afterwards.
                    UITexture texture = focusUI.AddComponent<UITexture>();
                    anchorOffset = texture.GetSides(focusUI.transform)[(int)_anchorPoint];
                    GameObject.Destroy(texture);
                }

                anchorOffset = new Vector3(anchorOffset.x + focusUI.transform.localPosition.x, anchorOffset.y + focusUI.transform.localPosition.y, 0.0f);
                UIManager.Instance.SetGuildeArrowStatus("Pic_Arrow_01",
                    anchorOffset,
                    new Vector3(0.0f, 0.0f, _angle));
            }
            else
            {
                UIManager.Instance.SetGuideArrowVisible(false);
            }

            if (_hasHint)
            {
                // The circle is sized to the bounds of all widgets under the element and centred
                // on the element's local position.
                float width = NGUIMath.CalculateRelativeWidgetBounds(focusUI.transform).size.x;
                float height = NGUIMath.CalculateRelativeWidgetBounds(focusUI.transform).size.y;
                UIManager.Instance.SetGuideCircleStatus(_hintSprite, focusUI.transform.localPosition, new Vector2(width, height));
            }
            else
            {
                UIManager.Instance.SetGuideCircleVisible(false);
            }

        }

        if (!_isFocus)
        {
            UIManager.Instance.SetGuideUIFocused(false, _uiName);
        }

        IsFinish = true;
    }

    public override void Reset()
    {
        if (_isFocused)
        {
            UIManager.Instance.SetGuideUIFocused(false, _uiName);
            UIManager.Instance.SetGuideArrowVisible(false);
            UIManager.Instance.SetGuideCircleVisible(false);

            _isFocused = false;
        }

        UpdateManager.Instance.OnUpdateEvent -= Update;
        IsFinish = false;
    }

    public override void Remove()
    {
        if (_isFocused)
        {
            UIManager.Instance.SetGuideUIFocused(false, _uiName);
            UIManager.Instance.SetGuideArrowVisible(false);
            UIManager.Instance.SetGuideCircleVisible(false);

            _isFocused = false;
        }

        UpdateManager.Instance.OnUpdateEvent -= Update;
        base.Remove();
    }

    protected override void Update(float delta)
    {
        if (_isUpdateDo)
        {
            _timeFlow -= delta;

            if (_timeFlow <= 0.0f)
            {
                // Focus is reapplied before the lookup and turned off again when the element is
                // still missing.
                UIManager.Instance.SetGuideUIFocused(_isOn, _uiName);
                GameObject focusUI = GameObject.Find(_tempUIName);
                if (!focusUI)
                {
                    _timeFlow = _timeRange;
                    UIManager.Instance.SetGuideUIFocused(false, _uiName);
                    return;
                }

                _isUpdateDo = false;
                _timeFlow = 0.0f;
                UpdateManager.Instance.OnUpdateEvent -= Update;
                // Unhooks, then reruns ProcessAction, which completes the steps skipped earlier
                // and finishes the action.
                ProcessAction();
            }
        }
    }
}
