// Stands in for UnityEngine.UI: widgets that hold their values (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        [SerializeField] Material m_Material;
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        /// <summary>
        /// Empty in this stub; Unity fades the rendered alpha over the duration.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Type type;
        public Sprite sprite;
        [SerializeField] Sprite m_OverrideSprite;
        [SerializeField] float m_FillAmount = 1f;
        public Sprite overrideSprite { get { return m_OverrideSprite ?? sprite; } set { m_OverrideSprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public float flexibleWidth { get { return -1f; } }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public int fontSize = 14;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0, 0, 1, 1);
    }

    public class Selectable : MonoBehaviour { public bool interactable = true; }
    public class Button : Selectable { }

    public class Toggle : Selectable
    {
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public ToggleGroup group
        {
            get { return m_Group; }
            set { m_Group?.toggles.Remove(this); m_Group = value; value?.toggles.Add(this); }
        }
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                m_IsOn = value;
                // allowSwitchOff is never read here, so the last toggle on can be turned off; in
                // Unity, with it false, an active group keeps that toggle on.
                if (value && m_Group != null) foreach (var t in m_Group.toggles) if (t != this) t.m_IsOn = false;
            }
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        [SerializeField] internal List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff;
        public void SetAllTogglesOff() { foreach (var t in toggles) t.isOn = false; }
    }

    public class Slider : Selectable
    {
        /// <summary>
        /// Changing these fields does not re-clamp value here; Unity's minValue and maxValue
        /// setters clamp the current value again.
        /// </summary>
        public float minValue, maxValue = 1f;
        public bool wholeNumbers;
        public RectTransform fillRect;
        [SerializeField] float m_Value;
        public float value
        {
            get { return m_Value; }
            set { var v = Mathf.Clamp(value, minValue, maxValue); m_Value = wholeNumbers ? Mathf.Round(v) : v; }
        }
        // Like the slider that Unity's UI menu makes: a Fill child with an Image.
        internal override void Added() { fillRect = (RectTransform)Runtime.NewChild("Fill", gameObject, typeof(Image)).transform; }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] float m_Value;
        public float size = 0.2f;
        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        public Scrollbar horizontalScrollbar, verticalScrollbar;
        public Vector2 velocity;
        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
        }
        [SerializeField] float m_H, m_V;
        /// <summary>
        /// Reads the scrollbar's value when one is set; Unity computes the position from the
        /// content and viewport bounds instead.
        /// </summary>
        public float horizontalNormalizedPosition { get { return horizontalScrollbar != null ? horizontalScrollbar.value : m_H; } set { m_H = value; if (horizontalScrollbar != null) horizontalScrollbar.value = value; } }
        public float verticalNormalizedPosition { get { return verticalScrollbar != null ? verticalScrollbar.value : m_V; } set { m_V = value; if (verticalScrollbar != null) verticalScrollbar.value = value; } }
        // Like the scroll view that Unity's UI menu makes: a Content child and two scrollbars.
        internal override void Added()
        {
            content = (RectTransform)Runtime.NewChild("Content", gameObject).transform;
            horizontalScrollbar = (Scrollbar)Runtime.NewChild("Scrollbar Horizontal", gameObject, typeof(Scrollbar)).GetComponent(typeof(Scrollbar));
            verticalScrollbar = (Scrollbar)Runtime.NewChild("Scrollbar Vertical", gameObject, typeof(Scrollbar)).GetComponent(typeof(Scrollbar));
            verticalScrollbar.value = 1f;
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        public Vector2 cellSize = new Vector2(100, 100), spacing;
        public int constraintCount = 2;
    }

    public class LayoutElement : MonoBehaviour { public float flexibleWidth = -1f, flexibleHeight = -1f; }

    public class GraphicRaycaster : MonoBehaviour { }
}
