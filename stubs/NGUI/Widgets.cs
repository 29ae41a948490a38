// Replacement for NGUI: the drawn elements (UIRect, UIWidget, UILabel, UISprite, UITexture, UIAtlas)
// and the containers (UIPanel, UIRoot, UIViewport). Nothing is drawn: each keeps its state (text,
// sprite, colour, alpha, depth, size, clip region) as plain values that code and the Launcher read.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Base of widgets and panels: something with an alpha and a rectangle.</summary>
public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }

    /// <summary>The rectangle in local space: left, bottom, right, top.</summary>
    protected abstract Vector4 localRect { get; }

    /// <summary>Centres of the left, top, right and bottom edges, in relativeTo's space.</summary>
    public virtual Vector3[] GetSides(Transform relativeTo)
    {
        Vector4 r = localRect;
        float cx = (r.x + r.z) * 0.5f, cy = (r.y + r.w) * 0.5f;
        Vector3[] sides = { new Vector3(r.x, cy), new Vector3(cx, r.w), new Vector3(r.z, cy), new Vector3(cx, r.y) };
        for (int i = 0; i < 4; ++i) sides[i] = NGUIMath.ToSpace(transform, relativeTo, sides[i]);
        return sides;
    }

    /// <summary>Called after the object moved in the hierarchy; nothing is cached from its parents.</summary>
    public virtual void ParentHasChanged() { }
}

/// <summary>A drawn rectangle: colour, depth, size and pivot.</summary>
public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    /// <summary>Keeps a BoxCollider on the object sized to the widget.</summary>
    public bool autoResizeBoxCollider;

    public Color color { get { return mColor; } set { mColor = value; } }
    public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
    public int depth { get { return mDepth; } set { mDepth = value; } }

    public int width
    {
        get { return mWidth; }
        set { SetDimensions(value, mHeight); }
    }

    public int height
    {
        get { return mHeight; }
        set { SetDimensions(mWidth, value); }
    }

    public void SetDimensions(int w, int h)
    {
        mWidth = w < 0 ? 0 : w;
        mHeight = h < 0 ? 0 : h;
        if (autoResizeBoxCollider) ResizeCollider();
    }

    /// <summary>Fraction of the size that lies left of and below the transform's origin.</summary>
    private Vector2 pivotOffset
    {
        get
        {
            int p = (int)mPivot;
            float x = p % 3 == 0 ? 0f : p % 3 == 1 ? 0.5f : 1f;
            float y = p / 3 == 0 ? 1f : p / 3 == 1 ? 0.5f : 0f;
            return new Vector2(x, y);
        }
    }

    /// <summary>Drawn area in local space: left, bottom, right, top.</summary>
    public virtual Vector4 drawingDimensions
    {
        get
        {
            Vector2 po = pivotOffset;
            float x0 = -po.x * mWidth, y0 = -po.y * mHeight;
            return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
        }
    }

    protected override Vector4 localRect { get { return drawingDimensions; } }

    /// <summary>Sizes the object's BoxCollider to the widget's rectangle.</summary>
    public void ResizeCollider()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        if (box == null) return;
        Vector4 r = drawingDimensions;
        box.center = new Vector3((r.x + r.z) * 0.5f, (r.y + r.w) * 0.5f, box.center.z);
        box.size = new Vector3(r.z - r.x, r.w - r.y, box.size.z);
    }
}

/// <summary>A text widget.</summary>
public class UILabel : UIWidget
{
    [SerializeField] protected string mText = "";
    [SerializeField] protected int mFontSize = 16;
    [SerializeField] protected NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
    /// <summary>Whether [colour] and [b] style markup in the text is honoured when drawn.</summary>
    public bool supportEncoding = true;
    /// <summary>Shades the text from gradientTop down to gradientBottom.</summary>
    public bool applyGradient;
    public Color gradientTop = Color.white;
    public Color gradientBottom = Color.white;

    public string text { get { return mText; } set { mText = value ?? ""; } }
    public int fontSize { get { return mFontSize; } set { mFontSize = value; } }
    public NGUIText.Alignment alignment { get { return mAlignment; } set { mAlignment = value; } }
}

