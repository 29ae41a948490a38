/*
 * A clickable icon slot built on NGUI. It passes pointer events to UIManager.Instance.IconCallBack
 * with its own GameObject: right-button release, hover in and out, drag start and stop, and drop.
 * It draws with three widgets: a background frame, a foreground sprite for the icon image or a
 * lock mark, and a label for a count or level. It also stores which system and slot number it
 * belongs to, which the manager can read back. After content changes, CheckMouseStillOnIcon
 * re-sends a mouse-over if the cursor is already on the icon, and every event handler returns
 * early while the component is disabled.
 */
using UnityEngine;

public class UIIconHandle : MonoBehaviour
{
    public UISprite BackgroundSprite;
    public UISprite FrontgroundSprite;
    public UILabel ContentLabel;

    public UIWidget FrontgroundWidget;
    public UIWidget BackgroundWidget;
    public UIWidget ContentLabelWidget;


    private int _displayType;
    /// <summary>
    /// Stays -1 until SetSlotNo, SetIconSystemData or IconDataCopy assigns a slot.
    /// </summary>
    private int _slotNo = -1;

    private UIManager.UIBelongSystemType _belongSystem;
    private int _attributeID;
    /// <summary>
    /// Set only by StartDrag and cleared only by StopDrag, so OnDrag sends one StartDrag per drag
    /// instead of one per drag frame.
    /// </summary>
    private bool _isDragging;

    void Awake()
    {
        // A new icon shows only its background until a texture or number is set.
        FrontgroundSprite.enabled = false;
        ContentLabel.enabled = false;
    }
    #region UIEvent
    void OnClick()
    {
        // enabled is driven by SetEnable; when false the icon stays visible but reports no events.
        if (!enabled)
            return;

        // Only a right-button release is reported; a left click reaches this handler but sends
        // nothing.
        if (Input.GetMouseButtonUp(1))
        {
            UIManager.Instance.IconCallBack(gameObject, UIManager.UICallBackType.OnClick);
        }
    }
    void OnHover(bool isOver)
    {
        if (!enabled)
            return;

        if (isOver)
        {
            UIManager.Instance.IconCallBack(gameObject, UIManager.UICallBackType.OnMouseOver);
        }
        else
        {
            UIManager.Instance.IconCallBack(gameObject, UIManager.UICallBackType.OnMouseOut);
        }
    }
    void OnPress(bool isPressed)
    {
        if (!enabled)
            return;

        //拖拽过程中松开鼠标

        if (_isDragging)
        {           
            // The drag ends only when the press is over and the left button is no longer held, so
            // releasing another button mid-drag keeps the drag going.
            if (!isPressed && !Input.GetMouseButton(0))
            {
                StopDrag();
            }
        }
    }
    void OnDrag()
    {
        if (!enabled)
            return;


        // Only the left button starts a drag, and the flag check keeps StartDrag from repeating
        // while one is in progress.
        if (!_isDragging && Input.GetMouseButton(0))
        {
            StartDrag();
        }
    }
    void StartDrag()
    {
        UIManager.Instance.IconCallBack(gameObject, UIManager.UICallBackType.StartDrag);

        _isDragging = true;
    }
    void StopDrag()
    {
        UIManager.Instance.IconCallBack(gameObject, UIManager.UICallBackType.StopDrag);

        _isDragging = false;
    }
    void OnDrop()
    {
        if (!enabled)
            return;

        UIManager.Instance.IconCallBack(gameObject, UIManager.UICallBackType.OnDrop);
    }
    #endregion


    #region Icon UIElement Related
    /// <summary>
    /// Types 1 to 3 pick their own frame; 0 and any other value fall to the default frame. The raw
    /// value is stored anyway, and SetIconEmpty and SetIconLocked later switch on it. Example:
    /// SetIconDisplayType(7) shows the default frame and stores 7, so neither method changes the
    /// background afterwards.
    /// </summary>
    public void SetIconDisplayType(int type)
    {
        switch (type)
        {
            case (0):
            default:
                BackgroundSprite.spriteName = "Frame_Icon_BG_DeepGreen";
                break;
            case (1):
                BackgroundSprite.spriteName = "Frame_Icon_BG_Blue";
                break;
            case (2):
                BackgroundSprite.spriteName = "Frame_Icon_BG_Brown";
                break;
            case (3):
                BackgroundSprite.spriteName = "Frame_Icon_BG_DeepBlue";
                break;
        }

        _displayType = type;
    }
    public void SetEnable(bool bEnable)
    {
        enabled = bEnable;
    }
    public bool GetEnalbe()
    {
        return enabled;
    }
    public void SetVisible(bool visible)
    {
        gameObject.SetActive(visible);
    }
    public bool GetVisible()
    {
        return gameObject.activeSelf;
    }
    public void HideText()
    {
        ContentLabel.enabled = false;
    }
    public void SetDepth(int depth)
    {
        BackgroundWidget.depth = depth;
        // Example: SetDepth(10) gives background 10, foreground 11 and label 12, so the icon draws
        // over its frame and the number draws on top.
        FrontgroundWidget.depth = (depth + 1);
        ContentLabelWidget.depth = (depth + 2);
    }

