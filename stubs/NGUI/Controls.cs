// Replacement for NGUI: the controls (UIToggle, UIInput, UIProgressBar, UISlider) and the layout
// and scrolling parts (UIGrid, UIScrollView, UIDragScrollView, SpringPanel). Values are kept as
// plain state; change lists run when a value changes; scrolling moves the panel's transform and
// shifts its clip offset the other way, over frames driven by the engine's Time.deltaTime.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A check box; toggles sharing a non-zero group are exclusive.</summary>
public class UIToggle : MonoBehaviour
{
    private static readonly List<UIToggle> active = new List<UIToggle>();

    public int group;
    public bool startsActive;
    /// <summary>Shown (alpha 1) while the toggle is on, hidden while off.</summary>
    public UIWidget activeSprite;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    private bool mIsActive;
    private bool mHasState;

    /// <summary>On or off; startsActive until first set.</summary>
    public bool value
    {
        get { return mHasState ? mIsActive : startsActive; }
        set { Set(value); }
    }

    private void Set(bool state)
    {
        if (mHasState && mIsActive == state) return;
        bool changed = value != state;
        mIsActive = state;
        mHasState = true;
        if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
        if (state && group != 0)
        {
            foreach (UIToggle t in active.ToArray())
                if (t != null && t != this && t.group == group && t.value) t.Set(false);
        }
        if (changed) EventDelegate.Execute(onChange);
    }

    protected virtual void Start() { if (activeSprite != null) activeSprite.alpha = value ? 1f : 0f; }
    protected virtual void OnEnable() { if (!active.Contains(this)) active.Add(this); }
    protected virtual void OnDisable() { active.Remove(this); }

    /// <summary>A click flips the toggle; in a group, a click on the one that is on keeps it on.</summary>
    protected virtual void OnClick()
    {
        if (!enabled) return;
        if (group != 0 && value) return;
        value = !value;
    }
}

/// <summary>A text input field; its label shows the value.</summary>
public class UIInput : MonoBehaviour
{
    public UILabel label;
    [SerializeField] protected string mValue = "";

    public string value
    {
        get { return mValue; }
        set
        {
            value = value ?? "";
            if (mValue == value) return;
            mValue = value;
            if (label != null) label.text = value;
        }
    }
}

/// <summary>A bar filled to a value from 0 to 1.</summary>
public class UIProgressBar : MonoBehaviour
{
    [SerializeField] protected UIWidget mFG;
    [SerializeField] protected UIWidget mBG;
    [SerializeField] protected float mValue = 1f;

    public UIWidget foregroundWidget { get { return mFG; } set { mFG = value; } }
    public UIWidget backgroundWidget { get { return mBG; } set { mBG = value; } }

    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v == mValue) return;
            mValue = v;
            ForceUpdate();
        }
    }

    /// <summary>Alpha of the bar's widgets.</summary>
    public float alpha
    {
        get { return mFG != null ? mFG.alpha : mBG != null ? mBG.alpha : 1f; }
        set
        {
            if (mFG != null) mFG.alpha = value;
            if (mBG != null) mBG.alpha = value;
        }
    }

    /// <summary>Shows the value on the foreground sprite as its filled part.</summary>
    public void ForceUpdate()
    {
        UISprite s = mFG as UISprite;
        if (s != null) s.fillAmount = mValue;
    }

    protected virtual void Start() { ForceUpdate(); }
}

/// <summary>A progress bar the player can set.</summary>
public class UISlider : UIProgressBar
{
}

/// <summary>Lays its children out in cells, row by row (or column by column).</summary>
public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }
    public enum Sorting { None, Alphabetic }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    /// <summary>Cells per row (or column); 0 puts all in one line.</summary>
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;
    /// <summary>Set to reposition on the grid's next Update.</summary>
    public bool repositionNow;

    protected virtual void Start() { Reposition(); }

    protected virtual void Update()
    {
        if (!repositionNow) return;
        repositionNow = false;
        Reposition();
    }

    /// <summary>Places the children (by index, or by name when sorted) at their cells.</summary>
    public void Reposition()
    {
        List<Transform> children = new List<Transform>();
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            if (!hideInactive || t.gameObject.activeSelf) children.Add(t);
        }
        if (sorting == Sorting.Alphabetic)
        {
            Transform[] arr = children.ToArray();
            string[] keys = children.ConvertAll(t => t.name).ToArray();
            Array.Sort(keys, arr, StringComparer.Ordinal);
            children = new List<Transform>(arr);
        }
        for (int i = 0; i < children.Count; ++i)
        {
            int line = maxPerLine > 0 ? i / maxPerLine : 0;
            int cell = maxPerLine > 0 ? i % maxPerLine : i;
            float x = arrangement == Arrangement.Horizontal ? cell : line;
            float y = arrangement == Arrangement.Horizontal ? line : cell;
            Transform t = children[i];
            t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, t.localPosition.z);
        }
    }
}

