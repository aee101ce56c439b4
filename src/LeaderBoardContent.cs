/*
 * Fills one leaderboard row. setInfo writes the name, formatted chip count, rank and ids, and sets
 * the presence dot. setUserImage turns raw image bytes into the avatar sprite. A presence handler
 * recolours the dot when an incoming friend record carries this row's Facebook id. The challenge
 * button builds a private-table request addressed to the stored Facebook id, or to the stored user
 * id when that is null or empty, so it relies on setInfo having stored the ids first.
 */
using NordaVel.Data;
using NordaVel.Helpers;
using NordaVel.NetworkInterface;
using NordaVel.Structs;
using UnityEngine;
using UnityEngine.UI;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.engine;
using System;


public class LeaderBoardContent : MonoBehaviour
{
    public Image onlineGo;
    public Text name;
    public Text rank;
    public string userId;
    public string userFBId;
    public Text money;
    public Image UserImage;
    private Sprite userSprite;
    
    private ImageHelper imageHelper;
    /// <summary>
    /// Creates the image helper lazily. setUserImage repeats the same check because it can be
    /// called on a row before the component has been enabled.
    /// </summary>
    void OnEnable()
    {
        if (imageHelper == null)
        {
            imageHelper = new ImageHelper();
        }
    }
   
    private void setUserName(string name_)
    {
        name.text = name_;
    }

    private void setUserChips(string chips)
    {
        money.text = NordaVel.Helpers.NumberFormatter.FormatNumberWithoutCurrency(chips);
    }

    public void setUserImage(byte[] data)
    {
        if (imageHelper == null)
        {
            imageHelper = new ImageHelper();
        }
        Sprite sp = imageHelper.getSpriteFromByteArray(data);
        UserImage.sprite = sp;
        UserImage.overrideSprite = sp;

    }

    public void setInfo(string friendName_, string chips_, string rank_, string id_, string fbId_, bool isOnline = false)
    {
        name.text = friendName_;
        money.text = NordaVel.Helpers.NumberFormatter.FormatNumberWithoutCurrency(chips_);
        rank.text = rank_;
        userId = id_;
        userFBId = fbId_;
        setOnlineState(isOnline);
    }

    public void onChallengeBtnClick()
    {
        TableData td = new TableData();
        /*
         use FaceBook user id to challange user if user is not found in the contact list than user id  
         */
        if (!string.IsNullOrEmpty(userFBId))
        {
            td.playerId = userFBId;
        }
        else
        {
            td.playerId = userId;
        }
        MainApp.m_mainApp.CreateNordaVelPrivateTable(td);
    }

    public void HandleFrndPresence(object sender, TalkEventArgs.GenericEventArgs<FriendInfo> finfo )
    {
        if (finfo.data_.fbId_.Equals(userFBId))
        {
            // Only the exact, case-sensitive status "online" turns the dot green; every other
            // status turns it red.
            setOnlineState(finfo.data_.Status.Equals("online"));
        }
    }

    public void setOnlineState(bool isOnline)
    {
        if (isOnline)
        {
            onlineGo.color = Color.green; 
        }
        else
        {
            onlineGo.color = Color.red;
        }
    }
}