    public void SetIconEmpty()
    {
        // Only types 1 and 2 get their normal frame back, undoing the locked frame SetIconLocked
        // sets for them; for other types the background is left as it is.
        switch (_displayType)
        {
            case (0):
            default:
                break;
            case (1):
                BackgroundSprite.spriteName = "Frame_Icon_BG_Blue";
                break;
            case (2):
                BackgroundSprite.spriteName = "Frame_Icon_BG_Brown";
                break;
        }

        FrontgroundSprite.enabled = false;
        HideText();
        // Clears the value GetID returns.
        _attributeID = 0;

        // If the cursor is over the now empty icon, a fresh mouse-over is sent so hover feedback
        // reflects the cleared content.
        CheckMouseStillOnIcon();
    }
    public void SetIconLocked()
    {
        FrontgroundSprite.spriteName = "Icon_Locked";
        FrontgroundSprite.enabled = true;

        // A locked frame exists only for types 1 and 2; other types keep their current background.
        switch (_displayType)
        {
            case (0):
            default:
                break;
            case (1):
                BackgroundSprite.spriteName = "Frame_Icon_LockedBG_Blue";
                break;
            case (2):
                BackgroundSprite.spriteName = "Frame_Icon_LockedBG_Brown";
                break;
        }
    }

    public void SetIconTexture(string spriteName)
    {
        FrontgroundSprite.spriteName = spriteName;
        FrontgroundSprite.enabled = true;

        CheckMouseStillOnIcon();
    }
    /// <summary>
    /// The atlas is assigned before the name, so the name is looked up in the new atlas.
    /// </summary>
    public void SetIconTexture(UIAtlas aAtlas, string spriteName)
    {
        FrontgroundSprite.atlas = aAtlas;
        FrontgroundSprite.spriteName = spriteName;
        FrontgroundSprite.enabled = true;

        CheckMouseStillOnIcon();
    }

    public UIAtlas GetIconAtlas()
    {
        return FrontgroundSprite.atlas;
    }

    public string GetIconTextureSpriteName()
    {
        return FrontgroundSprite.spriteName;
    }
    public void SetBackgroundTexture(string spriteName)
    {
        BackgroundSprite.spriteName = spriteName;
    }
    public void SetBackgroundTexture(UIAtlas aAtlas, string spriteName)
    {
        BackgroundSprite.atlas = aAtlas;
        BackgroundSprite.spriteName = spriteName;
    }
    public void SetItemNum(int number)
    {
        ContentLabel.text = number.ToString();
        // The count appears only above 1: 5 shows "5", while 0 or 1 updates the text but hides the
        // label.
        if (number <= 1)
        {
            ContentLabel.enabled = false;
        }
        else
        {
            ContentLabel.enabled = true;
        }
    }
    public void SetSkillLevel(int level)
    {
        ContentLabel.text = level.ToString();
        // Unlike SetItemNum, a level is shown for any value, including 0 and 1.
        ContentLabel.enabled = true;
    }

    private void CheckMouseStillOnIcon()
    {
        // UICamera.lastHit is the last raycast hit by NGUI's UI camera; a match with this object
        // means the pointer is still on the icon. OnHover itself does nothing while the icon is
        // disabled.
        if (UICamera.lastHit.collider != null)
        {
            if (UICamera.lastHit.collider.gameObject == gameObject)
            {
                OnHover(true);
            }
        }
    }
    #endregion
    #region Icon System Data Related
    public void SetBelongSystem(UIManager.UIBelongSystemType belongSystem)
    {
        _belongSystem = belongSystem;
    }
    public UIManager.UIBelongSystemType GetBelongSystem()
    {
        return _belongSystem;
    }
    public void SetSlotNo(int slotNo)
    {
        _slotNo = slotNo;
    }
    public int GetSlotNo()
    {
        return _slotNo;
    }
    public void SetIconSystemData(UIManager.UIBelongSystemType belongSystem, int slotNo)
    {
        _belongSystem = belongSystem;
        _slotNo = slotNo;
    }

    #endregion
    public int GetID()
    {
        return _attributeID;
    }
    public float GetIconSideLength()
    {
        // Returns the longer side of the background widget, e.g. 64 for 64x48.
        if (BackgroundWidget.width >= BackgroundWidget.height)
        {
            return BackgroundWidget.width;
        }
        else
        {
            return BackgroundWidget.height;
        }
    }
    public void IconDataCopy(UIIconHandle coIconHandle)
    {
        // Copies the atlas, sprite, owning system and slot from another icon. It does not copy the
        // background, label, display type or ID.
        SetIconTexture(coIconHandle.GetIconAtlas(), coIconHandle.GetIconTextureSpriteName());
        SetBelongSystem(coIconHandle.GetBelongSystem());
        SetSlotNo(coIconHandle.GetSlotNo());

        // Needs a BoxCollider on this object. Disabling it stops this copy from catching NGUI
        // raycasts.
        gameObject.GetComponent<BoxCollider>().enabled = false;
    }
}
