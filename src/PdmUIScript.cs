/*
 * Builds a grid of selectable chat messages from the network app's PdmList, most-used first, and
 * shows chat bubbles for both players. If the list isn't available when Initialize runs, a
 * coroutine polls once a second until it is. Clicking an entry records a use of its id, sends its
 * text to the opponent and shows it in the local bubble. Each bubble fades through a tween whose
 * finish callbacks hide it.
 */
using NordaVel.Game;
using NordaVel.Helpers;
using NordaVel.NetworkInterface;
using NordaVel.Structs;
using NordaVel.ThirdPartyHandler;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PdmUIScript : MonoBehaviour
{
    private bool isStartCalled = false;
    /// <summary>
    /// Kept so a repeated Initialize stops the earlier poll before starting a new one, leaving at
    /// most one running.
    /// </summary>
    private Coroutine pdmPollRoutine;
    public GameObject myChatObj;
    public GameObject opponentChatObj;
    public GameObject charprefab;
    public GameObject parentGrid;

    // Use this for initialization
    void Start()
    {
        isStartCalled = true;
        Initialize();
    }

    public void Initialize()
    {
        if (NordaVel.NetworkInterface.MainApp.m_mainApp != null && NordaVel.NetworkInterface.MainApp.m_mainApp.PdmList != null)
        {
            InitializePdmValues();
        }
        else
        {
            if (pdmPollRoutine != null)
                StopCoroutine(pdmPollRoutine);
            pdmPollRoutine = StartCoroutine(receivePdms());
        }
    }

    private void InitializePdmValues()
    {
        // Sorted by freq descending, so entries with freq 5, 2 and 9 appear as 9, 5, 2.
        var sortedlist = NordaVel.NetworkInterface.MainApp.m_mainApp.PdmList.OrderByDescending(c => c.freq).ToList();
        foreach (GetPdmDataStruct item in sortedlist)
        {
            GameObject gridElement = Instantiate(charprefab);
            gridElement.GetComponent<PdmElement>().setData(item.msg, item.Id, item.freq);
            // Assigning transform.parent keeps the world transform, so the scale is reset to 1
            // afterwards to keep the prefab's size under the grid.
            gridElement.transform.parent = parentGrid.transform;
            gridElement.transform.localScale = new Vector3(1, 1, 1);
            gridElement.SetActive(true);
        }
        parentGrid.SetActive(true);
    }

    IEnumerator receivePdms()
    {
        // Waits until both the app and its list exist, with no time limit.
        while (NordaVel.NetworkInterface.MainApp.m_mainApp == null || NordaVel.NetworkInterface.MainApp.m_mainApp.PdmList == null)
            yield return new WaitForSeconds(1.0f);
        InitializePdmValues();
    }

    public void onPdmClicked(GameObject pdmObj)
    {
        if (pdmObj != null)
        {
            PdmElement pdmText = pdmObj.GetComponent<PdmElement>();

            AppSettings.Instance.IncreaseFrequency(pdmText.getId());

            string message = pdmText.messageText.text;
            // The text is read back from the element's Text, sent to the opponent's FriendJid,
            // then shown locally as the player's own message.
            NordaVel.NetworkInterface.MainApp.m_mainApp.SendChatMessage(GameManager.Instance.opponentGameInfo.contact.FriendJid, message);

            onChatMessageReceived(true, message);
        }
    }

    public void onChatMessageReceived(bool isMe_, string message_)
    {
        if (isMe_)
        {
            showChatText(myChatObj, message_);
        }
        else
        {
            showChatText(opponentChatObj, message_);
        }
    }

    void showChatText(GameObject textHolder, string message_)
    {
        // Searches inactive children too, since the bubble may be hidden after its last fade.
        Text chatTextOne = textHolder.GetComponentInChildren<Text>(true);
        if (chatTextOne == null)
        {
            return;
        }

        chatTextOne.text = message_;
        // Alpha is forced to 1 and the tween restarts from factor 0, so a new message fully
        // reappears even in the middle of a fade.
        textHolder.GetComponent<CanvasGroup>().alpha = 1;

        TweenCanavasAlpha tween = textHolder.GetComponent<TweenCanavasAlpha>();
        tween.tweenFactor = 0;
        tween.ResetToBeginning();
        tween.PlayForward();

        textHolder.gameObject.SetActive(true);
    }

    // called from tween alpha component
    public void OnMyChatTweenAlphaFinished()
    {
        myChatObj.SetActive(false);
    }

    // called from tween alpha component
    public void OnOpponentChatTweeAlphaFinished()
    {
        opponentChatObj.SetActive(false);
    }

}
