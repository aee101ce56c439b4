// Stands in for NGUI 3.x's widgets (UIRect, UIWidget, UILabel, UISprite, UITexture, UIPanel, UIButtonColor,
// UIButton, UIScrollView, UITable, UIInput) and NGUITools. They hold their values; nothing is drawn, so
// anchoring, scrolling and table layout do nothing.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public class AnchorPoint
    {
        public Transform target;
        public float relative = 0f;
        public int absolute = 0;
        public AnchorPoint() { }
        public AnchorPoint(float relative) { this.relative = relative; }
        public void Set(float relative, float absolute) { this.relative = relative; this.absolute = (int)Math.Floor(absolute + 0.5f); }
    }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    public abstract float alpha { get; set; }
    public void UpdateAnchors() { }
}

public class UIWidget : UIRect
{
    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth = 0;
    public bool autoResizeBoxCollider = false;

    public Color color { get { return mColor; } set { mColor = value; } }
    public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }
}

public class UILabel : UIWidget
{
    [SerializeField] string mText = "";
    [SerializeField] int mFontSize = 16;

    public string text { get { return mText; } set { mText = value ?? ""; } }

    // Without a font, each character is taken as half the font size wide and each line as one font size high.
    public Vector2 printedSize
    {
        get
        {
            string[] lines = mText.Split('\n');
            int longest = 0;
            foreach (string line in lines) longest = Math.Max(longest, line.Length);
            return new Vector2(longest * mFontSize * 0.5f, lines.Length * mFontSize);
        }
    }
}

public class UISprite : UIWidget { }

public class UITexture : UIWidget
{
    [SerializeField] Texture mTexture;
    [SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);
    public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
    public Rect uvRect { get { return mRect; } set { mRect = value; } }
}

public class UIPanel : UIRect
{
    [SerializeField] float mAlpha = 1f;
    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
}

public class UIButtonColor : MonoBehaviour
{
    public enum State { Normal, Hover, Pressed, Disabled }

    public Color hover, pressed, disabledColor;
    [SerializeField] Color mDefaultColor = Color.white;

    public Color defaultColor { get { return mDefaultColor; } set { mDefaultColor = value; } }
    /// <summary>
    /// NGUI's SetState records the state and fades the target's color toward defaultColor, hover,
    /// pressed or disabledColor. This stub ignores both arguments and neither stores the state nor
    /// changes any color.
    /// </summary>
    public virtual void SetState(State state, bool instant) { } // tints only; nothing is drawn
}

public class UIButton : UIButtonColor
{
    [SerializeField] string mNormalSprite;
    public string normalSprite { get { return mNormalSprite; } set { mNormalSprite = value; } }
}

public class UIScrollView : MonoBehaviour
{
    public void ResetPosition() { }
    public void UpdateScrollbars(bool recalculateBounds) { }
    public void SetDragAmount(float x, float y, bool updateScrollbars) { }
}

public class UITable : MonoBehaviour
{
    public void Reposition() { }
}

public class UIInput : MonoBehaviour
{
    [SerializeField] string mValue = "";
    public string value { get { return mValue; } set { mValue = value ?? ""; } }
}

public static class NGUITools
{
    // Instantiates prefab under parent, at the parent's origin with unit scale.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = UnityEngine.Object.Instantiate(prefab);
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            // NGUITools.AddChild also resets the clone's localRotation to identity. Here the clone
            // keeps the prefab's rotation.
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    // Detaches and destroys every child, so childCount is 0 at once.
    public static void DestroyChildren(this Transform t)
    {
        while (t.childCount != 0)
        {
            Transform child = t.GetChild(0);
            child.parent = null;
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }
}
