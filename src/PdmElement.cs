/*
 * One selectable message entry: it shows its text and keeps its id for PdmUIScript's click
 * handler, and the freq argument is not stored.
 */
using NordaVel.Game;
using NordaVel.Helpers;
using NordaVel.NetworkInterface;
using NordaVel.Structs;
using NordaVel.ThirdPartyHandler;
using UnityEngine;
using UnityEngine.UI;

public class PdmElement : MonoBehaviour
{
    string Id = null;
    public Text messageText;

    public void setData(string msg, string id_, int freq_)
    {
        messageText.text = msg;
        Id = id_;
    }

    public string getId()
    {
        return Id;
    }
}
