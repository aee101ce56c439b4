/*
 * Shows a waiting panel with a given message and hides it on request; the text is set before the
 * panel is activated.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaitingForServerUI : MonoBehaviour 
{
	public GameObject waitingParentObj;
	public Text waitingText;
	// Use this for initialization
	void Start () 
	{
	
	}

	public void showWaitingUI(string message)
	{
		waitingText.text = message;
		waitingParentObj.SetActive(true);
	}

	public void hideWaitingUI()
	{
		waitingParentObj.SetActive(false);
	}
}
