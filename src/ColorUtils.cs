/*
 * Sets the colors of NGUI sprites, buttons and labels through pairs of overloads. The GameObject
 * form looks up the component and silently does nothing when it is absent. The component form
 * writes the colors directly and needs a non-null argument.
 */
using UnityEngine;


public sealed class ColorUtils
{
    public static void resetDefaultSpriteColor(GameObject go, Color color)
    {
        UISprite sprite = go.GetComponent<UISprite>();
        if (sprite != null)
        {
            resetDefaultSpriteColor(sprite, color);
        }
    }
    public static void resetDefaultSpriteColor(UISprite sprite, Color color)
    {
        sprite.color = color;

    }

    public static void resetDefaultButtonColor(GameObject go, Color defaultColor)
    {
        UIButton button = go.GetComponent<UIButton>();
        if (button != null)
        {
            resetDefaultButtonColor(button, defaultColor, defaultColor);
        }
    }

    public static void resetDefaultButtonColor(UIButton button, Color defaultColor)
    {
        resetDefaultButtonColor(button, defaultColor, defaultColor);
    }
    /// <summary>
    /// Each shorter UIButton overload passes defaultColor for every color it lacks and forwards to
    /// the five-color form. For example, (button, red, blue) sets default red, hover blue, pressed
    /// red and disabled red.
    /// </summary>
    public static void resetDefaultButtonColor(UIButton button, Color defaultColor, Color hoverColor)
    {
        resetDefaultButtonColor(button, defaultColor, hoverColor, defaultColor);
    }

    public static void resetDefaultButtonColor(UIButton button, Color defaultColor, Color hoverColor, Color pressedColor)
    {
        resetDefaultButtonColor(button, defaultColor, hoverColor, pressedColor, defaultColor);
    }

    public static void resetDefaultButtonColor(UIButton button, Color defaultColor, Color hoverColor, Color pressedColor, Color disabledColor)
    {
        button.defaultColor = defaultColor;
        button.pressed = pressedColor;
        button.hover = hoverColor;
        button.disabledColor = disabledColor;
    }

    public static void resetTextColor(GameObject go, Color defaultColor)
    {
        UILabel label = go.GetComponent<UILabel>();
        if (label != null)
        {
            resetTextColor(label, defaultColor);
        }
    }

    /// <summary>
    /// Assigning a Color replaces the label's whole tint, alpha included.
    /// </summary>
    public static void resetTextColor(UILabel label, Color defaultColor)
    {
        label.color = defaultColor;
    }
}
