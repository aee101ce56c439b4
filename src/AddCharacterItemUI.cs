/*
 * Drives one character slot in the gameplay HUD. A slot can be empty, locked, or filled with the
 * character currently selected in GamePlayUI. Clicking an unlocked, empty slot during a running
 * game fills it and passes a SaveCharacterStruct to MelvizoDemoGame.sendCharacterAdded. Dragging a
 * filled slot moves a copy of its sprite under the pointer. Releasing it raycasts into the scene
 * and hands the drop to the Building hit.
 */
using System.Collections.Generic;
using Analytics;
using NordaVel.Game;
using NordaVel.Helpers;
using UnityEngine;
using UnityEngine.UI;
using NordaVel.Structs;
using NordaVel.NetworkInterface;
using NordaVel.ThirdPartyHandler;

public class AddCharacterItemUI : MonoBehaviour {
	public Image characterImage;
	public Image dummySprite;
	public GameObject characterAddedParticle;
	public Text characterNameText;
	public Sprite emptycharacterSprite;
	public Sprite lockedSprite;

	public Camera uiCamera;

	public bool isCharacterSelected{
		get;
		private set;
	}
	public bool isStartCalled{
		get;
		private set;
	}
	public bool isSlotEmpty{
		get;
		private set;
	}
	public bool isLocked{
		get;
		private set;
	}

	public int elementId {
		get;
		private set;
	}

	/// <summary>
	/// Ignored while the slot is locked. Fills the label, the id, the slot image and the drag copy,
	/// then marks the slot filled.
	/// </summary>
	public void setInfo(int elementId_, Sprite spellInfoSprite_, string displayName_ ){
		if (isLocked) {
			return;
		}
		characterNameText.text = displayName_;
		elementId = elementId_;
		changeCharImage (spellInfoSprite_);
		characterImage.gameObject.SetActive (true);
		dummySprite.overrideSprite = spellInfoSprite_;
		isSlotEmpty = false;
	}

	/// <summary>
	/// Picks the sprite from the lock flag alone and leaves isSlotEmpty and elementId as they are.
	/// Unlocking a filled slot therefore shows the empty sprite.
	/// </summary>
	public void enableLock(bool isLocked_){
		isLocked = isLocked_;
		Sprite spellSprite = null;
		if (isLocked) {
			spellSprite = lockedSprite;
		}
		else{
			spellSprite = emptycharacterSprite;
		}
		changeCharImage (spellSprite);
	}

	/// <summary>
	/// Writes both properties because Image draws overrideSprite whenever it is set; writing only
	/// sprite could leave an older override showing.
	/// </summary>
	private void changeCharImage(Sprite newSprite_){
		characterImage.sprite = newSprite_;
		characterImage.overrideSprite = newSprite_;
	}

	/// <summary>
	/// A locked slot keeps its locked sprite. The id becomes -1 and the label reads "save".
	/// </summary>
	public void characterUtilized(){
		elementId = -1;
		characterNameText.text ="save";
		isSlotEmpty = true;
		if(!isLocked){
			changeCharImage (emptycharacterSprite);
		}
		dummySprite.gameObject.SetActive (false);
	}

	// Use this for initialization
	void Start () {
		// If setInfo ran before Unity calls Start, this reset puts back the empty sprite and marks
		// the slot empty again.
		isStartCalled = true;
		isSlotEmpty = true;
		changeCharImage (emptycharacterSprite);
		characterImage.gameObject.SetActive (true);
	}

