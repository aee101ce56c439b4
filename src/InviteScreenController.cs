/*
 * Invite screen behaviour that marks when Start has run and switches between the invite option
 * view and the Facebook friends challenge view.
 */
using NordaVel.Structs;
using UnityEngine;

public class InviteScreenController : MonoBehaviour
{
    public bool isStartCalled;

    public GameObject challangeFacbookFriendsObj;
    public GameObject inviteOptionScreenObj;

    void Start()
    {
        this.isStartCalled = true;
        TableData temp = new TableData();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Activates this object if needed, then hides the option view and shows the Facebook friends
    /// view.
    /// </summary>
    public void onFacebookBtnClicked()
    {
        if(!this.gameObject.activeSelf)
            this.gameObject.SetActive(true);

        this.inviteOptionScreenObj.SetActive(false);
        this.challangeFacbookFriendsObj.SetActive(true);
        this.inviteOptionScreenObj.SetActive(false);
    }

    public void onWatsappBtnClicked()
    {
        // Only hides the option view.
        this.inviteOptionScreenObj.SetActive(false);
    }

}
