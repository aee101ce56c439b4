/*
 * Panel that lists friends either as a leaderboard or as an invite picker, chosen by isLeaderboard
 * each time it is enabled. Friend rows live under friendsListGrid, and two public lists hold the
 * selected game friends by Jid and the other friends by id. Sending invites the first selected
 * game friend to the current table by its bare Jid and sends a Facebook app request to the
 * selected non-game friends. Closing slides the panel and its dimmed background off screen and
 * then deactivates them, and deactivation clears the selections and destroys the rows.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using libjingleCSharp.Source.XMPP;
using UnityEngine;
using Facebook.Unity;
using NordaVel.NetworkInterface;

public class InviteFriendDialog : MonoBehaviour
{
    /// <summary>
    /// Only the first game friend is used; every non-game id receives the app request.
    /// </summary>
    public List<Jid> selectedGameFriendJids = new List<Jid>();
    public List<string> selectedNonGameFriendIDs = new List<string>();

    public bool isLeaderboard = true;

    public GameObject friendsListGrid;
    public GameObject searchButtonHolder;
    public GameObject searchButton;
    public GameObject cancelButton;
    public GameObject sendInviteButton;
    public GameObject scrollHolder;
    public GameObject transparentBG;
    public GameObject BGtop;
    public GameObject BGbottom;
    public GameObject leaderBoardHeader;
    /// <summary>
    /// Fetched in OnEnable; OnSearchClicked and closeDialog rely on that having run.
    /// </summary>
    UIInput input;
    private void OnEnable()
    {
        gameObject.transform.localPosition = Vector3.zero;
        transparentBG.GetComponent<TweenAlpha>().enabled = false;
        transparentBG.GetComponent<UISprite>().alpha = 0.7764706f;
        transparentBG.GetComponent<UISprite>().leftAnchor.Set(1, 0);
        transparentBG.GetComponent<UISprite>().rightAnchor.Set(1, 0);
        transparentBG.SetActive(true);
        cancelButton.SetActive(true);
        input = searchButton.GetComponent<UIInput>();
        // Invite mode shows search, send button and bottom background and leaves 90 units under
        // the scroll panel for them; leaderboard mode hides them and shows the header.
        if (!isLeaderboard)
        {
            scrollHolder.GetComponent<UIPanel>().bottomAnchor.absolute = 90;

            sendInviteButton.SetActive(true);
            BGbottom.SetActive(true);
            searchButtonHolder.SetActive(true);
            leaderBoardHeader.SetActive(false);
        }
        else
        {
            scrollHolder.GetComponent<UIPanel>().bottomAnchor.absolute = 0;
            sendInviteButton.SetActive(false);
            BGbottom.SetActive(false);
            searchButtonHolder.SetActive(false);
            leaderBoardHeader.SetActive(true);
        }
    }

    public void OnSearchClicked()
    {
        // Ignores the click while the text ends in whitespace; otherwise all friend rows are
        // removed.
        if (input.value != input.value.TrimEnd())
        {
            return;
        }
        destroyFriendList();
    }

    public void OnSendInviteClicked()
    {
        if (selectedGameFriendJids.Count > 0)
        {
            MainApp.m_mainApp.InviteFriendToPrivateTable(NordaVel.Game.MelvizoDemoGame.getInstance().getTableId(), selectedGameFriendJids[0].BareJid.Str());
        }
        // The panel is deactivated only after the half-second animation, so the non-game selection
        // that OnDisable clears is still there for the request below.
        OnCloseClicked();

        sendInviteNonGamefriend();
    }

    private void sendInviteNonGamefriend()
    {
        if(selectedNonGameFriendIDs.Count == 0)
        {
            return;
        }

        string[] _selectedFriendList = selectedNonGameFriendIDs.ToArray();
        FB.AppRequest(
        message: "Come play this great game!",

        to: _selectedFriendList,

        filters: null,
        excludeIds: null,
        maxRecipients: null,
        data: "",
        title: "App Request:: NordaVel",
        callback: appRequestCallback
        );
    }

    void appRequestCallback(IResult response)
    {

    }

    public void OnCloseClicked()
    {
        closeDialog();
    }

    public void closeDialog()
    {
        if(!isLeaderboard)
        {
            input.value = string.Empty;
        }
        StartCoroutine(onCloseAnim());
    }

    private IEnumerator onCloseAnim()
    {
        cancelButton.SetActive(false);
        // Fresh tweens are added on each close and destroyed after the wait, so repeated closes do
        // not pile them up.
        TweenPosition ts = gameObject.AddComponent<TweenPosition>();
        ts.to = new Vector3(-600f, 0f, 0f);
        ts.from = Vector3.zero;
        ts.animationCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, 0.5f, 1f);
        ts.duration = 0.5f;
        ts.PlayForward();

        TweenPosition ts1 = transparentBG.AddComponent<TweenPosition>();
        ts1.from = transparentBG.transform.localPosition;
        ts1.to = new Vector3(2000f, 0f, 0f);
        ts1.animationCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, 0.5f, 1f);
        ts1.duration = 0.5f;
        ts1.PlayForward();
        yield return new WaitForSeconds(ts.duration);
        Destroy(ts);
        Destroy(ts1);
        gameObject.SetActive(false);
        transparentBG.SetActive(false);
        gameObject.transform.localPosition = Vector3.zero;
    }

    private void destroyFriendList()
    {
        // Destroy is deferred to the end of the frame, so the children keep their indices while
        // the loop walks the count taken first.
        int childCount = friendsListGrid.transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            Destroy(friendsListGrid.transform.GetChild(i).gameObject);
        }
    }

    private void OnDisable()
    {
        selectedGameFriendJids.Clear();
        selectedNonGameFriendIDs.Clear();
        destroyFriendList();
    }
}
