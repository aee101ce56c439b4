/*
 * Holds UI and startup data: a button state, action and image URLs, a start deep link and tutorial
 * entries. All start as false, empty strings or an empty list rather than null.
 */
using System.Collections.Generic;
using NordaVel.Helpers;

// Holds the game stuff data
namespace NordaVel.Structs
{
    public class GameStuffData
    {
        public bool buttonState;
        public string actionBtnUrl;
        public string imageUrl;
        public string appStartDeepLink;
        public List<TutorialData> tutorialData;

        public GameStuffData()
        {
            tutorialData = new List<TutorialData>();
            buttonState = false;
            actionBtnUrl = string.Empty;
            imageUrl = string.Empty;
            appStartDeepLink = string.Empty;
        }
    }
}
