/*
 * Drives the login screen. On enable it staggers intro tweens for three decorative circles and the
 * two login buttons over about 0.6 seconds. On disable it hides them again, so the next enable
 * replays from a blank state. A single flag lets only the first button press through per enable.
 * The guest path stores the device id and asks the main application to show the guest panel. The
 * Facebook path calls FB.Init with this script's completion and visibility callbacks.
 */
using UnityEngine;
using System.Collections;
using NordaVel.Helpers;
using NordaVel.Utils;
using Facebook.Unity;

public class LoginActivity : MonoBehaviour {

    public GameObject CircleTop;
    public GameObject CircleBottom;
    public GameObject CircleCenter;

    public GameObject facebookButton;
    public GameObject guestButton;

    private bool enableLoginButtons;

    void OnEnable ()
    {
        enableLoginButtons = true;
        StartCoroutine(playInitAnim());
    }

    private IEnumerator playInitAnim()
    {
        // Timing: the top and bottom circles move at once, the centre scales in 0.2 s later, and
        // the buttons slide in after a further 0.4 s.
        yield return new WaitForEndOfFrame();
        
        CircleTop.GetComponent<TweenPosition>().ResetToBeginning();
        CircleTop.GetComponent<TweenPosition>().PlayForward();

        CircleBottom.GetComponent<TweenPosition>().ResetToBeginning();
        CircleBottom.GetComponent<TweenPosition>().PlayForward();

        CircleTop.GetComponent<UISprite>().alpha = 1.0f;
        CircleBottom.GetComponent<UISprite>().alpha = 1.0f;

        yield return new WaitForSeconds(0.2f);
        
        CircleCenter.GetComponent<TweenScale>().enabled = true;

        CircleCenter.GetComponent<TweenScale>().ResetToBeginning();
        CircleCenter.GetComponent<TweenScale>().PlayForward();
        
        yield return new WaitForSeconds(0.4f);

        facebookButton.GetComponent<TweenPosition>().ResetToBeginning();
        facebookButton.GetComponent<TweenPosition>().PlayForward();

        guestButton.transform.parent.GetComponent<UIPanel>().alpha = 1.0f;

        guestButton.GetComponent<TweenPosition>().ResetToBeginning();
        guestButton.GetComponent<TweenPosition>().PlayForward();

        yield return new WaitForEndOfFrame();

        // The guest panel alpha is set again after the next frame, together with the Facebook
        // panel, which is only made visible here.
        guestButton.transform.parent.GetComponent<UIPanel>().alpha = 1.0f;
        facebookButton.transform.parent.GetComponent<UIPanel>().alpha = 1.0f;
    }
	
	void OnDisable ()
    {
        // Closes the one-press guard while hidden; OnEnable reopens it.
        enableLoginButtons = false;

        CircleTop.GetComponent<UISprite>().alpha = 0.0f;
        CircleBottom.GetComponent<UISprite>().alpha = 0.0f;
        CircleCenter.transform.localScale = Vector3.zero;

        guestButton.transform.parent.GetComponent<UIPanel>().alpha = 0.0f;
        facebookButton.transform.parent.GetComponent<UIPanel>().alpha = 0.0f;
    }

    public void LoginViaFBClicked()
    {
        if (enableLoginButtons)
        {
            // Cleared before anything else so repeated taps do nothing; only disabling and
            // re-enabling this object restores it.
            enableLoginButtons = false;
            FB.Init(OnInitComplete, OnHideUnity, null);
        }
    }

    public void LoginAsGuestClicked()
    {
        if (enableLoginButtons)
        {
            enableLoginButtons = false;
            AppSettings.Instance.GuestId = DeviceHelper.GetDeviceId();
            MainApplication mainApp = GameObject.FindGameObjectWithTag(Const.TAG_GAME_CONTROLLER).GetComponent<MainApplication>();
            mainApp.showGuestPanel();
        }
    }

    void CallFBInit()
    {
    }

    void OnInitComplete()
    {
        if (!FB.IsLoggedIn)
        {
            CallFBLogin();
        }
        else
        {
            processLogin();
        }
    }

    void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // Pauses game time while the game is hidden and restores normal speed when it is shown
            // again.
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    void CallFBLogin()
    {

    }

    void LoginCallback(IResult result)
    {
        
    }

    void processLogin()
    {
    }
}