/// <summary>A clipped panel whose content is dragged within it.</summary>
public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

    public Movement movement = Movement.Horizontal;
    /// <summary>Springs the content back inside the panel when a drag ends.</summary>
    public bool restrictWithinPanel = true;

    [NonSerialized] private UIPanel mPanel;

    public UIPanel panel
    {
        get
        {
            if (mPanel == null) mPanel = GetComponent<UIPanel>();
            return mPanel;
        }
    }

    /// <summary>Bounds of the content, in the panel's space.</summary>
    public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

    /// <summary>Moves the content by the offset: the panel moves and its clip region stays put.</summary>
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        UIPanel p = panel;
        if (p != null)
        {
            Vector2 co = p.clipOffset;
            p.clipOffset = new Vector2(co.x - relative.x, co.y - relative.y);
        }
    }

    /// <summary>Brings the content's start (left, top) to the start of the clip region.</summary>
    public void ResetPosition()
    {
        UIPanel p = panel;
        if (p == null || !p.hasClipping) return;
        Bounds b = bounds;
        Vector3[] sides = p.GetSides(transform);
        Vector3 offset = Vector3.zero;
        if (movement != Movement.Vertical) offset.x = sides[0].x - b.min.x;
        if (movement != Movement.Horizontal) offset.y = sides[1].y - b.max.y;
        MoveRelative(offset);
    }

    /// <summary>A press on the content starts (true) or ends (false) a drag.</summary>
    public void Press(bool pressed)
    {
        SpringPanel sp = GetComponent<SpringPanel>();
        if (pressed)
        {
            if (sp != null) sp.enabled = false;
        }
        else if (restrictWithinPanel && panel != null)
        {
            Bounds b = bounds;
            Vector3 offset = panel.CalculateConstrainOffset(b.min, b.max);
            if (offset.sqrMagnitude > 0.0001f) SpringPanel.Begin(gameObject, transform.localPosition + offset, 13f);
        }
    }

    /// <summary>Moves the content by a drag, along the allowed axes.</summary>
    public void Drag(Vector2 delta)
    {
        Vector3 move = new Vector3(delta.x, delta.y, 0f);
        if (movement == Movement.Horizontal) move.y = 0f;
        else if (movement == Movement.Vertical) move.x = 0f;
        MoveRelative(move);
    }
}

/// <summary>Passes presses and drags on its object to a scroll view.</summary>
public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    private UIScrollView Target()
    {
        if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(transform);
        return enabled && gameObject.activeInHierarchy ? scrollView : null;
    }

    protected virtual void OnPress(bool pressed)
    {
        UIScrollView sv = Target();
        if (sv != null) sv.Press(pressed);
    }

    protected virtual void OnDrag(Vector2 delta)
    {
        UIScrollView sv = Target();
        if (sv != null) sv.Drag(delta);
    }
}

/// <summary>Springs a panel toward a target position over frames, keeping its clip region in place.</summary>
public class SpringPanel : MonoBehaviour
{
    public Vector3 target = Vector3.zero;
    /// <summary>How fast it closes in: the remaining distance shrinks by e every 1/strength seconds.</summary>
    public float strength = 10f;

    protected virtual void Update()
    {
        Vector3 before = transform.localPosition;
        Vector3 after = before + (target - before) * (1f - Mathf.Exp(-strength * Time.deltaTime));
        bool done = (after - target).sqrMagnitude < 0.0001f;
        if (done) after = target;
        transform.localPosition = after;
        UIPanel p = GetComponent<UIPanel>();
        if (p != null)
        {
            Vector2 co = p.clipOffset;
            p.clipOffset = new Vector2(co.x - (after.x - before.x), co.y - (after.y - before.y));
        }
        if (done) enabled = false;
    }

    /// <summary>Starts (or redirects) the object's spring toward pos.</summary>
    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.enabled = true;
        return sp;
    }
}
