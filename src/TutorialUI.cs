using UnityEngine;
using UnityEngine.UI;
using NordaVel.NetworkInterface;

/// <summary>
/// Overlay of the guided first battle. Tutorial's steps reach it through GamePlayUI: each step's
/// text and button text go into Text fields; a note that waits for a tap raises the dark overlay
/// ("shadu"); the hand points at the card to pick, then at the lane to deploy in, then at the
/// spells; the aim hint is shown during the AIM step.
/// A step ends: a note on a tap (OnScreenTouched); SELECT_CARDS when the deployed character
/// scores; an info-button step when the card-info button is pressed; the spell step when the spell
/// lands (Tutorial then fires END itself); END returns to the lobby and marks the tutorial shown.
/// </summary>
public class TutorialUI : MonoBehaviour
{
	public Text messageText;
	public Text buttonText;
	public GameObject shadow;
	public GameObject hand;
	public GameObject aim;
	public int selectedCharacterId;

	TutorialEventStruct step;
	int cardToBeSelectedIndex = -1;
	Transform handTarget;

	/// <summary>
	/// Every tutorial frame: the hand follows what it points at, which may still be moving in.
	/// </summary>
	public void m_update ()
	{
		if (handTarget != null) {
			hand.transform.position = handTarget.position;
		}
	}

	public void showWelcomeNote (TutorialEventStruct e) { show (e, true); }

	/// <summary>
	/// Also every step kind Tutorial has no event of its own for. The info-button steps wait for that button.
	/// </summary>
	public void showAim (TutorialEventStruct e) { show (e, !isInfoButtonStep (e)); }

	public void OpenCards (TutorialEventStruct e) { show (e, true); }

	public void SelectCards (TutorialEventStruct e, PlayerUIScript card)
	{
		show (e, false);
		setHandAnim (card);
	}

	public void SpellLearn (TutorialEventStruct e)
	{
		show (e, false);
		pointHandAt (GamePlayUI.Instance.spellUIParent.transform);
	}

	public void TutorialEnd (TutorialEventStruct e) { show (e, true); }

	/// <summary>
	/// Points at the next card to pick; only that card can be selected (PlayerUIScript.OnMouseDown).
	/// </summary>
	public void setHandAnim (PlayerUIScript card)
	{
		cardToBeSelectedIndex = card == null ? -1 : card.m_CardIndex;
		pointHandAt (card == null ? null : card.transform);
	}

	/// <summary>
	/// Three cards make a character: the hand moves to the player's building in the lane the
	/// tutorial's bot attacks (building 2), and the character is remembered for the spawn.
	/// </summary>
	public void setHandToDeployCharacter (int characterId)
	{
		selectedCharacterId = characterId;
		cardToBeSelectedIndex = -1;
		Building lane = GameManager.Instance.getBuildingScriptByBuildingId (2);
		pointHandAt (lane == null ? null : lane.transform);
	}

	/// <summary>
	/// True once the character is placed, which also clears its step's text; false when a spell is picked up.
	/// </summary>
	public void disableHandAnim (bool characterPlaced)
	{
		pointHandAt (null);
		if (characterPlaced) {
			messageText.text = string.Empty;
			buttonText.text = string.Empty;
		}
	}

	public bool isShaduShown () { return shadow.activeSelf; }

	public int getCardToBeSelectedIndex () { return cardToBeSelectedIndex; }

	public void OnMyCharScored ()
	{
		if (step.eventEnum == Tutorial.EventEnum.SELECT_CARDS) {
			next ();
		}
	}

	public void OnShowCardInfoClicked ()
	{
		if (isInfoButtonStep (step)) {
			GamePlayUI.Instance.activateCardInfoPanel (true);
			next ();
		}
	}

	public void OnScreenTouched ()
	{
		if (!shadow.activeSelf) {
			return;
		}
		if (step.eventEnum != Tutorial.EventEnum.END) {
			next ();
			return;
		}
		shadow.SetActive (false);
		PlayerPrefs.SetInt (GameConst.showTutorialPlayerPref, 1);
		PlayerPrefs.Save ();
		MainApp.m_mainApp.endTutorial ();
		MainApplication.mApp.checkIfSwitchToMainScene (true, false);
	}

	void show (TutorialEventStruct e, bool waitForTap)
	{
		step = e;
		messageText.text = e.message;
		buttonText.text = e.buttonText;
		shadow.SetActive (waitForTap);
		aim.SetActive (e.eventEnum == Tutorial.EventEnum.AIM);
	}

	/// <summary>
	/// Clears the finished step (so a second trigger does nothing) and asks Tutorial for the next one.
	/// </summary>
	void next ()
	{
		step = new TutorialEventStruct ();
		messageText.text = string.Empty;
		buttonText.text = string.Empty;
		shadow.SetActive (false);
		aim.SetActive (false);
		Tutorial.getInstance ().sendNextEvent ();
	}

	void pointHandAt (Transform target)
	{
		handTarget = target;
		hand.SetActive (target != null);
		m_update ();
	}

	static bool isInfoButtonStep (TutorialEventStruct e)
	{
		return e.eventEnum == Tutorial.EventEnum.SHOW_CARD_RANKING_INFO_BUTTON || e.eventEnum == Tutorial.EventEnum.SHOW_SPELL_RANKING_INFO_BUTTON;
	}
}
