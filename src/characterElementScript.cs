/*
 * One character tile: it shows the character's image, grays the image when lockedState is
 * "locked", and opens the detail popup on click unless locked.
 */
using UnityEngine;
using NordaVel.Game;
using UnityEngine.UI;
using NordaVel.UiScripts.GameScreens;

public class characterElementScript : MonoBehaviour {

    public GameObject characterDetailPanel;
    public Image cardimage;
    public GameObject lockedImg;
    int characterId;
    public string lockedState;

    void OnEnable()
    {

    }

    void OnDisable()
    {

    }

    public void setCharacterData(int charId)
    {
        characterId = charId;
        cardimage.sprite = CharacterUIManager.Instance.GetCharacterImage(characterId);
        // lockedState is read at call time, so it must be assigned before setCharacterData.
        if (lockedState == "locked")
        {
            Material mat = Resources.Load("UiGreyScale") as Material;
            cardimage.material = mat;
        }
        else
        {
            cardimage.material = null;
        }
    }

    public void onCharacterClick()
    {
        if(lockedState != "locked")
        {
            // Passes true as the second argument of ShowCardDetailInfo.
            SubScreenPopUps.Instance.ShowCardDetailInfo(characterId, true);
        }
    }
}
