/*
 * Exposes the most recently constructed DeckScreen as a static instance and names the deck grid
 * element positions.
 */
using UnityEngine;

public class DeckScreen:MonoBehaviour
{
    public static DeckScreen Instance { get; private set; }
    DeckScreen()
    {
        Instance = this;
    }
    public enum ElementType
    {
        NONE,
        TOP_GRID_ELEMENT,
        MIDDLE_GRID_ELEMENT,
        BOTTOM_GRID_ELEMENT,
        INACTIVE_GRID_ELEMENT
    }
}
