/*
 * Backs one row of a friend list, in one of two modes. Setters fill in the name, level, picture
 * and online indicator. setIsGameFriend picks the mode, and isCommon defaults to false until it is
 * called. On click, a game friend is invited to the current private table when a table id exists,
 * then handed to the matchmaking script as the chosen opponent. Any other friend is sent a
 * Facebook app request, and the invite screen is hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using NordaVel.NetworkInterface;
using NordaVel;
using NordaVel.Helpers;

public class InviteFrienItemUI : MonoBehaviour
{
    public Text nameText;
    public Text levelText;
    public Image FriendPic;
    
    public int index;
    public string url;
    public GameObject onlineObj;
    public GameObject offlineObj;
    public string m_friendJID;
    public string friendID;
    public string facebookID;

    public InviteFriendNewUI inviteScreen;

    public GameObject challangeObj;
    public GameObject inviteObj;
    public MatchMakingScreen matchMakingScript;

    /// <summary>
    /// Set only through setIsGameFriend; it decides which branch onClick takes.
    /// </summary>
    public bool isCommon {
        get;
        private set;
    }

    public void setLevel(string levelStr_)
    {
        if (levelText != null) {
            levelText.text = levelStr_;
        }
    }

    public void setLevel(int level_)
    {
        if (levelText != null) {
            levelText.text = level_.ToString();
        }
    }

    public void setName(string name_)
    {
        if (nameText != null)
        {
            nameText.text = name_;
        }
    }

    public bool isOnline { get; private set; }

    public void setOnline(bool isOnline_)
    {
        isOnline = isOnline_;
        setOnlineUI();
    }

    /// <summary>
    /// Hides both indicators; setOnline or setOnlineUI shows one again.
    /// </summary>
    public void disableOnlineOffline(){
        onlineObj.SetActive(false);
        offlineObj.SetActive(false);
    }

    /// <summary>
    /// Shows exactly one of the two indicators, matching isOnline.
    /// </summary>
    public void setOnlineUI(){
        onlineObj.SetActive(isOnline);
        offlineObj.SetActive(!isOnline);
    }

    public void onClick()
    {
        if (isCommon)
        {
            string fbId;
            // Prefers the Facebook id, falling back to friendID when facebookID is null or empty.
            if (!String.IsNullOrEmpty(facebookID)) {
                fbId = facebookID;
            }
            else {
                fbId = friendID;
            }
            
            if(!string.IsNullOrEmpty(MainApplication.mApp.getMatchMakingScreen().tableId_))
            {
                MainApp.m_mainApp.InviteFriendToPrivateTable(MainApplication.mApp.getMatchMakingScreen().tableId_, fbId);
            }
            // Runs even without a table id, so an opponent can be selected with no table invite
            // sent.
            matchMakingScript.onOpponentSelected(FriendPic.sprite, nameText.text);
        }
        else
        {
            // The app request takes an array of recipient ids; this row sends to one.
            string[] toIds = new string[1];
            toIds[0] = friendID;

            string message = "Want to play Teen Patti Battle with me?";   
            FB.AppRequest(
                message,
                toIds,
                null,
                null,
                1,
                "data",
                "Invite Friends",
                null
            );
            matchMakingScript.inviteScreenObj.SetActive(false);
        }
    }

    public void setIsGameFriend(bool isGameFriend_)
    {
        isCommon = isGameFriend_;
        challangeObj.SetActive(isGameFriend_);
        inviteObj.SetActive(!isGameFriend_);
    }

    /// <summary>
    /// Created on the first setUserImage call and reused for later images.
    /// </summary>
    ImageHelper imageHelper;
    public void setUserImage(byte[] data)
    {
        if (imageHelper == null)
        {
            imageHelper = new ImageHelper();
        }
        Sprite sprite = imageHelper.getSpriteFromByteArray(data);

        FriendPic.sprite = sprite;
        // Setting overrideSprite as well means any earlier override cannot hide the new picture.
        FriendPic.overrideSprite = sprite;
    }
}