/// <summary>A widget showing one sprite of an atlas.</summary>
public class UISprite : UIWidget
{
    [SerializeField] protected UIAtlas mAtlas;
    [SerializeField] protected string mSpriteName = "";
    [SerializeField] protected float mFillAmount = 1f;

    public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
    public string spriteName { get { return mSpriteName; } set { mSpriteName = value ?? ""; } }
    /// <summary>Filled part of the sprite, 0 to 1.</summary>
    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

/// <summary>A widget showing a whole texture.</summary>
public class UITexture : UIWidget
{
    [SerializeField] protected Texture mTexture;
    [SerializeField] protected Rect mRect = new Rect(0f, 0f, 1f, 1f);

    public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
    /// <summary>Part of the texture shown, in texture coordinates.</summary>
    public Rect uvRect { get { return mRect; } set { mRect = value; } }
}

/// <summary>A sprite sheet; sprites are named by UISprite.spriteName (no art is loaded).</summary>
public class UIAtlas : MonoBehaviour
{
}

/// <summary>A group of widgets with a shared alpha, a depth and an optional clip region.</summary>
public class UIPanel : UIRect
{
    /// <summary>Panels that are enabled, in the order they were enabled.</summary>
    public static List<UIPanel> list = new List<UIPanel>();

    [SerializeField] protected float mAlpha = 1f;
    [SerializeField] protected int mDepth;
    /// <summary>Clip region in local space: centre x, centre y, width, height; no clipping when the size is 0.</summary>
    [SerializeField] protected Vector4 mClipRange = Vector4.zero;
    [SerializeField] protected Vector2 mClipOffset = Vector2.zero;
    public bool cullWhileDragging = true;

    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    /// <summary>Shift of the clip region, moved against the panel's own moves when it scrolls.</summary>
    public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }
    public bool hasClipping { get { return mClipRange.z > 0f && mClipRange.w > 0f; } }
    public float width { get { return mClipRange.z; } }
    public float height { get { return mClipRange.w; } }

    /// <summary>The visible area in local space: left, bottom, right, top.</summary>
    protected override Vector4 localRect
    {
        get
        {
            float cx = mClipRange.x + mClipOffset.x, cy = mClipRange.y + mClipOffset.y;
            float hw = mClipRange.z * 0.5f, hh = mClipRange.w * 0.5f;
            return new Vector4(cx - hw, cy - hh, cx + hw, cy + hh);
        }
    }

    /// <summary>
    /// Offset that brings the area [min, max] (local space) inside the clip region, or, when it is
    /// larger than the region, makes it cover the region; zero when it already does or there is no clipping.
    /// </summary>
    public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
    {
        if (!hasClipping) return Vector3.zero;
        Vector4 v = localRect;
        return new Vector3(Constrain(min.x, max.x, v.x, v.z), Constrain(min.y, max.y, v.y, v.w), 0f);
    }

    private static float Constrain(float cmin, float cmax, float vmin, float vmax)
    {
        if (cmax - cmin <= vmax - vmin)
        {
            if (cmin < vmin) return vmin - cmin;
            if (cmax > vmax) return vmax - cmax;
        }
        else
        {
            if (cmin > vmin) return vmin - cmin;
            if (cmax < vmax) return vmax - cmax;
        }
        return 0f;
    }

    protected virtual void OnEnable()
    {
        list.RemoveAll(p => p == null);
        if (!list.Contains(this)) list.Add(this);
    }
    protected virtual void OnDisable() { list.Remove(this); }
    protected virtual void OnDestroy() { list.Remove(this); }
}

/// <summary>Top of a UI hierarchy: the heights its content is laid out for.</summary>
public class UIRoot : MonoBehaviour
{
    public int minimumHeight = 720;
    public int maximumHeight = 1280;
}

/// <summary>Fits a camera's view between two corner transforms (nothing is rendered).</summary>
public class UIViewport : MonoBehaviour
{
    public Camera sourceCamera;
    public Transform topLeft;
    public Transform bottomRight;
}

/// <summary>Reveals its label's text a few characters at a time; headless, the whole text shows at once.</summary>
public class TypewriterEffect : MonoBehaviour
{
}