	public void OnMouseDown(){
		if (GameManager.Instance != null) {
			if (GameManager.Instance.gameState == GameState.RUNNING) {
				// Logged on every click in a running game, before the lock and slot checks.
				MonoSingleton<AnalyticsLogWriter>.Instance.LogAddCard (isLocked);
				if (!isLocked) {
					if (isSlotEmpty) {
						List<int> cardList = GamePlayUI.Instance.getCardSelected ();
						// Exactly three cards must be chosen; with two or four selected the click
						// does nothing more.
						if (cardList.Count != 3) {
							return;
						}
						setSelectedCardToAddedList ();
						SaveCharacterStruct characterSave = new SaveCharacterStruct ();
						characterSave.playerId = MainApp.m_mainApp.CurrentUser.FriendId;
						foreach (int val in cardList) {
							characterSave.cardSelected.Add (val);
						}
						characterSave.elementId = GamePlayUI.Instance.characterSelectedId_;
						MelvizoDemoGame.getInstance ().sendCharacterAdded (characterSave);
						GamePlayUI.Instance.setNextCharacterAvailable ();
						GamePlayUI.Instance.OnCharacterSelected ();
					}
				} else {
					MainApplication.mApp.showToast ("Slot is unlocked. Buy slot by using diamond " + isSlotEmpty);
				}
			}
		}
	}

	//Add to card list

	private void setSelectedCardToAddedList(){
		// Looks up the character currently selected in GamePlayUI and copies its id, sprite and
		// name in through setInfo.
		int elementId_ = GamePlayUI.Instance.characterSelectedId_;
		var elementData = GameManager.Instance.getPlayerInfoOfType(elementId_, true);
		setInfo(elementData.elementId, elementData.playerSprite, elementData.characterName );
	}

	/// <summary>
	/// A collider tagged building that carries a Building gets the drop through its OnMouseUp. A
	/// miss or any other collider logs the miss and shows "No lane selected" at the pointer. A
	/// tagged collider without a Building gets neither. Deselection and clearing
	/// isCharacterSelected happen in every case.
	/// </summary>
	public void OnEndDrag(){
		dummySprite.gameObject.SetActive (false);
		RaycastHit hit = new RaycastHit ();
		// Sends a ray from the camera through the 'mouse point'
		Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
		if (Physics.Raycast (ray, out hit)) {

			if (hit.collider.gameObject.CompareTag("building")) {
				Building buildingObj = hit.collider.gameObject.GetComponent<Building> ();
				if (buildingObj != null) {
					buildingObj.OnMouseUp ();
				}
			}
			else{
				Analytics.MonoSingleton<AnalyticsLogWriter>.Instance.LogLaneNotTouched ();
				GamePlayUI.Instance.activeCharacterLaunchErrorMsg("No lane selected",Input.mousePosition);
			}
		}
		else{
			Analytics.MonoSingleton<AnalyticsLogWriter>.Instance.LogLaneNotTouched ();
			GamePlayUI.Instance.activeCharacterLaunchErrorMsg("No lane selected",Input.mousePosition);
		}

		GameManager.Instance.deSelectBuildingObj();
		OnImageDraged (false);
		isCharacterSelected = false;

	}

	public void OnDrag(){
		if (!isSlotEmpty) {
			isCharacterSelected = true;
			OnImageDraged (true);
			dummySprite.gameObject.SetActive (true);
			// Projects the pointer through uiCamera at its near clip plane so the copy sits just
			// in front of that camera.
			dummySprite.transform.position = uiCamera.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, uiCamera.nearClipPlane));
			GameManager.Instance.deSelectBuildingObj ();
			GamePlayUI.Instance.spellSelectedForTutorial ();
		}
	}

	private Building getBuildingTouched(){
		RaycastHit hit = new RaycastHit ();
		// Sends a ray from the camera through the 'mouse point'
		Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
		if (Physics.Raycast (ray, out hit)) {

			if (hit.collider.gameObject.CompareTag("building")) {
				Building buildingObj = hit.collider.gameObject.GetComponent<Building> ();
				if (buildingObj != null) {
					return buildingObj;
				}
			}
		}

		return null;
	}

	void OnImageDraged(bool isDragged_){
	}

	private void setImageColor(Color color_){
		Color color = characterImage.color;
		color = color_;
		characterImage.color = color;
	}
}
