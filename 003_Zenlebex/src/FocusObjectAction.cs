/*
 * Highlights a scene object for a guide step and places guide UI around it: a hint circle, a
 * clickable button area and an arrow. Each is positioned by projecting the object onto the screen
 * and converting to UI units. FromXml reads which parts to show and their sizes and offsets.
 * ProcessAction applies them through UIManager and finishes in the same call. Reset and Remove
 * hide everything when the shared focus flag says something is shown.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Sqs.Common;

public class FocusObjectAction : BaseAction
{

    private string _objectName;
    private bool _isOn;
    private bool _isFocus;
    private bool _hasArrow;
    /// <summary>
    /// Shares the anchor enum with FocusUIAction, but here it only selects a fixed shift of the
    /// arrow.
    /// </summary>
    private FocusUIAction.AnchorPoint _anchorPoint;
    private float _angle;
    /// <summary>
    /// Taken from the x and y of the Size attribute. Its z is ignored.
    /// </summary>
    private float _sizeWidth;
    private float _sizeHeight;
    /// <summary>
    /// Added only to the circle and button positions, never to the arrow.
    /// </summary>
    private Vector3 _offset;
    private bool _hasHint;
    private string _hintSprite;
    private bool _hasButton;

    public FocusObjectAction(BaseEvent ownEvent)
        : base(ownEvent)
    {
        // Empty
    }
    
    /// <summary>
    /// Static, so it records whether any FocusObjectAction left a focus on. Reset or Remove on any
    /// instance hides the shared guide markers but unfocuses only its own ObjectName.
    /// </summary>
    private static bool _isFocused = false;

    public override BaseAction FromXml(XmlNode node)
    {
        foreach (XmlAttribute attribute in node.Attributes)
        {
            switch (attribute.Name)
            {
                case "ObjectName":
                    _objectName = attribute.Value;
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
                    _anchorPoint = (FocusUIAction.AnchorPoint)Enum.Parse(typeof(FocusUIAction.AnchorPoint), attribute.Value);
                    break;
                case "ArrowRotation":
                    _angle = float.Parse(attribute.Value);
                    break;
                case "Size":
                    Vector3 vector = Zenlebex.Sqs.Common.CommonUtility.ParseStringToVector3(attribute.Value);
                    _sizeWidth = vector.x;
                    _sizeHeight = vector.y;
                    break;
                case "Offset":
                    _offset = Zenlebex.Sqs.Common.CommonUtility.ParseStringToVector3(attribute.Value);
                    break;
                case "HasHint":
                    _hasHint = bool.Parse(attribute.Value);
                    break;
                case "HintSprite":
                    _hintSprite = attribute.Value;
                    break;
                case "CanClick":
                    _hasButton = bool.Parse(attribute.Value);
                    break;
                default:
                    break;
            }
        }

        return base.FromXml(node);
    }

    public override void ProcessAction()
    {
        // Focus is applied before the markers are placed, and it is switched back off at the end
        // when IsFocus is false.
        UIManager.Instance.SetGameObjectFocused(_isOn, _objectName);

        _isFocused = _isOn;

        if (!_isOn)
        {
            UIManager.Instance.SetGuideArrowVisible(false);
            UIManager.Instance.SetGuideCircleVisible(false);
            UIManager.Instance.SetGuideButtonActive(false);
        }
        else
        {
            GameObject targetObject = GameObject.Find(_objectName);

            Vector3 _objectPositionOnScreen = Camera.main.WorldToScreenPoint(targetObject.transform.position);
            // Moves the origin from the screen's bottom-left corner to its centre, then divides by
            // the UI scale. For example, on 1920x1080 with ratio 2, a point at (1200, 700) becomes
            // (240, 160) and then (120, 80). Screen.width / 2 is integer division, so odd sizes
            // round down.
            _objectPositionOnScreen.x = _objectPositionOnScreen.x - Screen.width / 2;
            _objectPositionOnScreen.y = _objectPositionOnScreen.y - Screen.height / 2;
            _objectPositionOnScreen.x = _objectPositionOnScreen.x / UIManager.Instance.UIScaleRatio;
            _objectPositionOnScreen.y = _objectPositionOnScreen.y / UIManager.Instance.UIScaleRatio;

            if (_hasHint)
            {
                UIManager.Instance.SetGuideCircleStatus(_hintSprite, new Vector3(_objectPositionOnScreen.x + _offset.x, _objectPositionOnScreen.y + _offset.y, 0.0f), new Vector2(_sizeWidth, _sizeHeight));
            }
            else
            {
                UIManager.Instance.SetGuideCircleVisible(false);
            }

            if (_hasButton)
            {
                // The button uses the same centre and size as the hint circle, with an empty
                // sprite name.
                UIManager.Instance.SetGuildeButtonStatus(string.Empty, 0.01f, new Vector3(_objectPositionOnScreen.x + _offset.x, _objectPositionOnScreen.y + _offset.y, 0.0f), new Vector2(_sizeWidth, _sizeHeight));
                UIManager.Instance.SetGuideButtonActive(true);
            }
            else
            {
                UIManager.Instance.SetGuideButtonActive(false);
            }

            if (_hasArrow)
            {
                // The arrow shift comes after the circle and button are placed, so only the arrow
                // moves: 75 units left, up or right, or 25 units down for Botton.
                switch (_anchorPoint)
                {
                    case FocusUIAction.AnchorPoint.Left:
                        _objectPositionOnScreen.x -= 75.0f;
                        break;
                    case FocusUIAction.AnchorPoint.Top:
                        _objectPositionOnScreen.y += 75.0f;
                        break;
                    case FocusUIAction.AnchorPoint.Right:
                        _objectPositionOnScreen.x += 75.0f;
                        break;
                    case FocusUIAction.AnchorPoint.Botton:
                        _objectPositionOnScreen.y -= 25.0f;
                        break;
                    default:
                        break;
                }
                UIManager.Instance.SetGuildeArrowStatus("Pic_Arrow_01",
                    _objectPositionOnScreen,
                    new Vector3(0.0f, 0.0f, _angle));
            }
            else
            {
                UIManager.Instance.SetGuideArrowVisible(false);
            }
        }
        
        // With IsFocus false the highlight is removed, but the circle, button and arrow stay as
        // set above.
        if (!_isFocus)
        {
            UIManager.Instance.SetGameObjectFocused(false, _objectName);
        }
        
        IsFinish = true;
    }

    public override void Reset()
    {
        // Hides every marker and unfocuses this instance's object, then clears the shared flag so
        // the next Reset does nothing.
        if (_isFocused)
        {
            UIManager.Instance.SetGameObjectFocused(false, _objectName);
            UIManager.Instance.SetGuideArrowVisible(false);
            UIManager.Instance.SetGuideCircleVisible(false);
            UIManager.Instance.SetGuideButtonActive(false);

            _isFocused = false;
        }

        IsFinish = false;
    }

    public override void Remove()
    {
        if (_isFocused)
        {
            UIManager.Instance.SetGameObjectFocused(false, _objectName);
            UIManager.Instance.SetGuideArrowVisible(false);
            UIManager.Instance.SetGuideCircleVisible(false);
            UIManager.Instance.SetGuideButtonActive(false);

            _isFocused = false;
        }

        base.Remove();
    }
}
