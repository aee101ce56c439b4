/*
 * One friend row: sets name, optional level label and picture, and keeps the id that the invite
 * list matches when a picture arrives.
 */
using UnityEngine.UI;
using UnityEngine;
using libjingleCSharp.Source.XMPP;

public class InviteFrndItem : MonoBehaviour
{
    public Text UserName;
    public GameObject UserImage;
    public Text UserLevel;

    public string userId;

    public Jid FriendJid;

    void Start()
    {

    }

    public void setUserName(string name)
    {
        UserName.text = name;
    }

    public void setUserID(string userIdRecieved)
    {
        userId = userIdRecieved;
    }
    public void InviteFriends()
    {
    }

    public void setUserLevel(string level)
    {
        if (UserLevel != null)
        {
            UserLevel.text = "lv. " + level;
        }
    }

    public void setUserImage(byte[] data)
    {
        // LoadImage resizes the 4x4 texture to the decoded image; each call creates a new
        // circular-clip material for it.
        Texture2D picTexture = new Texture2D(4, 4, TextureFormat.ARGB32, false);
        picTexture.LoadImage(data);
        UserImage.GetComponent<Image>().material = new Material(Shader.Find("Chat/Circular (SoftClip)"));
        UserImage.GetComponent<Image>().material.mainTexture = picTexture;
    }
}
